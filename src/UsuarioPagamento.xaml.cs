/*
 * Modal window that shows a Mercado Pago checkout in WebView2 and records the purchase once the
 * browser reaches a URL carrying payment_id. On a first payment it inserts one compras row per
 * item of the list passed in, all sharing the new payment_id and the checkout URL. On a repeat
 * payment it moves the rows of the old payment_id to the new one. The window closes itself after a
 * successful write or any error.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using MercadoPago.Client.Payment;
using MercadoPago.Config;
using MercadoPago.Resource.Payment;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Web;

namespace LORVARA
{
    /// <summary>
    /// Lógica interna para usuariopagamento.xaml
    /// </summary>
    public partial class UsuarioPagamento : Window
    {
        /// <summary>
        /// Same list instance that UsuarioLoja passes in; it is read only when primeiroPagamento is
        /// true.
        /// </summary>
        private List<UsuarioLoja.CompraItem> ListaCompra = new List<UsuarioLoja.CompraItem>();
        private string paymentUrl;
        private long payment_id_novo;
        private static string AccessToken;
        /// <summary>
        /// controleNavigation starts true and is set false on the first matching navigation, so the
        /// purchase is written only once.
        /// </summary>
        private bool
            controleNavigation = true,
            primeiroPagamento;
        /// <summary>
        /// Payment id whose rows are moved on a repeat payment; it is ignored on a first payment.
        /// </summary>
        private long payment_id_antigo;

        public UsuarioPagamento(string url, List<UsuarioLoja.CompraItem> compraItem, string Token, bool PrimeiroPagamento, long Payment_id_antigo)
        {
            InitializeComponent();
            paymentUrl = url;
            ListaCompra = compraItem;
            AccessToken = Token;
            primeiroPagamento = PrimeiroPagamento;
            payment_id_antigo = Payment_id_antigo;

            // Configurar WebView2
            webView.CreationProperties = new CoreWebView2CreationProperties
            {
                UserDataFolder = Path.GetTempPath()
            };

            if (controleNavigation)
            {
                webView.NavigationCompleted += CoreWebView2_NavigationCompleted;
            }

            // Setting Source starts the navigation; the handler is attached before this, so the
            // return page cannot be missed.
            webView.Source = new Uri(paymentUrl);
        }
        /// <summary>
        /// Checks every finished navigation until the URL contains payment_id. A query such as
        /// payment_id=123&amp;status=approved yields 123 as payment_id_novo.
        /// </summary>
        private async void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            try
            {
                string url = webView.CoreWebView2.Source?.ToString();

                if (url != null && url.Contains("payment_id") && controleNavigation)
                {
                    controleNavigation = false;
                    webView.CoreWebView2.NavigationCompleted -= CoreWebView2_NavigationCompleted;

                    if (primeiroPagamento)
                    {
                        var uri = new Uri(url);
                        payment_id_novo = long.Parse(HttpUtility.ParseQueryString(uri.Query).Get("payment_id"));

                        DateTime DateTimeNow = DateTime.Now;
                        string data_compra = DateTimeNow.ToString("yyyy-MM-dd HH:mm:ss", new System.Globalization.CultureInfo("en-US"));

                        // Same multi-row INSERT as the free purchase in UsuarioLoja, but every row
                        // carries the new payment_id and checkout URL and a blank status, which
                        // BtnAtualizar later replaces.
                        string query = "INSERT INTO compras (id_usuario, id_produto, quantidade, valor_total, data_compra, payment_id, payment_status, payment_url) VALUES ";

                        MySqlCommand cmd = new MySqlCommand();
                        cmd.Connection = _Metodos.mySqlConnection;
                        int indice = 0;

                        foreach (UsuarioLoja.CompraItem item in ListaCompra)
                        {
                            string Cid_produto = item.Cid_produto;
                            string Cpreco = item.Cpreco;

                            // The price text is parsed as pt-BR and written with a dot and two
                            // decimals, so "7,9" becomes "7.90".
                            decimal precoDecimal = decimal.Parse(Cpreco, CultureInfo.GetCultureInfo("pt-BR"));
                            Cpreco = precoDecimal.ToString("0.00", CultureInfo.GetCultureInfo("en-US"));

                            query += $"(@id_usuario, @id_produto{indice}, 1, @valor_total{indice}, @data_compra, @payment_id, ' ', @payment_url), ";
                            cmd.Parameters.AddWithValue($"@id_produto{indice}", Cid_produto);
                            cmd.Parameters.AddWithValue($"@valor_total{indice}", Cpreco);
                            indice++;
                        }

                        query = query.TrimEnd(',', ' ') + ";";

                        cmd.CommandText = query;
                        cmd.Parameters.AddWithValue("@id_usuario", _Metodos.UsuarioId);
                        cmd.Parameters.AddWithValue("@data_compra", data_compra);
                        cmd.Parameters.AddWithValue("@payment_id", payment_id_novo);
                        cmd.Parameters.AddWithValue("@payment_url", paymentUrl);

                        await _Metodos.AbrirConexao();

                        int linhas = await cmd.ExecuteNonQueryAsync();

                        if (linhas > 0)
                        {
                            // Not awaited, so Close runs at once while the status lookup and its
                            // message box finish on their own.
                            VerificarCompra(payment_id_novo);
                            this.Close();
                        }
                        else
                        {
                            MessageBox.Show("Erro para inserir a compra!");
                        }
                    }
                    else if (primeiroPagamento == false)
                    {
                        var uri = new Uri(url);
                        payment_id_novo = long.Parse(HttpUtility.ParseQueryString(uri.Query).Get("payment_id"));

                        // One UPDATE moves every row of the earlier purchase, since they all share
                        // payment_id_antigo; the user filter limits it to this user's rows.
                        string query = "UPDATE compras SET payment_id = @payment_id_novo WHERE payment_id = @payment_id_antigo AND id_usuario = @id_usuario ";

                        MySqlCommand cmd = new MySqlCommand(query, _Metodos.mySqlConnection);
                        cmd.Parameters.AddWithValue("@payment_id_novo", payment_id_novo);
                        cmd.Parameters.AddWithValue("@payment_id_antigo", payment_id_antigo);
                        cmd.Parameters.AddWithValue("@id_usuario", _Metodos.UsuarioId);

                        await _Metodos.AbrirConexao();

                        int linhas = await cmd.ExecuteNonQueryAsync();

                        if (linhas > 0)
                        {
                            this.Close();
                        }
                        else
                        {
                            MessageBox.Show("Erro para atualizar o payment_id!");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // O pagamento pode já ter sido feito: o erro ao registrá-lo é mostrado
                MessageBox.Show(ex.Message, "Erro ao registrar a compra!");
                this.Close();
            }
        }
        /// <summary>
        /// Looks up the new payment and shows a message for 'approved' or 'pending'. Errors are
        /// shown rather than thrown, because nothing awaits this method.
        /// </summary>
        private async void VerificarCompra(long paymentId)
        {
            try
            {
                MercadoPagoConfig.AccessToken = AccessToken;

                var paymentClient = new PaymentClient();
                Payment payment = await paymentClient.GetAsync(paymentId);

                if (payment.Status == "approved") MessageBox.Show("Compra aprovada!");
                if (payment.Status == "pending") MessageBox.Show("Compra registrada!");
            }
            catch (FormatException ex)
            {
                MessageBox.Show(ex.Message, "Erro no payment_id!");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Erro ao verificar a compra!");
            }
        }
    }
}
