/*
 * Shows a menu window of Revit family types that the user can place. The constructor gives each
 * top-level menu a PNG icon and fills it with one sub-item for each FamilySymbol whose family name
 * contains the given code. Each sub-item carries its symbol name in Tag and its category in
 * DataContext. Choosing a sub-item closes the window and starts interactive placement in
 * _Metodos.RevitUI_UIDocument. Other menu items reopen MainWindow with their header as the page
 * title.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Autodesk.Revit.DB;

namespace LORVARA
{
    public partial class WindowMenuTurbo : Window
    {
        /// <summary>
        /// Relative folder name that is always combined with the assembly directory, so icon
        /// lookups do not depend on the working directory.
        /// </summary>
        string caminhoResources = @"Resources\";
        string diretorioDoAssembly = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public WindowMenuTurbo()
        {
            InitializeComponent();

            // All calls share one try, so an exception in any call skips every call after it.
            try
            {
                CreateMenuItemAndIcon(menu01, "MT_CMAR", "", "!06!", BuiltInCategory.OST_SecurityDevices);
                CreateMenuItemAndIcon(menu02, "MT_CompHor", "", "!04!", BuiltInCategory.OST_SecurityDevices);
                CreateMenuItemAndIcon(menu03, "MT_CompVert", "", "!05!", BuiltInCategory.OST_SecurityDevices);
                CreateMenuItemAndIcon(menu04, "MT_Fumaca", "", "!08!", BuiltInCategory.OST_SecurityDevices);
                CreateMenuItemAndIcon(menu05, "MT_Risco", "", "!0!", BuiltInCategory.OST_SecurityDevices);
                CreateMenuItemAndIcon(menu06, "MT_Saidas", "", "!07!", BuiltInCategory.OST_SecurityDevices);
                CreateMenuItemAndIcon(menu07, "MT_SegEst", "", "!03!", BuiltInCategory.OST_SecurityDevices);
                CreateMenuItemAndIcon(menu08, "MT_Sinalizacao", "", "!13!", BuiltInCategory.OST_SecurityDevices);
                CreateMenuItemAndIcon(menu09, "MT_Viaturas", "", "!01!", BuiltInCategory.OST_SecurityDevices);

                CreateMenuItemAndIcon(menu10, "MT_Alarme", "", "!12!", BuiltInCategory.OST_SecurityDevices);
                CreateMenuItemAndIcon(menu11, "MT_Brigada", "", "!09!", BuiltInCategory.OST_SecurityDevices);
                CreateMenuItemAndIcon(menu12, "MT_Deteccao", "", "!11!", BuiltInCategory.OST_SecurityDevices);
                CreateMenuItemAndIcon(menu13, "MT_EscadaPres", "", "!00!", BuiltInCategory.OST_SecurityDevices);
                CreateMenuItemAndIcon(menu14, "MT_Extintor", "", "!14!", BuiltInCategory.OST_SecurityDevices);
                // menu15 is filled three times with different categories, so its sub-items combine
                // matching types from mechanical equipment, pipe accessories and security devices,
                // in that order, while its icon is simply reassigned each time.
                CreateMenuItemAndIcon(menu15, "MT_Hidrante", "", "!15!", BuiltInCategory.OST_MechanicalEquipment);
                CreateMenuItemAndIcon(menu15, "MT_Hidrante", "", "!15!", BuiltInCategory.OST_PipeAccessory);
                CreateMenuItemAndIcon(menu15, "MT_Hidrante", "", "!15!", BuiltInCategory.OST_SecurityDevices);
                CreateMenuItemAndIcon(menu16, "MT_Iluminacao", "", "!10!", BuiltInCategory.OST_SecurityDevices);
                CreateMenuItemAndIcon(menu17, "MT_Sprinkler", "", "!16!", BuiltInCategory.OST_Sprinklers);
                CreateMenuItemAndIcon(menu18, "MT_GLP", "", "!19!", BuiltInCategory.OST_SecurityDevices);
            }
            catch (Exception err)
            {
                MessageBox.Show("Erro\n(CreateMenuItemAndIcon)\n" + err.Message);
            }
        }
        private void CreateMenuItemAndIcon(MenuItem menu, string iconName, string resourcePrefix, string categoryCode, BuiltInCategory builtInCategory)
        {
            Image icon = new Image();
            // For example, "MT_Alarme" resolves to the assembly directory plus
            // Resources\MT_Alarme.png.
            string iconPath = System.IO.Path.Combine(diretorioDoAssembly, caminhoResources + $"{iconName}.png");
            icon.Source = new BitmapImage(new Uri(iconPath));
            menu.Icon = icon;
            BuscaFamilySymbol(menu, diretorioDoAssembly, caminhoResources, categoryCode, builtInCategory);
        }
        private void BuscaFamilySymbol(MenuItem menu, string diretorioDoAssembly, string caminhoResources, string familyName, BuiltInCategory builtInCategory)
        {
            try
            {
                // Collects element types, not placed instances, of the given category from the
                // document held in _Metodos.RevitDB_Document.
                FilteredElementCollector collector = new FilteredElementCollector(_Metodos.RevitDB_Document)
                    .OfClass(typeof(FamilySymbol))
                    .OfCategory(builtInCategory)
                    .WhereElementIsElementType();

                foreach (FamilySymbol familySymbol in collector)
                {
                    // This is a substring test: every family whose name contains the code has its
                    // types added, in the order the collector returns them.
                    if (familySymbol.FamilyName.Contains(familyName))
                    {
                        // Obter o parâmetro "IconePath"
                        Parameter iconParam = familySymbol.get_Parameter(BuiltInParameter.ELEM_ICON);

                        if (iconParam != null)
                        {
                            // The ELEM_ICON value string is treated as a file name inside
                            // Resources.
                            string iconPath = System.IO.Path.Combine(diretorioDoAssembly, (caminhoResources + iconParam.AsValueString()));
                            AddSubItem(menu, familySymbol.Name, iconPath, familySymbol.Name, builtInCategory);
                        }
                        else
                        {
                            AddSubItem(menu, familySymbol.Name, caminhoResources, familySymbol.Name, builtInCategory);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are caught per menu, so one menu that fails does not stop the rest of the
                // constructor. The message lists every input to help locate the cause.
                MessageBox.Show($"Erro em: {menu}\n " +
                $"diretorioDoAssembly: {diretorioDoAssembly}\n" +
                $"caminhoResources: {caminhoResources}\n" +
                $"familyName: {familyName}\n" +
                $"BuiltInCategory: {builtInCategory}\n" +
                $"{ex.Message}");
            }
        }
        private void AddSubItem(MenuItem parentItem, string header, string iconPath, string symbolName, BuiltInCategory builtInCategory)
        {
            MenuItem subItem = new MenuItem();
            subItem.Header = header;

            // Configurar o ícone para o subitem
            Image icon = new Image();
            // A symbol without an icon file (no ELEM_ICON, or a name that is not in Resources)
            // gets no image.
            if (System.IO.File.Exists(iconPath)) icon.Source = new BitmapImage(new Uri(iconPath));
            // The Image is assigned even when it has no source, which leaves an empty icon slot.
            subItem.Icon = icon;

            // Configurar o estilo para o subitem
            subItem.Template = (ControlTemplate)FindResource("Item_Menu");

            // MenuItem_Click casts Tag and DataContext back, so both must be set here for every
            // sub-item it handles.
            subItem.Tag = symbolName; // Armazena o nome do símbolo na Tag
            subItem.DataContext = builtInCategory; // Armazena a categoria no DataContext
            subItem.Click += MenuItem_Click;

            parentItem.Items.Add(subItem);
        }
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                string symbolName = (string)menuItem.Tag;
                BuiltInCategory builtInCategory = (BuiltInCategory)menuItem.DataContext;
                // Close runs before PlaceFamilySymbol, so the window is already gone when
                // placement prompts the user in the view.
                Close();
                PlaceFamilySymbol(symbolName, builtInCategory);
            }
        }
        private void PlaceFamilySymbol(string symbolName, BuiltInCategory builtInCategory)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(_Metodos.RevitDB_Document)
                    .OfClass(typeof(FamilySymbol))
                    .OfCategory(builtInCategory)
                    .WhereElementIsElementType();

                // Converter o IEnumerable para IEnumerable<FamilySymbol> usando Cast<FamilySymbol>()
                FamilySymbol symbol = collector.Cast<FamilySymbol>().FirstOrDefault(s => s.Name == symbolName);

                if (symbol != null)
                {
                    // Placement continues until the user cancels, which ends with
                    // OperationCanceledException; the empty catch below treats that as a normal
                    // finish.
                    _Metodos.RevitUI_UIDocument.PromptForFamilyInstancePlacement(symbol);
                }
                else
                {
                    MessageBox.Show("O símbolo não foi encontrado.");
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e) { }
        /// <summary>
        /// The clicked item's header becomes _Metodos.TituloPagina before MainWindow is shown as a
        /// dialog.
        /// </summary>
        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem? menu = sender as MenuItem;
            if (menu != null)
            {
                Close();
                _Metodos.TituloPagina = menu.Header.ToString();
                _Metodos.windowShowDialog(new MainWindow());
            }
        }
        private void Fechar_Click(object sender, RoutedEventArgs e) => Close();
        /// <summary>
        /// Dragging the window is delegated to _Metodos.MoverJanela with the mouse event.
        /// </summary>
        private void MoveButton_PreviewMouseDown(object sender, MouseButtonEventArgs e) => _Metodos.MoverJanela(e, this);
    }
}
