/*
 * Revit command, written with fully qualified names instead of using directives, that does no work
 * and reports success.
 */
namespace LORVARA
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RP_Teste5 : BaseCommand
    {
        /// <summary>
        /// Any exception is shown through System.Windows.MessageBox and turned into a Failed
        /// result.
        /// </summary>
        protected override Autodesk.Revit.UI.Result ExecuteLoggedIn()
        {
            try
            {
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return Autodesk.Revit.UI.Result.Failed;
            }
        }
    }
}
