/*
 * Loads the current user's jobs from MySQL into a grid and drives add, edit and delete from it.
 * Add and edit set a mode flag, and for edit a job id, on the shared _Metodos before navigating to
 * Classificador. Delete removes the selected job and then calls Processar again so the grid
 * matches the table. Processar runs on page load, and each time it runs it overwrites the command,
 * reader and DataTable fields held on _Metodos.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace LORVARA
{
    public partial class UsuarioProjetos : Page
    {
        public UsuarioProjetos()
        {
            InitializeComponent();
        }
        async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            await Processar();
        }
        public async Task Processar()
        {
            // The column aliases become the grid headers. Dates are reformatted as day-month-year,
            // and the decimal point in area and height is swapped for a comma before the unit is
            // added, so 12.5 becomes "12,5 m²". The first column "#" holds Job_id, which edit and
            // delete read back as drv[0].
            string query = "SELECT J.Job_id AS '#'"
            + ", J.nome_job AS 'Job'"
            + ", J.estado AS Estado"
            + ", O.objetivo AS Objetivo"
            + ", DATE_FORMAT(J.data_inicio, '%d-%m-%Y') AS 'Início'"
            + ", DATE_FORMAT(J.data_conclusao, '%d-%m-%Y') AS 'Conclusão'"
            + ", CONCAT(REPLACE(J.area_m2, '.', ','), ' m²') AS 'Área'"
            + ", CONCAT(REPLACE(J.altura_m, '.', ','), ' m') AS Altura"

            + $" FROM Job AS J, Objetivo AS O WHERE J.usuario_id = @Usuario_Id AND O.objetivo_id = J.objetivo_id ";

            try
            {
                _Metodos.cmd = new MySqlCommand(query, _Metodos.mySqlConnection);
                // Only jobs whose usuario_id equals _Metodos.UsuarioId are returned, and the
                // implicit inner join with Objetivo leaves out jobs that have no matching
                // objetivo_id.
                _Metodos.cmd.Parameters.AddWithValue("@usuario_id", _Metodos.UsuarioId);

                await _Metodos.AbrirConexao();

                _Metodos.reader = await _Metodos.cmd.ExecuteReaderAsync();
                _Metodos.dt = new DataTable();
                // Load reads the whole result into the table, so the grid binds to an in-memory
                // copy and not to the reader.
                _Metodos.dt.Load(_Metodos.reader);
                dataGridJobs.ItemsSource = _Metodos.dt.DefaultView;
            }
            catch (MySqlException err)
            {
                // The failing query text is shown together with the MySQL message.
                MessageBox.Show("Erro:\n" + query + "\n" + err.Message);
            }
        }
        private void B_Adicionar_Click(object sender, RoutedEventArgs e)
        {
            _Metodos.Crud = "Adicionar";
            NavigationService.Navigate(_Metodos.AbrirPagina(new Classificador()));
        }
        private async void B_Editar_Click(object sender, RoutedEventArgs e)
        {
            // Exactly one selected row is required; with zero or several rows selected, only the
            // warning is shown.
            if (dataGridJobs != null && dataGridJobs.SelectedItems != null && dataGridJobs.SelectedItems.Count == 1)
            {
                _Metodos.Crud = "Editar";
                DataRowView drv = (DataRowView)dataGridJobs.SelectedItem;
                // drv[0] is the "#" column, so ProjetoId receives the Job_id of the chosen row.
                _Metodos.ProjetoId = int.Parse(drv[0].ToString());
                NavigationService.Navigate(_Metodos.AbrirPagina(new Classificador()));
            }
            else
                await _Metodos.MostrarMensagem(L_MensagemAviso, "Selecione uma linha!");
        }
        private async void B_Excluir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataGridJobs != null && dataGridJobs.SelectedItems != null && dataGridJobs.SelectedItems.Count == 1)
                {
                    DataRowView drv = (DataRowView)dataGridJobs.SelectedItem;
                    string query = "DELETE FROM Job WHERE Job_id = @Job_id";

                    MySqlCommand cmd = new MySqlCommand(query, _Metodos.mySqlConnection);
                    cmd.Parameters.AddWithValue("@Job_id", drv[0].ToString());
                    await _Metodos.AbrirConexao();
                    // result counts the deleted rows, so 0 means no Job row had that id when the
                    // delete ran.
                    int result = cmd.ExecuteNonQuery();
                    if (result > 0)
                    {
                        await _Metodos.MostrarMensagem(L_MensagemAviso, "JOB excluido com sucesso!");
                        // Reloads the grid so the removed job disappears from it.
                        await Processar();
                    }
                    else
                        await _Metodos.MostrarMensagem(L_MensagemAviso, "Ocorreu um erro ao excluir o JOB!");
                }
                else
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Selecione uma linha!");
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Erro\n(B_Excluir_Click)\n" + err.Message);
            }
        }
    }
}
