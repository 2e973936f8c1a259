/*
 * Revit command that writes a fixed text, Global.BiPa, into the Comments of elements the user
 * picks, using a local PassagemTrecho. Execute calls _Metodos.CarregarDoc before PassagemTrecho,
 * which reads the static RevitUI_UIDocument and RevitDB_Document brought in by the using static
 * import of _Metodos. All edits run inside one transaction, which commits only when at least one
 * reference was picked.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows;
using static LORVARA._Metodos;

namespace LORVARA
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RP_BiPa : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            _Metodos.CarregarDoc(commandData);
            PassagemTrecho(Global.BiPa);
            // Success is returned whenever PassagemTrecho returns, even when nothing changed. A
            // cancelled pick throws out of PickObjects and is not caught here.
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        /// <summary>
        /// Writes Trecho into the Comments parameter of each picked element, appending it when
        /// the current value equals Global.TrechoDT and replacing it otherwise.
        /// </summary>
        internal static void PassagemTrecho(string Trecho)
        {
            if (RevitUI_UIDocument != null && RevitUI_UIDocument.Selection != null)
            {
                IList<Reference> references = RevitUI_UIDocument.Selection.PickObjects(ObjectType.Element, "Select elements");
                List<ElementId> selectedIds = references.Select(r => r.ElementId).ToList();

                using (Transaction t = new Transaction(RevitDB_Document))
                {
                    t.Start("transaction");
                    if (references != null && references.Count > 0)
                    {
                        foreach (ElementId id in selectedIds)
                        {
                            Element elem = RevitDB_Document.GetElement(id);

                            // An element without Comments yields null here and is skipped.
                            Parameter param = elem.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                            if (param == null) continue;
                            // Worked case: with Global.TrechoDT "A" and Trecho "B", a Comments
                            // value of "A" becomes "AB", and any other value becomes "B".
                            if (param.AsString() == Global.TrechoDT)
                            {
                                _ = param.Set(param.AsString() + Trecho);
                            }
                            else
                            {
                                _ = param.Set(Trecho);
                            }
                        }
                        // Commit sits inside the non-empty branch. With no references, the
                        // transaction is disposed without being committed, and Revit rolls it
                        // back.
                        t.Commit();
                    }
                }
            }
        }
    }
}
