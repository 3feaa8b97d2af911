using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio.Configuration.HelperClasses
{
    /// <summary>
    /// Handles a parameter of a node that holds a script expression (notification titles and texts, script formulas):
    /// validates it against the project's operands, converts it to the logger's syntax, follows renamed operands and
    /// opens the editor. The counterpart of <see cref="FormulaHandler"/> for script expressions.
    /// </summary>
    public class ScriptExpressionHandler
    {
        private readonly string _parameterName;

        /// <param name="isText">Whether the expression is a (notification) text; texts and other expressions are handled alike.</param>
        public ScriptExpressionHandler(IMalNode malNode, string parameterName, bool isText)
        {
            // The node both stores the expression parameter and, through its MalSystem, supplies
            // every operand list used for validation.
            MalNode = malNode;
            _parameterName = parameterName;
        }

        public IMalNode MalNode { get; }

        public string ScriptExpression
        {
            get { return MalNode.ReadParameterValue(_parameterName, string.Empty).ToString(); }
            set { MalNode.SetParameter(_parameterName, value); }
        }

        /// <summary>The error of the expression, empty when it is valid.</summary>
        public string ValidateScriptExpression()
        {
            return ValidateScriptExpression(ScriptExpression, false);
        }

        /// <summary>
        /// Validates a (new) expression; with manageStatus the node shows the error as its status and the value is taken.
        /// </summary>
        public string ValidateScriptExpression(string expression, bool manageStatus)
        {
            // The converter parses and validates in its constructor, so its Error is final once it
            // is built.
            var converter = GetExpressionConverter(expression);
            var error = converter.Error.ErrorCode == SyntaxConverterErrorCode.NoError ? string.Empty : converter.Error.ToString();
            // In this mode the error goes only to the node's ErrorFormulaInvalid status, which is
            // set when the error is non-empty and cleared otherwise. The caller always gets an
            // empty string. MalNode.Extension must be a LoggerObject here or the cast throws.
            if (manageStatus)
            {
                ((LoggerObject)MalNode.Extension).ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorFormulaInvalid, error, !string.IsNullOrEmpty(error));
                return string.Empty;
            }
            return error;
        }

        /// <summary>The expression in the logger's syntax, empty while it is invalid.</summary>
        public string GetConvertedExpression()
        {
            var converter = GetExpressionConverter();
            return converter.Error.ErrorCode == SyntaxConverterErrorCode.NoError ? converter.ExpressionCTC : string.Empty;
        }

        public ScriptExpressionSyntaxConverter GetExpressionConverter()
        {
            return GetExpressionConverter(ScriptExpression);
        }

        /// <summary>
        /// Operands are named in double quotes: a renamed operand is renamed in the expression (not in TEXT("...") literals).
        /// </summary>
        public void ReplaceName(ReferenceChangedEventArgs args)
        {
            var expression = ScriptExpression;
            // Regex.Escape makes the wrapped old name match literally. "$" in the new name is
            // doubled because Regex.Replace would read "$1" or "$&" as substitutions. The
            // lookbehind skips a wrapped name that directly follows "TEXT(" (whitespace allowed).
            Func<string, string, string, string> replace = (text, oldName, newName) => Regex.Replace(text,
                @"(?<!TEXT\s*\()" + Regex.Escape(SyntaxConverterBase.WrapVariableIPE(oldName)), SyntaxConverterBase.WrapVariableIPE(newName).Replace("$", "$$"));
            // The old value is replaced first and the old name second, so either form of the
            // reference is followed.
            var replaced = replace(replace(expression, args.OldValue, args.NewValue), args.OldName, args.NewName);
            if (replaced != expression)
            {
                ScriptExpression = replaced;
            }
        }

        /// <summary>Opens the script expression editor; the accepted expression goes to every given node.</summary>
        public void ShowScriptExpressionEditor(IMalNode[] nodes)
        {
            ScriptExpressionSyntaxConverter.GetScriptExpressionEditorLists(MalNode, out var variables, out var operators, out var poolElements);
            // The editor validates with manageStatus false, so checking in the dialog never
            // changes the node status.
            var parameters = new IPEDialogHelper.FormulaEditorParams(operators, variables, poolElements,
                formula => ValidateScriptExpression(formula, false), Properties.Resources.Formula, ScriptExpression);
            using (var editor = IPEDialogHelper.GetFormulaEditor(parameters))
            {
                if (editor.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                // The accepted formula goes to every given node, which need not include MalNode;
                // cancelling writes nothing.
                foreach (var node in nodes)
                {
                    node.SetParameter(_parameterName, editor.Formula);
                }
            }
        }

        private ScriptExpressionSyntaxConverter GetExpressionConverter(string expression)
        {
            var system = (IMalNode)MalNode.MalSystem;
            var all = LoggerObject.GetAllChildNodesFlat(system);
            // An operand counts as active only if the node and all its ancestors are active.
            Func<IMalNode, bool> active = x => x.Active && !LoggerObject.IsAnyAncestorInactive(x);
            Func<IMalNode, bool> inRingbuffer = x => x.GetAncestorOfType("DatasetRingbuffer") != null;

            // Item1 is the channel name and Item2 its reference; validation tries Item1 first.
            var signals = MalNode.MalSystem.GetChannelList().Select(x => Tuple.Create(x.Name, x.Reference, active(x))).ToList();
            var triggers = ((LoggerObject)system.Extension).GetTriggerList().Select(x => Tuple.Create(x.Name, active(x))).ToList();
            var methods = Datasets.GetAllIMethodNodesOfSystem(MalNode.MalSystem).Select(x => Tuple.Create(x.Name, active(x), inRingbuffer(x))).ToList();
            // Empty keys are dropped, and for a repeated key the first node's value wins, which
            // keeps ToDictionary from throwing.
            var projectParameters = all.OfType<IMalProjectParameter>().Where(x => !string.IsNullOrEmpty(x.ParameterKey))
                .GroupBy(x => x.ParameterKey).ToDictionary(x => x.Key, x => x.First().ParameterValue);
            var stations = Connector.GetAllISignalEngineStationNodesOfSystem(MalNode.MalSystem)
                .Select(x => Tuple.Create(((ISignalEngineStation)x.Extension).StationName, active(x))).ToList();
            // Item2 is the nearest station ancestor's StationName, empty if there is none.
            var daqLists = all.Where(x => x.Extension is EcuDaqListBase)
                .Select(x => Tuple.Create(x.Name, ((ISignalEngineStation)LoggerObject.GetAncestorWithExtensionType(x, typeof(ISignalEngineStation))?.Extension)?.StationName ?? string.Empty, active(x))).ToList();
            var datasets = all.Where(x => x.Extension is Dataset).Select(x => Tuple.Create(((Dataset)x.Extension).DatasetAlias, active(x))).ToList();
            var dataFiles = Datasets.GetAllFileFormatNodesOfSystem(MalNode.MalSystem).Select(x => Tuple.Create(x.Name, active(x), inRingbuffer(x))).ToList();
            var partitions = all.Where(x => x.TypeName == "DiskPartition").Select(x => Tuple.Create(x.Name, active(x))).ToList();
            var busConnectors = Connector.GetAllConnectorNodesOfSystem(MalNode.MalSystem).Select(x => x.Name).ToList();

            return new ScriptExpressionSyntaxConverter(MalNode, expression, signals, triggers, methods, projectParameters,
                stations, daqLists, datasets, dataFiles, partitions, busConnectors);
        }
    }
}
