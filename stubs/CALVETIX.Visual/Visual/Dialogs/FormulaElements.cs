// Stand-ins for the host formula editor's elements (CALVETIX.Visual.Dialogs): the members the plug-in uses.
using System.Collections.Generic;

namespace CALVETIX.Visual.Dialogs
{
    /// <summary>An operator or function the formula editor offers.</summary>
    public class FormulaElement
    {
        public FormulaElement(string name, string description)
        {
            Name = name;
            Description = description;
        }

        internal string Name { get; }
        internal string Description { get; }
    }

    /// <summary>A variable the formula editor offers, with further properties it shows.</summary>
    public class FormulaOperand
    {
        public FormulaOperand(string name, string description, bool isSpecial = false)
        {
            Name = name;
            Description = description;
            IsSpecial = isSpecial;
        }

        internal string Name { get; }
        internal string Description { get; }
        internal bool IsSpecial { get; }
        internal Dictionary<string, object> AdditionalProperties { get; } = new Dictionary<string, object>();

        public void AddAdditionalProperty(string name, object value)
        {
            AdditionalProperties[name] = value;
        }
    }

    /// <summary>An entry of the formula pool (stored formulas); the plug-in passes none.</summary>
    public class FormulaPoolElement
    {
    }

    /// <summary>Checks a formula: returns an error message, or null or empty if the formula is valid.</summary>
    public delegate string FormulaValidateEventHandler(string formula);
}
