using System.Windows;

namespace LORVARA
{
    /// <summary>
    /// Lógica interna para App.xaml
    /// </summary>
    public partial class App : Application
    {
    }

}
