using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Visual.Dialogs;

namespace EldeLio
{
    /// <summary>
    /// The formula workspace of a project: the operands (signals, triggers) that formulas may use as variables,
    /// and the formulas, so that a formula is validated again when an operand comes, goes or is renamed.
    /// Formulas name their variables in double quotes, by name or, where the name is not unique, by reference.
    /// </summary>
    public class FormulaWorkspaceOwner
    {
        /// <summary>Result code of a formula that names a variable the workspace doesn't know.</summary>
        public const uint ErrorReferenceNotFound = 0xE0F80382u;

        /// <summary>Result code of a formula whose term can't be created (unbalanced quotes).</summary>
        public const uint ErrorTermCreationFailed = 0xE1000002u;

        /// <summary>
        /// Captures the text between a pair of double quotes; "" yields an empty name.
        /// </summary>
        private static readonly Regex VariablePattern = new Regex("\"([^\"]*)\"");

        /// <summary>
        /// Each value holds the operand's name and its reference; a formula variable may match
        /// either one.
        /// </summary>
        private readonly Dictionary<IFormulaOperand, string[]> _variables = new Dictionary<IFormulaOperand, string[]>();
        private readonly Dictionary<FormulaHandler, bool> _formulas = new Dictionary<FormulaHandler, bool>();

        /// <summary>The operand whose node is being created: its formulas don't see it yet.</summary>
        public IFormulaOperand OperandCurrentlyBeingInitialized { get; set; }

        public void SetVariable(IFormulaOperand operand, string name, string reference)
        {
            // Replaces any earlier entry, so a rename doesn't leave the old name behind.
            _variables[operand] = new[] { name, reference };
        }

        public void RemoveVariable(IFormulaOperand operand)
        {
            _variables.Remove(operand);
        }

        public void RemoveFormula(FormulaHandler handler)
        {
            _formulas.Remove(handler);
        }

        /// <summary>
        /// Checks that every variable of the formula is a known operand; returns the error text, empty when valid.
        /// </summary>
        public string ValidateFormula(string formula, FormulaHandler handler, ref List<IFormulaOperand> operands, out uint retCode)
        {
            operands = new List<IFormulaOperand>();
            retCode = 0;
            formula = formula ?? string.Empty;
            string error = string.Empty;
            // An odd number of quotes can't be split into variables, e.g. "a" + "b has three.
            if (formula.Count(c => c == '"') % 2 != 0)
            {
                retCode = ErrorTermCreationFailed;
                error = Configuration.Properties.Resources.ErrorCreationOfCfgTermFailed;
            }
            else
            {
                foreach (var name in GetVariableNames(formula))
                {
                    // The operand being created and operands marked for deletion are skipped; if
                    // several match, the first one found is used.
                    var operand = _variables.Where(x => x.Key != OperandCurrentlyBeingInitialized && !x.Key.DeletionRequested && x.Value.Contains(name))
                        .Select(x => x.Key).FirstOrDefault();
                    if (operand == null)
                    {
                        retCode = ErrorReferenceNotFound;
                        error = string.Format(Configuration.Properties.Resources.ErrorFormulaContainsUnknownElement, name);
                        // Validation stops at the first unknown name, so operands holds only the
                        // variables found before it.
                        break;
                    }
                    if (!operands.Contains(operand))
                    {
                        operands.Add(operand);
                    }
                }
            }
            // Validity is recorded for every call, so ValidateInvalidFormulas can find the failed
            // ones later.
            _formulas[handler] = string.IsNullOrEmpty(error);
            return error;
        }

        /// <summary>Validates again, with their status, the formulas that were invalid.</summary>
        public void ValidateInvalidFormulas()
        {
            // ToList takes a copy, because ValidateFormula writes to _formulas during the loop.
            foreach (var handler in _formulas.Where(x => !x.Value).Select(x => x.Key).ToList())
            {
                // Handlers whose node has left the system are skipped but stay in the dictionary.
                if (handler.MalNode.MalSystem != null)
                {
                    handler.ValidateFormula(true);
                }
            }
        }

        /// <summary>The operands as the formula editor lists them.</summary>
        public List<FormulaOperand> GetOperands()
        {
            return _variables.Where(x => !x.Key.DeletionRequested).Select(x => new FormulaOperand(x.Value[0], x.Key.MalNode.Comment)).ToList();
        }

        public static List<string> GetVariableNames(string formula)
        {
            // Repeated variables count once, e.g. "a"*"a"+"b" gives a and b.
            return VariablePattern.Matches(formula ?? string.Empty).Cast<Match>().Select(x => x.Groups[1].Value).Distinct().ToList();
        }

        /// <summary>The names that several channels share: those channels are named by reference.</summary>
        public static List<string> GetNonUniqueChannelNames(IEnumerable<IMalChannel> channels)
        {
            // For example, channels named x, x and y give x.
            return channels.GroupBy(x => x.Name).Where(x => x.Count() > 1).Select(x => x.Key).ToList();
        }
    }
}
