using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace LORVARA.Exemplo
{
    /// <summary>
    /// Faz a parte do Revit: monta um documento com um elemento para cada valor de Comentários
    /// dado, seleciona todos (no lugar do clique do usuário), roda o comando nomeado e mostra o
    /// resultado e os Comentários de cada elemento.
    /// Uso: dotnet run --project examples/RevitHost -- RP_BiPa DT X
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Uso: RevitHost <comando> [comentário ...]   (ex.: RP_BiPa DT X)");
                return 1;
            }

            Document doc = new Document();
            List<Element> elementos = new List<Element>();
            foreach (string comentario in args.Skip(1))
            {
                Element elemento = new Element("Tubo", BuiltInCategory.OST_PipeCurves);
                elemento.AddParameter(new Parameter("Comentários", StorageType.String, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)).Set(comentario);
                elementos.Add(doc.Add(elemento));
            }

            UIDocument uiDoc = new UIDocument(doc);
            uiDoc.Selection.SetElementIds(elementos.Select(e => e.Id).ToList());

            Type tipo = typeof(RP_BiPa).Assembly.GetType("LORVARA." + args[0], true);
            IExternalCommand comando = (IExternalCommand)Activator.CreateInstance(tipo);
            string mensagem = "";
            Result resultado;
            try
            {
                resultado = comando.Execute(new ExternalCommandData(new UIApplication(uiDoc)), ref mensagem, new ElementSet());
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // O Revit toma esta exceção de um comando como cancelamento.
                resultado = Result.Cancelled;
            }

            Console.WriteLine($"{args[0]}: {resultado}");
            foreach (Element elemento in elementos)
                Console.WriteLine($"Elemento {elemento.Id}: {elemento.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString()}");

            return resultado == Result.Succeeded ? 0 : 1;
        }
    }
}
