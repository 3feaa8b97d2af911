/*
 * Represents a calculated signal whose value comes from a script expression stored in the node
 * parameter "scriptExpression". Attaching a node creates a ScriptExpressionHandler over that same
 * parameter. Loading, configuration checks, editing, operand renaming and export all go through
 * that handler. The ScriptExpression property reads and writes the parameter directly. DoExport
 * writes one "calc" block with the signal's name, namespace, description, unit, converted
 * expression, rate and optional decimal places, and returns an empty string on every path.
 */
namespace EldeLio
{
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using EldeLio.Configuration.HelperClasses;
    using CALVETIX.IPEmotion.Acquisition.MalApi;

    /// <summary>
    /// Defines the <see cref="FormulaScriptExpression" />
    /// </summary>
    public class FormulaScriptExpression : SignalNamespace, ISupportSubConfig
    {
        /// <summary>
        /// Defines a constant for the parameter name ScriptExpression
        /// </summary>
        protected const string ScriptExpressionParameterName = "scriptExpression";

        /// <summary>
        /// Gets the NamespacePath
        /// </summary>
        public override string NamespacePath
        {
            get
            {
                // Returns the text 'CALC' with its single quotes when Option_UseNamespace is set,
                // otherwise an empty string; DoExport writes it as the "namespace" parameter using
                // StringWithoutInvComma.
                return this.Option_UseNamespace ? @"'CALC'" : string.Empty;
            }
        }

        /// <summary>
        /// Gets the public members
        /// </summary>
        public ScriptExpressionHandler ScriptExpressionHandler { get; protected set; }

        #region Original Code
#pragma warning disable CA1001
        /// <summary>
        /// Sets the MalNode
        /// </summary>
        /// <param name="node">Defines the node</param>
        protected override void SetMalNode(IMalNode node)
        {
            base.SetMalNode(node);

            // A new handler is built for each node that is set, bound to the same parameter name
            // that the ScriptExpression property uses, so both always see the same stored text; it
            // is created after the base call has attached the node.
            this.ScriptExpressionHandler = new ScriptExpressionHandler(node, ScriptExpressionParameterName, false);
        }

        /// <summary>
        /// The InitAfterUserCreate
        /// </summary>
        public override void InitAfterUserCreate()
        {
            // The name is adjusted with a local node search before the base initialisation runs.
            this.ModifyName(LoggerObject.NodeSearchMode.Local);
            base.InitAfterUserCreate();
        }

        /// <summary>
        /// The InitAfterLoad
        /// </summary>
        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            // The validation message returned here is discarded; only CheckExpression turns a
            // message into a status.
            this.ScriptExpressionHandler.ValidateScriptExpression();
        }

        /// <summary>
        /// Gets or sets the ScriptExpression
        /// </summary>
        public string ScriptExpression
        {
            get
            {
                // A missing parameter yields the default string.Empty, and ToString turns whatever
                // object is stored into text.
                return this.MalNode.ReadParameterValue(ScriptExpressionParameterName, string.Empty).ToString();
            }

            set
            {
                this.MalNode.SetParameter(ScriptExpressionParameterName, value);
            }
        }

        /// <summary>
        /// The CheckExpression
        /// </summary>
        /// <returns>The <see cref="ConfigurationState"/></returns>
        public ConfigurationState CheckExpression()
        {
            ConfigurationState retVal = ConfigurationState.Ok;

            // evaluate formula
            string validationError = this.ScriptExpressionHandler.ValidateScriptExpression();
            // A null or empty message means the expression is valid; any text means it is invalid.
            bool errExists = !string.IsNullOrEmpty(validationError);

            // The flag decides whether the ErrorFormulaInvalid status applies, with the message as
            // its text; the returned state is OR-combined into Ok.
            retVal |= this.ManageErrorStatus(
                LoggerObject.UniqueStatusId.ErrorFormulaInvalid,
                validationError,
                errExists);

            return retVal;
        }

        /// <summary>
        /// The CheckConfiguration
        /// </summary>
        /// <returns>The <see cref="ConfigurationState"/></returns>
        public override ConfigurationState CheckConfiguration()
        {
            // The flags are combined with bitwise OR, so any state raised by the base check or by
            // the expression check survives in the result; the base check runs first.
            return ConfigurationState.Ok | base.CheckConfiguration() | this.CheckExpression();
        }

