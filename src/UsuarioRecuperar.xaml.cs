/*
 * Handles password recovery. It checks the entered e-mail, looks up the stored password for that
 * address, and sends it by e-mail with an attachment from the add-in's Resources folder. On
 * success it then returns to the login page. SMTP settings come from environment variables, and
 * each one falls back to a fixed default when its variable is unset. Exceptions raised during the
 * lookup or the sending are logged through _Metodos.LogError and are not shown in a message box.
 */
using Microsoft.Web.WebView2.Wpf;
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace LORVARA
{
    public partial class UsuarioRecuperar : Page
    {
        public UsuarioRecuperar()
        {
            InitializeComponent();
        }
        private async void B_Recuperar_Click(object sender, RoutedEventArgs e)
        {
            // Trimming makes an input of only spaces count as empty.
            string email = TB_RecuperarEmail.Text.Trim();

            if (string.IsNullOrEmpty(email))
            {
                await _Metodos.MostrarMensagem(L_MensagemAviso, "Por favor, informe o e-mail.");
                // Focus goes back to the text box so the user can correct the address at once.
                TB_RecuperarEmail.Focus();
                return;
            }
            else if (!_Metodos.IsValidEmail(email))
            {
                await _Metodos.MostrarMensagem(L_MensagemAviso, "Por favor, informe um e-mail válido.");
                TB_RecuperarEmail.Focus();
                return;
            }

            string senha = string.Empty;

            string query = "SELECT Senha FROM Usuario WHERE Email = @Email";

            // The address is passed as a name/value pair and bound as a parameter, not joined into
            // the SQL text.
            var parameters = new (string, object)[]
            {
                ("@Email", email)
            };

            // ConectarBD is awaited outside the try, so the catch below does not cover a failure
            // in it.
            await _Metodos.ConectarBD();

            try
            {
                // Passando a string 'query' e os parâmetros para a função
                List<Dictionary<string, object>> result = await _Metodos.ExecuteQueryAsync(query, parameters);

                // An empty result means the address is not registered; if several rows match, only
                // the first is used.
                if (result.Count > 0)
                {
                    Dictionary<string, object> firstResult = result[0];
                    // The indexer throws if the row has no "Senha" key, and that exception ends up
                    // in the catch below.
                    senha = firstResult["Senha"]?.ToString();

                    _Email servicoEmail = new _Email(
                        smtpServer: Environment.GetEnvironmentVariable("LORVARA_SMTP_SERVER") ?? "smtp.gmail.com",
                        smtpUser: Environment.GetEnvironmentVariable("LORVARA_SMTP_USER") ?? "recuperacao@empresa.example",
                        smtpPassword: Environment.GetEnvironmentVariable("LORVARA_SMTP_PASSWORD") ?? "SMTP_PASSWORD_PLACEHOLDER");

                    // Obtém o diretório do arquivo atual
                    string assemblyPath = Assembly.GetExecutingAssembly().Location;
                    // The Resources folder is resolved next to the executing assembly, so the path
                    // does not depend on the process's working directory.
                    string resourcesFolderPath = Path.Combine(Path.GetDirectoryName(assemblyPath), "Resources\\");
                    string recoveryAttachmentPath = Path.Combine(resourcesFolderPath, "P_SalvarON.png");

                    // Enviar e-mail
                    servicoEmail.SendEmail(
                        toRecipients: new List<string> { email }, // Lista de destinatários
                        subject: "Recuperação de senha", // Assunto do e-mail
                        body: "Segue a senha solicitada: " + senha, // Corpo do e-mail
                        attachmentPaths: new List<string> { recoveryAttachmentPath });

                    MessageBox.Show("Senha enviada para o e-mail informado!");
                    // After the e-mail is sent, the field is cleared and the B_Voltar button on
                    // the shared usuarioPainel is collapsed. If that element is missing or is not
                    // a Button, the cast gives null and the resulting exception goes to the catch.
                    TB_RecuperarEmail.Clear();
                    (_Metodos.usuarioPainel.FindName("B_Voltar") as Button).Visibility = Visibility.Collapsed;
                    NavigationService.Navigate(_Metodos.AbrirPagina(new UsuarioLogin()));
                }
                else
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "E-mail não cadastrado.");
                }
            }
            catch (Exception ex)
            {
                // The log entry includes the query text alongside the exception.
                _Metodos.LogError(ex, $"Erro ao executar a consulta:\n{query}");
            }
        }
    }
}
