/*
 * Revit command with an empty body that leaves the document untouched and reports success.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

using System;
using System.Windows;
using Autodesk.Revit.UI;

namespace LORVARA
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RP_Teste3 : BaseCommand
    {
        /// <summary>
        /// Overrides BaseCommand.ExecuteLoggedIn, and the try returns Succeeded. The catch would
        /// show the exception message and return Failed.
        /// </summary>
        protected override Autodesk.Revit.UI.Result ExecuteLoggedIn()
        {
            try
            {
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return Autodesk.Revit.UI.Result.Failed;
            }
        }
    }
}
