/*
 * Runs the commands RP_BiPa and RP_BiRi against a small in-memory model and checks what they write
 * to the Comentários parameter of the selected elements. It also compares the LORVARA.addin
 * manifest with the commands found in the assembly. Modelo builds the document and the selection.
 * Executar runs a command the way the host would, with an empty message and an empty element set.
 */
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace LORVARA.Tests
{
    public class ComandosTests
    {
        private const BuiltInParameter Comentarios = BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS;

        /// <summary>
        /// Um documento com um elemento por valor de Comentários, todos selecionados pelo usuário.
        /// </summary>
        private static (ExternalCommandData dados, List<Element> elementos) Modelo(params string[] comentarios)
        {
            Document doc = new Document();
            List<Element> elementos = new List<Element>();
            foreach (string comentario in comentarios)
            {
                Element elemento = new Element("Tubo", BuiltInCategory.OST_PipeCurves);
                // Set runs before doc.Add, while the element has no Document, so Gravar records no
                // undo step and needs no open transaction. Done after Add, it would throw.
                elemento.AddParameter(new Parameter("Comentários", StorageType.String, Comentarios)).Set(comentario);
                elementos.Add(doc.Add(elemento));
            }
            UIDocument uiDoc = new UIDocument(doc);
            uiDoc.Selection.SetElementIds(elementos.Select(e => e.Id).ToList());
            return (new ExternalCommandData(new UIApplication(uiDoc)), elementos);
        }

        private static Result Executar(IExternalCommand comando, ExternalCommandData dados)
        {
            string mensagem = "";
            return comando.Execute(dados, ref mensagem, new ElementSet());
        }

        [Fact]
        public void BiPa_AcrescentaAoTrechoDT_ESubstituiOutroValor()
        {
            var (dados, elementos) = Modelo("DT", "X");

            Assert.Equal(Result.Succeeded, Executar(new RP_BiPa(), dados));

            // A value equal to "DT" is kept as a prefix, so "DT" becomes "DTBI-PA". Any other
            // value, here "X", is replaced outright.
            Assert.Equal(new[] { "DTBI-PA", "BI-PA" }, elementos.Select(e => e.get_Parameter(Comentarios).AsString()));
        }

        [Fact]
        public void BiRi_AcrescentaAoTrechoDT_ESubstituiOutroValor()
        {
            var (dados, elementos) = Modelo("DT", "BI-PA");

            Assert.Equal(Result.Succeeded, Executar(new RP_BiRi(), dados));

            // An earlier mark is not kept: "BI-PA" is replaced by "BI-RI", while "DT" still takes
            // the suffix.
            Assert.Equal(new[] { "DTBI-RI", "BI-RI" }, elementos.Select(e => e.get_Parameter(Comentarios).AsString()));
        }

        [Theory]
        [InlineData("BI-PA")]
        [InlineData("BI-RI")]
        public void ElementoSemComentarios_NaoImpedeMarcarOsOutros(string trecho)
        {
            var (dados, elementos) = Modelo("X");
            UIDocument uiDoc = dados.Application.ActiveUIDocument;
            // This element has no parameters at all, so get_Parameter gives null for it. The
            // command has to skip it and still mark the pipe.
            Element parede = uiDoc.Document.Add(new Element("Parede"));
            uiDoc.Selection.SetElementIds(new List<ElementId> { parede.Id, elementos[0].Id });

            IExternalCommand comando = trecho == "BI-PA" ? new RP_BiPa() : new RP_BiRi();
            Assert.Equal(Result.Succeeded, Executar(comando, dados));

            Assert.Equal(trecho, elementos[0].get_Parameter(Comentarios).AsString());
        }

        [Fact]
        public void BiPa_SelecaoCancelada_NaoAlteraNada()
        {
            var (dados, elementos) = Modelo("DT");
            // An empty selection must end in OperationCanceledException before any change is made,
            // so "DT" is still there afterwards.
            dados.Application.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>());

            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() => Executar(new RP_BiPa(), dados));

            Assert.Equal("DT", elementos[0].get_Parameter(Comentarios).AsString());
        }

        [Fact]
        public void Manifesto_ListaCadaComandoDoAssembly()
        {
            XDocument manifesto = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "LORVARA.addin"));
            List<string> listados = manifesto.Descendants("AddIn")
                .Where(a => (string)a.Attribute("Type") == "Command")
                .Select(a => (string)a.Element("FullClassName")).OrderBy(n => n).ToList();

            Type[] tipos;
            try { tipos = typeof(RP_BiPa).Assembly.GetTypes(); }
            // Tipos que herdam do WPF não carregam aqui, e nenhum deles é um comando.
            catch (ReflectionTypeLoadException e) { tipos = e.Types.Where(t => t != null).ToArray()!; }
            List<string> comandos = tipos
                .Where(t => t.IsPublic && !t.IsAbstract && typeof(IExternalCommand).IsAssignableFrom(t))
                .Select(t => t.FullName!).OrderBy(n => n).ToList();

            // Both lists are sorted by name, so the comparison fails on any command missing from
            // the manifest, listed twice, or listed without a matching public class.
            Assert.Equal(comandos, listados);
            Assert.All(manifesto.Descendants("Assembly"), a => Assert.Equal("LORVARA.dll", a.Value));
            List<string> clientIds = manifesto.Descendants("ClientId").Select(c => c.Value).ToList();
            // Distinct ids are counted against the listed commands, so two entries that share a
            // ClientId make the count fall short.
            Assert.Equal(listados.Count, clientIds.Distinct().Count());
        }
    }
}
