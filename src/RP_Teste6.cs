/*
 * Revit command whose body only reports success, leaving the model unchanged.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows;

namespace LORVARA
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RP_Teste6 : BaseCommand
    {
        /// <summary>
        /// The try returns Succeeded directly. The catch converts an exception into a message box
        /// and a Failed result.
        /// </summary>
        protected override Autodesk.Revit.UI.Result ExecuteLoggedIn()
        {
            try
            {
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                return Autodesk.Revit.UI.Result.Failed;
            }
        }
    }
}
