/*
 * Shared static helpers for a Revit add-in. They keep the active Revit document taken from a
 * command, session state for the logged-in user and page navigation, and one MySQL connection that
 * every query helper reopens before it runs. The query helpers build parameterized commands on
 * that shared connection and return strings, mapped objects or row dictionaries, or fill a
 * ComboBox. A separate update path downloads a zip named after the Revit year, compares the
 * version in its text file with the installed DLL's product version, then runs msiexec to
 * uninstall and install and restarts Revit. CarregarDoc and ConectarBD must run before the
 * document and database helpers, because those helpers read the static state these two set.
 */
#region Referências
using Autodesk.Revit.UI;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Window = System.Windows.Window;
using ComboBox = System.Windows.Controls.ComboBox;
#endregion

/// <summary>
/// Classe de métodos para serem utilizados as telas, comandos e códigos.
/// </summary>
namespace LORVARA
{
    /// <summary>
    /// Every member used from outside is static, so all windows and commands in the loaded add-in
    /// share one set of document, user and connection state.
    /// </summary>
    internal class _Metodos
    {
        /// <summary>
        /// Nested holder of string values shared across screens; the Form_ fields start as null
        /// until some screen assigns them, so readers must allow for null.
        /// </summary>
        public static class Global
        {

            /* Variáveis em branco */
            public static string Form_End, Form_Ocu, Form_Ris, Form_RespUso, Form_RespTec, Form_CREA;

            public static string Form_SisTipo, Form_Norma;

            public static string Form_DMang, Form_CMang, Form_LMang;

            public static string Form_CTubo, Form_MatTubo;

            public static string Form_TipoEsg, Form_DEsg, Form_RiVol, Form_RiPos;

            public static string Form_QtdHid;

            public static string Form_Tag;

            public static string Form_D1Hid, Form_D2Hid, Form_D3Hid, Form_D4Hid, Form_DBiPa, Form_DBiRi, Form_DDT;

            public static string Form_P1Hid;

            /* Variáveis do cálculo hidrante */
            public static string MemorialCalculoHidrante, NomeHidrante;

            /// <summary>
            /// These labels are ordinary static fields, not const, so any code can overwrite them
            /// at run time and every later reader sees the new value.
            /// </summary>
            public static string PHid = "T1", SHid = "T2", THid = "T3", QHid = "T4", BiPa = "BI-PA", BiRi = "BI-RI", TrechoDT = "DT", RI = "RI", BI = "BI", PA = "PA";

            /// <summary>
            /// All LP_ values start as null and are only what the last writer stored.
            /// </summary>
            public static string LP_Comprimento, LP_PerdaDeCarga, LP_Nivel, LP_ElevacaoDoNivel, LP_Elevacao, LP_Diametro, LP_RaioNominal;

            #region Configuração de inserção automática de componentes

            /// <summary>
            /// If these names are passed to PlaceFamilySymbol, they must equal a loaded type's Name
            /// exactly, including case, accents and punctuation, because that method compares names
            /// with ==.
            /// </summary>
            public static string InserirTubo = "Aço galvanizado", InserirRTIConcreto = "Tomada RTI concreto", InserirRTIFibra = "Tomada RTI fibra", InserirBombaInc = "Bomba principal", InserirBombaJoquei = "Bomba jóquei";

            public static string InserirValGav = "VG 2.1/2''", InserirValRet = "VR 2.1/2''", InserirValHid = "VH 2.1/2''", InserirRecHid = "RH no piso", InserirCaixaHid = "CH 60x90x17", InserirBotoeiraBomba = "Botoeira da bomba";

            public static string InserirExtCO2 = "CO2 - 6Kg 5-BC", InserirExtEM = "EM - 09L 2-A 10-B", InserirExtPQSABC = "PQS ABC - 12Kg 6-A 40-BC", InserirExtPQSBC = "PQS BC - 12Kg 40-BC", InserirExtPQSD = "PQS D", InserirExtAP = "AP - 10L 2-A";

            public static string InserirPlacaS1 = "Placa S1", InserirPlacaS2 = "Placa S2", InserirPlacaS3 = "Placa S3", InserirPlacaS4 = "Placa S4", InserirPlacaS5 = "Placa S5", InserirPlacaS6 = "Placa S6", InserirPlacaS7 = "Placa S7", InserirPlacaS8 = "Placa S8", InserirPlacaS9 = "Placa S9", InserirPlacaS10 = "Placa S10", InserirPlacaS11 = "Placa S11", InserirPlacaS12 = "Placa S12";

