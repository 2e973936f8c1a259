/*
 * Shop page: it lists products and the user's purchases from MySQL in two grids, and turns a
 * selection into either a Mercado Pago checkout or a free purchase. It also lets the user
 * download, re-check or re-pay a purchase. On load it fills both grids and then reads the access
 * token. The static AccessToken holds that token for every later API call here and is handed to
 * the payment window. A paid purchase is written by UsuarioPagamento once the checkout returns a
 * payment_id; a free one is written here with payment_id 0 and status 'free'.
 */
using MercadoPago.Client.Payment;
using MercadoPago.Client.Preference;
using MercadoPago.Config;
using MercadoPago.Resource.Payment;
using MercadoPago.Resource.Preference;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace LORVARA
{
    /// <summary>
    /// Lógica interna para usuarioloja.xaml
    /// </summary>
    public partial class UsuarioLoja : Page
    {
        /// <summary>
        /// One selected product: its id and its price exactly as the grid shows the text, parsed as
        /// pt-BR when the compras rows are written.
        /// </summary>
        public class CompraItem
        {
            public string Cid_produto { get; set; }
            public string Cpreco { get; set; }
        }

        /// <summary>
        /// Static, so every instance of the page shares it. The same list object is passed to
        /// UsuarioPagamento, which reads it to insert the rows, and it is cleared here after that
        /// window closes.
        /// </summary>
        private static List<CompraItem> ListaCompra = new List<CompraItem>();
        private string pagamentoUrl;
        /// <summary>
        /// Filled by BuscarToken and copied into MercadoPagoConfig.AccessToken before each API
        /// call, because that setting is global.
        /// </summary>
        private static string AccessToken;

        public UsuarioLoja()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The token is read last, so AccessToken stays unset until both grids have loaded.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await CarregarProdutos();
                await CarregarMeusProdutos();
                await BuscarToken();
            }
            catch (Exception err) { MessageBox.Show("Erro\n(B_EnviarSPK_Click)\n" + err.Message); }
        }
        /// <summary>
        /// Keeps the third column (index 2) of the first credenciais row whose tipo is
        /// 'AccessToken'. The column is read by position, so the table's column order matters. With
        /// no matching row a warning is shown and AccessToken keeps its previous value.
        /// </summary>
        private async Task BuscarToken()
        {
            try
            {
                string query = "SELECT * FROM credenciais WHERE tipo = 'AccessToken' ";

                MySqlCommand cmd = new MySqlCommand(query, _Metodos.mySqlConnection);

                await _Metodos.AbrirConexao();

                using var reader = await cmd.ExecuteReaderAsync();

                if (reader is MySqlDataReader mysqlReader && mysqlReader.Read())
                {
                    AccessToken = mysqlReader.GetString(2);

                    // Closed at once because the shared connection allows one open reader at a
                    // time and other queries reuse it; reader and mysqlReader are the same object.
                    reader.Close();
                    mysqlReader.Close();
                }
                else
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Não encontrou o token no banco!");
                }
            }
            catch (Exception err) { MessageBox.Show("Erro\n(BuscarToken)\n" + err.Message); }
        }

        /// <summary>
        /// Builds a purchase from the selected shop rows. A positive total creates one checkout
        /// preference and opens the payment window, while a total that is not positive writes the
        /// rows directly as free. Both grids are reloaded at the end, even when nothing was
        /// selected.
        /// </summary>
        private async void Comprar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DG_Loja.SelectedItems.Count > 0)
                {
                    var linhasSelecionadas = DG_Loja.SelectedItems;
                    // Itens de uma compra anterior que não terminou não entram nesta
                    ListaCompra.Clear();
                    List<string> nome_produtos = new List<string>();
                    List<string> precos = new List<string>();
                    decimal PrecoTotal = 0;

                    foreach (var item in linhasSelecionadas)
                    {
                        // The rows come from the DataView built in CarregarProdutos, so these
                        // column names must match the aliases in its SELECT.
                        DataRowView rowView = (DataRowView)item;

                        string id_produto = rowView["id_produto"].ToString();
                        string nome_produto = rowView["Produto"].ToString();
                        string preco = rowView["Preço"].ToString();

                        nome_produtos.Add(nome_produto);
                        precos.Add(preco);

                        PrecoTotal += decimal.Parse(preco);

                        ListaCompra.Add(new CompraItem
                        {
                            Cid_produto = id_produto,
                            Cpreco = preco,
                        });
                    }
                    // Example: prices 10 and 5.5 give a PrecoTotal of 15.5 and a paid checkout;
                    // all-zero prices give 0 and take the free branch.
                    if (PrecoTotal > 0)
                    {
                        MercadoPagoConfig.AccessToken = AccessToken;

                        // The whole cart becomes one preference item: the titles joined by commas,
                        // quantity 1, and a unit price equal to the total. The payment window then
                        // watches the browser for a URL carrying payment_id.
                        var request = new PreferenceRequest
                        {
                            Items = new List<PreferenceItemRequest>
                            {
                                new PreferenceItemRequest
                                {
                                    Title = string.Join(", ",nome_produtos),
                                    Quantity = 1,
                                    CurrencyId = "BRL",
                                    UnitPrice = PrecoTotal,
                                }
                            },
                            BackUrls = new PreferenceBackUrlsRequest
                            {
                                Success = "https://loja.example/success",
                                Failure = "https://loja.example/failure",
                                Pending = "https://loja.example/pendings",
                            },
                            AutoReturn = "approved",
                        };

                        var client = new PreferenceClient();
                        Preference preference = await client.CreateAsync(request);

                        pagamentoUrl = preference.InitPoint ?? "";

                        // true marks a first payment, so the window inserts new compras rows from
                        // ListaCompra. The last argument is read only when that flag is false.
                        UsuarioPagamento usuarioPagamento = new UsuarioPagamento(pagamentoUrl, ListaCompra, AccessToken, true, 32);
                        // ShowDialog blocks until the window closes, so the rows are written
                        // before the list is cleared below.
                        usuarioPagamento.ShowDialog();

                        ListaCompra.Clear();
                    }
                    else
                    {
                        DateTime DateTimeNow = DateTime.Now;
                        // Formatted with en-US so that the text MySQL receives uses ':' as the
                        // time separator, whatever the machine's culture.
                        string data_compra = DateTimeNow.ToString("yyyy-MM-dd HH:mm:ss", new System.Globalization.CultureInfo("en-US"));

                        // One multi-row INSERT: each item adds a tuple with numbered parameters,
                        // and the user id and date are shared by all tuples. Free rows get
                        // payment_id 0 and status 'free', which BtnBaixar accepts and BtnAtualizar
                        // treats as nothing to check.
                        string query = "INSERT INTO compras (id_usuario, id_produto, quantidade, valor_total, data_compra, payment_id, payment_status, payment_url) VALUES ";

                        MySqlCommand cmd = new MySqlCommand();
                        cmd.Connection = _Metodos.mySqlConnection;
                        int indice = 0;

                        foreach (CompraItem item in ListaCompra)
                        {
                            string Cid_produto = item.Cid_produto;
                            string Cpreco = item.Cpreco;

                            // The grid text is parsed as pt-BR and rewritten with a dot and two
                            // decimals, so "12,5" becomes "12.50".
                            decimal precoDecimal = decimal.Parse(Cpreco, System.Globalization.CultureInfo.GetCultureInfo("pt-BR"));
                            Cpreco = precoDecimal.ToString("0.00", System.Globalization.CultureInfo.GetCultureInfo("en-US"));

                            query += $"(@id_usuario, @id_produto{indice}, 1, @valor_total{indice}, @data_compra, 0, 'free', ' '), ";
                            cmd.Parameters.AddWithValue($"@id_produto{indice}", Cid_produto);
                            cmd.Parameters.AddWithValue($"@valor_total{indice}", Cpreco);
                            indice++;
                        }

                        // Removes the ", " left after the last tuple. With two items the text ends
                        // "..., ' '), " and becomes "..., ' ');".
                        query = query.TrimEnd(',', ' ') + ";";

                        cmd.CommandText = query;
                        cmd.Parameters.AddWithValue("@id_usuario", _Metodos.UsuarioId);
                        cmd.Parameters.AddWithValue("@data_compra", data_compra);

                        await _Metodos.AbrirConexao();

                        int linhas = await cmd.ExecuteNonQueryAsync();

                        if (linhas > 0)
                        {
                            ListaCompra.Clear();
                        }
                        else
                        {
                            await _Metodos.MostrarMensagem(L_MensagemAviso, "Erro para inserir a compra!");
                        }
                    }
                }
                else
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Nenhuma linha selecionada.");
                }

                await CarregarProdutos();
                await CarregarMeusProdutos();
            }
            catch (Exception err) { MessageBox.Show("Erro\n(Comprar_Click)\n" + err.Message); }
        }
        /// <summary>
        /// Loads every product into DG_Loja. Comprar_Click reads each row by the aliases Produto,
        /// Preço and Categoria.
        /// </summary>
        private async Task CarregarProdutos()
        {
            try
            {
                string query =
                    $"SELECT id_produto, nome_produto AS Produto, preco AS 'Preço', " +
                    $"categoria AS Categoria FROM produtos ";

                MySqlCommand cmd = new MySqlCommand(query, _Metodos.mySqlConnection);

                await _Metodos.AbrirConexao();

                MySqlDataAdapter da = new MySqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                da.Fill(dt);

                DG_Loja.AutoGenerateColumns = true;

                DG_Loja.AutoGeneratingColumn += (sender, e) =>
                {
                    if (e.PropertyName == "id_produto")
                    {
                        // Cancelling generation hides id_produto from the grid, while the DataView
                        // still carries it for Comprar_Click.
                        e.Cancel = true;
                        e.Column.Visibility = Visibility.Collapsed;
                    }
                };

                DG_Loja.ItemsSource = dt.DefaultView;
            }
            catch (Exception err) { MessageBox.Show("Erro\n(CarregarProdutos)\n" + err.Message); }
        }
        /// <summary>
        /// Loads the current user's purchases, one row per product bought, by joining produtos and
        /// compras on id_produto. The row buttons read the aliases Status, Id Pagamento, Produto
        /// and Categoria, and the hidden columns, by name from their DataContext.
        /// </summary>
        private async Task CarregarMeusProdutos()
        {
            try
            {
                string query =
                    $"select p.nome_produto AS Produto, p.categoria AS Categoria, p.link_download, " +
                    $"c.id_compra, c.data_compra AS 'Data Compra', " +
                    $"c.payment_id AS 'Id Pagamento', c.payment_status AS Status, c.payment_url " +
                    $"from produtos p, compras c " +
                    $"where p.id_produto = c.id_produto and c.id_usuario = @id_usuario ";

                MySqlCommand cmd = new MySqlCommand(query, _Metodos.mySqlConnection);
                cmd.Parameters.AddWithValue("@id_usuario", _Metodos.UsuarioId);

                await _Metodos.AbrirConexao();

                MySqlDataAdapter da = new MySqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                da.Fill(dt);

                DG_MeusProdutos.AutoGenerateColumns = true;

                // The columns are cancelled rather than left out of the SELECT, so the button
                // handlers can still read link_download, id_compra and payment_url from the
                // DataRowView.
                DG_MeusProdutos.AutoGeneratingColumn += (sender, e) =>
                {
                    if (e.PropertyName == "link_download")
                    {
                        e.Cancel = true;
                        e.Column.Visibility = Visibility.Collapsed;
                    }

                    if (e.PropertyName == "id_compra")
                    {
                        e.Cancel = true;
                        e.Column.Visibility = Visibility.Collapsed;
                    }

                    if (e.PropertyName == "payment_url")
                    {
                        e.Cancel = true;
                        e.Column.Visibility = Visibility.Collapsed;
                    }
                };

                DG_MeusProdutos.ItemsSource = dt.DefaultView;
            }
            catch (Exception err) { MessageBox.Show("Erro\n(CarregarMeusProdutos)\n" + err.Message); }
        }
        /// <summary>
        /// Downloads the file only when the row status is 'approved' or 'free'. Any other status
        /// shows a payment warning, including the blank status that UsuarioPagamento gives a paid
        /// row.
        /// </summary>
        private async void BtnBaixar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                DataRowView rowView = button.DataContext as DataRowView;

                if (rowView != null && (rowView["Status"].ToString() == "approved" || rowView["Status"].ToString() == "free"))
                {
                    Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                    saveFileDialog.FileName = rowView["Produto"].ToString();
                    // The category text fills both the description and the pattern of the first
                    // filter, followed by an all-files filter.
                    saveFileDialog.Filter = $"{rowView["Categoria"]}|{rowView["Categoria"]}|Todos os arquivos (*.*)|*.*";

                    if (saveFileDialog.ShowDialog() == true)
                    {
                        // Runs synchronously, so the confirmation below appears only after the
                        // file is written; a failed download reaches the catch instead.
                        BaixarArquivo(rowView["link_download"].ToString(), saveFileDialog.FileName);

                        MessageBox.Show(saveFileDialog.FileName, "Arquivo baixado em:");
                    }
                }
                else
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Pagamento não realizado!");
                }
            }
            catch (Exception err) { MessageBox.Show("Erro\n(BtnBaixar_Click)\n" + err.Message); }
        }
        static void BaixarArquivo(string url, string caminhoLocal)
        {
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(url, caminhoLocal);
            }
        }
        /// <summary>
        /// Fetches the payment status, stores it in the row's compras record and reloads the
        /// purchases grid. When Id Pagamento is 0 or is not a number, IdPagamento is 0, which is
        /// how free rows are recognised.
        /// </summary>
        private async void BtnAtualizar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                DataRowView rowView = button.DataContext as DataRowView;

                if (rowView != null)
                {
                    long.TryParse(rowView["Id Pagamento"]?.ToString(), out long IdPagamento);
                    if (IdPagamento > 0)
                    {
                        // Sem resposta da API (o erro já foi mostrado), o status gravado fica como está
                        string payment_status = await VerificarCompra(IdPagamento);
                        if (payment_status == null) return;

                        string query = "UPDATE compras SET payment_status = @payment_status WHERE id_compra = @id_compra ";

                        MySqlCommand cmd = new MySqlCommand(query, _Metodos.mySqlConnection);
                        // Only this one row is updated, matched by id_compra, even though several
                        // rows can share the payment.
                        cmd.Parameters.AddWithValue("@id_compra", rowView["id_compra"]);
                        cmd.Parameters.AddWithValue("@payment_status", payment_status);

                        await _Metodos.AbrirConexao();

                        int linhas = await cmd.ExecuteNonQueryAsync();

                        if (linhas > 0)
                        {
                            await CarregarMeusProdutos();
                        }
                    }
                    else
                    {
                        await _Metodos.MostrarMensagem(L_MensagemAviso, "Arquivo free!");
                    }

                }
            }
            catch (Exception err) { MessageBox.Show("Erro\n(BtnAtualizar_Click)\n" + err.Message); }

        }
        /// <summary>
        /// Reopens the stored checkout URL only while the payment is still pending. false tells the
        /// payment window to move this purchase's rows from the old payment_id to the one the new
        /// checkout returns; ListaCompra is not read on that path.
        /// </summary>
        private async void BtnPagar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                DataRowView rowView = button.DataContext as DataRowView;

                if (rowView != null)
                {
                    long.TryParse(rowView["Id Pagamento"]?.ToString(), out long IdPagamento);
                    // && short-circuits, so free rows with id 0 cause no API call.
                    if (IdPagamento > 0 && await VerificarCompra(IdPagamento) == "pending")
                    {
                        UsuarioPagamento usuarioPagamento = new UsuarioPagamento(rowView["payment_url"].ToString(), ListaCompra, AccessToken, false, IdPagamento);
                        usuarioPagamento.ShowDialog();
                    }
                    else
                    {
                        await _Metodos.MostrarMensagem(L_MensagemAviso, "Não é possível realizar o pagamento.");
                    }
                }
            }
            catch (Exception err) { MessageBox.Show("Erro\n(BtnPagar_Click)\n" + err.Message); }

        }
        /// <summary>
        /// Returns the payment's status text and shows a message for 'approved' or 'pending'. It
        /// returns null for a non-positive id or for any exception, after showing the error, so
        /// callers treat null as no answer.
        /// </summary>
        private async Task<string> VerificarCompra(long paymentId)
        {
            try
            {
                if (paymentId <= 0)
                {
                    await _Metodos.MostrarMensagem(L_MensagemAviso, "Erro na compra!");
                    return null;
                }

                MercadoPagoConfig.AccessToken = AccessToken;

                var paymentClient = new PaymentClient();
                Payment payment = await paymentClient.GetAsync(paymentId);

                if (payment.Status == "approved") await _Metodos.MostrarMensagem(L_MensagemAviso, "Compra aprovada!");
                if (payment.Status == "pending") await _Metodos.MostrarMensagem(L_MensagemAviso, "Compra registrada!");

                return payment.Status;
            }
            catch (FormatException ex)
            {
                await _Metodos.MostrarMensagem(L_MensagemAviso, "Erro ao converter payment_id: " + ex.Message);
                return null;
            }
            catch (MercadoPago.Error.MercadoPagoApiException ex)
            {
                await _Metodos.MostrarMensagem(L_MensagemAviso, "Erro na API do MercadoPago: " + ex.Message);
                return null;
            }
            catch (Exception ex)
            {
                await _Metodos.MostrarMensagem(L_MensagemAviso, "Erro desconhecido: " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Reloads both grids without calling the API, then confirms with a message.
        /// </summary>
        private async void Atualizar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await CarregarProdutos();
                await CarregarMeusProdutos();
                await _Metodos.MostrarMensagem(L_MensagemAviso, "Atualizado!");
            }
            catch (Exception err) { MessageBox.Show("Erro\n(Atualizar_Click)\n" + err.Message); }
        }
    }
}
