/*
 * Places a memorial family instance in the Revit model. The page lists two memorial type names. On
 * click it closes its hosting MainWindow and asks the user to pick a point. It then looks up a
 * Generic Model family type whose name equals the chosen text and places it in the active view
 * inside a transaction. Any failure, including a cancelled pick, ends in a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using System.Windows;
using System.Windows.Controls;

namespace LORVARA
{
    public partial class DOCInserirMemorial : Page
    {

        /// <summary>
        /// Each entry must match a family type name in the project exactly, since the lookup
        /// compares names with ==.
        /// </summary>
        private List<string> TipoMemorial = new List<string> { "Memorial - Cálculo de hidrantes", "Memorial - Quadro informativo" };


        public DOCInserirMemorial()
        {
            InitializeComponent();
            CB_TipoMemorial.ItemsSource = TipoMemorial;
        }

        private void B_InserirMemorial_Click(object sender, RoutedEventArgs e)
        {

            if (CB_TipoMemorial.SelectedItem == null)
            {
                LblMensagem.Content = "Selecione um memorial.";
                return;
            }

            try
            {
                // GetWindow finds the window that hosts this page, and only a MainWindow is
                // closed. The handler keeps running afterwards, so the point pick happens with the
                // panel gone.
                Window janelaAtual = Window.GetWindow(this);
                if (janelaAtual is MainWindow usuarioPainel)
                {
                    usuarioPainel.Close();
                }

                string nomeMemorial = CB_TipoMemorial.SelectedItem.ToString();
                Selection sel = _Metodos.RevitUI_UIDocument.Selection;
                XYZ point = sel.PickPoint("Selecione a coordenada para inserir o Quadro Informativo.");
                
                //Encontrar template
                Document doc = _Metodos.RevitDB_Document;
                // Only type elements of the Generic Model category are searched, and the first one
                // whose name matches wins.
                FilteredElementCollector facoll = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_GenericModel).WhereElementIsElementType();
                //Filtrar Memorial
                FamilySymbol tipoMemorial = facoll.Cast<FamilySymbol>().FirstOrDefault(s => s.Name == nomeMemorial);
                if (tipoMemorial != null)
                {
                    using (Transaction tr = new Transaction(doc, "Inserir Quadro Informativo"))
                    {
                        tr.Start();
                        // A type with no instance in the model yet is inactive and cannot be placed.
                        if (!tipoMemorial.IsActive) tipoMemorial.Activate();
                        doc.Create.NewFamilyInstance(point, tipoMemorial, doc.ActiveView);
                        tr.Commit();
                    }
                }
                else
                    MessageBox.Show("O memorial não foi encontrado no template!");

            }
            catch (Exception ex)
            {
                // Revit throws an OperationCanceledException when the user cancels PickPoint, so a
                // cancelled pick also lands here and shows its message.
                MessageBox.Show(ex.Message);
            }
        }

        private void B_Voltar_Click(object sender, RoutedEventArgs e) => NavigationService.Navigate(_Metodos.AbrirPagina(new UsuarioProjetos()));
        
    }
}