            public static string InserirGLPP13 = "P-13", InserirGLPP20 = "P-20", InserirGLPP45 = "P-45", InserirGLPP90 = "P-90", InserirGLPP190 = "P-190";

            public static string InserirBotoeira = "Botoeira de alarme", InserirAlarmeSonoro = "Avisador sonoro", InserirCentralAlarme = "Central de alarme", InserirInterfone = "Interfone", InserirBlocoAuton = "Bloco autônomo", InserirFarolete = "Farolete", InserirCentralIlum = "Central de iluminação";

            #endregion

            #region Memorial descritivo

            public static string MemorialQuadroInformativo = "Memorial - Quadro informativo";
            #endregion

        }

        /* Variáveis carregamento do documento */
        public static UIApplication RevitUI_UIApplication { get; set; }
        /// <summary>
        /// Null until CarregarDoc runs; PlaceFamilySymbol reads it directly.
        /// </summary>
        public static UIDocument RevitUI_UIDocument { get; set; }
        public static Autodesk.Revit.DB.Document RevitDB_Document { get; set; }


        /// <summary>
        /// ConsultarBancoDados overwrites this command and the reader below on every call, so only
        /// the last call's objects remain here; Obter1ColBD and ExecuteQueryAsync use local
        /// variables instead.
        /// </summary>
        public static MySqlCommand cmd { get; set; }
        public static DbDataReader reader { get; set; }
        public static MySqlDataAdapter da { get; set; }
        public static DataTable dt { get; set; }

        public static Window usuarioPainel { get; set; }


        /// <summary>
        /// Must be called at the start of each external command before any helper that touches the
        /// document, since it fills the three static properties in order Application, then
        /// ActiveUIDocument, then Document.
        /// </summary>
        public static void CarregarDoc(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            RevitUI_UIApplication = commandData.Application;
            RevitUI_UIDocument = RevitUI_UIApplication.ActiveUIDocument;
            RevitDB_Document = RevitUI_UIDocument.Document;
        }

        /// <summary>
        /// ConectarBD compares this with exact, case-sensitive strings; null or any unknown value
        /// falls through to the environment-variable branch.
        /// </summary>
        public static string TipoBanco { get; set; } = null;
        public static string UsuarioNome { get; set; } = null;
        public static string UsuarioEmail { get; set; } = null;
        public static string UsuarioSenha { get; set; } = null;
        public static string UsuarioNivel { get; set; } = null;
        /// <summary>
        /// Stays 0 until a login stores the user's id.
        /// </summary>
        public static int UsuarioId { get; set; }
        public static bool UsuarioLogado { get; set; } = false;
        public static string UsuarioEstado { get; set; } = null;
        public static string TituloPagina { get; set; } = null;
        public static string Crud { get; set; } = null;
        public static bool VoltarLogin { get; set; } = false;

        public static bool VoltarPagMedida { get; set; } = false;
        /// <summary>
        /// Returns the value it just stored so a caller can use it directly in a boolean
        /// expression; B_VoltarInativo mirrors it with false.
        /// </summary>
        public static bool B_VoltarAtivo()
        {
            VoltarPagMedida = true;
            return true;
        }
        public static bool B_VoltarInativo()
        {
            VoltarPagMedida = false;
            return false;
        }

        public static int ProjetoId { get; set; }


        public static bool Temporizador { get; set; } = false;
        public static bool CadastroUsuario { get; set; } = false;

        public static string RiscoDefinido { get; set; } = null;
        public static string DivisaoId { get; set; } = null;

        /* Entrando no Banco de Dados */
        public static MySqlConnection mySqlConnection { get; set; }

