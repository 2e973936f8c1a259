/*
 * Runs and checks fire-protection rule classification for test records typed on this admin page.
 * Each record goes through medidasProtecao, which works in two stages. First it evaluates every
 * group formula for the record's state as a C# script through ExecutarScript and narrows the
 * matches to one group. Then it does the same for that group's item formulas and looks up their
 * measures. CarregarListaRG fills FormulasRG and CarregarListaRGI fills FormulasRGI, and IdRG must
 * be set before the item list is loaded. Each record appends a block of text to Compativel, which
 * is shown once all records finish. The page can also switch the connected database, preview all
 * formulas in script form and export every table to XML.
 */
using System.Data;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using MySql.Data.MySqlClient;
using static LORVARA._Metodos;

namespace LORVARA
{
    public partial class Administrador : Page
    {
        /// <summary>
        /// Id of the group rule chosen by the latest medidasProtecao call. It is reset to 0 before
        /// each lookup, so a record with no matching group loads items for id 0.
        /// </summary>
        private int IdRG;
        /// <summary>
        /// Accumulates one summary block per test record. TesteClassificacao_Click clears it at the
        /// start of every run.
        /// </summary>
        private string Compativel = string.Empty;
        /// <summary>
        /// Replaced on each CarregarListaRG call and read by the group loop in medidasProtecao.
        /// </summary>
        private List<string> FormulasRG = new List<string>();
        /// <summary>
        /// Replaced on each CarregarListaRGI call and read by the item loop in medidasProtecao.
        /// </summary>
        private List<string> FormulasRGI = new List<string>();

        public Administrador()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Loads the formula text of every regras_grupo row for one state, with the state bound as
        /// a query parameter. The list is cleared before the query, so a MySqlException leaves it
        /// empty and the group stage then finds no match.
        /// </summary>
        private async Task CarregarListaRG(string estadoUsuario)
        {
            string query = "SELECT formula FROM regras_grupo WHERE estado = @estadoUsuario";

            try
            {
                FormulasRG.Clear();
                FormulasRG = await ConsultarBancoDados<string>(query, "@estadoUsuario", estadoUsuario);
            }
            catch (MySqlException err)
            {
                MessageBox.Show($"Erro!\n\n{query}\n\n{estadoUsuario}\n\n{FormulasRG}\n\n{err.Message}");
            }
        }

        /// <summary>
        /// Same pattern as CarregarListaRG for the items of one group. The id is passed as a
        /// string, and a failed query leaves FormulasRGI empty.
        /// </summary>
        private async Task CarregarListaRGI(int idRG)
        {

            string query = "SELECT formula FROM regras_grupo_item WHERE id_grupo = @id_grupo";

            try
            {
                FormulasRGI.Clear();
                FormulasRGI = await ConsultarBancoDados<string>(query, "@id_grupo", idRG.ToString());
            }
            catch (MySqlException err)
            {
                MessageBox.Show($"Erro!\n\n{query}\n\n{idRG}\n\n{FormulasRGI}\n\n{err.Message}");
            }
        }

        private void BancoDados_Click(object sender, RoutedEventArgs e) => windowShow(new BancoDados());

        /// <summary>
        /// Only the three exact combo-box texts change TipoBanco and reconnect; any other text does
        /// nothing. The confirmation appears only after ConectarBD has been awaited.
        /// </summary>
        private async void B_TrocarBD_Click(object sender, RoutedEventArgs e)
        {
            if (CB_TrocarBD.Text == "PlanetScaleEVRATRO")
            {
                TipoBanco = "PlanetScaleEVRATRO";
                await ConectarBD();
                MessageBox.Show("Trocou para o PlanetScaleEVRATRO!");
            }
            else if (CB_TrocarBD.Text == "PlanetScaleIXVOZO")
            {
                TipoBanco = "PlanetScaleIXVOZO";
                await ConectarBD();
                MessageBox.Show("Trocou para o PlanetScaleIXVOZO!");
            }
            else if (CB_TrocarBD.Text == "XAMPP")
            {
                TipoBanco = "XAMPP";
                await ConectarBD();
                MessageBox.Show("Trocou para o XAMPP!");
            }
        }

