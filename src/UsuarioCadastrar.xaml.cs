/*
 * Registers a new user or updates the logged-in one, depending on the shared
 * _Metodos.CadastroUsuario flag. Window_Loaded reads that flag to label the button and, in update
 * mode, to prefill the fields from the Usuario row of _Metodos.UsuarioId. While the user types,
 * the phone handler rewrites the text into the (99)99999-9999 shape that the save handler later
 * demands by regex. B_Cadastrar_Click validates the fields in a fixed order, then either checks
 * that the e-mail is unused and inserts a row, or updates the existing row, all through
 * _Metodos.ExecuteQueryAsync. Only after a successful write does it clear the form, reset the
 * flag, shrink the panel and navigate to UsuarioLogin.
 */
using System;
using System.Globalization;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MySql.Data.MySqlClient;
using MercadoPago.Resource.Preference;

namespace LORVARA
{
    public partial class UsuarioCadastrar : Page
    {
        public UsuarioCadastrar()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The flag is read here once, and the save handler reads it again on click, so the label,
        /// the prefill and the branch taken on save agree only if the flag is not changed in
        /// between.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_Metodos.CadastroUsuario)
                this.B_Cadastrar.Content = "Cadastrar";
            else
            {
                this.B_Cadastrar.Content = "Atualizar";
                // Executar uma consulta SQL para obter os dados do usuario (junta parâmetros usando nomes)
                string query = "SELECT nome, sobrenome, telefone, email, senha, estado FROM Usuario WHERE usuario_id = @Id";
                // The id is passed as the named @Id parameter rather than joined into the query
                // text.
                var parameters = new (string, object)[]
                {
                    ("@Id", _Metodos.UsuarioId)
                };

                try
                {
                    // Rows come back as a list whose items are looked up by column name, as the
                    // assignments below show.
                    var result = await _Metodos.ExecuteQueryAsync(query, parameters);

                    // Preencher os textboxes com os dados do usuário
                    if (result.Count > 0)
                    {
                        // Obtém o primeiro resultado (como um dicionário chave-valor)
                        var firstResult = result[0];

                        // Preencher os textboxes com os dados do usuário
                        TB_CadastroNome.Text = firstResult["nome"]?.ToString();
                        TB_CadastroSobrenome.Text = firstResult["sobrenome"]?.ToString();
                        TB_CadastroTelefone.Text = firstResult["telefone"]?.ToString();
                        TB_CadastroEmail.Text = firstResult["email"]?.ToString();
                        // The stored password is loaded into the PasswordBox, so saving without
                        // touching it writes the same value back, since the update always sets
                        // senha.
                        TB_CadastroSenha.Password = firstResult["senha"]?.ToString();
                        TB_Estado.Text = firstResult["estado"]?.ToString();
                    }
                    else
                        await _Metodos.MostrarMensagem(L_MensagemAviso, $"Nenhum registro encontrado.");
                }
                catch (Exception ex)
                {
                    // On a query failure the error is only logged; the fields keep their current
                    // content and the button still reads Atualizar.
                    _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{query}");
                }
            }
        }
        /// <summary>
        /// Reformats the phone as the user types. The handler detaches itself first because each
        /// assignment to Text raises TextChanged again and would re-enter this method; it is
        /// reattached at the end.
        /// </summary>
        private void TB_CadastroTelefone_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Captura o texto e remove a formatação
            TB_CadastroTelefone.TextChanged -= TB_CadastroTelefone_TextChanged; //remover evento
            string input = TB_CadastroTelefone.Text;
            if (!string.IsNullOrEmpty(input))
            {
                // Every non-digit is stripped, so pasted or partly formatted text is rebuilt from
                // its digits alone.
                string numbers = System.Text.RegularExpressions.Regex.Replace(input, @"[^\d]", "");

                // With fewer than two digits the text is left exactly as typed, letters included.
                // Trace for 11987654321: "(11)" then Substring(2,5) gives 98765, and since the
                // length is over 7, a hyphen and Substring(7,4) add 4321, giving (11)98765-4321;
                // any digits after the eleventh are dropped.
                if (numbers.Length >= 2)
                {
                    // O ")" só entra com o terceiro dígito, para que o DDD possa ser apagado
                    TB_CadastroTelefone.Text = "(" + numbers.Substring(0, 2) + (numbers.Length > 2 ? ")" : "");
                    if (numbers.Length > 2)
                    {
                        // Math.Min caps the middle block at five digits and keeps the read inside
                        // the string: for 119 the length is 3, so one digit is taken, giving
                        // (11)9.
                        TB_CadastroTelefone.Text += numbers.Substring(2, Math.Min(5, numbers.Length - 2));

                        if (numbers.Length > 7)
                            TB_CadastroTelefone.Text += "-" + numbers.Substring(7, Math.Min(4, numbers.Length - 7));
                    }
                }
            }
            // Coloca o cursor no final do texto para evitar problemas de edição
            TB_CadastroTelefone.CaretIndex = TB_CadastroTelefone.Text.Length;
            TB_CadastroTelefone.TextChanged += TB_CadastroTelefone_TextChanged; //adicionar evento
        }
        /// <summary>
        /// Saves the form. Validation stops at the first failing field, focuses it and shows only
        /// that message; database errors are logged and return early, so the form keeps its data.
        /// </summary>
        private async void B_Cadastrar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stays empty when every check passes; the test after the chain uses this to
                // decide whether to go on.
                string errorMessage = string.Empty;
                // IsNullOrWhiteSpace catches a name made only of spaces, which would otherwise
                // pass the two-character length test.
                if (string.IsNullOrWhiteSpace(TB_CadastroNome.Text) || TB_CadastroNome.Text.Length < 2)
                {
                    errorMessage = "Informe o seu nome!\nObs.Mínimo 2 caracteres!";
                    TB_CadastroNome.Focus();
                }
                else if (string.IsNullOrWhiteSpace(TB_CadastroSobrenome.Text) || TB_CadastroSobrenome.Text.Length < 2)
                {
                    errorMessage = "Informe o seu sobrenome!\nObs.Mínimo 2 caracteres!";
                    TB_CadastroSobrenome.Focus();
                }
                else if (!System.Text.RegularExpressions.Regex.IsMatch(TB_CadastroTelefone.Text, @"^\(\d{2}\)\d{5}-\d{4}$"))
                {
                    errorMessage = "Informe um telefone válido!\n(99)99999-9999";
                    TB_CadastroTelefone.Focus();
                }
                else if (!_Metodos.IsValidEmail(TB_CadastroEmail.Text))
                {
                    errorMessage = "Informe um e-mail válido!";
                    TB_CadastroEmail.Focus();
                }
                else if (string.IsNullOrWhiteSpace(TB_CadastroSenha.Password) || TB_CadastroSenha.Password.Length < 8)
                {
                    errorMessage = "Informe a sua senha!\nObs.Mínimo 8 caracteres!";
                    TB_CadastroSenha.Focus();
                }
                else if (string.IsNullOrEmpty(TB_Estado.Text))
                {
                    errorMessage = "Selecione o estado!";
                    TB_Estado.Focus();
                }
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, errorMessage);
                    return;
                }
                if (!_Metodos.CadastroUsuario) //CadastroUsuario == false (é cadastro)
                {
                    // Verificar se o email já está em uso
                    string query = "SELECT COUNT(*) FROM Usuario WHERE email = @Email";
                    var parameters = new (string, object)[]
                    {
                        ("@Email", TB_CadastroEmail.Text)
                    };
                    try
                    {
                        // Executar a consulta SQL para o primeiro comando SQL
                        var result = await _Metodos.ExecuteQueryAsync(query, parameters);
                        // An empty result skips the duplicate test, so registration continues as
                        // if the e-mail were free.
                        if (result.Count > 0)
                        {
                            // Obtém o primeiro resultado (como um dicionário chave-valor)
                            var firstResult = result[0];
                            // Verifica o número de linhas
                            int count = Convert.ToInt32(firstResult["COUNT(*)"]);
                            if (count >= 1)
                            {
                                await _Metodos.MostrarMensagem(L_MensagemAviso, $"E-mail já cadastrado!");
                                TB_CadastroEmail.Focus();
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Sem a verificação do e-mail, o cadastro não segue
                        _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{query}");
                        return;
                    }
                    // Obter a data e hora
                    DateTime DateTimeNow = DateTime.Now;
                    // Both dates are written as yyyy-MM-dd under a fixed en-US culture, so the
                    // text sent to the database does not depend on the machine's regional
                    // settings.
                    string data_cadastro = DateTimeNow.ToString("yyyy-MM-dd", new CultureInfo("en-US"));
                    // The registration runs twelve months from today; AddMonths clamps to the last
                    // valid day, so a start on the 29th of a leap February ends on the 28th.
                    DateTime DataSoma = DateTimeNow.AddMonths(12);
                    string data_final_cadastro = DataSoma.ToString("yyyy-MM-dd", new CultureInfo("en-US"));

                    // Inserir novo usuário no banco de dados
                    string query1 = "INSERT INTO Usuario (nome, sobrenome, telefone, email, senha, data_cadastro, data_final_cadastro, usuario_ativo, sessao_ativa_id, mensagem_usuario, nivel_acesso_id, estado) VALUES (@nome, @sobrenome, @telefone, @email, @senha, @data_cadastro, @data_final_cadastro, 1, 0, 'Seja bem-vindo!', 1, @estado)";

                    // Besides these values the INSERT fixes usuario_ativo to 1, which the login
                    // query requires, plus sessao_ativa_id 0, a welcome message and
                    // nivel_acesso_id 1.
                    var parameters1 = new (string, object)[]
                    {
                        ("@nome", TB_CadastroNome.Text),
                        ("@sobrenome", TB_CadastroSobrenome.Text),
                        ("@telefone", TB_CadastroTelefone.Text),
                        ("@email", TB_CadastroEmail.Text),
                        ("@senha", TB_CadastroSenha.Password),
                        ("@data_cadastro", data_cadastro),
                        ("@data_final_cadastro", data_final_cadastro),
                        ("@estado", TB_Estado.Text)
                    };

                    // Executar a consulta SQL para o primeiro comando SQL
                    try
                    {
                        // The result is not used; reaching the next line is what signals success.
                        var result = await _Metodos.ExecuteQueryAsync(query1, parameters1);
                        await _Metodos.MostrarMensagem(L_MensagemAviso, $"Usuário cadastrado.");
                    }
                    catch (Exception ex)
                    {
                        _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{query1}");
                        // Returning here skips the reset and navigation below, leaving the typed
                        // data on screen.
                        return;
                    }
                }
                else //CadastroUsuario == true (é atualização)
                {
                    // Atualizar os dados do usuário
                    string query2 = "UPDATE Usuario SET nome = @nome, sobrenome = @sobrenome, telefone = @telefone, email = @email, senha = @senha, estado = @estado WHERE usuario_id = @Id";
                    // @Id is the shared UsuarioId stored at login; this branch runs no e-mail
                    // uniqueness query before writing.
                    var parameters2 = new (string, object)[]
                    {
                        ("@Id", _Metodos.UsuarioId),
                        ("@nome", TB_CadastroNome.Text),
                        ("@sobrenome", TB_CadastroSobrenome.Text),
                        ("@telefone", TB_CadastroTelefone.Text),
                        ("@email", TB_CadastroEmail.Text),
                        ("@senha", TB_CadastroSenha.Password),
                        ("@estado", TB_Estado.Text)
                    };
                    try
                    {
                        var result = await _Metodos.ExecuteQueryAsync(query2, parameters2);
                        await _Metodos.MostrarMensagem(L_MensagemAviso, $"Cadastro atualizado.");
                    }
                    catch (Exception ex)
                    {
                        _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{query2}");
                        return;
                    }
                }

                // Reached only after a successful insert or update. TB_Estado is not cleared, and
                // resetting CadastroUsuario makes the next opening of this page a fresh
                // registration.
                TB_CadastroNome.Clear();
                TB_CadastroSobrenome.Clear();
                TB_CadastroTelefone.Clear();
                TB_CadastroEmail.Clear();
                TB_CadastroSenha.Clear();
                _Metodos.CadastroUsuario = false;

                // FindResource throws if DiminuirWindow is not found in this page's resources or
                // above, and the outer catch turns that into a message box.
                Storyboard diminuirWindowStoryboard = (Storyboard)FindResource("DiminuirWindow");

                // Inicia a animação no Border específico
                diminuirWindowStoryboard.Begin(_Metodos.usuarioPainel);
                // The storyboard is begun twice, first with usuarioPainel and then with its
                // myBorder element as the containing object for target lookup.
                diminuirWindowStoryboard.Begin((Border)_Metodos.usuarioPainel.FindName("myBorder"));
                ((Button)_Metodos.usuarioPainel.FindName("B_Voltar")).Visibility = Visibility.Hidden;

                // The new UsuarioLogin prefills e-mail and password only if _Metodos already holds
                // both.
                NavigationService.Navigate(_Metodos.AbrirPagina(new UsuarioLogin()));
                
            }
            catch (Exception err)
            {
                // Catches anything not handled above, such as a failed resource lookup or cast,
                // and shows the handler name with the message.
                MessageBox.Show($"Erro\n({nameof(B_Cadastrar_Click)})\n" + err.Message);
            }
        }
    }
}
