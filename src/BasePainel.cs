using Autodesk.Revit.UI;

namespace LORVARA
{
    /// <summary>
    /// Base dos botões do painel: abre o que PaginaAtual nomeia. Qualquer outra chave vira o título
    /// da página que o MainWindow abre no seu Frame.
    /// </summary>
    public abstract class BasePainel : BaseCommand
    {
        protected abstract string PaginaAtual { get; }

        protected override Result ExecuteLoggedIn()
        {
            switch (PaginaAtual)
            {
                case "MenuTurbo":
                    _Metodos.windowShowDialog(new WindowMenuTurbo());
                    break;
                case "Temporizador":
                    // Um temporizador por vez; a janela limpa o sinal ao ser fechada.
                    if (!_Metodos.Temporizador)
                    {
                        _Metodos.Temporizador = true;
                        _Metodos.windowShow(new DOCTemporizador());
                    }
                    break;
                case "Atualizar":
                    _Metodos.AtualizarPlugin();
                    break;
                default:
                    _Metodos.TituloPagina = PaginaAtual;
                    _Metodos.windowShowDialog(new MainWindow());
                    break;
            }

            return Result.Succeeded;
        }
    }
}
