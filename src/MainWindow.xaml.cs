/*
 * Hosts the add-in's main panel. On load it connects to the database and navigates its frame
 * F_Dashboard to a page chosen by the shared _Metodos.TituloPagina. For a logged-in user it shows
 * the admin button and fills the state box from a cached value or a one-time query. Its buttons
 * navigate between pages, log out and change the cached state, reading and writing flags held in
 * _Metodos. The constructor registers the window in _Metodos.usuarioPainel so other code can reach
 * it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;


namespace LORVARA
{
    public partial class MainWindow : Window
    {

        public MainWindow()
        {
            InitializeComponent();
            B_UsuarioNome.Content = $"Bem-vindo!";
            _Metodos.usuarioPainel = this;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The connection is opened before any page is created. If it fails, page selection
                // is skipped entirely and the error lands in the outer message box.
                await _Metodos.ConectarBD();

                //Determinar página inicial
                switch (_Metodos.TituloPagina)
                {
                    case "PainelRVT":
                        F_Dashboard.Navigate(_Metodos.AbrirPagina(new UsuarioProjetos()));
                        break;
                    case "Brigada":
                        F_Dashboard.Navigate(_Metodos.AbrirPagina(new MPBrigada()));
                        break;
                    case "Filtrar":
                        F_Dashboard.Navigate(_Metodos.AbrirPagina(new ARQSelecionarElemento()));
                        break;
                    case "Niveis":
                        F_Dashboard.Navigate(_Metodos.AbrirPagina(new ARQNiveis()));
                        break;
                    case "Hidrante":
                        F_Dashboard.Navigate(_Metodos.AbrirPagina(new MPHidrante()));
                        break;
                    case "InserirMemorial":
                        F_Dashboard.Navigate(_Metodos.AbrirPagina(new DOCInserirMemorial()));
                        break;
                    case "EmConstrucao":
                        Close();
                        System.Windows.MessageBox.Show($"Página em construção: ");
                        break;
                    case "CMAR":
                        F_Dashboard.Navigate(_Metodos.AbrirPagina(new MPControleMateriais()));
                        break;
                    case "Sprinkler":
                        F_Dashboard.Navigate(_Metodos.AbrirPagina(new ARQInserirSprinkler()));
                        break;
                    // An empty title, as left by logout, closes the window instead of showing a
                    // page. Execution still continues to the logged-in check below.
                    case "":
                        Close();
                        break;
                    // Any other title, null included, falls back to the login page and records
                    // "Login" as the current title.
                    default:
                        _Metodos.TituloPagina = "Login";
                        F_Dashboard.Navigate(_Metodos.AbrirPagina(new UsuarioLogin()));
                        break;
                }

                if (_Metodos.UsuarioLogado)
                {
                    // The level is compared as the string "7", and only that level reveals the
                    // admin button.
                    if (_Metodos.UsuarioNivel == "7")
                        Administrar.Visibility = Visibility.Visible;
                     // The state is queried only when nothing is cached, so later loads in the
                     // same session reuse _Metodos.UsuarioEstado without a database call.
                     if (string.IsNullOrEmpty(_Metodos.UsuarioEstado))
                    {
                        // Executa a query para obter o estado do usuário
                        string query = "SELECT estado FROM Usuario WHERE usuario_id = @Id";
                        var parameters = new (string, object)[]
                        {
                                ("@Id", _Metodos.UsuarioId)
                        };

                        try
                        {
                            
                            // Executa a consulta no banco de dados
                            var result = await _Metodos.ExecuteQueryAsync(query, parameters);
 
                            // Only the first row is used. A null estado leaves both the combo text
                            // and the cache null through ?.ToString().
                            if (result.Count > 0)
                            {
                                var firstResult = result[0];

                                CB_EstadoAtual.Text = firstResult["estado"]?.ToString();

                                _Metodos.UsuarioEstado = firstResult["estado"]?.ToString();

                            }
                            else
                            {
                                System.Windows.MessageBox.Show("Erro ao buscar o seu estado.");
                            }
                        }
                        catch (Exception err)
                        {
                            // A failed query is only logged, so the window still opens with an
                            // empty state box.
                            _Metodos.LogError(err, $"Erro ao executar a consulta:\n{query}");                            
                        }
                    }
                    else 
                        CB_EstadoAtual.Text = _Metodos.UsuarioEstado;


                }
            }
            catch (Exception err)
            {
                System.Windows.MessageBox.Show($"Erro\n(Window_Loaded)\n{err.Message}");
            }
        }

        private void Fechar_Click(object sender, RoutedEventArgs e)
        {
            _Metodos.B_VoltarInativo();
            Close();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;

        private void MoveButton_PreviewMouseDown(object sender, MouseButtonEventArgs e) => _Metodos.MoverJanela(e, this);

        private void B_Construir_Click(object sender, RoutedEventArgs e) => F_Dashboard.Navigate(_Metodos.AbrirPagina(new ARQNiveis()));

        private void Administrar_Click(object sender, RoutedEventArgs e) => F_Dashboard.Navigate(_Metodos.AbrirPagina(new Administrador()));

        private void B_Deslogar_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no user is logged in.
            if (_Metodos.UsuarioLogado == true)
            {

                B_Voltar.Visibility = Visibility.Hidden;
                BorderUsuario.Visibility = Visibility.Hidden;
                BorderEstado.Visibility = Visibility.Hidden;
                Administrar.Visibility = Visibility.Hidden;

                _Metodos.B_VoltarInativo();
                _Metodos.UsuarioLogado = false;

                System.Windows.MessageBox.Show("Logout realizado!");
                // Cleared so that a MainWindow loaded with this title closes at once, through the
                // empty case in Window_Loaded.
                _Metodos.TituloPagina = "";

                B_UsuarioNome.Content = $"Bem-vindo!";

                // Restaurar tamanho original

                Storyboard diminuirWindowStoryboard = (Storyboard)FindResource("DiminuirWindow");

                // The storyboard is begun once per target, on the window and on myBorder, so its
                // animations act on each of them.
                diminuirWindowStoryboard.Begin(this);
                diminuirWindowStoryboard.Begin(myBorder);


                F_Dashboard.Navigate(_Metodos.AbrirPagina(new UsuarioLogin()));
            }
        }

        private void B_Loja_Click(object sender, RoutedEventArgs e) => F_Dashboard.Navigate(_Metodos.AbrirPagina(new UsuarioLoja()));

        private async void Trocar_Click(object sender, RoutedEventArgs e)
        {
            // Stores the typed or chosen state in the shared cache that Window_Loaded reads
            // instead of querying. The button then reads "OK" for three seconds.
            _Metodos.UsuarioEstado = CB_EstadoAtual.Text;
            Trocar.Content = "OK";
            await Task.Delay(3000);
            Trocar.Content = "Trocar?";

        }

        /// <summary>
        /// A logged-in user goes back to the projects page. Otherwise the window shrinks and
        /// returns to login only when _Metodos.VoltarLogin is set, and in any other case the click
        /// does nothing.
        /// </summary>
        private void B_Voltar_Click(object sender, RoutedEventArgs e)
        {
            if (_Metodos.UsuarioLogado)
            {
                _Metodos.B_VoltarInativo();
                F_Dashboard.Navigate(_Metodos.AbrirPagina(new UsuarioProjetos()));
            }
            else if (_Metodos.VoltarLogin)
            {
                B_Voltar.Visibility = Visibility.Hidden;

                Storyboard diminuirWindowStoryboard = (Storyboard)FindResource("DiminuirWindow");
                diminuirWindowStoryboard.Begin(this);
                diminuirWindowStoryboard.Begin(myBorder);


                F_Dashboard.Navigate(_Metodos.AbrirPagina(new UsuarioLogin()));
            }
        }

        private void B_UsuarioNome_Click(object sender, RoutedEventArgs e)
        {
            // The shared CadastroUsuario flag is set before UsuarioCadastrar is created.
            _Metodos.CadastroUsuario = true;
            F_Dashboard.Navigate(_Metodos.AbrirPagina(new UsuarioCadastrar()));
        }

    }

}
