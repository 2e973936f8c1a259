// SUBSTITUTO (stand-in) da API do Revit, partes Autodesk.Revit.UI, .Attributes, .Exceptions e
// .ApplicationServices: não é a API da Autodesk. Faz o papel do hospedeiro: uma seleção só responde
// com o que foi selecionado (ou com o ponto indicado antes); sem isso, lança
// OperationCanceledException, como uma seleção cancelada pelo usuário.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : System.OperationCanceledException
    {
        public OperationCanceledException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public string VersionNumber { get; } = "2025";
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element }

    public class Selection
    {
        private readonly Document documento;
        private List<ElementId> selecionados = new List<ElementId>();

        internal Selection(Document document) { documento = document; }

        /// <summary>
        /// O ponto que o usuário clicaria no modelo, indicado antes de PickPoint.
        /// </summary>
        public XYZ PontoIndicado { get; set; }

        public void SetElementIds(ICollection<ElementId> elementIds) => selecionados = elementIds.ToList();

        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt)
        {
            List<Reference> referencias = selecionados.Select(documento.GetElement).Where(e => e != null).Select(e => new Reference(e)).ToList();
            if (referencias.Count == 0)
                throw new Exceptions.OperationCanceledException("The user aborted the pick operation.");
            return referencias;
        }

        public Reference PickObject(ObjectType objectType, string statusPrompt) => PickObjects(objectType, statusPrompt)[0];

        public XYZ PickPoint(string statusPrompt) => PontoIndicado ?? throw new Exceptions.OperationCanceledException("The user aborted the pick operation.");
    }
}

namespace Autodesk.Revit.UI
{

    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(UIDocument activeUIDocument)
        {
            ActiveUIDocument = activeUIDocument;
            activeUIDocument.Application = this;
        }

        public UIDocument ActiveUIDocument { get; }
        public ApplicationServices.Application Application { get; } = new ApplicationServices.Application();
        public IntPtr MainWindowHandle => IntPtr.Zero;
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Autodesk.Revit.UI.Selection.Selection(document);
        }

        public Document Document { get; }
        public Autodesk.Revit.UI.Selection.Selection Selection { get; }
        public UIApplication Application { get; internal set; }

        /// <summary>
        /// O usuário põe uma instância no ponto indicado; sem ponto, é como se cancelasse (Esc).
        /// </summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            XYZ ponto = Selection.PickPoint("Place instance");
            using (Transaction transacao = new Transaction(Document, "Place instance"))
            {
                transacao.Start();
                Document.Create.NewFamilyInstance(ponto, familySymbol, Document.ActiveView);
                transacao.Commit();
            }
        }
    }
}
