/*
 * Logs a user in against the Usuario table and, on success, stores the account's fields in the
 * shared _Metodos state that other pages read, such as UsuarioId for the profile update.
 * SuaViewModel is the page's DataContext, and its MostrarGifCarregamento flag drives a loading
 * indicator through change notification. B_Logar_Click validates the input, connects, queries,
 * then enlarges and fills the shared usuarioPainel before navigating to UsuarioProjetos. The two
 * link handlers show the panel's back button, set VoltarLogin and navigate to the recovery or
 * registration page.
 */
using System;
using System.Net.WebSockets;
using System.Net.Http;
using MercadoPago.Config;
using MySql.Data.MySqlClient;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Web;


namespace LORVARA
{
    public partial class UsuarioLogin : Page
    {
        public class SuaViewModel : INotifyPropertyChanged
        {
            private bool _mostrarGifCarregamento;

            public bool MostrarGifCarregamento
            {
                get { return _mostrarGifCarregamento; }
                set
                {
                    // Notification is raised only on a real change, so bound UI updates once per
                    // switch.
                    if (_mostrarGifCarregamento != value)
                    {
                        _mostrarGifCarregamento = value;
                        OnPropertyChanged(nameof(MostrarGifCarregamento));
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// CallerMemberName would fill the name when called from a setter with no argument; the
            /// setter above passes nameof explicitly anyway.
            /// </summary>
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        // Modelo de visualização da tela
        public SuaViewModel ViewModel { get; set; }
        // Construtor da página de login
        public UsuarioLogin()
        {
            InitializeComponent();

            // Preenche o email e a senha salvos, se disponíveis
            if (_Metodos.UsuarioEmail != null && _Metodos.UsuarioSenha != null)
            {
                // Both must be non-null; the login handler below sets them after a successful
                // match, so returning here reuses the last account's credentials.
                TB_LoginEmail.Text = _Metodos.UsuarioEmail;
                TB_LoginSenha.Password = _Metodos.UsuarioSenha;
            }

            // Inicializa o modelo de visualização
            ViewModel = new SuaViewModel();
            // Bindings on the page resolve against ViewModel from here on, so it must exist before
            // the first click toggles the gif.
            this.DataContext = ViewModel;

            // Marca que não está vindo de uma tela de login
            _Metodos.VoltarLogin = false;
        }
        // Evento de clique no botão de login
        private async void B_Logar_Click(object sender, RoutedEventArgs e)
        {
            // Captura o email e a senha
            string email = TB_LoginEmail.Text.Trim();
            // Only the e-mail is trimmed; the password is compared exactly as typed, spaces
            // included.
            string senha = TB_LoginSenha.Password;
            // Valida se a entrada está preenchida corretamente
            if (!ValidarEntrada(email, senha))
                return;
            // Exibe o gif de carregamento
            ViewModel.MostrarGifCarregamento = true; // Exibir o gif de carregamento
            await _Metodos.ConectarBD();
            // Executa uma consulta assíncrona ao banco de dados para validar o login
            // Executar uma consulta SQL para verificar o login
            string query = "SELECT * FROM Usuario WHERE email = @Email AND senha = @Senha AND usuario_ativo = 1";
            var parameters = new (string, object)[]
            {
                ("@Email", email),
                ("@Senha", senha)
            };

            try
            {
                // Executar a consulta SQL para o primeiro comando SQL
                var result = await _Metodos.ExecuteQueryAsync(query, parameters);
                // A row exists only if both e-mail and password match and usuario_ativo is 1, the
                // value new registrations are inserted with; only the first row is read.
                if (result.Count > 0)
                {
                    // Obtém o primeiro resultado (como um dicionário chave-valor)
                    var firstResult = result[0];
                    // Guarda os dados do usuário
                    _Metodos.UsuarioId = Convert.ToInt32(firstResult["usuario_id"]);
                    _Metodos.UsuarioNome = firstResult["nome"]?.ToString();
                    _Metodos.UsuarioEmail = firstResult["email"]?.ToString();
                    _Metodos.UsuarioSenha = firstResult["senha"]?.ToString();
                    _Metodos.UsuarioNivel = firstResult["nivel_acesso_id"]?.ToString();
                    _Metodos.UsuarioEstado = firstResult["estado"]?.ToString();

                    _Metodos.UsuarioLogado = true;

                    // The gif is hidden before the panel animation and navigation; the failure and
                    // exception paths below also hide it.
                    ViewModel.MostrarGifCarregamento = false; // Ocultar o gif de carregamento
                    Storyboard increaseSizeAnimation = (Storyboard)FindResource("AumentarWindow");
                    // Inicia a animação no Border específico
                    increaseSizeAnimation.Begin(_Metodos.usuarioPainel);
                    increaseSizeAnimation.Begin((Border)_Metodos.usuarioPainel.FindName("myBorder"));

                    ((ComboBox)_Metodos.usuarioPainel.FindName("CB_EstadoAtual")).Text = _Metodos.UsuarioEstado;
                    ((Button)_Metodos.usuarioPainel.FindName("B_UsuarioNome")).Content = _Metodos.UsuarioNome;

                    ((Button)_Metodos.usuarioPainel.FindName("B_Voltar")).Visibility = Visibility.Visible;

                    ((Border)_Metodos.usuarioPainel.FindName("BorderUsuario")).Visibility = Visibility.Visible;
                    ((Border)_Metodos.usuarioPainel.FindName("BorderEstado")).Visibility = Visibility.Visible;
                    // UsuarioNivel holds the text form of nivel_acesso_id, so the comparison is
                    // with the string "7"; for any other value the Administrar button keeps its
                    // current visibility.
                    if (_Metodos.UsuarioNivel == "7")
                        ((Button)_Metodos.usuarioPainel.FindName("Administrar")).Visibility = Visibility.Visible;

                    // Executar uma consulta SQL para obter todos os estados disponíveis
                    string queryEstado = "SELECT estado FROM regras_grupo GROUP BY estado";
                    try
                    {
                        // A failure here is only logged; the login still completes and navigates,
                        // leaving the state list as it was.
                        await _Metodos.CarregarDadosConsulta(queryEstado, (ComboBox)_Metodos.usuarioPainel.FindName("CB_EstadoAtual"), "estado", "estado_id");
                    }
                    catch (Exception ex)
                    {
                        _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{queryEstado}");
                    }

                    NavigationService.Navigate(_Metodos.AbrirPagina(new UsuarioProjetos()));
                    return;
                }
                else
                {
                    ViewModel.MostrarGifCarregamento = false; // Ocultar o gif de carregamento
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Credenciais inválidas.");
                }
            }
            catch (Exception ex)
            {
                ViewModel.MostrarGifCarregamento = false; // Ocultar o gif de carregamento
                _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{query}");
            }
        }
        // Método que valida se o email e a senha correspondem às regras esperadas
        private bool ValidarEntrada(string email, string senha)
        {
            // Checks run in order and stop at the first failure, showing one message and focusing
            // that field.
            if (string.IsNullOrEmpty(email))
            {
                _Metodos.MostrarMensagem(L_MensagemAviso, "Por favor, informe o e-mail.");
                TB_LoginEmail.Focus();
                return false;
            }

            // The empty case is handled first, so an empty e-mail gets its own message rather than
            // the invalid-format one.
            if (!_Metodos.IsValidEmail(email))
            {
                _Metodos.MostrarMensagem(L_MensagemAviso, "Por favor, informe um e-mail válido.");
                TB_LoginEmail.Focus();
                return false;
            }

            // IsNullOrEmpty, not IsNullOrWhiteSpace: a password of only spaces passes here and is
            // left to the query.
            if (string.IsNullOrEmpty(senha))
            {
                _Metodos.MostrarMensagem(L_MensagemAviso, "Por favor, informe a senha.");
                TB_LoginSenha.Focus();
                return false;
            }
            return true;
        }
        // Evento de clique no botao UsuarioRecuperar
        private void UsuarioRecuperar_Click(object sender, RoutedEventArgs e)
        {
            ((Button)_Metodos.usuarioPainel.FindName("B_Voltar")).Visibility = Visibility.Visible;
            // VoltarLogin marks that the next page was opened from login; the constructor sets it
            // back to false whenever a login page is built again.
            _Metodos.VoltarLogin = true;
            NavigationService.Navigate(_Metodos.AbrirPagina(new UsuarioRecuperar()));
        }
        
        // Evento de clique no botao UsuarioCadastrar
        private void UsuarioCadastrar_Click(object sender, RoutedEventArgs e)
        {
            ((Button)_Metodos.usuarioPainel.FindName("B_Voltar")).Visibility = Visibility.Visible;
            // Uses AumentarWindowCad, a different resource from the AumentarWindow begun after
            // login, applied to usuarioPainel and its myBorder in the same way.
            Storyboard increaseSizeAnimation = (Storyboard)FindResource("AumentarWindowCad");
            // Inicia a animação no Border específico
            increaseSizeAnimation.Begin(_Metodos.usuarioPainel);
            increaseSizeAnimation.Begin((Border)_Metodos.usuarioPainel.FindName("myBorder"));

            _Metodos.VoltarLogin = true;

            // CadastroUsuario is not set here, so the registration page opens in whatever mode the
            // flag holds, which is registration after any successful save there.
            NavigationService.Navigate(_Metodos.AbrirPagina(new UsuarioCadastrar()));
        }
    }
}
