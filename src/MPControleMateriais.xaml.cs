/*
 * Lets the user pick an occupancy division and lists that division's material control rules; a
 * helper also finds Revit family instances by name. On load, CB_Divisao is filled with the
 * divisions whose group belongs to the user's state, taken from _Metodos.UsuarioEstado. The
 * validate button sends the selected division id to a CMAR query and shows the result in
 * dataGridView8. Both queries use the shared _Metodos connection, and AbrirConexao is awaited
 * before each one runs.
 */
using Autodesk.Revit.DB;
using MySql.Data.MySqlClient;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System;

namespace LORVARA
{
    public partial class MPControleMateriais : Page
    {
        public MPControleMateriais()
        {
            InitializeComponent();
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The back button is shown only when _Metodos.VoltarPagMedida is set, as on the other
            // measure pages.
            if (_Metodos.VoltarPagMedida) B_Voltar.Visibility = Visibility.Visible; else B_Voltar.Visibility = Visibility.Hidden;
            try
            {
                // The join keeps only divisions whose group's estado matches the user's state.
                string query = "SELECT * FROM DivisaoOcupacao DO, GrupoOcupacao GO WHERE GO.grupo_ocupacao_id = DO.grupo_ocupacao_id AND GO.estado = @estado ";
                MySqlCommand cmd = new(query, _Metodos.mySqlConnection);
                cmd.Parameters.AddWithValue("@estado", _Metodos.UsuarioEstado);
                await _Metodos.AbrirConexao();
                MySqlDataAdapter da = new(cmd);
                DataTable dt = new();
                da.Fill(dt);
                CB_Divisao.ItemsSource = dt.DefaultView;
                // Items show nome_divisao, while SelectedValue gives divisao_ocupacao_id, which
                // btn_Validar_Click sends as @DO_Id.
                CB_Divisao.DisplayMemberPath = "nome_divisao";
                CB_Divisao.SelectedValuePath = "divisao_ocupacao_id";
            }
            catch (MySqlException err)
            { MessageBox.Show("Erro Page_Loaded!\n" + err.Message); }
        }

        //Controle de voltar
        private void B_Voltar_Click(object sender, RoutedEventArgs e)
        {
            _Metodos.Crud = "Retorno";
            NavigationService.Navigate(_Metodos.AbrirPagina(new Classificador()));
        }

        private async void btn_Validar_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // The aliases become the grid's column headers for the floor, partition, ceiling
                // and facade rules.
                string query = "SELECT piso AS 'Piso', parede_divisoria AS 'ParedeDivisória', teto_forro AS 'TetoForro', fachada AS 'Fachada', notas_especificas AS 'Notas Específicas' " +
                    "FROM CMAR C WHERE C.divisao_ocupacao_id = @DO_Id ";
                MySqlCommand cmd = new(query, _Metodos.mySqlConnection);
                cmd.Parameters.AddWithValue("@DO_Id", CB_Divisao.SelectedValue);
                await _Metodos.AbrirConexao();
                using var reader = await cmd.ExecuteReaderAsync();
                // With no rows the grid is emptied, so it never shows another division's results.
                if(reader is MySqlDataReader mysqlReader && mysqlReader.HasRows)
                {
                    DataTable dt = new();
                    dt.Load(reader);
                    dataGridView8.ItemsSource = dt.DefaultView;
                    reader.Close();
                    mysqlReader.Close();
                }
                else dataGridView8.ItemsSource = null;
                // "Concluído!" appears whether or not any rows were found.
                await _Metodos.MostrarMensagem(L_MensagemAviso, "Concluído!");
            }
            catch (MySqlException ex)
            { MessageBox.Show(ex.Message); }
            catch (Exception ex)
            { await _Metodos.MostrarMensagem(L_MensagemAviso, ex.Message); }
        }

        /// <summary>
        /// Returns every FamilyInstance in the active Revit document whose Name equals the
        /// argument, and an empty sequence if none match. Because Where is deferred, the collector
        /// is only enumerated when the caller iterates the result.
        /// </summary>
        private IEnumerable<Element> SelectFamilyInstance(string FamilyInstance)
        {
            var categoryFilter = new ElementClassFilter(typeof(FamilyInstance));
            var collector = new FilteredElementCollector(_Metodos.RevitDB_Document);
            collector.WherePasses(categoryFilter);
            var elements = collector.Where(element => element.Name == FamilyInstance);
            return elements;
        }
    }
}
