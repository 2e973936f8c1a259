/*
 * Revit command that stamps Global.BiRi into the Comments of picked elements through its own copy
 * of PassagemTrecho. CarregarDoc runs first because PassagemTrecho depends on the static UI and DB
 * documents from _Metodos. The edits share one transaction, committed only for a non-empty pick.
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
    public class RP_BiRi : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            _Metodos.CarregarDoc(commandData);
            // Succeeded is returned after any completed pass, including one that edited nothing.
            // Cancelling the pick raises an exception from PickObjects that is not handled in this
            // command.
            PassagemTrecho(Global.BiRi);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        /// <summary>
        /// Appends Trecho to the Comments parameter when it holds Global.TrechoDT, and overwrites it
        /// otherwise.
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

                            // Elements lacking Comments return null and are skipped.
                            Parameter param = elem.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                            if (param == null) continue;
                            // Example: if Global.TrechoDT is "A" and Trecho is "C", Comments "A"
                            // turns into "AC", while "Z" is replaced by "C".
                            if (param.AsString() == Global.TrechoDT)
                            {
                                _ = param.Set(param.AsString() + Trecho);
                            }
                            else
                            {
                                _ = param.Set(Trecho);
                            }
                        }
                        // When no reference was picked, this commit is skipped and disposing the
                        // transaction rolls it back, so the document stays unchanged.
                        t.Commit();
                    }
                }
            }
        }
    }
}
