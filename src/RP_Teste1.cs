/*
 * Revit command that shows, in a message box titled for security devices, the Name of every
 * element in the OST_SecurityDevices category, one per line.
 */
using System;
using System.Windows;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using static LORVARA._Metodos;

namespace LORVARA
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RP_Teste1 : BaseCommand
    {
        protected override Autodesk.Revit.UI.Result ExecuteLoggedIn()
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(RevitDB_Document);
                ElementCategoryFilter secDataFilter = new ElementCategoryFilter(BuiltInCategory.OST_SecurityDevices);
                // ElementCategoryFilter on its own passes both family types and placed instances,
                // so type names can appear alongside instance names.
                IList<Element> secDataInstances = collector.WherePasses(secDataFilter).ToElements();
                string names = string.Empty;

                foreach (var secDataInst in secDataInstances)
                {
                    names += secDataInst.Name + "\n";
                }

                // With no matching elements, the message body is empty. A failure anywhere in the
                // try shows its message and returns Failed.
                MessageBox.Show(names, "Nomes de Dispositivos de Segurança");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return Autodesk.Revit.UI.Result.Failed;
            }
            return Autodesk.Revit.UI.Result.Succeeded;            
        }
    }
}