        /// <summary>
        /// Builds a read-only preview of every group formula, then every item formula, for all
        /// states. Each formula is rewritten the same way ExecutarScript rewrites it, one per line.
        /// If one query fails, its message is shown and only that section stays empty.
        /// </summary>
        private async void Formatacao_Click(object sender, RoutedEventArgs e)
        {
            string formulaAjustada = string.Empty;

            // Regras Básicas
            List<string> formulasRG = new List<string>();
            string queryRG = "SELECT formula FROM regras_grupo";

            try
            {
                formulasRG = await ConsultarBancoDados<string>(queryRG, null);
            }
            catch (MySqlException err)
            {
                MessageBox.Show($"Erro!\n\n{queryRG}\n\n{formulasRG}\n\n{err.Message}");
            }

            // The greedy (.*) captures up to the last ":&&:(" in the formula. Traced:
            // ":divisao:=:F2:||:F5.1:&&:(area:>:750)" becomes
            // "\"F2:||:F5.1\".Contains(divisao):&&:(area:>:750)", and replacing the colons then
            // gives "\"F2 || F5.1\".Contains(divisao)  &&  (area > 750)". A formula without that
            // prefix only loses its colons.
            foreach (string condicaoRG in formulasRG)
            {
                // Alterar condição para tratar exemplo: :divisao:=:F2:||:F5.1: para \"F2,F5.1\"
                string condicaoPai = Regex.Replace(condicaoRG, @"(:divisao:=:(.*):&&:\()", "\"$2\".Contains(divisao):&&:(");

                // Remover todos os ":"
                condicaoPai = condicaoPai.Replace(":", " ");
                formulaAjustada = formulaAjustada + condicaoPai + "\n";
            }

            // Two extra blank lines separate the group section from the item section.
            formulaAjustada += "\n\n";

            // Regras Item
            List<string> formulasRGI = new List<string>();
            string queryRGI = "SELECT formula FROM regras_grupo_item";

            try
            {
                formulasRGI = await ConsultarBancoDados<string>(queryRGI, null);
            }
            catch (MySqlException err)
            {
                MessageBox.Show($"Erro!\n\n{queryRGI}\n\n{formulasRGI}\n\n{err.Message}");
            }

            // Same rewrite and accumulation as the group loop above.
            foreach (string condicaoRGI in formulasRGI)
            {
                // Alterar condição para tratar exemplo: :divisao:=:F2:||:F5.1: para \"F2,F5.1\"
                string condicaoPai = Regex.Replace(condicaoRGI, @"(:divisao:=:(.*):&&:\()", "\"$2\".Contains(divisao):&&:(");

                // Remover todos os ":"
                condicaoPai = condicaoPai.Replace(":", " ");
                formulaAjustada = formulaAjustada + condicaoPai + "\n";
            }

            FormulaAjustada.Text = formulaAjustada;
        }

        /// <summary>
        /// Expects records separated by ';', each with twelve ':' fields in this order: area,
        /// altura, divisao, m³ volume, extensao, recipiente, kg volume, estado, pavimento, subsolo,
        /// edificacao, lote. An example is "750:12:F2:0:0:0:0:XX:3:0:1:1".
        /// </summary>
        private async void TesteClassificacao_Click(object sender, RoutedEventArgs e)
        {
            // Verificar se a caixa de textos está vazia
            if (TB_Teste.Text == "") return;

            // Cada teste mostra só os seus resultados
            Compativel = string.Empty;

            try
            {
                // Records are awaited one at a time, so their blocks appear in input order.
                // double.Parse uses the current culture's decimal separator. A short record throws
                // IndexOutOfRangeException and a non-numeric field throws FormatException; both
                // land in the catch below.
                string[] r = TB_Teste.Text.Split(';');
                foreach (string item in r)
                {
                    string[] div = item.Split(':');

                    double areaUsuario = double.Parse(div[0]);
                    double alturaUsuario = double.Parse(div[1]);
                    string divisaoUsuario = div[2];
                    double volumeM3Usuario = double.Parse(div[3]);
                    double extensaoUsuario = double.Parse(div[4]);
                    int recipienteNumero = int.Parse(div[5]);
                    double volumeKGUsuario = double.Parse(div[6]);
                    string estadoUsuario = div[7];
                    int pavimentoUsuario = int.Parse(div[8]);
                    int subsoloUsuario = int.Parse(div[9]);
                    int edificacaoUsuario = int.Parse(div[10]);
                    int loteUsuario = int.Parse(div[11]);

                    await medidasProtecao(
                        areaUsuario,
                        alturaUsuario,
                        divisaoUsuario,
                        volumeM3Usuario,
                        extensaoUsuario,
                        recipienteNumero,
                        volumeKGUsuario,
                        estadoUsuario,
                        pavimentoUsuario,
                        subsoloUsuario,
                        edificacaoUsuario,
                        loteUsuario
                    );
                }

                // Reached only when every record parsed and ran, so a bad record anywhere leaves
                // the previous output on screen.
                TB_Compativel.Text = Compativel;
            }
            catch (Exception ex)
            {
                // Texto de teste fora do formato (campo vazio ou não numérico)
                MessageBox.Show("Erro no texto de teste!\n" + ex.Message);
            }
        }

