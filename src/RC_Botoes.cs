/*
 * Declares six Revit external commands in Manual transaction mode, so Revit opens no transaction
 * for them. Each derives from BasePainel and differs from the others only by the page string its
 * PaginaAtual property returns.
 */
using Autodesk.Revit.Attributes;

namespace LORVARA
{
    [Transaction(TransactionMode.Manual)]
    public class RP_MenuTurbo : BasePainel
    {
        protected override string PaginaAtual => "MenuTurbo";
    }

    [Transaction(TransactionMode.Manual)]
    public class RP_Painel : BasePainel
    {
        protected override string PaginaAtual => "PainelRVT";
    }

    [Transaction(TransactionMode.Manual)]
    public class RP_Temporizador : BasePainel
    {
        protected override string PaginaAtual => "Temporizador";
    }

    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RP_Atualizar : BasePainel
    {
        protected override string PaginaAtual => "Atualizar";
    }

    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RP_Lupa : BasePainel
    {
        /// <summary>
        /// The page string here is "Filtrar", not a form of the class name, so search by this value
        /// when tracing uses of this page.
        /// </summary>
        protected override string PaginaAtual => "Filtrar";
    }

    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RP_InserirMemorial : BasePainel
    {
        protected override string PaginaAtual => "InserirMemorial";
    }
}
