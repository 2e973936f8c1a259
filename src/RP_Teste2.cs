/*
 * Revit command whose logged-in body does no document work and reports success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System.Windows;

namespace LORVARA
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RP_Teste2 : BaseCommand
    {
        /// <summary>
        /// Returns Succeeded at once. The catch shows any exception with an "Ocorreu um erro"
        /// prefix and returns Failed.
        /// </summary>
        protected override Autodesk.Revit.UI.Result ExecuteLoggedIn()
        {
            try
            {
                return Result.Succeeded;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Ocorreu um erro: " + ex.Message);
                return Autodesk.Revit.UI.Result.Failed;
            }
        }
    }
}
