/*
 * Separates a plain formula workspace from one for trigger formulas.
 */
namespace EldeLio
{
    public enum FormulaWorkspaceType
    {
        Formula,
        TriggerFormula
    }
}
