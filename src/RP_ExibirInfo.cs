using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.Windows;
using static LORVARA._Metodos;

namespace LORVARA
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]    
    public class RP_ExibirInfo : BaseCommand
    {
        /// <summary>
        /// Shows category, name, id, family and parameter values of one picked element in a message
        /// box; any failure, including a cancelled pick, is shown and reported as Failed.
        /// </summary>
        protected override Autodesk.Revit.UI.Result ExecuteLoggedIn()
        {
            try
            {
                // Solicitar ao usuário que selecione um elemento no Revit
                Reference selectedElementRef = RevitUI_UIDocument.Selection.PickObject(ObjectType.Element, "Selecione um elemento para exibir detalhes.");

                // Obter o elemento selecionado
                Element selectedElement = RevitDB_Document.GetElement(selectedElementRef);

                // Obter a categoria do elemento
                BuiltInCategory categoriaEnum = (BuiltInCategory)(selectedElement.Category?.Id.IntegerValue ?? (int)BuiltInCategory.INVALID);

                // Obter o nome e tipo do elemento
                string elementName = selectedElement.Name;
                ElementId elementId = selectedElement.Id;

                // Obter informações sobre a família e parâmetros
                string Familia = "";
                // Lists only shared or built-in parameters of the family type, so plain family
                // parameters are left out.
                string ParamBuiltIn = "";

                // Verificar se o elemento é uma instância de uma família
                if (selectedElement is FamilyInstance familyInstance)
                {
                    FamilySymbol familySymbol = familyInstance.Symbol;
                    Familia = familySymbol.Family.Name;

                    // Iterar sobre todos os parâmetros da família
                    foreach (Parameter param in familySymbol.ParametersMap)
                    {
                        // Verificar o tipo de parâmetro
                        if (param.IsShared || (param.Definition is InternalDefinition internalDef && internalDef.BuiltInParameter != BuiltInParameter.INVALID))
                        {
                            string paramName = param.Definition.Name;
                            // AsValueString gives the formatted value with units; AsString covers
                            // text parameters; empty string covers the rest.
                            string paramValue = param.AsValueString() ?? param.AsString() ?? "";
                            // Shared parameters have an external definition, so they show "N/A"
                            // instead of a built-in name.
                            string paramInternalDef = param.Definition is InternalDefinition ? Enum.GetName(typeof(BuiltInParameter), ((InternalDefinition)param.Definition).BuiltInParameter) : "N/A";
                            ParamBuiltIn += $"\n{paramName} ({paramInternalDef}): {paramValue}";
                        }
                    }
                }

                // Obter todos os parâmetros do elemento atual
                string Nome = $"Detalhes do Elemento:\nCategoria: {categoriaEnum.ToString()}\nNome: {elementName}\nID: {elementId?.ToString()}\nFamília: {Familia}";
                string Parametros = "";

                // Instance parameters come from the element itself, apart from the type-level list
                // built above.
                foreach (Parameter param in selectedElement.Parameters)
                {
                    Parametros += $"\n{param.Definition.Name}: {param.AsValueString()}";
                }

                // Exibir os parâmetros do elemento
                MessageBox.Show($"Detalhes do Elemento:\n{Nome}\n{Parametros}\n\nBuiltInParameters da Família:\n{ParamBuiltIn}");

                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Exceptions are shown to the user rather than set on the message argument, so
                // Revit shows no failure dialog of its own.
                MessageBox.Show(ex.Message);
                return Autodesk.Revit.UI.Result.Failed;
            }
        }
    }
}
