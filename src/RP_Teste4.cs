/*
 * Revit command that changes nothing in the document and reports success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace LORVARA
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RP_Teste4 : BaseCommand
    {
        /// <summary>
        /// The try holds only the success return. On an exception, the message appears in a WPF
        /// MessageBox and Failed is returned, so Revit sees the command as failed.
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