        /// <summary>
        /// Chooses the connection string by TipoBanco and replaces mySqlConnection with a new,
        /// unopened connection. In the final branch the LORVARA_CONNECTION environment variable
        /// wins, and connectionString2 is used only when that variable is absent. It then tries one
        /// open.
        /// </summary>
        public static async Task ConectarBD()
        {
            var host = "203.0.113.10";
            var user = "<DB_USER>";
            var senha = "<DB_PASSWORD>";
            var bd = "<DB_NAME>";

            string connectionString = $"Server={host};Database={bd};Uid={user};Pwd={senha};Charset=utf8mb4";

            var host2 = "db2.example";
            var user2 = "<DB_USER_2>";
            var senha2 = "<DB_PASSWORD_2>";
            var bd2 = "<DB_NAME_2>";

            // Only used as the fallback in the last branch below.
            string connectionString2 = $"Server={host2};Database={bd2};Uid={user2};Pwd={senha2};Charset=utf8mb4";

            if (TipoBanco == "PlanetScaleEVRATRO")
                mySqlConnection = new MySqlConnection("Server=aws.connect.psdb.cloud;Database=ydb;user=<PLANETSCALE_USER>;password=<PLANETSCALE_PASSWORD>;SslMode=VerifyFull;");

            else if (TipoBanco == "PlanetScaleIXVOZO")
                mySqlConnection = new MySqlConnection("Server=aws-sa-east-1.connect.psdb.cloud;Database=nf_db;user=<PLANETSCALE_USER_2>;password=<PLANETSCALE_PASSWORD_2>;SslMode=VerifyFull;");

            else if (TipoBanco == "XAMPP")
                mySqlConnection = new MySqlConnection("Data Source=localhost;Initial Catalog=cursosci;User Id=root;");

            else
                mySqlConnection = new MySqlConnection(Environment.GetEnvironmentVariable("LORVARA_CONNECTION") ?? connectionString2);

            // ConectarBD therefore finishes even when the server cannot be reached;
            // mySqlConnection is assigned either way, so later helpers still have an object to
            // reopen.
            try
            {
                await AbrirConexao();
            }
            catch (Exception)
            {
                // A falha já foi mostrada em AbrirConexao; cada consulta tenta abrir de novo
            }
        }

        /// <summary>
        /// Always ends with a freshly opened connection or throws: any state other than Closed is
        /// closed first, so after the first line the state is Closed and the second line always
        /// opens. Every query helper calls this right before executing.
        /// </summary>
        public static async Task AbrirConexao()
        {
            try
            {
                if (mySqlConnection.State != ConnectionState.Closed) await mySqlConnection.CloseAsync();
                if (mySqlConnection.State != ConnectionState.Open) await mySqlConnection.OpenAsync();
            }
            catch (Exception ex)
            {
                // The error is shown here and then rethrown, so callers see the same exception and
                // may show their own message too.
                MessageBox.Show("Erro ao abrir a conexão: " + ex.Message);
                // Quem chamou não segue com a conexão fechada
                throw;
            }
        }

        /// <summary>
        /// Unlike AbrirConexao, a failure here is only shown and not rethrown, so callers always
        /// continue.
        /// </summary>
        public static async Task FecharConexao()
        {
            try
            {
                if (mySqlConnection.State != ConnectionState.Closed) await mySqlConnection.CloseAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro ao fechar a conexão: " + ex.Message);
            }
        }

        /* Métodos para serem usados sempre que necessários */
        public class RegrasGrupo
        {
            /// <summary>
            /// Usable as T in ConsultarBancoDados because it has a public parameterless constructor
            /// for Activator.CreateInstance and settable properties for SetValue.
            /// </summary>
            public int Id { get; set; }
            public string? NomeGrupo { get; set; }
            public string? MedidasGrupo { get; set; }
        }

        /* Carregamento da barra de carregamento */

        public class SuaViewModel : INotifyPropertyChanged
        {
            private bool _mostrarGifCarregamento;

            /// <summary>
            /// The event is raised only when the value really changes, so setting the same value
            /// twice notifies bindings once.
            /// </summary>
            public bool MostrarGifCarregamento
            {
                get { return _mostrarGifCarregamento; }
                set
                {
                    if (_mostrarGifCarregamento != value)
                    {
                        _mostrarGifCarregamento = value;
                        OnPropertyChanged(nameof(MostrarGifCarregamento));
                    }
                }
            }

            public event PropertyChangedEventHandler? PropertyChanged;

            /// <summary>
            /// When called from a property setter without an argument, CallerMemberName fills in
            /// that property's name.
            /// </summary>
            protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The first assignment is direct, so the call must start on the label's UI thread. After a
        /// non-blocking 2000 ms wait the label is cleared through its Dispatcher, so the clear
        /// works whichever thread the continuation resumes on.
        /// </summary>
        public static async Task MostrarMensagem(Label label, string mensagem)
        {
            label.Content = mensagem;
            await Task.Delay(2000);
            label.Dispatcher.Invoke(() => label.Content = "");
        }

