/*
 * Tracks the time spent on a job stored in MySQL. On load the window fills cmbProjetos with the
 * user's jobs, and the selected Job_id keys every read and write. Starting reads the saved
 * tempoJob seconds and moves tempoInicio back by that amount. A one-second DispatcherTimer can
 * then show the saved time plus the current session as hh:mm:ss. Stopping or closing writes that
 * running total back to the same row. The start, stop and tick paths share tempoInicio and the
 * timer's enabled state.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using System.Windows;
using Autodesk.Revit.UI;
using MySql.Data.MySqlClient;

namespace LORVARA
{
    /// <summary>
    /// Holds a total time built from a row whose TempoTotal column is a whole number of seconds;
    /// for example, 90 becomes 00:01:30.
    /// </summary>
    public class TempoExecucao {
        public TimeSpan TempoTotal { get; set; }

        public TempoExecucao() { }

        public TempoExecucao(MySqlDataReader reader) {
            TempoTotal = TimeSpan.FromSeconds(reader.GetInt32("TempoTotal"));
        }
    }

    public partial class DOCTemporizador : Window
    {

        /// <summary>
        /// DispatcherTimer raises Tick on the UI thread, once a second while it is enabled.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer(){Interval = TimeSpan.FromSeconds(1)};

        /// <summary>
        /// Stays default until the first successful start, which is how the tick and start paths
        /// tell whether a session has begun. After that it holds the current time minus the saved
        /// total.
        /// </summary>
        private DateTime tempoInicio;

        #region Construtor e BotãoIniciar
        public DOCTemporizador()
        {
            
            InitializeComponent();
            timer.Tick += (sender, e) => AtualizarTempoDecorrido();
            PositionWindow();
        }

        private void AtualizarTempoDecorrido()
        {
            // Before any start nothing is drawn, so the label keeps its initial content.
            if (tempoInicio != default)
            {
                double tempoDecorridoEmSegundos = (DateTime.Now - tempoInicio).TotalSeconds;
                AtualizarLblHoras(tempoDecorridoEmSegundos);          
            }
        }

        /// <summary>
        /// Splits a second count into hours, minutes and seconds by truncation. For example, 3725.8
        /// s gives 1 h, 125.8/60 = 2 min and 5 s, shown as 01:02:05. Hours are not capped, so 100 h
        /// shows as 100.
        /// </summary>
        private void AtualizarLblHoras(double tempoDecorridoEmSegundos)
        {
            // Calcular as horas, minutos e segundos decorridos
            int horas = (int)(tempoDecorridoEmSegundos / 3600); // Convertendo segundos em horas
            int minutos = (int)((tempoDecorridoEmSegundos % 3600) / 60); // Convertendo segundos restantes em minutos
            int segundos = (int)(tempoDecorridoEmSegundos % 60); // Convertendo segundos restantes em segundos

            
                // Formatar o tempo decorrido e exibir no label "lblHoras"
                Dispatcher.Invoke(() => lblHoras.Content = $"{horas:D2}:{minutos:D2}:{segundos:D2}");
            
        }
        
        private async void btnIniciar_Click(object sender, RoutedEventArgs e)
        {

                try
                {               
                    // This first read only refreshes the label when a session already exists. The
                    // value that restarts the timer comes from RecuperarTempoSalvoNoBancoDeDados
                    // below.
                    string query = "SELECT tempoJob FROM Job WHERE Job_id = @Job_id";
                    var cmd = new MySqlCommand(query, _Metodos.mySqlConnection);
                    cmd.Parameters.AddWithValue("@Job_id", cmbProjetos.SelectedValue);
                    await _Metodos.AbrirConexao();

                    using var reader = await cmd.ExecuteReaderAsync();
                    MySqlDataReader mysqlReader = reader as MySqlDataReader;

                    if (mysqlReader != null && mysqlReader.Read())
                    {
                        // tempoJob is read as a double of seconds, the same unit PararTemporizador
                        // writes.
                        double tempoJobFromDatabase = reader.GetDouble(0); // Índice da coluna "tempoJob"
                        if (tempoInicio != default)
                        {
                            // tempoInicio already includes the saved time; a stopped timer shows
                            // the saved total.
                            double tempoDecorrido = timer.IsEnabled ? (DateTime.Now - tempoInicio).TotalSeconds : tempoJobFromDatabase;
                            AtualizarLblHoras(tempoDecorrido);
                        }
                        reader.Close();
                        mysqlReader.Close();
                        MessageBox.Show("Temporizador iniciado!");
                    }



                }
                catch (MySqlException err)
                {
                    MostrarErro("Erro ao atualizar registro", err);
                }
        
            // A click while the timer runs does not reset tempoInicio, so the running total
            // carries on.
            if (!timer.IsEnabled)
            {
                // A failed read does not start the timer, so stopping cannot overwrite the saved
                // total with this session alone.
                TimeSpan? tempoSalvo = await RecuperarTempoSalvoNoBancoDeDados();
                if (tempoSalvo == null) return;
                double tempoSalvoEmSegundos = tempoSalvo.Value.TotalSeconds;

                // Moves the start time back by the saved total. With 3600 s saved, tempoInicio
                // becomes one hour before now, so the next tick shows 01:00:00 and counts on from
                // there.
                tempoInicio = DateTime.Now - TimeSpan.FromSeconds(tempoSalvoEmSegundos);

                // Inicia o temporizador
                timer.Start();
            }
           
        }


        private async void btnParar_Click(object sender, RoutedEventArgs e)
        {
            await PararTemporizador();
        }
        #endregion

        /// <summary>
        /// Only acts on a running timer, so a second stop or closing an idle window writes nothing.
        /// The value written is the full total since the moved-back start: 3600 s saved plus 90 s
        /// of this session stores 3690.
        /// </summary>
        private async Task PararTemporizador()
        {

            
            try
            {
                if (timer.IsEnabled)
                {
                    timer.Stop();

                    // Atualizar o registro no banco de dados com o tempo decorrido
                    double tempoDecorrido = (DateTime.Now - tempoInicio).TotalSeconds;
                    await _Metodos.AbrirConexao();
                    string query = "UPDATE Job SET tempoJob = @tempoDecorrido WHERE Job_id = @Job_id";
                    var cmd = new MySqlCommand(query, _Metodos.mySqlConnection);
                    cmd.Parameters.AddWithValue("@Job_id", cmbProjetos.SelectedValue);
                    cmd.Parameters.AddWithValue("@tempoDecorrido", tempoDecorrido);
                    // Runs synchronously on the UI thread, even though the surrounding method is
                    // async.
                    cmd.ExecuteNonQuery();

                    MessageBox.Show("Temporizador parado!");
                }

            }
            catch (MySqlException err)
            {
                MessageBox.Show($"Erro ao parar o temporizador!\n{err.Message}");
            }

        }

        /// <summary>
        /// Runs the same SELECT as the start handler for the selected Job_id and returns the first
        /// row's tempoJob as a TimeSpan.
        /// </summary>
        private async Task<TimeSpan?> RecuperarTempoSalvoNoBancoDeDados()
        {
            // Stays zero when no row matches, so the timer then counts from 00:00:00. A failed
            // read gives null.
            TimeSpan tempoSalvo = TimeSpan.Zero;

            try
            {               
                    string query = "SELECT tempoJob FROM Job WHERE Job_id = @Job_id";
                    var cmd = new MySqlCommand(query, _Metodos.mySqlConnection);
                    cmd.Parameters.AddWithValue("@Job_id", cmbProjetos.SelectedValue);
                    await _Metodos.AbrirConexao();
                    using var reader = await cmd.ExecuteReaderAsync();
                    MySqlDataReader mysqlReader = reader as MySqlDataReader;

          
                    if (mysqlReader != null && mysqlReader.Read())
                    {
                        double tempoSalvoFromDatabase = reader.GetDouble(0); // Índice da coluna "tempoJob"
                        tempoSalvo = TimeSpan.FromSeconds(tempoSalvoFromDatabase);
                    }
                
            }
            catch (MySqlException err)
            {
                MostrarErro("Erro ao recuperar tempo do banco de dados", err);
                MessageBox.Show($"Temporizador parado!");
                return null;
            }

            return tempoSalvo;
        }

        private async Task CarregarProjetosDoUsuario()
        {
            try
            {

                string query = "SELECT * FROM Job WHERE usuario_id = @usuario_id";
                MySqlCommand cmd = new MySqlCommand(query, _Metodos.mySqlConnection);
                cmd.Parameters.AddWithValue("@usuario_id", _Metodos.UsuarioId);
                await _Metodos.AbrirConexao();
                using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                {
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    cmbProjetos.ItemsSource = dt.DefaultView;
                    cmbProjetos.DisplayMemberPath = "nome_job"; // Nome do campo que você deseja mostrar
                    cmbProjetos.SelectedValuePath = "Job_id"; // Caminho do ID para seleção

                }

            }
            catch (MySqlException err)
            {
                MessageBox.Show($"Erro ao carregar projetos do usuário!\n{err.Message}");
            }
        }

        private void MostrarErro(string mensagem, Exception exception)
        {
            // Interpolating the exception itself shows its full ToString text, including the type
            // and stack trace, not only the message.
            MessageBox.Show($"{mensagem}\nDetalhes do erro: {exception}");
        }

        private void PositionWindow()
        {
            if (_Metodos.RevitUI_UIApplication != null)
            {
                IntPtr revitWindowHandle = _Metodos.RevitUI_UIApplication.MainWindowHandle;
            }
        }

        /// <summary>
        /// Projects load only after the window is loaded, so the combo box stays empty until that
        /// query completes.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PositionWindow();
            await CarregarProjetosDoUsuario();
        }

        private async void btnFechar_Click(object sender, RoutedEventArgs e)
        {
            // The shared _Metodos.Temporizador flag is cleared first. The awaited stop then writes
            // any running total before Close runs.
            _Metodos.Temporizador = false;
            await PararTemporizador();
            Close();
        }

        private void btnMinimizar_Click(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;


    }
}
