// SUBSTITUTO (stand-in) do SDK do Mercado Pago, que nenhum registro de pacotes serve: não é o SDK
// do Mercado Pago. Um substituto de cobrança responde "não pago": todo pagamento consultado está
// "pending" e o link de uma preferência não leva a lugar nenhum, então nenhuma compra é registrada
// por ele. Sem AccessToken, as chamadas falham como a API falharia.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MercadoPago.Config
{
    public static class MercadoPagoConfig
    {
        public static string AccessToken { get; set; }
    }
}

namespace MercadoPago.Error
{
    public class MercadoPagoApiException : System.Exception
    {
        public MercadoPagoApiException(string message) : base(message) { }

        internal static void VerificarToken()
        {
            if (string.IsNullOrEmpty(Config.MercadoPagoConfig.AccessToken))
                throw new MercadoPagoApiException("Unauthorized: no access token.");
        }
    }
}

namespace MercadoPago.Resource.Preference
{
    public class Preference
    {
        public string InitPoint { get; set; }
    }
}

namespace MercadoPago.Resource.Payment
{
    public class Payment
    {
        public string Status { get; set; }
    }
}

namespace MercadoPago.Client.Preference
{
    using MercadoPago.Error;

    public class PreferenceItemRequest
    {
        public string Title { get; set; }
        public int? Quantity { get; set; }
        public string CurrencyId { get; set; }
        public decimal? UnitPrice { get; set; }
    }

    public class PreferenceBackUrlsRequest
    {
        public string Success { get; set; }
        public string Failure { get; set; }
        public string Pending { get; set; }
    }

    public class PreferenceRequest
    {
        public List<PreferenceItemRequest> Items { get; set; }
        public PreferenceBackUrlsRequest BackUrls { get; set; }
        public string AutoReturn { get; set; }
    }

    public class PreferenceClient
    {
        public Task<Resource.Preference.Preference> CreateAsync(PreferenceRequest request)
        {
            MercadoPagoApiException.VerificarToken();
            return Task.FromResult(new Resource.Preference.Preference { InitPoint = "about:blank" });
        }
    }
}

namespace MercadoPago.Client.Payment
{
    using MercadoPago.Error;

    public class PaymentClient
    {
        public Task<Resource.Payment.Payment> GetAsync(long id)
        {
            MercadoPagoApiException.VerificarToken();
            return Task.FromResult(new Resource.Payment.Payment { Status = "pending" });
        }
    }
}