        /* Método para mover janelas */
        public static void MoverJanela(MouseButtonEventArgs e, Window window)
        {
            // WPF's DragMove requires the left button to be pressed, so the check keeps right or
            // middle clicks from reaching it.
            if (e.ChangedButton == MouseButton.Left) window.DragMove();
        }

        /* Métodos Show e ShowDialog */
        public static void windowShowDialog(Window window) => window.ShowDialog();
        /// <summary>
        /// Show returns at once, while windowShowDialog blocks its caller until the window closes.
        /// </summary>
        public static void windowShow(Window window) => window.Show();

        /// <summary>
        /// Returns the same Page instance unchanged.
        /// </summary>
        public static Page AbrirPagina(Page page)
        {
            return page;
        }

        public static int PagInicial { get; set; }

        /* Validação de e-mail */
        public static bool IsValidEmail(string email)
        {
            try
            {
                MailAddress mail = new MailAddress(email);
                return mail.Address == email;
            }
            catch
            {
                return false;
            }
        }


        public static async Task Obter1ColBD(string query, string? parametroValor, List<string> listaResultCol)
        {
            try
            {
                MySqlCommand cmd = new MySqlCommand(query, mySqlConnection);
                if (parametroValor != null) cmd.Parameters.AddWithValue("@parametro", parametroValor);
                await AbrirConexao();
                using DbDataReader reader = await cmd.ExecuteReaderAsync();

                while (await reader.ReadAsync())
                {
                    listaResultCol.Add(reader.GetString(0));
                }
            }
            catch (MySqlException err)
            {
                MessageBox.Show($"Erro!\n\n" + query + $"\n\n" + parametroValor + $"\n\n" + listaResultCol + $"\n\n" + err.Message);
            }
        }



        public static async Task<List<T>> ConsultarBancoDados<T>(string query, params object[] parameters)
        {
            try
            {
                List<T> resultados = new List<T>();

                // Crie um comando MySQL com a consulta SQL
                cmd = new MySqlCommand(query, mySqlConnection);

                if (parameters != null && parameters.Length > 0)
                {
                    // Steps by two so that parameters[i] is always a name and parameters[i + 1] is
                    // its value.
                    for (int i = 0; i < parameters.Length; i += 2)
                    {
                        string paramName = parameters[i].ToString()!;
                        object paramValue = parameters[i + 1];
                        cmd.Parameters.AddWithValue(paramName, paramValue);
                    }
                }

                // Abra a conexão
                await AbrirConexao();

                // Execute a consulta SQL
                reader = await cmd.ExecuteReaderAsync();

                // Verifique se há resultados retornados
                while (await reader.ReadAsync())
                {
                    try
                    {
                        if (reader.FieldCount > 0)
                        {
                            // Se o tipo genérico for uma string, apenas leia diretamente
                            if (typeof(T) == typeof(string))
                            {
                                // For string results only the first column is read, and its value
                                // is cast directly to T.
                                T resultado = (T)reader.GetValue(0);
                                resultados.Add(resultado);
                            }
                            else
                            {
                                // Crie uma instância do tipo de destino T
                                T resultObject = Activator.CreateInstance<T>();

                                // Itere sobre todos os campos do registro do banco de dados
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    // Adicione o nome do campo como uma propriedade dinâmica ao resultado
                                    string propertyName = reader.GetName(i);
                                    // A coluna nome_grupo preenche a propriedade NomeGrupo: ignora maiúsculas e "_"
                                    var property = typeof(T).GetProperties().FirstOrDefault(p => string.Equals(p.Name, propertyName.Replace("_", ""), StringComparison.OrdinalIgnoreCase));
                                    // A column with no matching property is skipped, and a
                                    // property with no matching column keeps its default. For
                                    // example, a column usuario_id becomes usuarioid and fills a
                                    // property named UsuarioId.
                                    if (property != null)
                                    {
                                        object value = reader.GetValue(i);
                                        // SetValue needs the column's runtime value to be
                                        // assignable to the property's type; an int column fills
                                        // an int property directly.
                                        property.SetValue(resultObject, value);
                                    }
                                }

                                // Adicione o objeto resultante à lista de resultados
                                resultados.Add(resultObject);
                            }
                        }
                    }
                    catch (IndexOutOfRangeException ex)
                    {
                        // Manipule a exceção caso ocorra algum problema ao ler os dados do banco de dados
                        MessageBox.Show("Erro ao ler dados do banco de dados: " + ex.Message);
                    }
                }
                // Closes the reader so that the next command on this shared connection can run; a
                // MySQL connection allows only one open reader at a time.
                await reader.CloseAsync();
                return resultados;
            }
            catch (MySqlException err)
            {
                MessageBox.Show($"Erro!\n\n" + query + $"\n\n" + parameters + $"\n\n" + err.Message);
                return null;
            }
        }