        /// <summary>
        /// The ValidateParameterScriptExpression
        /// </summary>
        /// <param name="newValue">Defines the newValue</param>
        /// <returns>The <see cref="string"/></returns>
        public string ValidateParameterScriptExpression(string newValue)
        {
            // Validates a candidate value passed in by the caller, not the stored parameter, and
            // returns the handler's message, empty when it is valid.
            return this.ScriptExpressionHandler.ValidateScriptExpression(newValue, true);
        }

        /// <summary>
        /// The ShowScriptExpressionEditor
        /// </summary>
        /// <param name="nodes">Defines the nodes</param>
        [ExcludeFromCodeCoverage]
        public void ShowScriptExpressionEditor(IMalNode[] nodes)
        {
            this.ScriptExpressionHandler.ShowScriptExpressionEditor(nodes);
        }
        #endregion
        #region ProtecTRONIC specific changes
        /// <summary>
        /// The OperandReferenceChanged
        /// </summary>
        /// <param name="malSystem">Defines the malSystem</param>
        /// <param name="e">Defines the e</param>
        public static void OperandReferenceChanged(IMalSystem malSystem, ReferenceChangedEventArgs e)
        {
            // Only direct children of the system whose extension is a FormulaModule are searched,
            // and from them only direct children whose extension is FormulaScriptExpression;
            // ToList fixes the set before any renaming starts.
            var formulaScriptExpressions = malSystem.ChildMalNodeList.Where(x => x.Extension is FormulaModule)
                                       .SelectMany(formulas => formulas.ChildMalNodeList)
                                       .Where(x => x.Extension is FormulaScriptExpression)
                                       .ToList();

            foreach (IMalNode formulaScriptExpressionNode in formulaScriptExpressions)
            {
                ((FormulaScriptExpression)formulaScriptExpressionNode.Extension).ReplaceName(e);
            }
        }

        /// <summary>
        /// The ReplaceName
        /// </summary>
        /// <param name="args">Defines the args</param>
        public void ReplaceName(ReferenceChangedEventArgs args)
        {
            this.ScriptExpressionHandler.ReplaceName(args);
        }

        /// <summary>
        /// The GetFormulaExpression
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        private string GetFormulaExpression()
        {
            // Export uses the handler's converted expression, not the raw ScriptExpression text.
            return this.ScriptExpressionHandler.GetConvertedExpression();
        }

        /// <summary>
        /// The DoExport
        /// </summary>
        /// <param name="iw">Defines the iw</param>
        /// <returns>The <see cref="string"/></returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // When export is not allowed nothing is written and the result is empty, as on the
            // success path.
            if (!this.CanExport())
            {
                return string.Empty;
            }

            iw.WriteOpenTag("calc");

            iw.WriteParameter("name", this.MalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", this.NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", this.MalNode.Comment, DatalogParameterType.String);
            // The node is cast to IMalChannel; a node of another kind throws InvalidCastException
            // here.
            iw.WriteParameter("unit", ((IMalChannel)this.MalNode).PhysicalUnit, DatalogParameterType.String);
            iw.WriteParameter("special", this.GetSpecialTaskAsString(null), DatalogParameterType.String);

            iw.WriteParameter("expression", this.GetFormulaExpression(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("updaterate", this.MalNode.SampleRate, DatalogParameterType.Double);

            Signal.DoExportPersistence(this.MalNode, iw);
            // The "decimal_places" parameter is written only when ShouldDecimalPlacesBeWritten
            // says so; otherwise it is left out of the block.
            if (this.ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", this.GetDecimalPlaces(), DatalogParameterType.Integer);
            }

            // The node object itself is passed as the value, not its name or a number.
            iw.WriteParameter("signalnumber", this.MalNode, DatalogParameterType.StringWithoutInvComma);

            Signal.DoExportCompuMethod(this.MalNode, iw);

            iw.WriteCloseTag("calc");
            return string.Empty;
        }
        #endregion
    }
}
