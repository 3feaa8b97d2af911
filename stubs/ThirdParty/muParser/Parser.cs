// Stand-in for the .NET wrapper of muParser (namespace muParser) as the plug-in's formula check uses it.
// For now the members only compile: the parser accepts every expression.
namespace muParser
{
    public class Parser
    {
        public enum EBaseType
        {
            tpDOUBLE
        }

        public Parser(EBaseType baseType)
        {
        }

        public void DefineFactoryVar(string name, ParserVariable variable)
        {
        }

        public void ClearCalcTables()
        {
        }

        public void AddCalcTable(string name, bool interpolate, bool extrapolate)
        {
        }

        public void AddTablePoint(string tableName, double x, double y)
        {
        }

        public void SetExpr(string expression)
        {
        }

        public void SetThis()
        {
        }

        public double Eval()
        {
            return 0.0;
        }

        /// <summary>The last error of the variable factory; empty when there was none.</summary>
        public string GetVarFactoryLastError()
        {
            return string.Empty;
        }
    }

    public class ParserVariable
    {
    }
}
