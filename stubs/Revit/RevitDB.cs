// SUBSTITUTO (stand-in) da API do Revit, parte Autodesk.Revit.DB: não é a API da Autodesk.
// O Revit é o programa hospedeiro (um sistema CAD) e nenhum registro de pacotes o serve; este
// modelo em memória tem só os membros que o LORVARA chama, mais o que os testes e o exemplo usam
// para montar um modelo. Para instalar no Revit, compile contra o RevitAPI.dll verdadeiro (README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_INSTANCE_COMMENTS = -1010106,
        ALL_MODEL_MARK = -1001203,
        ELEM_ICON = -1012401,
    }

    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_GenericModel = -2000151,
        OST_Levels = -2000240,
        OST_Views = -2000279,
        OST_MechanicalEquipment = -2001140,
        OST_PipeCurves = -2008044,
        OST_PipeFitting = -2008049,
        OST_PipeAccessory = -2008055,
        OST_SecurityDevices = -2008079,
        OST_Sprinklers = -2008099,
    }

    public enum StorageType { None, Double, String }

    public enum ViewFamily { FloorPlan, CeilingPlan }

    public class ElementId : IEquatable<ElementId>
    {
        public static ElementId InvalidElementId { get; } = new ElementId(-1L);

        public ElementId(long id) { Value = id; }
        public ElementId(BuiltInParameter parametro) : this((long)parametro) { }
        public ElementId(BuiltInCategory categoria) : this((long)categoria) { }

        public long Value { get; }
        public int IntegerValue => (int)Value;

        public bool Equals(ElementId outro) => outro is not null && outro.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId) { TypeId = typeId; }
        public string TypeId { get; }
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("meters");
        public static ForgeTypeId SquareMeters { get; } = new ForgeTypeId("squareMeters");
    }

    /// <summary>
    /// As unidades internas são pés (comprimento) e pés quadrados (área): 1 ft = 0,3048 m.
    /// </summary>
    public static class UnitUtils
    {
        private static readonly Dictionary<string, double> unidadesPorInterna = new Dictionary<string, double>
        {
            ["meters"] = 0.3048,
            ["squareMeters"] = 0.3048 * 0.3048,
        };

        public static double ConvertToInternalUnits(double valor, ForgeTypeId unidade) => valor / unidadesPorInterna[unidade.TypeId];
        public static double ConvertFromInternalUnits(double valor, ForgeTypeId unidade) => valor * unidadesPorInterna[unidade.TypeId];
    }

    public class Category
    {
        public Category(BuiltInCategory categoria) { Id = new ElementId(categoria); }
        public ElementId Id { get; }
    }

    public class Categories
    {
        public Category get_Item(BuiltInCategory categoria) => new Category(categoria);
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class Definition
    {
        public Definition(string name) { Name = name; }
        public string Name { get; }
    }

    public class InternalDefinition : Definition
    {
        public InternalDefinition(string name, BuiltInParameter builtInParameter) : base(name) { BuiltInParameter = builtInParameter; }
        public BuiltInParameter BuiltInParameter { get; }
    }

    public class Parameter
    {
        private object valor;

        public Parameter(string name, StorageType storageType, BuiltInParameter builtInParameter = BuiltInParameter.INVALID)
        {
            Definition = new InternalDefinition(name, builtInParameter);
            StorageType = storageType;
        }

        public Definition Definition { get; }
        public StorageType StorageType { get; }
        /// <summary>
        /// Always false in this stub, unlike Revit, where a shared parameter reports true.
        /// </summary>
        public bool IsShared => false;
        public bool HasValue => valor != null;
        internal Element Element { get; set; }
        internal BuiltInParameter BuiltInParameter => ((InternalDefinition)Definition).BuiltInParameter;

        public string AsString() => StorageType == StorageType.String ? (string)valor : null;
        public double AsDouble() => StorageType == StorageType.Double && valor != null ? (double)valor : 0;

        /// <summary>
        /// Gives the raw number in invariant culture, unlike Revit, which formats the value in the
        /// document's display units.
        /// </summary>
        public string AsValueString() => valor switch
        {
            null => null,
            double numero => numero.ToString(CultureInfo.InvariantCulture),
            _ => valor.ToString(),
        };

        public bool Set(string novo) => StorageType == StorageType.String && Gravar(novo);
        public bool Set(double novo) => StorageType == StorageType.Double && Gravar(novo);

        /// <summary>
        /// Num elemento já posto no documento, a alteração exige uma transação aberta e é desfeita
        /// se ela for revertida.
        /// </summary>
        private bool Gravar(object novo)
        {
            object antigo = valor;
            Element?.Document?.Registrar(() => valor = antigo);
            valor = novo;
            return true;
        }
    }

    public class Element
    {
        private readonly List<Parameter> parametros = new List<Parameter>();
        private string nome;

        public Element(string name, BuiltInCategory category = BuiltInCategory.INVALID)
        {
            nome = name;
            Category = category == BuiltInCategory.INVALID ? null : new Category(category);
        }

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public Document Document { get; internal set; }
        public Category Category { get; }
        public BoundingBoxXYZ BoundingBox { get; set; }

        public virtual string Name
        {
            get => nome;
            // No uniqueness check here, unlike Revit, which throws when a level or view is renamed
            // to a name already in use.
            set
            {
                string antigo = nome;
                Document?.Registrar(() => nome = antigo);
                nome = value;
            }
        }

        public IEnumerable<Parameter> Parameters => parametros;

        public Parameter AddParameter(Parameter parametro)
        {
            parametro.Element = this;
            parametros.Add(parametro);
            return parametro;
        }

        public Parameter get_Parameter(BuiltInParameter parametro) => parametros.FirstOrDefault(p => p.BuiltInParameter == parametro);
        public Parameter LookupParameter(string nomeParametro) => parametros.FirstOrDefault(p => p.Definition.Name == nomeParametro);
        /// <summary>
        /// The view argument is ignored and the same box comes back for any view, unlike Revit,
        /// where the box can depend on the view given.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view) => BoundingBox;
    }

    public class ElementType : Element
    {
        public ElementType(string name, BuiltInCategory category = BuiltInCategory.INVALID) : base(name, category) { }
    }

    public class Family : Element
    {
        public Family(string name, BuiltInCategory category) : base(name, category) { }
    }

    public class FamilySymbol : ElementType
    {
        public FamilySymbol(Family family, string name) : base(name, (BuiltInCategory)family.Category.Id.Value) { Family = family; }
        public Family Family { get; }
        public string FamilyName => Family.Name;
        public IEnumerable<Parameter> ParametersMap => Parameters;
        public bool IsActive { get; private set; }
        public void Activate() => IsActive = true;
    }

    public class FamilyInstance : Element
    {
        public FamilyInstance(FamilySymbol symbol, XYZ point) : base(symbol.Name, (BuiltInCategory)symbol.Category.Id.Value)
        {
            Symbol = symbol;
            Point = point;
        }

        public FamilySymbol Symbol { get; }
        public XYZ Point { get; }
    }

    public class Level : Element
    {
        private double elevacao;

        public Level(string name, double elevation) : base(name, BuiltInCategory.OST_Levels) { elevacao = elevation; }

        public double Elevation
        {
            get => elevacao;
            set
            {
                double antiga = elevacao;
                Document?.Registrar(() => elevacao = antiga);
                elevacao = value;
            }
        }

        /// <summary>
        /// Every level created here gets the same name, unlike Revit, which gives each new level a
        /// unique name.
        /// </summary>
        public static Level Create(Document document, double elevation) => document.Incluir(new Level("Nível", elevation));
    }

    public class View : Element
    {
        public View(string name) : base(name, BuiltInCategory.OST_Views) { }
    }

    public class ViewPlan : View
    {
        public ViewPlan(string name, Level genLevel) : base(name) { GenLevel = genLevel; }
        public Level GenLevel { get; }

        /// <summary>
        /// viewFamilyTypeId is ignored, so a floor or ceiling plan type makes no difference here,
        /// unlike Revit, where that type decides the kind of plan created.
        /// </summary>
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            Level nivel = (Level)document.GetElement(levelId);
            return document.Incluir(new ViewPlan(nivel.Name, nivel));
        }
    }

    public class ViewFamilyType : ElementType
    {
        public ViewFamilyType(string name, ViewFamily viewFamily) : base(name) { ViewFamily = viewFamily; }
        public ViewFamily ViewFamily { get; }
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; }
    }

    public class ElementSet { }

    /// <summary>
    /// Documento em memória: guarda os elementos por id. Criar, excluir e alterar exigem uma
    /// transação aberta; o que ela registrou é desfeito quando revertida.
    /// </summary>
    public class Document
    {
        private readonly Dictionary<ElementId, Element> elementos = new Dictionary<ElementId, Element>();
        private long proximoId = 1;
        internal List<Action> Desfazer { get; set; }
        internal List<Action> DesfazerGrupo { get; set; }

        public Document() { Create = new Creation.Document(this); }

        public Creation.Document Create { get; }
        public Settings Settings { get; } = new Settings();
        public View ActiveView { get; set; }
        internal IEnumerable<Element> Elementos => elementos.Values;

        /// <summary>
        /// Põe um elemento no modelo fora de transação, como o modelo já aberto pelo usuário.
        /// </summary>
        public T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(proximoId++);
            element.Document = this;
            elementos[element.Id] = element;
            return element;
        }

        internal T Incluir<T>(T element) where T : Element
        {
            Registrar(() => elementos.Remove(element.Id));
            return Add(element);
        }

        internal void Registrar(Action desfazer)
        {
            if (Desfazer == null)
                throw new InvalidOperationException("Attempt to modify the model outside of transaction.");
            Desfazer.Add(desfazer);
        }

        public Element GetElement(ElementId id) => id != null && elementos.TryGetValue(id, out Element elemento) ? elemento : null;
        public Element GetElement(Reference reference) => GetElement(reference.ElementId);

        /// <summary>
        /// Como no Revit, excluir um nível exclui também as vistas de planta ligadas a ele.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            List<ElementId> excluidos = new List<ElementId>();
            if (elementos.TryGetValue(elementId, out Element elemento))
            {
                excluidos.AddRange(elementos.Values.OfType<ViewPlan>().Where(v => v.GenLevel == elemento).Select(v => v.Id));
                excluidos.Add(elementId);
                foreach (ElementId id in excluidos)
                {
                    Element excluido = elementos[id];
                    Registrar(() => elementos[id] = excluido);
                    elementos.Remove(id);
                }
            }
            return excluidos;
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Document documento;
        private bool iniciada;

        public Transaction(Document document, string name = null) { documento = document; }

        /// <summary>
        /// Returns nothing and ignores the name, unlike Revit, whose Start returns a
        /// TransactionStatus and throws when the transaction has no name.
        /// </summary>
        public void Start(string name = null)
        {
            if (documento.Desfazer != null)
                throw new InvalidOperationException("Another transaction is already open.");
            documento.Desfazer = new List<Action>();
            iniciada = true;
        }

        public void Commit()
        {
            if (!iniciada)
                throw new InvalidOperationException("The transaction has not been started.");
            documento.DesfazerGrupo?.AddRange(documento.Desfazer);
            Encerrar();
        }

        public void RollBack()
        {
            if (!iniciada) return;
            Reverter(documento.Desfazer);
            Encerrar();
        }

        public void Dispose() => RollBack();

        private void Encerrar()
        {
            documento.Desfazer = null;
            iniciada = false;
        }

        internal static void Reverter(List<Action> desfazer)
        {
            for (int i = desfazer.Count - 1; i >= 0; i--) desfazer[i]();
        }
    }

    /// <summary>
    /// Not IDisposable in this stub, unlike Revit's TransactionGroup, and its methods return
    /// nothing where Revit's return a TransactionStatus.
    /// </summary>
    public class TransactionGroup
    {
        private readonly Document documento;

        public TransactionGroup(Document document, string name = null) { documento = document; }

        public void Start() => documento.DesfazerGrupo = new List<Action>();
        public void Assimilate() => documento.DesfazerGrupo = null;

        public void RollBack()
        {
            if (documento.DesfazerGrupo == null) return;
            Transaction.Reverter(documento.DesfazerGrupo);
            documento.DesfazerGrupo = null;
        }
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId categoria;
        public ElementCategoryFilter(BuiltInCategory category) { categoria = new ElementId(category); }
        public override bool PassesFilter(Element element) => element.Category?.Id == categoria;
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type tipo;
        public ElementClassFilter(Type type) { tipo = type; }
        public override bool PassesFilter(Element element) => tipo.IsInstanceOfType(element);
    }

    public class LogicalAndFilter : ElementFilter
    {
        private readonly ElementFilter[] filtros;
        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2) { filtros = new[] { filter1, filter2 }; }
        public override bool PassesFilter(Element element) => filtros.All(f => f.PassesFilter(element));
    }

    public class ElementIsElementTypeFilter : ElementFilter
    {
        public override bool PassesFilter(Element element) => element is ElementType;
    }

    public class ParameterValueProvider
    {
        private readonly ElementId parametro;
        public ParameterValueProvider(ElementId parameter) { parametro = parameter; }
        internal Parameter Obter(Element element) => element.get_Parameter((BuiltInParameter)parametro.Value);
    }

    public abstract class FilterStringRuleEvaluator
    {
        internal abstract bool Avaliar(string valor, string regra);
    }

    public class FilterStringContains : FilterStringRuleEvaluator
    {
        internal override bool Avaliar(string valor, string regra) => valor.Contains(regra, StringComparison.Ordinal);
    }

    public abstract class FilterRule
    {
        internal abstract bool Aceita(Element element);
    }

    public class FilterStringRule : FilterRule
    {
        private readonly ParameterValueProvider provedor;
        private readonly FilterStringRuleEvaluator avaliador;
        private readonly string regra;

        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString)
        {
            provedor = valueProvider;
            avaliador = evaluator;
            regra = ruleString;
        }

        internal override bool Aceita(Element element)
        {
            string valor = provedor.Obter(element)?.AsString();
            return valor != null && avaliador.Avaliar(valor, regra);
        }
    }

    public class ElementParameterFilter : ElementFilter
    {
        private readonly FilterRule regra;
        public ElementParameterFilter(FilterRule rule) { regra = rule; }
        public override bool PassesFilter(Element element) => regra.Aceita(element);
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document documento;
        private readonly List<ElementFilter> filtros = new List<ElementFilter>();

        public FilteredElementCollector(Document document) { documento = document; }

        public FilteredElementCollector WherePasses(ElementFilter filter) { filtros.Add(filter); return this; }
        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));
        public FilteredElementCollector WhereElementIsElementType() => WherePasses(new ElementIsElementTypeFilter());
        public IList<Element> ToElements() => this.ToList();

        /// <summary>
        /// With no filter added, every element is returned, unlike Revit, which throws when a
        /// collector with no filter applied is iterated.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() => documento.Elementos.Where(e => filtros.All(f => f.PassesFilter(e))).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : Element
    {
        public Pipe(string name) : base(name, BuiltInCategory.OST_PipeCurves) { }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Document
    {
        private readonly DB.Document documento;

        internal Document(DB.Document document) { documento = document; }

        /// <summary>
        /// The view and the structural type are ignored, and the symbol is placed even when it is
        /// not active, unlike Revit, which throws for an inactive symbol.
        /// </summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, View specView) => documento.Incluir(new FamilyInstance(symbol, location));
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType) => documento.Incluir(new FamilyInstance(symbol, location));
    }
}

// Namespaces que o LORVARA importa sem usar nenhum tipo deles; cada um só precisa existir.
namespace Autodesk.Revit.DB.Architecture
{
    internal static class Namespace { }
}

namespace Autodesk.Revit.DB.Analysis
{
    internal static class Namespace { }
}