        /// <summary>
        /// Picks one group formula and one item formula for a record, fetches the group's measure
        /// ids and the item's notes, and appends a summary to Compativel. Scripts receive grupo,
        /// which is the division with its digits stripped: "F2" becomes "F". The full division is
        /// used only when narrowing the matches.
        /// </summary>
        private async Task medidasProtecao(
            double areaUsuario,
            double alturaUsuario,
            string divisaoUsuario,
            double volumeM3Usuario,
            double extensaoUsuario,
            int recipienteNumero,
            double volumeKGUsuario,
            string estadoUsuario,
            int pavimentoUsuario,
            int subsoloUsuario,
            int edificacaoUsuario,
            int loteUsuario)
        {
            // Nome do grupo
            string grupo = Regex.Replace(divisaoUsuario, @"\d", "");

            // ℹ️ Informação sobre variáveis
            List<string> FormulasRGCompativelN1 = new List<string>();
            // N1 holds every formula whose script returned true. N2 holds the N1 entries left
            // after text filtering.
            List<string> FormulasRGCompativelN2 = new List<string>();

            // Variáveis de consulta
            string FormulaRG = string.Empty;
            string MedidasRG = string.Empty;
            string TabelaRG = string.Empty;

            // Variáveis de consulta
            List<string> FormulasRGICompativelN1 = new List<string>();
            List<string> FormulasRGICompativelN2 = new List<string>();
            string FormulaRGI = string.Empty;
            string MedidasRGI = string.Empty;

            // → Obter a formula compatível; e
            // → Obter o ID da RG
            await CarregarListaRG(estadoUsuario);

            // ExecutarScript returns the formula itself when it evaluates to true and null
            // otherwise, so N1 keeps the original text needed for the exact-match query later.
            foreach (string FormulaCompativel in FormulasRG)
            {
                string resultado = await ExecutarScript(
                    FormulaCompativel,
                    areaUsuario,
                    alturaUsuario,
                    grupo,
                    volumeM3Usuario,
                    extensaoUsuario,
                    recipienteNumero,
                    volumeKGUsuario,
                    estadoUsuario,
                    pavimentoUsuario,
                    subsoloUsuario,
                    edificacaoUsuario,
                    loteUsuario
                );

                if (resultado != null) FormulasRGCompativelN1.Add(resultado);
            }

            // With two or more matches, keep those whose text contains the group letter. With zero
            // or one match, the else branch takes it, and FormulaRG stays empty when nothing
            // matched.
            if (FormulasRGCompativelN1.Count() > 1)
            {
                foreach (string formulaCompativel in FormulasRGCompativelN1)
                {
                    if (formulaCompativel.Contains(grupo)) FormulasRGCompativelN2.Add(formulaCompativel);
                }

                // With several group matches, keep a formula only when the first occurrence of the
                // division is not followed by a digit. For division "F2", a formula whose first
                // "F2" is part of "F21" is skipped. When several qualify, the last one wins.
                if (FormulasRGCompativelN2.Count() > 1)
                {
                    foreach (string formulaCompativel in FormulasRGCompativelN2)
                    {
                        int PosicaoDivisao = formulaCompativel.IndexOf(divisaoUsuario);
                        if (PosicaoDivisao + divisaoUsuario.Length < formulaCompativel.Length)
                        {
                            char CaractereAposDivisao = formulaCompativel[PosicaoDivisao + divisaoUsuario.Length];
                            bool ehNumero = char.IsDigit(CaractereAposDivisao);

                            if (formulaCompativel.Contains(divisaoUsuario) && !ehNumero) FormulaRG = formulaCompativel;
                        }
                    }
                }
                else
                {
                    // N2 holds zero or one entry here. With zero, FormulaRG stays empty even
                    // though N1 had matches.
                    foreach (string formulaCompativel in FormulasRGCompativelN2)
                    {
                        FormulaRG = formulaCompativel;
                    }
                }
            }
            else
            {
                foreach (string formulaCompativel in FormulasRGCompativelN1)
                {
                    FormulaRG = formulaCompativel;
                }
            }

            // Obter o ID da regras_grupo e as MedidasRG (sem regra compatível, nenhum grupo)
            IdRG = 0;
            // Matches on the exact formula text plus the state and takes the first row. When no
            // row comes back, IdRG stays 0 and TabelaRG and MedidasRG stay empty.
            string queryRG = @"SELECT id, nome_grupo, medidas_grupo FROM regras_grupo WHERE formula = @formula AND estado = @estadoUsuario";

            try
            {
                List<RegrasGrupo> infoRG = await ConsultarBancoDados<RegrasGrupo>(queryRG, "@formula", FormulaRG, "@estadoUsuario", estadoUsuario);

                if (infoRG != null && infoRG.Count > 0) // Certifique-se de que a lista não é nula e tem elementos
                {
                    IdRG = infoRG[0].Id;
                    TabelaRG = infoRG[0].NomeGrupo;
                    MedidasRG = infoRG[0].MedidasGrupo;
                }
            }
            catch (MySqlException err)
            {
                MessageBox.Show($"Erro!\n\n{queryRG}\n\n{FormulaRG}\n\n{estadoUsuario}\n\n{err.Message}");
            }

            // → Para a parte do Grupo, essa parte da execução é finalizado
            // ✅✅✅✅✅✅✅✅✅✅✅✅✅✅ //


            // → Obter a formula compatível para o Item; e
            // → Obter as medidas do Item
            await CarregarListaRGI(IdRG);

            // The item stage evaluates with the same record values as the group stage.
            foreach (string FormulaCompativel in FormulasRGI)
            {
                string resultado = await ExecutarScript(
                    FormulaCompativel,
                    areaUsuario,
                    alturaUsuario,
                    grupo,
                    volumeM3Usuario,
                    extensaoUsuario,
                    recipienteNumero,
                    volumeKGUsuario,
                    estadoUsuario,
                    pavimentoUsuario,
                    subsoloUsuario,
                    edificacaoUsuario,
                    loteUsuario
                );

                if (resultado != null) FormulasRGICompativelN1.Add(resultado);
            }

            // With several item matches, N2 keeps those naming the group or the division. A
            // formula containing "recipiente:=:" plus the record's container number is chosen
            // provisionally, and the later steps may overwrite that choice.
            if (FormulasRGICompativelN1.Count() > 1)
            {
                foreach (string formulaCompativel in FormulasRGICompativelN1)
                {
                    if (formulaCompativel.Contains(grupo) || formulaCompativel.Contains(divisaoUsuario)) FormulasRGICompativelN2.Add(formulaCompativel);
                    if (formulaCompativel.Contains("recipiente:=:" + recipienteNumero.ToString())) FormulaRGI = formulaCompativel;
                }
                
                // Several candidates are split by height. Altura 0 takes formulas containing
                // "altura:==:0", and a positive altura takes those without it, with the last fit
                // winning. A negative altura changes nothing here.
                if (FormulasRGICompativelN2.Count() > 1)
                {
                    foreach (string formulaCompativel in FormulasRGICompativelN2)
                    {
                        if (alturaUsuario == 0 && formulaCompativel.Contains("altura:==:0")) FormulaRGI = formulaCompativel;
                        if (alturaUsuario > 0 && !formulaCompativel.Contains("altura:==:0")) FormulaRGI = formulaCompativel;
                    }
                }
                else
                {
                    foreach (string formulaCompativel in FormulasRGICompativelN2)
                    {
                        FormulaRGI = formulaCompativel;
                    }
                }
            }
            else
            {
                foreach (string formulaCompativel in FormulasRGICompativelN1)
                {
                    FormulaRGI = formulaCompativel;
                }
            }

             // The item formula must match text exactly within the chosen group. No row yields an
             // empty string, so the splits below still get one element.
             string queryRGI = "SELECT medidas_resultado FROM regras_grupo_item WHERE id_grupo = @idGrupo AND formula = @formulaFinalItem";
            try
            {
                MedidasRGI = (await ConsultarBancoDados<string>(queryRGI, "@idGrupo", IdRG, "@formulaFinalItem", FormulaRGI)).FirstOrDefault() ?? string.Empty;
            }
            catch (MySqlException err)
            {
                MessageBox.Show($"Erro!\n\n{queryRGI}\n\n{MedidasRGI}\n\n{FormulaRGI}\n\n{err.Message}");
            }

            // → Para a parte do Item, essa parte da execução é finalizado
            // ✅✅✅✅✅✅✅✅✅✅✅✅✅✅ //
            // 🔲🔲🔲🔲🔲🔲🔲🔲🔲🔲🔲🔲🔲

            // → Começar a ajustar as medidas

            // medidasGrupo substitui 0's
            string[] elementos1 = MedidasRG.Split(':');

            // medidasGrupoItem substitui as letras gearndo as notas
            // Exemplo: 1,2,X1 troca o X1 por sua nota 3 gerando 1,2,3
            string[] elementos2 = MedidasRGI.Split(',');

            // Lista para armazenar os itens filtrados
            List<string> medidasFiltradas = new List<string>();
            // medidasFiltradas and listasDeNotas are filled in step, so index i in each belongs to
            // the same measure position.
            List<List<string>> listasDeNotas = new List<List<string>>();

            try
            {
                // A length mismatch only warns. The loop runs over elementos1, so a shorter
                // elementos2 throws during indexing, and the catch keeps whatever was added before
                // that point.
                if (elementos1.Length != elementos2.Length) MessageBox.Show($"Erro!" + $"\nelementos1.Length: {elementos1.Length}\nelementos2.Length: {elementos2.Length}");

                for (int i = 0; i < elementos1.Length; i++)
                {
                    // Verificar valores
                    // Estrutura de dados temporárias
                    string medida = string.Empty;
                    List<string> notasEspecificasItem = new List<string>();

                    // A description is fetched only for entries marked with X or x. Other entries
                    // add an empty string, and a lookup that returns no row adds null.
                    if (elementos2[i].Contains("X") || elementos2[i].Contains("x"))
                    {
                        // >>> Obter descrição primeria
                        string query = "SELECT descricao FROM medidas WHERE id = @Id";

                        try
                        {
                            medida = (await ConsultarBancoDados<string>(query, "@Id", elementos1[i])).FirstOrDefault();
                        }
                        catch (MySqlException err)
                        {
                            MessageBox.Show($"Erro!\n\n{queryRGI}\n\n{MedidasRGI}\n\n{FormulaRGI}\n\n{err.Message}");
                        }
                    }

                    // >>> Obter notas Específicas do Item
                    string[] numeros = Regex.Split(elementos2[i], @"\D+");

                    // Splitting on non-digits turns "X12" into "" and "12", so only "12" is kept.
                    // A plain "0" is dropped, and "3" is kept as note 3.
                    foreach (string numero in numeros)
                    {
                        if (!string.IsNullOrEmpty(numero) && numero != "0")
                        {
                            notasEspecificasItem.Add(numero);
                        }
                    }

                    medidasFiltradas.Add(medida);
                    listasDeNotas.Add(notasEspecificasItem);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro na matriz!\n" + ex.Message);
            }

            
            // The block is appended even when nothing matched, and then the formula lines are
            // empty. Colons become spaces only for display.
            Compativel += $"\nPara o grupo: {grupo} e divisão: {divisaoUsuario}\nFoi utilizada a: {TabelaRG} | {estadoUsuario}\n{FormulaRG.Replace(":", " ")}\n{FormulaRGI.Replace(":", " ")}\n\n";
        }

        // Função assíncrona para executar o script C#
        public async Task<string> ExecutarScript(string formulaCompativel, double areaUsuario, double alturaUsuario, string grupo, double volumeM3Usuario, double extensaoUsuario, int recipienteNumero, double volumeKGUsuario, string estadoUsuario, int pavimentoUsuario, int subsoloUsuario, int edificacaoUsuario, int loteUsuario)
        {
            // Alterar condição para tratar exemplo: :divisao:=:F2:||:F5.1: para \"F2,F5.1\"
            string condicaoPai = Regex.Replace(formulaCompativel, @"(:divisao:=:(.*):&&:\()", "\"$2\".Contains(divisao):&&:(");

            // Remover todos os ":"
            condicaoPai = condicaoPai.Replace(":", " ");

            // The script declares one variable per record field before the rewritten formula, and
            // the formula's value becomes the bool result. FormattableString.Invariant writes 12.5
            // as "12.5" in any culture. FormatLiteral quotes the strings as C# literals. liquidos
            // and volume both receive the m³ value. A formula that does not compile to bool, or
            // that throws, ends in the catch.
            try
            {
                // Script C# com a condição interpolada
                string scriptCode = FormattableString.Invariant($@"
            double area = {areaUsuario};
            double altura = {alturaUsuario};
            string divisao  = {SymbolDisplay.FormatLiteral(grupo.ToUpper(), true)};
            double liquidos = {volumeM3Usuario};
            double volume = {volumeM3Usuario};
            double extensao = {extensaoUsuario};
            int recipiente = {recipienteNumero};
            double gases = {volumeKGUsuario};
            string estado = {SymbolDisplay.FormatLiteral(estadoUsuario, true)};
            int pavimento = {pavimentoUsuario};
            int subsolo = {subsoloUsuario};
            int edificacao = {edificacaoUsuario};
            int lote = {loteUsuario};
            {condicaoPai}");

                // Compilar o script para que a variável "area" seja reconhecida
                var script = CSharpScript.Create<bool>(scriptCode, null, null, null);

                // Executar o script assíncronamente
                ScriptState<bool> state = await script.RunAsync();

                // Se a execução for bem-sucedida e retornar true, retornar a fórmula
                if (state.ReturnValue)
                {
                    // The unmodified formula is returned because callers look it up by exact text.
                    return formulaCompativel;
                }

                // Null covers both "evaluated to false" and a failed script, and callers treat the
                // two the same way.
                return null;
            }
            catch (Exception ex)
            {
                // Capturar e exibir erros de compilação ou de execução do script
                MessageBox.Show("Erro no script!\n" + ex.Message);
                return null;
            }
        }

        private void B_Voltar_Click(object sender, RoutedEventArgs e) => NavigationService.Navigate(_Metodos.AbrirPagina(new UsuarioProjetos()));

        /// <summary>
        /// Writes every table of the connected database into one DataSet, using the table name as
        /// the DataTable name. The default file name is the database name.
        /// </summary>
        private async void ExportarBD_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = mySqlConnection.Database;
            saveFileDialog.Filter = "XML (*.xml)|*.xml";

            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    // Todas as tabelas do banco conectado, com o esquema, num só arquivo
                    DataSet dataSet = new DataSet(mySqlConnection.Database);
                    foreach (string tabela in await LORVARA.BancoDados.ObterTabelasDoBancoDeDados())
                    {
                        // Backticks inside a name are doubled so the name stays a single quoted
                        // identifier.
                        new MySqlDataAdapter($"SELECT * FROM `{tabela.Replace("`", "``")}`", mySqlConnection).Fill(dataSet, tabela);
                    }
                    // WriteSchema stores column types with the rows, so the file can be read back
                    // into a DataSet with the same structure.
                    dataSet.WriteXml(saveFileDialog.FileName, XmlWriteMode.WriteSchema);

                    MessageBox.Show(saveFileDialog.FileName, "Banco de dados exportado em:");
                }
                catch (Exception err)
                {
                    MessageBox.Show($"Erro ao exportar o banco!\n{err.Message}");
                }
            }
        }
    }
}