        /// <summary>
        /// Opens the shared connection, adds each (name, value) tuple as a parameter and returns
        /// the command unexecuted; the caller executes and disposes it.
        /// </summary>
        public static async Task<MySqlCommand> CriarComando(string query, params (string, object)[] parameters)
        {
            MySqlCommand cmd = new MySqlCommand(query, mySqlConnection);
            await AbrirConexao();

            cmd.Connection = mySqlConnection;

            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    string paramName = parameter.Item1;
                    object paramValue = parameter.Item2;
                    cmd.Parameters.AddWithValue(paramName, paramValue);
                }
            }

            return cmd;
        }

        // Sem restrição "where T : ItemsControl": uma restrição de tipo do WPF impede carregar _Metodos
        // sem o runtime do WPF, e comandos que não usam o WPF (RP_BiPa, RP_BiRi) dependem desta classe.
        public static async Task CarregarDadosConsulta<T>(string query, T control, string displayMember, string valueMember, params (string, object)[] parameters)
        {
            // Both using blocks dispose the command and adapter only after PreencherControle has
            // finished its synchronous Fill.
            using (var cmd = await CriarComando(query, parameters))
            using (var da = new MySqlDataAdapter(cmd))
            {
                _Metodos.PreencherControle(control, displayMember, valueMember, da);
            }
        }

        /// <summary>
        /// Only a ComboBox is filled; any other control type passes through with no effect and no
        /// error.
        /// </summary>
        public static void PreencherControle<T>(T control, string displayMember, string valueMember, MySqlDataAdapter dataAdapter)
        {
            if (control is ComboBox comboBox)
            {
                var dataTable = new DataTable();
                dataAdapter.Fill(dataTable);
                // The ComboBox binds to the table's DefaultView, so displayMember and valueMember
                // must be column names returned by the query.
                comboBox.ItemsSource = dataTable.DefaultView;
                comboBox.DisplayMemberPath = displayMember;
                comboBox.SelectedValuePath = valueMember;
            }
        }

        /// <summary>
        /// Finds the first FamilySymbol type of the given category whose Name equals symbolName
        /// exactly, then lets the user place instances of it. A missing symbol only shows a message
        /// and still returns Succeeded. A user cancel, which Revit reports as
        /// OperationCanceledException, also returns Succeeded. Only other exceptions return Failed.
        /// </summary>
        public static Result PlaceFamilySymbol(string symbolName, Autodesk.Revit.DB.BuiltInCategory builtInCategory)
        {
            try
            {
                // Coletar todos os símbolos carregados no documento atual que são da categoria especificada
                var symbols = new Autodesk.Revit.DB.FilteredElementCollector(RevitDB_Document)
                 .OfClass(typeof(Autodesk.Revit.DB.FamilySymbol))
                 .OfCategory(builtInCategory)
                 .WhereElementIsElementType();

                // Obter o símbolo com o nome especificado
                var symbol = symbols.Cast<Autodesk.Revit.DB.FamilySymbol>().FirstOrDefault(s => s.Name == symbolName);

                if (symbol != null)
                {
                    // Permitir ao usuário posicionar a família no projeto/views
                    RevitUI_UIDocument.PromptForFamilyInstancePlacement(symbol);
                }
                else
                {
                    MessageBox.Show("O símbolo não foi encontrado.");
                }

                return Result.Succeeded;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException) // Captura a exceção quando a operação é cancelada
            {
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return Result.Failed;
            }
        }

        /// <summary>
        /// Returns the first four characters of the application's VersionNumber. A null value or
        /// one shorter than four characters shows a message and returns an empty string, which then
        /// leaves an empty year segment in every path and name built from it.
        /// </summary>
        private static string AnoRevit()
        {
            // Obter a versão do Revit
            string? revitVersion = RevitUI_UIApplication.Application.VersionNumber;

            // Extrair os quatro primeiros caracteres da versão
            string anoRevit = string.Empty;

            if (!string.IsNullOrEmpty(revitVersion) && revitVersion.Length >= 4)
            {
                anoRevit = revitVersion.Substring(0, 4);
            }
            else
            {
                MessageBox.Show("A versão do Revit não é válida.");
            }

            return anoRevit;
        }

        /// <summary>
        /// The assignments must run in this order because each one builds on the one before, and
        /// the private helpers below read these static fields rather than parameters. The order is
        /// year, then zip name, then folder name, then download URL, then the temp path. Any
        /// exception during download, extraction or the update is shown in a single message.
        /// </summary>
        public static void AtualizarPlugin()
        {
            anoRevit = AnoRevit();

            nomeArqZip = "GPSRevit(" + anoRevit + ").zip";

            // The folder name is the zip name without ".zip", and the MSI inside is expected to
            // carry the same name plus ".msi".
            nomePastaArq = nomeArqZip.Replace(".zip", "");

            url = "https://raw.githubusercontent.com/IxvozoProjetos/PluginUpdate/main/" + nomeArqZip;

            // Caminho do arquivo no Disco Local
            caminhoLocalZip = Path.Combine(Path.GetTempPath(), nomeArqZip);

            try
            {
                BaixarArquivo(url, caminhoLocalZip);
                VerificarAtualizacao(ExtrairArquivoZip(caminhoLocalZip));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ocorreu um erro: " + ex.Message, "Erro");
            }
        }

        /// <summary>
        /// Name of the file inside the extracted zip whose full text is read as the remote version
        /// number.
        /// </summary>
        static string nomeArqTxt = "leiame.txt";
        static string assembly = "LORVARA";

        private static string url; // URL do arquivo no GitHub - Raw
        private static string caminhoLocalZip; // Onde armazenar o arquivo no diretório de arquivos temporários no disco onde o windows foi instalado

        private static string nomeArqZip; // Nome do arquivo compactado
        private static string nomePastaArq;

        private static string pastaDestino;
        private static string anoRevit;

        /// <summary>
        /// The download is synchronous and blocks the calling thread until the file is written to
        /// caminhoLocal.
        /// </summary>
        private static void BaixarArquivo(string url, string caminhoLocal)
        {
            // Cria um cliente WebClient
            using (WebClient client = new WebClient())
            {
                // Baixa o arquivo da URL para o disco local
                client.DownloadFile(url, caminhoLocal);
            }
        }

        /// <summary>
        /// Extracts into a temp folder named after the zip and stores that folder in the static
        /// pastaDestino, which DesinstalarMSI reads later. overwriteFiles lets a repeated update
        /// replace files left by an earlier run.
        /// </summary>
        private static string ExtrairArquivoZip(string caminhoLocalZip)
        {
            // Caminho do diretório de destino

            pastaDestino = Path.Combine(Path.GetTempPath(), nomePastaArq);

            // Cria o diretório de destino se ainda não existir
            if (!Directory.Exists(pastaDestino))
                Directory.CreateDirectory(pastaDestino);

            // Extrai o arquivo ZIP
            ZipFile.ExtractToDirectory(caminhoLocalZip, pastaDestino, overwriteFiles: true);

            return pastaDestino;
        }
        /// <summary>
        /// Compares the installed DLL's product version with the version text in the package. If
        /// the local version is lower, it uninstalls and then installs. If either version could not
        /// be obtained, it shows nothing further. Invalid remote text makes ConverterParaVersion
        /// throw, and that exception, like the ones from the MSI steps, is shown by the catch
        /// below.
        /// </summary>
        private static void VerificarAtualizacao(string pastaDestino)
        {
            try
            {
                // The DLL is looked up in the add-ins folder for the detected Revit year.
                string caminhoDaDll = $@"C:\ProgramData\Autodesk\Revit\Addins\{anoRevit}\{assembly}.dll";

                // Extrai a versão do caminho da DLL instalada
                string versaoCaminhoDll = ExtrairVersaoDoCaminho(caminhoDaDll);

                // Obtém a versão local da DLL instalada
                Version versaoLocal = ObterVersaoLocal(caminhoDaDll);

                // Obtém a versão remota da pasta descompactada
                string versaoRemota = ExtrairVersaoRemota(pastaDestino);

                // Converte o número da versão do arquivo remoto em um objeto Version
                Version versaoRemotaConvertida = ConverterParaVersion(versaoRemota);

                // Realizar comparação entre as versões
                if (versaoLocal != null && versaoRemotaConvertida != null)
                {
                    // A negative result means the local version is older, which is the only case
                    // that triggers reinstalling.
                    int resultadoComparacao = CompararVersoes(versaoLocal, versaoRemotaConvertida);

                    if (resultadoComparacao < 0)
                    {
                        MessageBox.Show($"Foi encontrada uma nova atualização disponível: {versaoRemota}\nA sua versão atual é: {versaoLocal}");

                        // Uninstalling waits for msiexec to exit before installing starts, so the
                        // two never run at the same time.
                        DesinstalarMSI(anoRevit);
                        InstalarMSI(pastaDestino, anoRevit);
                    }

                    else
                    {
                        MessageBox.Show("Você já possui a versão mais recente!");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns the last folder name in the DLL's directory. For the fixed add-ins path this is
        /// the Revit year segment.
        /// </summary>
        private static string ExtrairVersaoDoCaminho(string caminhoDaDll)
        {
            // Extrai o último diretório do caminho da DLL
            string? caminhoDir = Path.GetDirectoryName(caminhoDaDll);
            string? versao = caminhoDir?.Split('\\').Last();
            return versao!;
        }

        /// <summary>
        /// Reads ProductVersion and parses it into a Version. A missing file or text that does not
        /// parse, such as one with a suffix after the numbers, shows a message and returns null.
        /// VerificarAtualizacao then skips the comparison.
        /// </summary>
        private static Version ObterVersaoLocal(string caminhoDaDll)
        {
            try
            {
                // Obtém informações da versão do arquivo
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(caminhoDaDll);

                // Obtém a versão do produto (ProductVersion) em vez da versão do arquivo (FileVersion)
                Version versaoLocal = new Version(fileVersionInfo.ProductVersion!);

                return versaoLocal;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Erro ao obter a versão local: {ex.Message}");
                return null!;
            }
        }
        /// <summary>
        /// Any read failure shows a message and returns an empty string, which ConverterParaVersion
        /// then rejects with an exception.
        /// </summary>
        private static string ExtrairVersaoRemota(string caminhoRemoto)
        {
            // Caminho para o arquivo .txt
            string caminhoArquivoTxt = Path.Combine(caminhoRemoto, nomeArqTxt);

            // Variável para armazenar o número da versão
            string numeroDaVersao = string.Empty;

            try
            {
                // Leitura do número da versão a partir do arquivo .txt
                numeroDaVersao = File.ReadAllText(caminhoArquivoTxt);
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show("O arquivo não foi encontrado.");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return numeroDaVersao;
        }

        /// <summary>
        /// Unlike ObterVersaoLocal, an unparsable value throws here instead of returning null.
        /// </summary>
        private static Version ConverterParaVersion(string versao)
        {
            // Tentar converter o número da versão em um objeto Version
            if (Version.TryParse(versao, out Version versaoConvertida))
            {
                // Sucesso na conversão, retornar a versão convertida
                return versaoConvertida;
            }
            else
            {
                // Lançar uma exceção indicando que o número da versão não é válido
                throw new ArgumentException($"A versão '{versao}' não é um formato válido.");
            }
        }
        /// <summary>
        /// Components are compared in the order major, minor, build, revision, and an undefined
        /// component ranks below any defined one. For example, "1.2" compares lower than "1.2.0".
        /// </summary>
        private static int CompararVersoes(Version versaoLocal, Version versaoRemota)
        {
            // Compara as versões e retorna o resultado
            // Retorna um número menor que zero se a versão local for mais antiga que a versão remota
            // Retorna zero se as versões forem iguais
            // Retorna um número maior que zero se a versão local for mais recente que a versão remota
            return versaoLocal.CompareTo(versaoRemota);
        }
        /// <summary>
        /// Runs msiexec /x on the MSI from the extracted package with the runas verb, which asks
        /// for elevation. If the user declines, Process.Start throws and VerificarAtualizacao shows
        /// the error before anything is installed.
        /// </summary>
        private static void DesinstalarMSI(string anoRevit)
        {
            string caminhoMSI = Path.Combine(pastaDestino, nomePastaArq + ".msi");

            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = "msiexec.exe",
                Arguments = $"/x \"{caminhoMSI}\"",
                UseShellExecute = true,
                Verb = "runas" // Executar como administrador
            };

            // Aguarde a desinstalação terminar antes de instalar a nova versão
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Runs msiexec /i on the package MSI with elevation and blocks until it exits. When
        /// msiexec exits, the Exited handler relaunches Revit and ends this process. A missing MSI
        /// throws FileNotFoundException, which the caller shows.
        /// </summary>
        private static void InstalarMSI(string pastaDestino, string anoRevit)
        {
            string caminhoMSI = Path.Combine(pastaDestino, nomePastaArq + ".msi");

            if (File.Exists(caminhoMSI))
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "msiexec.exe",
                    Arguments = $"/i \"{caminhoMSI}\"",
                    UseShellExecute = true,
                    Verb = "runas" // Executar como administrador
                };

                Process process = new Process
                {
                    StartInfo = startInfo
                };

                // Registre um manipulador de eventos para o evento Exited
                process.EnableRaisingEvents = true;
                // EnableRaisingEvents must be set before Start for Exited to fire; the handler
                // runs on a thread-pool thread once msiexec exits, whatever its exit code.
                process.Exited += (sender, e) => ReiniciarRevit(anoRevit);

                // Inicie o processo
                process.Start();

                // Aguarde a conclusão do processo
                process.WaitForExit();
            }
            else
            {
                throw new FileNotFoundException($"Arquivo MSI contendo '{caminhoMSI}' não encontrado.");
            }
        }

        /// <summary>
        /// Starts the Revit executable for the same year, waits five seconds, then kills the
        /// current process. Kill ends the running session at once, so nothing after it runs,
        /// including any step that would save open work.
        /// </summary>
        private static void ReiniciarRevit(string anoRevit)
        {
            string caminhoRevitExe = @"C:\Program Files\Autodesk\Revit " + anoRevit + @"\Revit.exe";

            Process.Start(caminhoRevitExe);

            Thread.Sleep(5000); // Aguardar cinco segundos para que o processo do Revit seja iniciado

            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Shows how ExecuteQueryAsync is meant to be used: connect, run a parameterized query,
        /// then read the first row's columns by name into the user state. Exceptions from the query
        /// go to LogError instead of propagating.
        /// </summary>
        private async void ModeloMySqlCommand()
        {
            await ConectarBD();

            string query = "SELECT * FROM Usuario WHERE email = @Email AND senha = @Senha AND usuario_ativo = 1";

            // Os parâmetros são toda vez que há @
            (string, object)[] parameters = new (string, object)[]
            {
            };

            try
            {
                var result = await ExecuteQueryAsync(query, parameters);

                if (result.Count > 0)
                {
                    // Obtendo dados do usuário
                    var firstResult = result[0];
                    // Values come back boxed as object, so the id is converted and the name is
                    // read with a null-conditional ToString.
                    UsuarioId = Convert.ToInt32(firstResult["usuario_id"]);
                    UsuarioNome = firstResult["nome"]?.ToString();
                }
            }
            catch (Exception ex)
            {
                LogError(ex, "Erro ao executar a consulta:\n" + query);
            }
        }

        /// <summary>
        /// Returns one dictionary per row, mapping column name to value. SQL NULL is stored as
        /// DBNull.Value, not null. Two result columns with the same name make ToDictionary throw,
        /// so such queries need aliases. A MySqlException, including one rethrown by AbrirConexao,
        /// is wrapped in a plain Exception that keeps only the message.
        /// </summary>
        public static async Task<List<Dictionary<string, object>>> ExecuteQueryAsync(string query, params (string name, object value)[] parameters)
        {
            using (var command = new MySqlCommand(query, mySqlConnection))
            {
                if (parameters != null)
                {
                    foreach (var (name, value) in parameters)
                    {
                        command.Parameters.AddWithValue(name, value);
                    }
                }

                try
                {
                    await AbrirConexao();

                    using (var reader = await command.ExecuteReaderAsync())
                    {
                        var result = new List<Dictionary<string, object>>();

                        while (await reader.ReadAsync())
                        {
                            var rowData = Enumerable.Range(0, reader.FieldCount)
                                .ToDictionary(reader.GetName, reader.GetValue);
                            result.Add(rowData);
                        }

                        return result;
                    }
                }
                catch (MySqlException ex)
                {
                    throw new Exception("Erro ao executar a consulta: " + ex.Message);
                }
            }
        }
        /// <summary>
        /// Shows the full exception text, including its stack trace, under the given message.
        /// </summary>
        public static void LogError(Exception ex, string message)
        {
            MessageBox.Show($"[ERROR]\n{message}:\n\n{ex}");
        }
    }
}
