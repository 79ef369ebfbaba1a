using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Gives the formula or the constant value a statement's column alias stands for (null when it
    /// stands for neither).
    /// </summary>
    internal interface FormulaResolverBase
    {
        IFormula FindFormula(string alias);
        SqlValue FindValue(string alias);
    }
}
