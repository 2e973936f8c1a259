/*
 * Shows the fire-brigade requirements for the division and risk held in the shared _Metodos state,
 * and totals the brigade members the user types in. On load the page sets the visibility of its
 * back button and then runs CarregarBrigada. CarregarBrigada reads _Metodos.DivisaoId and
 * _Metodos.RiscoDefinido, so both must be set before navigating here. The back button stores
 * "Retorno" in _Metodos.Crud and returns to Classificador.
 */
using MySql.Data.MySqlClient;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System;

namespace LORVARA
{
    public partial class MPBrigada : Page
    {
        public MPBrigada()
        {
            InitializeComponent();
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The back button is shown only when _Metodos.VoltarPagMedida is set; otherwise it is
            // Hidden, which keeps its layout space.
            if (_Metodos.VoltarPagMedida) B_Voltar.Visibility = Visibility.Visible; else B_Voltar.Visibility = Visibility.Hidden;
            await CarregarBrigada();
        }

        public async Task CarregarBrigada()
            {
                try
                {
                    // The joins turn the training and installation ids into their text, and the
                    // aliases become the grid's column headers.
                    string query = "SELECT B.Risco, B.PFPAte2 AS 'Até 2', B.PFPAte4 AS 'Até 4', B.PFPAte6 AS 'Até 6', B.PFPAte8 AS 'Até 8', " +
                               "B.PFPAte10 AS 'Até 10', B.PFPAcima10 AS 'Acima de 10', BT.Treinamento, BI.Instalacao AS 'Instalação', B.Nota " +
                               "FROM Brigada B, B_Treinamento BT, B_Instalacao BI " +
                               "WHERE B.Treinamento_Id = BT.Id and B.Instalacao_Id = BI.Id and B.DivisaoOcupacao_Id = @DO_Id and B.Risco = @Risco";
                    MySqlCommand cmd = new(query, _Metodos.mySqlConnection);
                    cmd.Parameters.AddWithValue("@DO_Id", _Metodos.DivisaoId);
                    cmd.Parameters.AddWithValue("@Risco", _Metodos.RiscoDefinido);
                    await _Metodos.AbrirConexao();
                    using var reader = await cmd.ExecuteReaderAsync();
                    // With no rows the grid keeps whatever it showed before, and only the "Erro!"
                    // notice appears.
                    if (reader is MySqlDataReader mysqlReader && mysqlReader.HasRows)
                    {
                        DataTable dt = new();
                        dt.Load(reader);
                        dataGridView7.ItemsSource = dt.DefaultView;
                        reader.Close();
                        mysqlReader.Close();
                    }
                    else { await _Metodos.MostrarMensagem(L_MensagemAviso, "Erro!"); }
                }
                catch (MySqlException ex)
                { MessageBox.Show(ex.Message); }
                catch (Exception ex)
                { await _Metodos.MostrarMensagem(L_MensagemAviso, ex.Message); }
            }

        private void SomarBrigadista(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Total is brigade members per floor times floors, so 3 and 4 give 12; all three boxes
            // must parse, or the total is left unchanged.
            if (double.TryParse(TB_PopulacaoPavimento.Text, out double populacaoPavimento) && double.TryParse(TB_BrigadistaPavimento.Text, out double brigadistasPavimento) && double.TryParse(TB_NumPav.Text, out double numeroPavimentos))
                TB_Brigadistas.Text = (brigadistasPavimento * numeroPavimentos).ToString();
        }

        private void B_Voltar_Click(object sender, RoutedEventArgs e)
        {
            // Crud is set before Classificador is built, so that page already sees "Retorno".
            _Metodos.Crud = "Retorno";
            NavigationService.Navigate(_Metodos.AbrirPagina(new Classificador()));
        }
    }
}
