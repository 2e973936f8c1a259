/*
 * Revit command that performs no operation and returns success to Revit.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Windows;

namespace LORVARA
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RP_Teste7 : BaseCommand
    {
        /// <summary>
        /// As a BaseCommand override, it returns Succeeded from the try. An exception would be
        /// displayed by message and mapped to Failed.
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
