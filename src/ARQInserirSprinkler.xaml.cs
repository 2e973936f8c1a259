/*
 * Collects sprinkler settings (elevation in metres, maximum coverage area per head in square
 * metres and a family type) and places sprinkler instances in a room the user picks in the Revit
 * model. On submit, the click handler validates the inputs, closes the host window, finds a
 * sprinkler type whose family name matches the selected option, and reads the picked element's
 * "Área" parameter. From that area it derives a head count, and DistribuirSprinklers lays the
 * heads out on a grid over the element's bounding box. All positions are then created inside a
 * single transaction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static LORVARA._Metodos;

namespace LORVARA
{
    /// <summary>
    /// Lógica interna para ARQInserirSprinkler.xaml
    /// </summary>
    public partial class ARQInserirSprinkler : Page
    {
        /// <summary>
        /// The three fields hold the last submitted values on this instance; they start at 0, 0 and
        /// null and are only assigned after validation passes.
        /// </summary>
        private double ElevacaoSPK = 0;
        private double AreaMaxCobSPK = 0;
        private string TipoSPK;

        public ARQInserirSprinkler()
        {
            InitializeComponent();

            // VARIAVEIS UI
            List<string> comboboxitens = new List<string>
            {
                "SPK Pendente",
                "SPK Vertical"
            };

            CB_tipoSPK.ItemsSource = comboboxitens;

            if (ElevacaoSPK.ToString() != "") TB_elevacaoSPK.Text = ElevacaoSPK.ToString();
            if (AreaMaxCobSPK.ToString() != "") TB_areaMaxCobSPK.Text = AreaMaxCobSPK.ToString();
            if (TipoSPK != "") CB_tipoSPK.Text = TipoSPK;
            if (TipoSPK == null) CB_tipoSPK.Text = "SPK Pendente";
        }

        /// <summary>
        /// Shows a message and clears it after two seconds; the clear goes through the label's
        /// dispatcher so it runs on the UI thread.
        /// </summary>
        public async void MostrarMensagem(string mensagem)
        {
            LblMensagem.Content = mensagem;
            await Task.Delay(2000);
            LblMensagem.Dispatcher.Invoke(() =>
            {
                LblMensagem.Content = "";
            });
        }

        private void B_EnviarSPK_Click(object sender, RoutedEventArgs e)
        {
            // Any exception thrown while picking or placing ends up in the catch below. This
            // includes the one PickObject raises when the user cancels the selection.
            try
            {
                // Validação de elevação
                if (string.IsNullOrWhiteSpace(TB_elevacaoSPK.Text) ||
                    !double.TryParse(TB_elevacaoSPK.Text, out double elevacaoMetros) ||
                    elevacaoMetros <= 0)
                {
                    TB_elevacaoSPK.Focus();
                    LblMensagem.Content = "Elevação deve ser > 0.";
                    return;
                }

                // Validação de área cobertura
                if (string.IsNullOrWhiteSpace(TB_areaMaxCobSPK.Text) ||
                    !double.TryParse(TB_areaMaxCobSPK.Text, out double areaMaxCobSPK) ||
                    areaMaxCobSPK <= 0)
                {
                    TB_areaMaxCobSPK.Focus();
                    LblMensagem.Content = "Área cobertura deve ser > 0.";
                    return;
                }

                // Validação tipo SPK
                if (CB_tipoSPK.SelectedItem == null)
                {
                    LblMensagem.Content = "Selecione um tipo SPK.";
                    return;
                }

                // Fechar janela
                Window usuarioPainel = Window.GetWindow(this);
                MainWindow usuarioPainelWindow = usuarioPainel as MainWindow;
                usuarioPainelWindow?.Close();

                // Dados coletados
                string tipoSPK = CB_tipoSPK.SelectedItem.ToString();
                ElevacaoSPK = elevacaoMetros;
                AreaMaxCobSPK = areaMaxCobSPK;
                TipoSPK = CB_tipoSPK.SelectedItem.ToString();

                // Converter elevação para unidades internas
                elevacaoMetros = UnitUtils.ConvertToInternalUnits(elevacaoMetros, UnitTypeId.Meters);

                // Filtrar família SPK pela categoria
                Categories bics = RevitDB_Document.Settings.Categories;
                Category bic = bics.get_Item(BuiltInCategory.OST_Sprinklers);

                if (bic == null)
                {
                    MessageBox.Show("A categoria de sprinklers não foi encontrada.");
                    return;
                }

                // Procurar símbolo da família pelo nome
                FamilySymbol symbol = new FilteredElementCollector(RevitDB_Document)
                    .OfCategory(BuiltInCategory.OST_Sprinklers)
                    .OfClass(typeof(FamilySymbol))
                    .Cast<FamilySymbol>()
                    .FirstOrDefault(s => s.Family.Name.Equals(tipoSPK, StringComparison.OrdinalIgnoreCase));

                if (symbol == null)
                {
                    MessageBox.Show("O símbolo do sprinkler não foi encontrado.");
                    return;
                }

                // Selecionar ambiente
                Element ambienteSelecionado = ElementSelector(RevitUI_UIDocument, "Selecione o ambiente para colocar os sprinklers.");

                // Obter área do ambiente
                Parameter p = ambienteSelecionado.LookupParameter("Área");
                double area = 0;
                if (p != null && p.StorageType == StorageType.Double)
                {
                    area = p.AsDouble();
                }
                else
                {
                    MessageBox.Show("Não foi possível obter o valor da área do ambiente selecionado.");
                    return;
                }
                // The parameter holds internal square units, so it is converted to square metres
                // before dividing by the coverage area.
                area = UnitUtils.ConvertFromInternalUnits(area, UnitTypeId.SquareMeters);

                // Cálculo de quantidade de sprinklers
                double quantidadeSprinklers = Math.Ceiling(area / areaMaxCobSPK);
                double areaRealSprinkler = area / quantidadeSprinklers;

                // Distribuir sprinklers no ambiente
                List<XYZ> posicoesSprinklers = DistribuirSprinklers(ambienteSelecionado, quantidadeSprinklers, elevacaoMetros, areaMaxCobSPK);

                // An empty list also results from a zero room area, because the head count is then
                // 0 and the grid loops never run.
                if (posicoesSprinklers.Count == 0)
                {
                    MessageBox.Show("Não foi possível distribuir os sprinklers corretamente.");
                    return;
                }

                // Inserir sprinklers
                using (Transaction transaction = new Transaction(RevitDB_Document, "Inserir Sprinklers"))
                {
                    transaction.Start();
                    // A type with no instance in the model yet is inactive and cannot be placed.
                    if (!symbol.IsActive) symbol.Activate();
                    foreach (var posicao in posicoesSprinklers)
                    {
                        RevitDB_Document.Create.NewFamilyInstance(posicao, symbol, StructuralType.NonStructural);
                    }
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro\n(B_EnviarSPK_Click)\n" + ex.Message);
            }
        }


        // Método para selecionar um elemento (ambiente) no Revit
        private Element ElementSelector(UIDocument uiDoc, string prompt)
        {
            // PickObject lets the user pick any element, not only rooms; the caller then needs the
            // "Área" parameter to be present.
            Reference refer = uiDoc.Selection.PickObject(ObjectType.Element, prompt);
            if (refer != null)
            {
                return uiDoc.Document.GetElement(refer);
            }

            return null;
        }

        // Método para distribuir os sprinklers dentro do ambiente
        private List<XYZ> DistribuirSprinklers(Element ambiente, double quantidadeSprinklers, double elevacaoSPK, double areaMaxCobSPK)
        {
            List<XYZ> posicoes = new List<XYZ>();

            // Obter os limites do ambiente
            BoundingBoxXYZ boundingBox = ambiente.get_BoundingBox(null);
            double minX = boundingBox.Min.X;
            double minY = boundingBox.Min.Y;
            double maxX = boundingBox.Max.X;
            double maxY = boundingBox.Max.Y;

            // Calcular a largura e altura do ambiente
            double largura = maxX - minX;
            double altura = maxY - minY;

            // Calcular a área do ambiente
            double areaAmbiente = largura * altura;

            // Calcular o espaçamento entre os sprinklers usando a área máxima de cobertura dos sprinklers
            int sprinklersPorLinhaEColuna = (int)Math.Ceiling(areaAmbiente / areaMaxCobSPK);

            // The grid count n is capped at the requested head count, so the loops can never
            // produce more cells than heads needed.
            sprinklersPorLinhaEColuna = Math.Min(sprinklersPorLinhaEColuna, (int)quantidadeSprinklers);

            // Each axis holds ceil(sqrt(n)) cells, the count the loops below run, so the last
            // row and column stay inside the box.
            double espacamentoX = largura / Math.Ceiling(Math.Sqrt(sprinklersPorLinhaEColuna));
            double espacamentoY = altura / Math.Ceiling(Math.Sqrt(sprinklersPorLinhaEColuna));

            // With n = 5, both loops run three times (0..2) and the spacing is a third of each
            // side; points fill column by column, (0,0), (0,1), (0,2), (1,0), (1,1), then the
            // early return stops at 5.
            for (int i = 0; i < Math.Sqrt(sprinklersPorLinhaEColuna); i++)
            {
                for (int j = 0; j < Math.Sqrt(sprinklersPorLinhaEColuna); j++)
                {
                    // Adding half the spacing centres each head in its cell instead of on the box
                    // edge.
                    double posicionX = minX + (i * espacamentoX) + (espacamentoX / 2);
                    double posicionY = minY + (j * espacamentoY) + (espacamentoY / 2);

                    // Criar a posição do sprinkler no ambiente com a elevação fornecida
                    XYZ posicao = new XYZ(posicionX, posicionY, elevacaoSPK);
                    posicoes.Add(posicao);

                    // Parar quando já houver o número suficiente de sprinklers
                    if (posicoes.Count >= quantidadeSprinklers)
                        return posicoes;
                }
            }

            return posicoes;  // Retorna os sprinklers posicionados
        }


        /// <summary>
        /// Returns to the projects page without placing anything.
        /// </summary>
        private void B_Voltar_Click(object sender, RoutedEventArgs e) => NavigationService.Navigate(AbrirPagina(new UsuarioProjetos()));
    }
}
