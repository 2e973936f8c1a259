/*
 * Reads an element id from the text box, looks it up in the Revit document held by _Metodos, and
 * selects that element in the UI document if it exists, otherwise reporting on the label. The back
 * button returns to the projects page.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

namespace LORVARA {
    public partial class ARQSelecionarElemento : System.Windows.Controls.Page {
        public ARQSelecionarElemento() {
            InitializeComponent();
        }

        private void B_Enviar_Click(object sender, RoutedEventArgs e) {
            try {
                // Empty, non-numeric, overflowing, zero or negative text such as "abc" or "-5"
                // returns the focus to the box and shows a prompt.
                if (string.IsNullOrWhiteSpace(TB_Id.Text) || !Int32.TryParse(TB_Id.Text, out int id) || id <= 0) {
                    TB_Id.Focus();
                    LblMensagem.Content = "Digite o Id.";
                    return;
                }

                LblMensagem.Content = id.ToString();

                if (id != 0) {
                    ElementId elementId = new ElementId((long)id);
                    Element element = _Metodos.RevitDB_Document.GetElement(elementId);
                    if (element != null) {
                        // The current selection is replaced by this element alone.
                        _Metodos.RevitUI_UIDocument.Selection.SetElementIds(new ElementId[] { elementId });
                    }
                    else {
                        LblMensagem.Content = "Elemento não encontrado com o ID informado.";
                    }
                }
            }
            catch (Exception ex) {
                // Any failure in the lookup or the selection is shown in a message box and does
                // not leave the click handler.
                MessageBox.Show("Erro\n(B_Enviar_Click)\n" + ex.Message);
            }
        }

        private void B_Voltar_Click(object sender, RoutedEventArgs e) => NavigationService.Navigate(_Metodos.AbrirPagina(new UsuarioProjetos()));
    }
}
