using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MySql.Data.MySqlClient;
using System.Data;

namespace LORVARA {
    public partial class BancoDados : Window {
        private String tabelaSelecionada;
        private DataTable dados;
        private MySqlDataAdapter adapter;
        private MySqlCommandBuilder builder;
        /// <summary>
        /// Fills the table list from the schema rows read on the open connection.
        /// </summary>
        public async Task InicializarComboBoxTabelas() {
            try {
                comboBoxTabelas.ItemsSource = await ObterTabelasDoBancoDeDados();
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }
        public BancoDados() {
            InitializeComponent();
            // Not awaited, so the constructor returns before the list arrives and the box fills
            // when the task completes.
            InicializarComboBoxTabelas();
        }

        private async void ComboBoxTabelas_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            tabelaSelecionada = comboBoxTabelas.SelectedItem.ToString();

            // Aguarda a conclusão da obtenção dos dados
            dados = await ObterDadosDaTabela(tabelaSelecionada);

            // Atribui a DataTable como ItemsSource do DataGrid
            dataGrid.ItemsSource = dados.DefaultView;
            dataGrid.AutoGenerateColumns = true;

            // Cria o adaptador de dados e o comando builder ao selecionar a tabela
            adapter = new MySqlDataAdapter($"SELECT * FROM `{tabelaSelecionada.Replace("`", "``")}`", _Metodos.mySqlConnection);
            // The builder derives INSERT, UPDATE and DELETE from this adapter's SELECT, so adapter
            // and builder must be rebuilt together for each selected table.
            builder = new MySqlCommandBuilder(adapter);
        }

        private void btnAdicionar_Click(object sender, RoutedEventArgs e) {
            if (dados != null) {
                DataRow newRow = dados.NewRow();
                // NewRow only creates the row, and Rows.Add makes it visible in the grid and marks
                // it Added so saving inserts it.
                dados.Rows.Add(newRow);

                // Atualize o DataGrid para refletir a nova linha: os itens do DataGrid são as
                // linhas da DataView, e a edição começa na primeira célula da nova linha.
                DataRowView novaLinha = dados.DefaultView.Cast<DataRowView>().First(linha => linha.Row == newRow);
                dataGrid.SelectedItem = novaLinha;
                dataGrid.ScrollIntoView(novaLinha);
                dataGrid.CurrentCell = new DataGridCellInfo(novaLinha, dataGrid.Columns[0]);

                dataGrid.BeginEdit();
            }
        }

        private void btnEditar_Click(object sender, RoutedEventArgs e) {
            if (dados != null)
                dataGrid.BeginEdit();
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) {
            // Uma edição cancelada (Esc) não grava o texto digitado.
            if (e.EditAction == DataGridEditAction.Cancel) return;

            string nomeColuna = e.Column.Header.ToString();
            string valorEditado = "";

            if (e.EditingElement is TextBox textBox)
                valorEditado = textBox.Text;
            else if (e.EditingElement is CheckBox checkBox)
                valorEditado = checkBox.IsChecked.ToString();

            try {
                DataRowView linhaEditada = e.Row.Item as DataRowView;
                linhaEditada.Row[nomeColuna] = valorEditado;
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }
        private async void btnExcluir_Click(object sender, RoutedEventArgs e) {
            // A linha em branco de nova linha do DataGrid não é uma DataRowView e não se exclui.
            if (dataGrid.SelectedItem is DataRowView) {
                MessageBoxResult result = MessageBox.Show("Tem certeza de que deseja excluir a linha selecionada?", "Confirmação", MessageBoxButton.YesNo);

                if (result == MessageBoxResult.Yes) {
                    DataRowView linhaSelecionada = dataGrid.SelectedItem as DataRowView;
                    // Only marks the row as deleted, and the database row is removed on the next
                    // save.
                    linhaSelecionada.Delete();
                }
            }
            else
                await _Metodos.MostrarMensagem(L_MensagemAviso, "Selecione uma linha para excluir.");
        }
        private void btnSalvar_Click(object sender, RoutedEventArgs e) => SalvarAlteracoes();
        private async void SalvarAlteracoes() {
            // Needs a selected table, since adapter and dados are set only then, and it sends
            // every pending added, changed and deleted row.
            if (adapter == null) {
                await _Metodos.MostrarMensagem(L_MensagemAviso, "Selecione uma tabela.");
                return;
            }
            try {
                adapter.Update(dados);
                await _Metodos.MostrarMensagem(L_MensagemAviso, "Salvo!");
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        internal static async Task<List<string>> ObterTabelasDoBancoDeDados()  {
            List<string> tabelas = new List<string>();

            // Obtém todas as tabelas do banco de dados
            await _Metodos.AbrirConexao();
            DataTable tabelasSchema = _Metodos.mySqlConnection.GetSchema("Tables");

            foreach (DataRow row in tabelasSchema.Rows) {
                // Index 2 of the Tables schema is the table name.
                string tabela = row[2].ToString();
                tabelas.Add(tabela);
            }

            return tabelas;
        }
        private async Task<DataTable> ObterDadosDaTabela(string tabela) {
            DataTable dados = new DataTable();

            // Abre a conexão com o banco de dados
            await _Metodos.AbrirConexao();

            // Cria a consulta para obter os dados da tabela
            string consulta = $"SELECT * FROM `{tabela.Replace("`", "``")}`";

            // Cria o adaptador de dados
            adapter = new MySqlDataAdapter(consulta, _Metodos.mySqlConnection);

            // Preenche a DataTable com os dados da tabela
            adapter.Fill(dados);

            return dados;
        }
        private void Fechar_Click(object sender, RoutedEventArgs e) => this.Close();
        private void MinimizeButton_Click(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;
        private void MaximizeButton_Click(object sender, RoutedEventArgs e) {
            if (WindowState == WindowState.Maximized)
                WindowState = WindowState.Normal;
            else
                WindowState = WindowState.Maximized;
        }
        private void MoveButton_PreviewMouseDown(object sender, MouseButtonEventArgs e) => _Metodos.MoverJanela(e, this);
    }
}
