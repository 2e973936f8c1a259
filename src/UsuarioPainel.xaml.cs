/*
 * Window with no behaviour of its own beyond loading its XAML layout.
 */
using System.Windows;

namespace LORVARA
{
    /// <summary>
    /// Lógica interna para usuariopainel.xaml
    /// </summary>
    public partial class UsuarioPainel : Window
    {
        public UsuarioPainel()
        {
            InitializeComponent();
        }
    }
}
