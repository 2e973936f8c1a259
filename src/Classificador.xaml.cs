/*
 * Classifies a building for fire protection, shows the protective measures that apply, and saves
 * the form as a row in the Job table. When the page loads, _Metodos.Crud selects the mode:
 * "Adicionar" starts an empty form, while "Editar" and "Retorno" reload the Job with id
 * _Metodos.ProjetoId. A classification first runs carregarDataGrid, which reads the group,
 * division, fire load, height type and risk from the database. medidasProtecao then runs formula
 * strings from regras_grupo and regras_grupo_item as Roslyn C# scripts through ExecutarScript, and
 * fills ListBox1 with measures, specific notes and general notes. The fields DivisaoProjeto,
 * CargaIncCalc, IdRG, ListaClassificacao and ListaAltura carry results between these steps and
 * into the text report.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using MySql.Data.MySqlClient;
using System.Data;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting.Hosting;
using System.Text.RegularExpressions;
using System;
using System.Text;
using System.Linq;
using System.Threading.Tasks;

namespace LORVARA
{
    /// <summary>
    /// Interação lógica para Classificador.xaml
    /// </summary>
    public partial class Classificador : Page
    {
        // PEGAR DIVISÃO DA CLASSIFICAÇÃO QUE O USUÁRIO USOU (INTERNO)
        private string DivisaoProjeto = string.Empty; // DIVISÃO QUE SERÁ APLICADA PARA CLASSIFICAÇÃO (INTERNO)

        // CRIAR E PEGAR ENDEREÇO DO RELATÓRIO (CLASSIFICAÇÃO) (INTERNO)
        private string EndSalvarRel = @"C:\Users\Public\Relatorio.txt"; // ENDEREÇO PARA SALVAR O RELATÓRIO

        // GUARDAR A CARGA DE INCÊNDIO (INTERNO)
        private string? CargaIncCalc;

        // GUARDAR A LISTA DE CLASSIFICAÇÃO (INTERNO)
        private string? ListaClassificacao;

        // GUARDAR O TIPO DE ALTURA (INTERNO)
        private string? ListaAltura;

        // GUARDAR O ID ATUAL DO ITEM DO GRUPO OCUPACIONAL (INTERNO)
        private int IdRG;

        // INSTANCIA DA CLASSE DataTable (INTERNO)
        private DataTable dataTable = new DataTable();

        /// <summary>
        /// InitializeComponent creates the controls declared in the XAML. No database data is read
        /// here; that happens in Page_Loaded.
        /// </summary>
        public Classificador()
        {
            InitializeComponent();
        }

        // CARREGAR OS COMBOBOX 'estado', .... (INTERNO)
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Crud chooses the mode. "Adicionar" fills defaults and today's date in all three
            // pickers, "Retorno" and "Editar" reload the saved Job, and any other value throws.
            if (_Metodos.Crud == "Adicionar")
            {
                // Awaited before the defaults below, so the combo boxes already hold their rows
                // when CB_Objetivo's text is set.
                await carregarComboBox();

                // CARREGAR ESTADO DO USUÁRIO (INTERNO)
                L_Estado.Content = _Metodos.UsuarioEstado;

                // INICIAR COM OS PROJETOS
                CB_Objetivo.Text = "Projetar";

                // INICIAR COM A DATA DO DIA ATUAL NOS CAMPOS
                dateTimePicker1.Text = System.DateTime.Now.ToString();
                dateTimePicker2.Text = System.DateTime.Now.ToString();
                dateTimePicker3.Text = System.DateTime.Now.ToString();
            }
            else if (_Metodos.Crud == "Retorno" || _Metodos.Crud == "Editar")
            {
                // The combos are loaded before the Job row is read, so the stored objetivo_id can
                // select an entry that already exists in CB_Objetivo.
                await carregarComboBox();

                    // CONSTRUÇÃO DA SQL E PARAMETRIZAÇÃO PARA O ESTADO
                    string query = "Select * from Job where Job_id = @Id ";

                // CONSTRUÇÃO DOS PARÂMETROS
                var parameters = new (string, object)[]
                {
                        ("@Id", _Metodos.ProjetoId)
                };

                // EXECUÇÃO DA CONSULTA PARA OBTER O 'estado'
                try
                {
                    // The result is indexed by row and then by column name. Job_id selects a
                    // single Job, so only the first row is read.
                    var result = await _Metodos.ExecuteQueryAsync(query, parameters);

                    if (result.Count > 0)
                    {
                        var firstResult = result[0];
                        L_Estado.Content = firstResult["estado"]?.ToString();
                        cargaIncCalc.Text = firstResult["carga_incendio_calculada"]?.ToString();
                        // SelectedValue is used instead of Text because the row stores the
                        // objective's id, not its display name.
                        CB_Objetivo.SelectedValue = firstResult["objetivo_id"];

                        textBox22.Text = firstResult["nome_job"]?.ToString();
                        dateTimePicker1.Text = firstResult["data_inicio"]?.ToString();
                        dateTimePicker2.Text = firstResult["data_conclusao"]?.ToString();
                        dateTimePicker3.Text = firstResult["data_edificacao"]?.ToString();
                        tv_extensao.Text = firstResult["comprimento_m"]?.ToString();
                        tv_altura.Text = firstResult["altura_m"]?.ToString();
                        tv_area.Text = firstResult["area_m2"]?.ToString();
                        tv_volumeM3.Text = firstResult["volume_m3"]?.ToString();
                        tv_volumeKG.Text = firstResult["volume_kg"]?.ToString();
                        // The stored occupation text goes back into CB_classificacao, and
                        // carregarListBox below classifies from this text.
                        CB_classificacao.Text = firstResult["ocupacao"]?.ToString();

                        // The saved area also becomes the existing area, so Somar adds any newly
                        // typed area on top of it.
                        TB_AdicionarAreaExistente.Text = firstResult["area_m2"]?.ToString();
                    }
                    else
                    {
                        // When no row matches, the fields keep their defaults and the code still
                        // goes on to carregarListBox.
                        await _Metodos.MostrarMensagem(L_MensagemAviso, "Credenciais inválidas.");
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and not rethrown, so loading continues with whatever
                    // fields were already filled.
                    _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{query}");
                }

                // Reruns the full classification for the loaded Job so ListBox1 shows its measures
                // again. carregarListBox is async void and is started without awaiting, so the
                // Focus call below runs once it reaches its first await.
                carregarListBox();

                ListBox1.Focus();
            }
            else
            {
                // Thrown from the async void handler when Crud holds any value other than the
                // three modes above.
                throw new Exception($"Operação inválida: {_Metodos.Crud}");
            }
        }

        // ADICIONAR OPÇÕES NOS COMBOXES (INTERNO)
        private async Task carregarComboBox()
        {
            // CRIAR QUERIES PARA A CONSULTA SQL
            string queryEstado = $"SELECT estado FROM regras_grupo GROUP BY estado";

            // CRIAR QUERY PARA O COMBOBOX 'CB_Objetivo'
            string queryObjetivo = $"SELECT * FROM Objetivo WHERE objetivo_ativo = 1";

            // CRIAR QUERY PARA O COMBOBOX 'CB_classificacao'
            string queryCargaIncendio = $"SELECT carga_incendio_id, descricao_exemplo FROM CargaIncendio WHERE descricao_exemplo LIKE @descricao";

            // The occupation query's parameter is UsuarioEstado + "%" + typed text + "%". With
            // state "SP" and an empty box this gives "SP%%", which matches every descricao_exemplo
            // that starts with SP. The loaded table is then kept in dataTable, so UpdateComboBox
            // filters it in memory without running another query. Only MySqlException is caught
            // here; any other exception reaches the caller.
            try
            {
                // CARREGA O COMBOBOX 'CB_Objetivo'
                await _Metodos.CarregarDadosConsulta<ComboBox>(queryObjetivo, CB_Objetivo, "objetivo", "objetivo_id");
                // CARREGA O COMBOBOX 'CB_classificacao'
                await _Metodos.CarregarDadosConsulta<ComboBox>(queryCargaIncendio, CB_classificacao, "descricao_exemplo", "carga_incendio_id", ("@descricao", _Metodos.UsuarioEstado + "%" + CB_classificacao.Text + "%"));
                // GUARDA A TABELA CARREGADA PARA A PESQUISA SELETIVA (UpdateComboBox)
                dataTable = ((DataView)CB_classificacao.ItemsSource).Table;
            }
            catch (MySqlException err)
            {
                // The message includes all three query texts and the driver's error message.
                MessageBox.Show($"Erro!\n\n{queryEstado}\n\n{queryObjetivo}\n\n{queryCargaIncendio}\n\n{err.Message}");
            }
        }

        // PESQUISA SELETIVA CB_Classificacao (BUSCA INTELIGENTE) (INTERNO)
        private void UpdateComboBox()
        {
            // Reads the text as it stands after the key was released. Every KeyUp filters the same
            // in-memory table again.
            string TextoDigitado = CB_classificacao.Text;

            // The typed text goes inside a quoted RowFilter literal, so its quotes are doubled.
            // dataTable is the table carregarComboBox loaded.
            dataTable.DefaultView.RowFilter = "descricao_exemplo like '%" + TextoDigitado.Replace("'", "''") + "%'";

            // Rebinding to the filtered DefaultView shows only matching rows. For example, typing
            // "loja" keeps only the rows whose descricao_exemplo contains "loja"; an empty box
            // matches every row.
            CB_classificacao.ItemsSource = dataTable.DefaultView;
        }
        /// <summary>
        /// KeyUp fires after the key has changed the text, so the filter sees the newly typed
        /// character.
        /// </summary>
        private void comboBox_KeyUp(object sender, KeyEventArgs e)
        {
            UpdateComboBox();
        }

        // CARREGA UMA DATAGRID COM DADOS DO USUÁRIO (INTERNO)
        private async Task carregarDataGrid()
        {
            // CONSTRUÇÃO DA SQL E PARAMETRIZAÇÃO PARA A DATAGRIDVIEW
            string query1 = "SELECT GO.nome_grupo, GO.Descricao_grupo, DO.nome_divisao, CI.valor_carga_incendio, DO.divisao_ocupacao_id FROM GrupoOcupacao AS GO, DivisaoOcupacao AS DO, CargaIncendio AS CI WHERE GO.grupo_ocupacao_id = DO.grupo_ocupacao_id AND DO.divisao_ocupacao_id = CI.divisao_ocupacao_id AND CI.carga_incendio_id  = @Id ";

            // CONSTRUÇÃO DOS PARÂMETROS
            var parameters1 = new (string, object)[]
            {
                ("@Id", CB_classificacao.SelectedValue)
            };

            // Looks up the selected fire-load row (carga_incendio_id from
            // CB_classificacao.SelectedValue) joined to its division and group. The values read
            // here feed later steps: CargaIncCalc drives the risk query below and the cargaIncCalc
            // box, DivisaoProjeto drives medidasProtecao, and ListaClassificacao goes into the
            // report.
            try
            {
                var result = await _Metodos.ExecuteQueryAsync(query1, parameters1);

                if (result.Count > 0)
                {
                    var firstResult = result[0];

                    L_Grupo.Content = firstResult["nome_grupo"]?.ToString();
                    L_Ocupacao.Content = firstResult["Descricao_grupo"]?.ToString();
                    // DivisaoProjeto keeps the division name as stored. carregarListBox later
                    // strips hyphens from it, so "A-2" becomes "A2".
                    DivisaoProjeto = firstResult["nome_divisao"]?.ToString();
                    CargaIncCalc = firstResult["valor_carga_incendio"]?.ToString();
                    // The division id is kept on _Metodos rather than on this page.
                    _Metodos.DivisaoId = firstResult["divisao_ocupacao_id"]?.ToString();

                    L_Divisao.Content = DivisaoProjeto;
                    L_CargaInc.Content = CargaIncCalc;

                    // Starts with a line break so the block appears under the "Classificação:"
                    // line of the report template.
                    ListaClassificacao = $"\r\nGrupo: {firstResult["nome_grupo"]}\r\nOcupação: {firstResult["Descricao_grupo"]}\r\nDivisão: {firstResult["nome_divisao"]}\r\nCarga de Incêndio: {firstResult["valor_carga_incendio"]} MJ/m²";
                }
                else
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Credenciais inválidas.");
                }
            }
            catch (Exception ex)
            {
                // If this query fails or finds no row, the fields keep their previous values, and
                // the height and risk queries below still run.
                _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{query1}");
            }

            // CONSTRUÇÃO DA SQL E PARAMETRIZAÇÃO PARA A DATAGRIDVIEW: MIN, MAX, ALTURA E TIPO
            string query2 = "SELECT A.Tipo, A.Denominacao FROM Altura AS A WHERE A.Minimo <= @Altura AND A.Maximo >= @Altura AND estado = @estado";

            // CONSTRUÇÃO DOS PARÂMETROS
            var parameters2 = new (string, object)[]
            {
                ("@Altura", tv_altura.Text),
                ("@estado", _Metodos.UsuarioEstado),
            };

            // Picks the height band whose inclusive Minimo..Maximo range contains the typed height
            // for the user's state. A height of 12 matches both a band of 6 to 12 and a band that
            // starts at 12; only the first row returned is used.
            try
            {
                var result = await _Metodos.ExecuteQueryAsync(query2, parameters2);

                if (result.Count > 0)
                {
                    var firstResult = result[0];
                    L_AlturaTipo.Content = firstResult["Tipo"]?.ToString();
                    L_AlturaDenominacao.Content = firstResult["Denominacao"]?.ToString();

                    // Starts with a line break because the report template places it right after
                    // "Altura: {5} m".
                    ListaAltura = $"\r\nTipo: {firstResult["Tipo"]}\r\nDenominação: {firstResult["Denominacao"]}";
                }
                else
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Credenciais inválidas.");
                }
            }
            catch (Exception ex)
            {
                _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{query2}");
            }

            // CONSTRUÇÃO DA SQL E PARAMETRIZAÇÃO PARA O RISCO: MIN, MAX E CARGA DE INCÊNDIO
            string query3 = $"SELECT potencial FROM Risco WHERE minimo <= @CargaIncCalc AND maximo >= @CargaIncCalc AND estado = @estado ";

            // CONSTRUÇÃO DOS PARÂMETROS
            var parameters3 = new (string, object)[]
            {
                ("@CargaIncCalc", CargaIncCalc),
                ("@estado", _Metodos.UsuarioEstado)
            };

            // Uses the CargaIncCalc set by the first query. If that query found nothing, the value
            // is the one from an earlier run, or null.
            try
            {
                var result = await _Metodos.ExecuteQueryAsync(query3, parameters3);

                if (result.Count > 0)
                {
                    var firstResult = result[0];
                    RiscoEdificacao.Content = firstResult["potencial"]?.ToString();
                    // The risk level is also stored on _Metodos, next to the label text.
                    _Metodos.RiscoDefinido = firstResult["potencial"]?.ToString();
                }
                else
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Credenciais inválidas.");
                }
            }
            catch (Exception ex)
            {
                _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{query3}");
            }
        }

        // CARREGAR LIST BOX COM MEDIDAS DE PROTEÇÃO, NOTAS ESPECÍFICAS E NOTAS GERAIS (INTERNO)
        private async void carregarListBox()
        {
            // Clearing first makes each run replace the list; medidasProtecao only appends to it.
            ListBox1.Items.Clear();

            try
            {
                // Any text shorter than two characters stops here, before validation or any query
                // runs.
                if (CB_classificacao.Text.Length < 2 || CB_classificacao.Text == "" || CB_classificacao.Text == null)
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Campo ocupação vazio!");
                    CB_classificacao.Focus();
                    return;
                }

                // VALIDAR CAMPOS: OBJETIVO, INICIO, CONCLUSÃO, EDIFICAÇÃO
                string[] camposParaValidar = { "Ocupação", "Estado", "Objetivo", "data_inicio", "data_conclusao", "data_edificacao" };
                // "Estado" has no branch in Validar and is ignored.
                foreach (string campo in camposParaValidar)
                {
                    // Validar shows its own message and moves focus, so the first failing field
                    // ends the run.
                    if (!await Validar(campo)) return;
                }

                // Must finish before the parsing below, because medidasProtecao receives the
                // DivisaoProjeto value that this call sets.
                await carregarDataGrid();

                // PEGAR DADOS DO USUÁRIO DO XAML
                double areaUsuario = double.Parse(tv_area.Text);
                // The parses above and below use the current culture. Empty or non-numeric text
                // throws FormatException, which the catch below shows in the warning label.
                double alturaUsuario = double.Parse(tv_altura.Text);
                double volumeM3Usuario = double.Parse(tv_volumeM3.Text);
                double extensaoUsuario = double.Parse(tv_extensao.Text);
                string recipienteUsuario = tv_recipiente.Text;
                double volumeKGUsuario = double.Parse(tv_volumeKG.Text);
                string estadoUsuario = _Metodos.UsuarioEstado;
                // The four count boxes must hold whole numbers; "2.5" or an empty box throws.
                int pavimentoUsuario = int.Parse(TB_QTDpavimento.Text);
                int subsoloUsuario = int.Parse(TB_QTDsubsolo.Text);
                int edificacaoUsuario = int.Parse(TB_QTDedificacao.Text);
                int loteUsuario = int.Parse(TB_QTDlote.Text);

                // CHAMAR FUNÇÃO PARA PEGAR MEDIDAS E APLICAR PELO RG
                medidasProtecao(
                    areaUsuario, alturaUsuario, DivisaoProjeto.Replace("-", ""), volumeM3Usuario, extensaoUsuario, recipienteUsuario, volumeKGUsuario, estadoUsuario, pavimentoUsuario, subsoloUsuario, edificacaoUsuario, loteUsuario);
            }
            catch (Exception ex)
            {
                // Database errors open a message box; every other error, including parse failures,
                // goes to the page's warning label.
                if (ex is MySqlException)
                {
                    MessageBox.Show($"Erro na classificação!\n{ex.Message}");
                }
                else
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, ex.Message);
                }
            }
        }

        // VALIDAR OS CAMPOS DIGITADOS (INTERNO)
        public async Task<bool> Validar(string validar)
        {
            // CAMPO DE OCUPAÇÃO
            if (validar == "Ocupação")
            {
                // This branch only rejects blank text. The two-character minimum is enforced by
                // the callers before they call Validar.
                if (string.IsNullOrWhiteSpace(CB_classificacao.Text) || CB_classificacao.Text == "" || CB_classificacao.Text == null)
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Campo ocupação vazio!");
                    CB_classificacao.Focus();
                    return false;
                }
            }
            // CAMPO DO OBJETIVO
            else if (validar == "Objetivo")
            {
                // Checks the combo's text, not its SelectedValue, even though the save methods
                // read SelectedValue.
                if (string.IsNullOrWhiteSpace(CB_Objetivo.Text))
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Selecione o objetivo!");
                    CB_Objetivo.Focus();
                    return false;
                }
            }
            // CAMPO DATA INICIO
            else if (validar == "data_inicio")
            {
                // The date checks look only at the picker's text. InserirJob and AtualizarJob
                // later read SelectedDate instead.
                if (string.IsNullOrWhiteSpace(dateTimePicker1.Text))
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Defina a data!");
                    dateTimePicker1.Focus();
                    return false;
                }
            }
            // CAMPO DATA CONCLUSÃO
            else if (validar == "data_conclusao")
            {
                if (string.IsNullOrWhiteSpace(dateTimePicker2.Text))
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Defina a data!");
                    dateTimePicker2.Focus();
                    return false;
                }
            }
            // CAMPO DATA EDIFICAÇÃO
            else if (validar == "data_edificacao")
            {
                if (string.IsNullOrWhiteSpace(dateTimePicker3.Text))
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Defina a data!");
                    dateTimePicker3.Focus();
                    return false;
                }
            }
            // Any name that matches no branch, and any field that passed its check, returns true.
            return true;
        }

        // FUNÇÃO QUE ACTIONA A AÇÃO E SOMA OS VALORES DIGITADOS (INTERNO)
        private void Somar(object sender, KeyEventArgs e)
        {
            // TryParse leaves 0 when parsing fails, so a blank or non-numeric box counts as zero.
            // For example, 120 plus "abc" gives 120.
            double.TryParse(TB_AdicionarAreaExistente.Text, out double adicionarAreaExistente);
            double.TryParse(TB_AdicionarAreaNova.Text, out double adicionarAreaNova);

            // Written with the current culture, which matches the double.Parse calls that later
            // read tv_area.
            tv_area.Text = (adicionarAreaExistente + adicionarAreaNova).ToString();
        }

        // BOTÃO PARA CLASSIFICAR (INTERNO)
        private async void B_Classficacao_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This button classifies only the header data (group, height, risk); the measure
                // list is built by B_Procurar and carregarListBox.
                if (CB_classificacao.Text.Length < 2 || CB_classificacao.Text == "" || CB_classificacao.Text == null)
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Campo ocupação vazio!");
                    CB_classificacao.Focus();
                    return;
                }

                await carregarDataGrid();

                // The save methods read the fire load from this text box, not from the field, so
                // it has to be copied here.
                cargaIncCalc.Text = CargaIncCalc;

                // Splits the occupation text at " - " and wraps every piece at 70 characters for
                // display.
                TB_FormatarString.Text = FormatarString(CB_classificacao.Text, 70);
            }
            catch (MySqlException err)
            {
                // Only database errors are caught here; other exceptions leave the async void
                // handler.
                MessageBox.Show($"Erro ao fazer a classificação!\n{err.Message}");
            }
        }

        // BOTÃO PARA LIMPAR CB_CLASSIFICAÇÃO (INTERNO)
        private void B_LimparAC_Click(object sender, RoutedEventArgs e)
        {
            // Only the text is cleared; the combo's filtered view stays as it is until the next
            // KeyUp.
            CB_classificacao.Text = "";
        }

        // FORMATA A MENSAGEM COM INDENTAÇÃO (INTERNO)
        private static string FormatarString(string input, int numCaracteres)
        {
            // Each " - " becomes a line break. For example, "Escritório - Loja" becomes two lines,
            // and only a piece longer than numCaracteres is wrapped further.
            string output = input.Replace(" - ", "\n");
            string[] lines = output.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Length > numCaracteres)
                {
                    // Wrapping is done per piece, so a short piece is never joined with its
                    // neighbour.
                    lines[i] = DividirLinha(lines[i], numCaracteres);
                }
            }
            // The pieces are joined with "\n", while DividirLinha's inner breaks use
            // Environment.NewLine.
            return string.Join("\n", lines);
        }

        // DIVIDIR MENSAGEM EM VÁRIAS LINHAS (INTERNO)
        private static string DividirLinha(string linha, int numCaracteres)
        {
            // Greedy wrap: each pass cuts at the last space within the first numCaracteres
            // characters. With a width of 10, "abcd efghij klm" becomes "abcd" and then "efghij
            // klm", which is exactly 10 characters, so the loop stops.
            StringBuilder sb = new StringBuilder();
            while (linha.Length > numCaracteres)
            {
                // LastIndexOf searches backwards from index numCaracteres, so a space sitting
                // exactly at the width still counts as a break point.
                int i = linha.LastIndexOf(' ', numCaracteres);
                // A word longer than the width is cut hard at numCaracteres characters.
                if (i == -1) i = numCaracteres; // Força a quebra se não houver espaço
                sb.AppendLine(linha.Substring(0, i));
                // TrimStart removes the space left at the start of the remainder, so the next line
                // doesn't begin with it.
                linha = linha.Substring(i).TrimStart();
            }
            sb.Append(linha);
            return sb.ToString();
        }

        // BOTÃO PARA A CLASSIFICAÇÃO (INTERNO)
        private void B_Procurar_Click(object sender, RoutedEventArgs e)
        {
            // Runs the full classification and rebuilds ListBox1.
            carregarListBox();
        }

        // ADICIONAR TEXTOS (INTERNO)
        private static void AddText(FileStream fs, string value)
        {
            // GetBytes returns only the encoded text. The true flag affects GetPreamble, which is
            // never written, so the file holds UTF-8 without a byte order mark. Each call writes
            // at the stream's current position.
            byte[] info = new UTF8Encoding(true).GetBytes(value);
            fs.Write(info, 0, info.Length);
        }

        // BOTÃO PARA SALVAR O JOB (INTERNO)
        private async void B_AdicionarSalvar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same two-character guard as the other actions, before the common field
                // validation.
                if (CB_classificacao.Text.Length < 2 || CB_classificacao.Text == "" || CB_classificacao.Text == null)
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Campo ocupação vazio!");
                    CB_classificacao.Focus();
                    return;
                }

                // VALIDAR CAMPOS: OCUPAÇÃO, ESTADO, OBJETIVO, INICIO, CONCLUSÃO, EDIFICAÇÃO
                string[] camposParaValidar = { "Ocupação", "Estado", "Objetivo", "data_inicio", "data_conclusao", "data_edificacao" };
                foreach (string campo in camposParaValidar)
                {
                    if (!await Validar(campo)) return;
                }

                // Retorno é o Job salvo, recarregado ao voltar de uma página de medidas.
                string operacao = _Metodos.Crud == "Adicionar" ? "criado" : "atualizado";
                // The success text is computed before saving, because InserirJob changes Crud to
                // "Editar". "Retorno" updates the same way "Editar" does.
                if (_Metodos.Crud == "Adicionar") await InserirJob();
                else if (_Metodos.Crud == "Editar" || _Metodos.Crud == "Retorno") await AtualizarJob();
                else throw new Exception($"Operação inválida: {_Metodos.Crud}");

                // Both messages are awaited, so the second appears only after MostrarMensagem
                // returns for the first.
                await _Metodos.MostrarMensagem(L_MensagemAviso, $"Job {operacao} com sucesso!");

                await _Metodos.MostrarMensagem(L_MensagemAviso, "Job salvo!");
            }
            catch (Exception ex)
            {
                if (ex is MySqlException)
                    MessageBox.Show($"Erro ao incluir o JOB!\n{ex.Message}");
                else
                    await _Metodos.MostrarMensagem(L_MensagemAviso, ex.Message);
            }
        }

        // BOTÃO PARA VOLTAR PARA (USUARIO > JOBS) (INTERNO)
        private void B_Voltar_Click(object sender, RoutedEventArgs e)
        {
            // Leaves the page for the user's project list without saving.
            this.NavigationService.Navigate(_Metodos.AbrirPagina(new UsuarioProjetos()));
        }

        //MÉTODO PARA INSERIR UM PROJETO (INTERNO), TABELA JOB
        private async Task InserirJob()
        {
            // tempoJob starts at 0 on insert; AtualizarJob never changes it.
            string query = "INSERT INTO Job (estado, carga_incendio_calculada, objetivo_id, usuario_id, nome_job, data_inicio, data_conclusao, data_edificacao, comprimento_m, altura_m, area_m2, volume_m3, volume_kg, ocupacao, tempoJob) VALUES (@estado, @carga_incendio_calculada, @objetivo_id, @usuario_id, @nome_job, @data_inicio, @data_conclusao, @data_edificacao, @comprimento_m, @altura_m, @area_m2, @volume_m3, @volume_kg, @ocupacao, 0)";

            // The connection is opened before the command runs on the shared
            // _Metodos.mySqlConnection.
            await _Metodos.AbrirConexao();

            MySqlCommand cmd = new MySqlCommand(query, _Metodos.mySqlConnection);

            cmd.Parameters.AddWithValue("@estado", _Metodos.UsuarioEstado);
            // The cargaIncCalc box must hold a number in the current culture; an empty box throws
            // FormatException, which B_AdicionarSalvar_Click shows in the label.
            cmd.Parameters.AddWithValue("@carga_incendio_calculada", double.Parse(cargaIncCalc.Text));
            cmd.Parameters.AddWithValue("@objetivo_id", CB_Objetivo.SelectedValue);
            cmd.Parameters.AddWithValue("@usuario_id", _Metodos.UsuarioId);
            cmd.Parameters.AddWithValue("@nome_job", textBox22.Text);
            // A picker with no selected date makes .Value throw InvalidOperationException, even
            // though its text passed Validar. The caller reports it in the warning label.
            cmd.Parameters.AddWithValue("@data_inicio", dateTimePicker1.SelectedDate!.Value);
            cmd.Parameters.AddWithValue("@data_conclusao", dateTimePicker2.SelectedDate!.Value);
            cmd.Parameters.AddWithValue("@data_edificacao", dateTimePicker3.SelectedDate!.Value);
            cmd.Parameters.AddWithValue("@comprimento_m", double.Parse(tv_extensao.Text));
            cmd.Parameters.AddWithValue("@altura_m", double.Parse(tv_altura.Text));
            cmd.Parameters.AddWithValue("@area_m2", double.Parse(tv_area.Text));
            cmd.Parameters.AddWithValue("@volume_m3", double.Parse(tv_volumeM3.Text));
            cmd.Parameters.AddWithValue("@volume_kg", double.Parse(tv_volumeKG.Text));
            cmd.Parameters.AddWithValue("@ocupacao", CB_classificacao.Text);

            // The insert runs synchronously, and LastInsertedId below comes from this command.
            cmd.ExecuteNonQuery();

            // O Job criado passa a ser o aberto: um novo Salvar o atualiza.
            _Metodos.ProjetoId = (int)cmd.LastInsertedId;
            _Metodos.Crud = "Editar";
        }

        //MÉTODO PARA ATUALIZAR UM PROJETO (INTERNO), TABELA JOB
        private async Task AtualizarJob()
        {
            // Overwrites every form column of the Job with id ProjetoId, leaving tempoJob as it
            // is.
            string query = "UPDATE Job SET estado=@estado, carga_incendio_calculada=@carga_incendio_calculada, objetivo_id=@objetivo_id, usuario_id=@usuario_id, nome_job=@nome_job, data_inicio=@data_inicio, data_conclusao=@data_conclusao, data_edificacao=@data_edificacao, comprimento_m=@comprimento_m, altura_m=@altura_m, area_m2=@area_m2, volume_m3=@volume_m3, volume_kg=@volume_kg, ocupacao=@ocupacao WHERE Job_id = @Job_id";

            await _Metodos.AbrirConexao();

            MySqlCommand cmd = new MySqlCommand(query, _Metodos.mySqlConnection);

            // Parameters are matched by name, so the order they are added in does not matter.
            cmd.Parameters.AddWithValue("@Job_id", _Metodos.ProjetoId);
            cmd.Parameters.AddWithValue("@estado", _Metodos.UsuarioEstado);
            cmd.Parameters.AddWithValue("@carga_incendio_calculada", double.Parse(cargaIncCalc.Text));
            cmd.Parameters.AddWithValue("@objetivo_id", CB_Objetivo.SelectedValue);
            cmd.Parameters.AddWithValue("@usuario_id", _Metodos.UsuarioId);
            cmd.Parameters.AddWithValue("@nome_job", textBox22.Text);
            cmd.Parameters.AddWithValue("@data_inicio", dateTimePicker1.SelectedDate!.Value);
            cmd.Parameters.AddWithValue("@data_conclusao", dateTimePicker2.SelectedDate!.Value);
            cmd.Parameters.AddWithValue("@data_edificacao", dateTimePicker3.SelectedDate!.Value);
            cmd.Parameters.AddWithValue("@comprimento_m", double.Parse(tv_extensao.Text));
            cmd.Parameters.AddWithValue("@altura_m", double.Parse(tv_altura.Text));
            cmd.Parameters.AddWithValue("@area_m2", double.Parse(tv_area.Text));
            cmd.Parameters.AddWithValue("@volume_m3", double.Parse(tv_volumeM3.Text));
            cmd.Parameters.AddWithValue("@volume_kg", double.Parse(tv_volumeKG.Text));
            cmd.Parameters.AddWithValue("@ocupacao", CB_classificacao.Text);

            cmd.ExecuteNonQuery();
        }

        // IMPRIMIR TUDO QUE FOI PEGO DA CLASSIFICAÇÃO (INTERNO)
        private async void B_ClassficacaoImprimir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CB_classificacao.Text.Length < 2 || CB_classificacao.Text == "" || CB_classificacao.Text == null)
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Campo ocupação vazio!");
                    CB_classificacao.Focus();
                    return;
                }

                string[] camposParaValidar = { "Ocupação", "Estado", "Objetivo", "data_inicio", "data_conclusao", "data_edificacao" };
                foreach (string campo in camposParaValidar)
                {
                    if (!await Validar(campo)) return;
                }

                // The report at the fixed public path is replaced on every print.
                if (File.Exists(EndSalvarRel)) File.Delete(EndSalvarRel);

                using (FileStream fs = File.Create(EndSalvarRel))
                {
                    // CONSTRUIR O CONTEÚDO DO LISTBOX DE FORMA OTIMIZADA
                    StringBuilder conteudoListBox = new StringBuilder();
                    // Every ListBox1 item, headers included, becomes its own line in the report.
                    foreach (var item in ListBox1.Items)
                    {
                        conteudoListBox.AppendLine(item.ToString());
                    }

                    // FORMATAR O CONTEÚDO
                    string modeloString = "Job: {0}\r\nData de construção: {1}\r\nEstado: {2}\r\n\r\nClassificação: {3}{4}\r\n\r\nAltura: {5} m{6}\r\nÁrea: {7} m²\r\n\r\n{8}";
                    // Placeholders {4} and {6} take ListaClassificacao and ListaAltura. Before any
                    // classification they are null, and string.Format writes null arguments as
                    // empty text.
                    string resultadoString = string.Format(modeloString, textBox22.Text, dateTimePicker1.Text, _Metodos.UsuarioEstado, CB_classificacao.Text, ListaClassificacao, tv_altura.Text, ListaAltura, tv_area.Text, conteudoListBox.ToString());

                    // The using block closes the file before it is opened below, so the viewer
                    // sees the complete text.
                    AddText(fs, resultadoString);
                }

                // UseShellExecute opens the .txt file with its associated Windows application, not
                // as an executable.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = EndSalvarRel,
                    UseShellExecute = true
                };

                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                if (ex is MySqlException)
                    MessageBox.Show($"Erro ao imprimir o JOB!\n{ex.Message}");
                else
                    await _Metodos.MostrarMensagem(L_MensagemAviso, ex.Message);
            }
        }

        // BOTÃO (CARREGA A PÁGINA QUE FOI SELECIONADA NA LISTBOX)
        private async void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with nothing selected is ignored.
            if (ListBox1.SelectedItem == null) return;

            var itemSelecionado = ListBox1.SelectedItem.ToString()!;

            try
            {
                // Navigation depends on substrings of the measure descriptions. Any other entry,
                // including headers, shows an error.
                if (itemSelecionado.Contains("Brigada de Incêndio"))
                {
                    // Each recognised measure calls B_VoltarAtivo and then opens its page through
                    // _Metodos.AbrirPagina.
                    _Metodos.B_VoltarAtivo();
                    this.NavigationService.Navigate(_Metodos.AbrirPagina(new MPBrigada()));
                }
                else if (itemSelecionado.Contains("Hidrantes e Mangotinhos"))
                {
                    _Metodos.B_VoltarAtivo();
                    this.NavigationService.Navigate(_Metodos.AbrirPagina(new MPHidrante()));
                }
                else if (itemSelecionado.Contains("Chuveiros Automáticos"))
                {
                    _Metodos.B_VoltarAtivo();
                    this.NavigationService.Navigate(_Metodos.AbrirPagina(new ARQInserirSprinkler()));
                }
                else if (itemSelecionado.Contains("Controle de Materiais de Acabamento"))
                {
                    _Metodos.B_VoltarAtivo();
                    this.NavigationService.Navigate(_Metodos.AbrirPagina(new MPControleMateriais()));
                }
                else
                {
                    MessageBox.Show($"Erro no item selecionado!\n{itemSelecionado}");
                }
            }
            catch (MySqlException ex)
            {
                MessageBox.Show($"Erro no duplo clique!\n{ex.Message}");
            }
            catch (Exception ex)
            {
                await _Metodos.MostrarMensagem(L_MensagemAviso, ex.Message);
            }
        }

        // PEGAR MEDIDAS DE PROTEÇÃO VIA RG (INTERNO)
        //MÉTODO PARA PEGAR AS MEDIDAS DE PROTEÇÃO BASEADO NO BANCO DE DADOS
        private async void medidasProtecao(
            double areaUsuario,
            double alturaUsuario,
            string divisaoUsuario,
            double volumeM3Usuario,
            double extensaoUsuario,
            string recipienteUsuario,
            double volumeKGUsuario,
            string estadoUsuario,
            int pavimentoUsuario,
            int subsoloUsuario,
            int edificacaoUsuario,
            int loteUsuario
            )
        {
            // PEGAR GRUPO E TRAUMAR AS STRINGS
            string grupo = Regex.Replace(divisaoUsuario, @"\d", "");

            // SELECIONAR O ID DE RECIPIENTE
            int recipienteNumero = 0;
            // grupo is the division with its digits removed, so "A2" gives "A". Each recipient
            // text from tv_recipiente maps to a number from 1 to 8, and any other text keeps 0.
            // This number is the value the formulas see as recipiente.
            if (recipienteUsuario == "Tanques ou cilindros e processos") recipienteNumero = 1;
            else if (recipienteUsuario == "Plataforma de carregamento e descarregamento") recipienteNumero = 2;
            else if (recipienteUsuario == "Produtos fracionados") recipienteNumero = 3;
            else if (recipienteUsuario == "Central de GLP") recipienteNumero = 4;
            else if (recipienteUsuario == "Depósito de recipientes transportáveis de GLP") recipienteNumero = 5;
            else if (recipienteUsuario == "Base de envasamento de GLP") recipienteNumero = 6;
            else if (recipienteUsuario == "Locais dotados de abastecimento combustível") recipienteNumero = 7;
            else if (recipienteUsuario == "Produtos acondicionados, tanques ou cilindros") recipienteNumero = 8;


            // CRIAR LISTAS E VARIÁVEIS
            List<string> FormulasRG = new List<string>();
            // The RG variables select a rule table for the state (regras_grupo), and the RGI
            // variables select one row inside that table (regras_grupo_item). N1 holds the
            // formulas that evaluated true, and N2 holds those left after narrowing by group or
            // division.
            List<string> FormulasRGCompativelN1 = new List<string>();
            List<string> FormulasRGCompativelN2 = new List<string>();
            string FormulaRG = string.Empty;
            string MedidasRG = string.Empty;
            string TabelaRG = string.Empty;

            List<string> FormulasRGI = new List<string>();
            List<string> FormulasRGICompativelN1 = new List<string>();
            List<string> FormulasRGICompativelN2 = new List<string>();
            string FormulaRGI = string.Empty;
            string MedidasRGI = string.Empty;

            // PEGAR X NÚMERO DE FORMULAS DE ESTADO
            string query1 = "SELECT formula FROM regras_grupo WHERE estado = @estadoUsuario";

            // using var disposes the reader when this try block ends. That has to happen before
            // the next command runs on the same connection, since a MySqlConnection allows only
            // one open reader at a time.
            try
            {
                var cmd = new MySqlCommand(query1, _Metodos.mySqlConnection);
                cmd.Parameters.AddWithValue("@estadoUsuario", estadoUsuario);

                await _Metodos.AbrirConexao();

                using var reader = await cmd.ExecuteReaderAsync();
                while (await reader.ReadAsync())
                {
                    var formula = reader.GetString(0);
                    FormulasRG.Add(formula);
                }
            }
            catch (MySqlException err)
            {
                MessageBox.Show($"Erro nas regras do grupo!\n{err.Message}");
            }

            // PEGAR FORMULA MAIS COMPATIVEL COM ESTADO
            foreach (string FormulaCompativel in FormulasRG)
            {
                // ExecutarScript returns the formula text unchanged when it evaluates to true, and
                // null when it is false or fails to run.
                string script = await ExecutarScript(FormulaCompativel, areaUsuario, alturaUsuario, grupo, volumeM3Usuario, extensaoUsuario, recipienteNumero, volumeKGUsuario, estadoUsuario, pavimentoUsuario, subsoloUsuario, edificacaoUsuario, loteUsuario);
                if (script != null) FormulasRGCompativelN1.Add(script);
            }
            // With several true formulas, first keep those that mention the group letters. If more
            // than one is still left, the division test below chooses among them.
            if (FormulasRGCompativelN1.Count() > 1)
            {
                foreach (string formulaCompativel in FormulasRGCompativelN1)
                {
                    if (formulaCompativel.Contains(grupo)) FormulasRGCompativelN2.Add(formulaCompativel);
                }
                if (FormulasRGCompativelN2.Count() > 1)
                {
                    foreach (string formulaCompativel in FormulasRGCompativelN2)
                    {
                        // EVITAR REDUNDÂNCIA DIVISÕES
                        int PosicaoDivisao = formulaCompativel.IndexOf(divisaoUsuario);
                        // Accepts a formula only when the division is not followed by a digit, so
                        // "A2" does not select a formula that only mentions "A21". When IndexOf
                        // returns -1, the Contains test fails and nothing is assigned. The last
                        // formula that passes wins.
                        if (PosicaoDivisao + divisaoUsuario.Length < formulaCompativel.Length)
                        {
                            char CaractereAposDivisao = formulaCompativel[PosicaoDivisao + divisaoUsuario.Length];
                            bool ehNumero = Char.IsDigit(CaractereAposDivisao);
                            if (formulaCompativel.Contains(divisaoUsuario) && !ehNumero) FormulaRG = formulaCompativel;
                        }
                    }
                }
                else
                {
                    // With one formula left, that one is chosen; with none, FormulaRG stays empty.
                    foreach (string formulaCompativel in FormulasRGCompativelN2)
                    {
                        FormulaRG = formulaCompativel;
                    }
                }
            }
            else
            {
                // With zero or one true formula, FormulaRG becomes that formula or stays empty.
                foreach (string formulaCompativel in FormulasRGCompativelN1)
                {
                    FormulaRG = formulaCompativel;
                }
            }

            // PEGAR IDRG APENAS UM NUMERO E MEDIDAS DE PROTEÇÃO (SEM REGRA COMPATÍVEL, NENHUM GRUPO)
            IdRG = 0;
            // Looks up the table by exact formula text and state. IdRG was reset to 0 just before,
            // so when no row matches, the item queries get 0 instead of the previous run's id.
            string query2 = "SELECT id, nome_grupo, medidas_grupo FROM regras_grupo WHERE formula = @formula AND estado = @estadoUsuario";

            // CONSTRUÇÃO DOS PARÂMETROS
            var parameters2 = new (string, object)[]
            {
                ("@formula", FormulaRG),
                ("@estadoUsuario", estadoUsuario),
            };

            try
            {
                var result = await _Metodos.ExecuteQueryAsync(query2, parameters2);

                if (result.Count > 0)
                {
                    var firstResult = result[0];
                    // The id is converted to an integer here and used as the key for the item,
                    // specific-note and general-note queries.
                    IdRG = Convert.ToInt32(firstResult["id"]);
                    TabelaRG = firstResult["nome_grupo"]?.ToString();
                    MedidasRG = firstResult["medidas_grupo"]?.ToString();
                }
                else
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Credenciais inválidas2.");
                }
            }
            catch (Exception ex)
            {
                _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{query2}");
            }

            // PEGAR X NÚMERO DE FORMULAS DA TABELA
            string query3 = "SELECT formula FROM regras_grupo_item WHERE id_grupo = @id_grupo";

            try
            {
                var cmd = new MySqlCommand(query3, _Metodos.mySqlConnection);
                // The id is sent as text here, while the other queries pass the integer.
                cmd.Parameters.AddWithValue("@id_grupo", IdRG.ToString());

                await _Metodos.AbrirConexao();

                using var reader = await cmd.ExecuteReaderAsync();
                while (await reader.ReadAsync())
                {
                    FormulasRGI.Add(reader.GetString(0));
                }
            }
            catch (MySqlException err)
            {
                MessageBox.Show($"Erro na fórmula!\n{err.Message}");
            }

            // VALIDAR CAÍXAS DE TEXTO
            string ValidarColunas = string.Join("\n", FormulasRGI);
            // These checks depend on whether any item formula of the chosen table mentions the
            // variable name, and they fire only when the parsed value equals 0.01 exactly.
            // Returning here leaves ListBox1 empty, because carregarListBox cleared it.
            if (ValidarColunas.Contains("extensao") && extensaoUsuario == 0.01) { tv_extensao.Focus(); MessageBox.Show($"Insira a extensão!"); return; }
            if (ValidarColunas.Contains("volume") && volumeM3Usuario == 0.01) { tv_volumeM3.Focus(); MessageBox.Show($"Insira o volume de líquidos!"); return; }
            if (ValidarColunas.Contains("recipiente") && recipienteNumero == 0) { tv_recipiente.Focus(); MessageBox.Show($"Selecione o recipiente!"); return; }
            // Every recipient except number 2 needs both the liquid and the gas volume.
            if (recipienteNumero > 0 && recipienteNumero != 2)
            {
                if (volumeM3Usuario == 0.01) { tv_volumeM3.Focus(); MessageBox.Show($"Insira o volume de líquidos!"); return; }
                if (volumeKGUsuario == 0.01) { tv_volumeKG.Focus(); MessageBox.Show($"Insira o volume de gases!"); return; }
            }

            // Each item formula is evaluated with the same values as the table formulas.
            foreach (string FormulaCompativel in FormulasRGI)
            {
                string script = await ExecutarScript(FormulaCompativel, areaUsuario, alturaUsuario, grupo, volumeM3Usuario, extensaoUsuario, recipienteNumero, volumeKGUsuario, estadoUsuario, pavimentoUsuario, subsoloUsuario, edificacaoUsuario, loteUsuario);
                if (script != null) FormulasRGICompativelN1.Add(script);
            }

            // With several true items, keep those that mention the group or the division.
            if (FormulasRGICompativelN1.Count() > 1)
            {
                foreach (string formulaCompativel in FormulasRGICompativelN1)
                {
                    if (formulaCompativel.Contains(grupo) || formulaCompativel.Contains(divisaoUsuario)) FormulasRGICompativelN2.Add(formulaCompativel);
                    // A formula containing the recipient number is chosen at once, but the height
                    // and single-match steps below can still replace it.
                    if (formulaCompativel.Contains("recipiente:=:" + recipienteNumero)) FormulaRGI = formulaCompativel;
                }
                if (FormulasRGICompativelN2.Count() > 1)
                {
                    foreach (string formulaCompativel in FormulasRGICompativelN2)
                    {
                        // A height of 0 picks formulas with "altura:==:0", and a positive height
                        // picks those without it; the last match wins. A negative height matches
                        // neither.
                        if (alturaUsuario == 0 && formulaCompativel.Contains("altura:==:0")) FormulaRGI = formulaCompativel;
                        if (alturaUsuario > 0 && !formulaCompativel.Contains("altura:==:0")) FormulaRGI = formulaCompativel;
                    }
                }
                else
                {
                    // With one narrowed formula it is chosen. With none, FormulaRGI keeps any
                    // recipient match from the loop above.
                    foreach (string formulaCompativel in FormulasRGICompativelN2)
                    {
                        FormulaRGI = formulaCompativel;
                    }
                }
            }
            else
            {
                // With zero or one true item, FormulaRGI becomes that formula or stays empty.
                foreach (string formulaCompativel in FormulasRGICompativelN1)
                {
                    FormulaRGI = formulaCompativel;
                }
            }

            // PEGAR O RESULTADO DA FÓRMULA FINAL EM RELAÇÃO AO GRUPO
            string query4 = "SELECT medidas_resultado FROM regras_grupo_item WHERE id_grupo = @idGrupo AND formula = @formulaFinalItem";

            // CONSTRUÇÃO DOS PARÂMETROS
            var parameters4 = new (string, object)[]
            {
                ("@idGrupo", IdRG),
                ("@formulaFinalItem", FormulaRGI),
            };

            try
            {
                // The result string is read from the single item row that matches both the table
                // id and the chosen formula text exactly.
                var result = await _Metodos.ExecuteQueryAsync(query4, parameters4);

                if (result.Count > 0)
                {
                    var firstResult = result[0];
                    MedidasRGI = firstResult["medidas_resultado"]?.ToString();
                }
                else
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Credenciais inválidas4.");
                }
            }
            catch (Exception ex)
            {
                _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{query4}");
            }

            #region REGEX 3 (TRAUMAR CARACTERES)

            // medidas_grupo holds measure ids separated by colons, and medidas_resultado holds
            // one result per id separated by commas. The two are paired by position, so both lists
            // must have the same length. When the lengths differ, a message is shown and an index
            // past the shorter list throws, which the catch reports as a matrix error.
            string[] elementos1 = MedidasRG.Split(':');
            string[] elementos2 = MedidasRGI.Split(',');
            List<string> medidasFiltradas = new List<string>();
            List<List<string>> listasDeNotas = new List<List<string>>();

            try
            {
                // VALIDA SE CONTEM A MESMA QUANTIDADE DE MEDIDAS QUE RESULTADOS ARBITRADOS PELAS FORMULAS
                if (elementos1.Length != elementos2.Length) MessageBox.Show($"Erro!" + $"\nelementos1.Length: {elementos1.Length}\nelementos2.Length: {elementos2.Length}");

                // Example: medidas_grupo "3:7:12" with medidas_resultado "X,0,X1-2". Index 0
                // fetches the description of measure 3 with no notes. Index 1 has no X, so its
                // description stays empty and "0" is dropped. Index 2 fetches the description of
                // measure 12 with notes 1 and 2.
                for (int i = 0; i < elementos1.Length; i++)
                {
                    string medida = string.Empty;
                    List<string> notasEspecificasItem = new List<string>();

                    // Only results marked with X or x fetch a measure description. The other
                    // results still go through the note extraction below.
                    if (elementos2[i].Contains("X") || elementos2[i].Contains("x"))
                    {
                        // PEGAR VALOR TEXTO MEDIDA
                        string queryMedida = "SELECT descricao FROM medidas WHERE id = @Id";

                        // CONSTRUÇÃO DOS PARÂMETROS
                        var parameters5 = new (string, object)[]
                        {
                            ("@Id", elementos1[i])
                        };

                        try
                        {
                            var result = await _Metodos.ExecuteQueryAsync(queryMedida, parameters5);

                            if (result.Count > 0)
                            {
                                var firstResult = result[0];
                                medida = firstResult["descricao"]?.ToString();
                            }
                            else
                            {
                                await _Metodos.MostrarMensagem(L_MensagemAviso, "Credenciais inválidas5.");
                            }
                        }
                        catch (Exception ex)
                        {
                            _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{queryMedida}");
                        }
                    }

                    // PEGAR NÚMEROS
                    string[] numeros = Regex.Split(elementos2[i], @"\D+");
                    // Every run of digits except "0" becomes a note number; a run such as "01" is
                    // kept as it is.
                    foreach (string numero in numeros)
                    {
                        if (!string.IsNullOrEmpty(numero) && numero != "0")
                        {
                            notasEspecificasItem.Add(numero);
                        }
                    }

                    // Added on every pass, even when empty, so medidasFiltradas[i] and
                    // listasDeNotas[i] stay paired.
                    medidasFiltradas.Add(medida);
                    listasDeNotas.Add(notasEspecificasItem);
                }
            }
            catch (Exception err)
            {
                // An exception stops the loop; the items processed so far stay in both lists,
                // still paired.
                MessageBox.Show($"Erro na matriz!\n{err.Message}");
            }
            #endregion

            #region LISTA FINAL DE NOTAS ESPECÍFICAS
            // Caches each note number's description, so every number is queried once even if
            // several measures cite it.
            System.Collections.Generic.Dictionary<string, string> DnotasEspecificas = new System.Collections.Generic.Dictionary<string, string>();

            // COLOCAR NO LISTBOX "MEDIDAS DE PROTEÇÃO"
            ListBox1.Items.Add("**Medidas de proteção:**\n");
            if (medidasFiltradas != null)
            {
                StringBuilder medidasTexto = new StringBuilder();
                for (int i = 0; i < medidasFiltradas.Count; i++)
                {
                    string medidas = medidasFiltradas[i];
                    List<string> notasEspecificasLocais = listasDeNotas[i];

                    // Verifica se a medida não é nula ou vazia
                    if (!string.IsNullOrEmpty(medidas))
                    {
                        string textoMedida = medidas;
                        // A measure with notes is shown as "description [1, 2]"; measures with an
                        // empty description are skipped.
                        if (notasEspecificasLocais.Count > 0)
                            textoMedida += " [" + string.Join(", ", notasEspecificasLocais) + "]";

                        medidasTexto.AppendLine(textoMedida);
                    }

                    // PEGAR AS NOTAS ESPECÍFICAS DO BD
                    foreach (var nota in notasEspecificasLocais)
                    {
                        // Notes of measures without a description are looked up as well, so they
                        // can still appear in the notes section.
                        if (!DnotasEspecificas.ContainsKey(nota))
                        {
                            // Specific notes are numbered within each rule table, so both the
                            // table id and the number are needed.
                            string query5 = "SELECT descricao FROM notas_especificas WHERE id_grupo = @IdGrupo AND numero = @Numero";

                            // CONSTRUÇÃO DOS PARÂMETROS
                            var parameters6 = new (string, object)[]
                            {
                                    ("@IdGrupo", IdRG!),
                                    ("@Numero", nota)
                            };

                            try
                            {
                                var result = await _Metodos.ExecuteQueryAsync(query5, parameters6);

                                if (result.Count > 0)
                                {
                                    var firstResult = result[0];
                                    // Only numbers that have a row are stored. Numbers without a
                                    // row are left out of the list below.
                                    DnotasEspecificas[nota] = firstResult["descricao"]?.ToString();
                                }
                                else
                                {
                                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Credenciais inválidas6.");
                                }
                            }
                            catch (Exception ex)
                            {
                                _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{query5}");
                            }
                        }
                    }
                }

                // AppendLine ends each entry with Environment.NewLine, so splitting on it gives
                // one ListBox item per measure, with empty entries removed.
                string[] linhas = medidasTexto.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string linha in linhas)
                {
                    ListBox1.Items.Add(linha);
                }
            }

            // COLOCAR NO LISTBOX "NOTAS ESPECÍFICAS"
            HashSet<string> notasRepetidas = new HashSet<string>();

            // Notes are listed in the order they first appear across the measures; the HashSet
            // keeps each number from being listed twice.
            ListBox1.Items.Add("\n**Notas específicas:**\n");
            foreach (var notas in listasDeNotas)
            {
                if (notas != null)
                {
                    foreach (var nota in notas)
                    {
                        if (!notasRepetidas.Contains(nota))
                        {
                            // PEGAR NOTAS E SEUS NÚMEROS
                            if (DnotasEspecificas.ContainsKey(nota))
                            {
                                // PEGAR DESCRIÇÃO
                                string descricao = DnotasEspecificas[nota];
                                notasRepetidas.Add(nota);

                                ListBox1.Items.Add(nota + " - " + descricao);
                            }
                        }
                    }
                }
            }
            // Shown when no description was found, even if the results did cite note numbers.
            if (DnotasEspecificas.Count == 0)
            {
                ListBox1.Items.Add($"Não existem notas específicas!");
            }
            #endregion

            #region LISTA FINAL DE NOTAS GERAIS
            // COLOCAR NO LISTBOX "NOTAS GERAIS"
            ListBox1.Items.Add("\n**Notas gerais:**\n");

            // General notes belong to the whole chosen table and are listed in the order the
            // reader returns them.
            string query6 = "SELECT numero, descricao FROM notas_gerais WHERE id_grupo = @IdGrupo";

            try
            {
                var cmd = new MySqlCommand(query6, _Metodos.mySqlConnection);

                cmd.Parameters.AddWithValue("@IdGrupo", IdRG);

                await _Metodos.AbrirConexao();

                using var reader = await cmd.ExecuteReaderAsync();

                while (await reader.ReadAsync())
                {
                    var numero = reader.GetString(0);
                    var descricao = reader.GetString(1);

                    ListBox1.Items.Add($"{numero} - {descricao}");
                }
            }
            catch (MySqlException err)
            {
                MessageBox.Show($"Erro nas notas gerais!\n{err.Message}");
            }
            #endregion

            // COLOCAR NO LISTBOX O RESULTADO FINAL
            ListBox1.Items.Add($"\nPara o grupo: {grupo} e divisão: {divisaoUsuario}\nFoi utilizada a: {TabelaRG} | {estadoUsuario}\n{FormulaRG.Replace(":", " ")}\n{FormulaRGI.Replace(":", " ")}\n");

            // FOCAR NO LISTBOX
            ListBox1.Focus();
        }

        // EXECUTAR SCRIPT CSHARP COM FÓRMULAS (INTERNO)
        public async Task<string> ExecutarScript(string formulaCompativel, double areaUsuario, double alturaUsuario, string grupo, double volumeM3Usuario, double extensaoUsuario, int recipienteNumero, double volumeKGUsuario, string estadoUsuario, int pavimentoUsuario, int subsoloUsuario, int edificacaoUsuario, int loteUsuario)
        {
            // Rewrites the stored formula into a C# expression. Example:
            // ":divisao:=:A:&&:(:area:>:750:)" becomes
            // "\"A\".Contains(divisao):&&:(:area:>:750:)". Replacing the colons then gives
            // "\"A\".Contains(divisao) && ( area > 750 )". The greedy (.*) captures up to the last
            // ":&&:(" in the formula.
            string condicaoPai = Regex.Replace(formulaCompativel, @"(:divisao:=:(.*):&&:\()", "\"$2\".Contains(divisao):&&:(");
            condicaoPai = condicaoPai.Replace(":", " ");

            try
            {
                // ESCAPAR OS TEXTOS INSERIDOS COMO LITERAIS NO SCRIPT
                string divisaoScript = grupo.ToUpper().Replace("\\", "\\\\").Replace("\"", "\\\"");
                string estadoScript = (estadoUsuario ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");

                // SCRIPT C#
                string scriptCode = FormattableString.Invariant($@"
            double area = {areaUsuario};
            double altura = {alturaUsuario};
            string divisao  = ""{divisaoScript}"";
            double liquidos = {volumeM3Usuario};
            double volume = {volumeM3Usuario};
            double extensao = {extensaoUsuario};
            int recipiente = {recipienteNumero};
            double gases = {volumeKGUsuario};
            string estado = ""{estadoScript}"";
            int pavimento = {pavimentoUsuario};
            int subsolo = {subsoloUsuario};
            int edificacao = {edificacaoUsuario};
            int lote = {loteUsuario};
            {condicaoPai}");

                // FormattableString.Invariant prints the numbers with a dot, so 12.5 stays valid
                // C# under a comma culture. The last script line, condicaoPai, has no semicolon,
                // so it becomes the script's bool return value. Both liquidos and volume hold the
                // m³ volume.
                var script = CSharpScript.Create<bool>(scriptCode);
                // Every call compiles and runs a new script; a formula that does not compile
                // throws here and is caught below.
                var state = await script.RunAsync();

                // Returns the original stored text, not the rewritten one, so callers can match it
                // by equality in their queries.
                if (state.ReturnValue) return formulaCompativel;
                return null;
            }
            catch (Exception err)
            {
                // An error is shown, and the formula counts as not matching.
                MessageBox.Show($"Erro no script!\n{err.Message}");
                return null;
            }
        }
    }
}
