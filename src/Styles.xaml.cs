/*
 * UserControl subclass whose constructor does nothing and which holds no other code.
 */
using System.Windows.Controls;

namespace LORVARA
{
    public class Styles : UserControl
    {
        public Styles() { }
    }
}
