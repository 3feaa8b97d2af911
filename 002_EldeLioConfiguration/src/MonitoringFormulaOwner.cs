/*
 * Models monitoring channels whose behaviour is defined by formula text held in a node parameter,
 * plus a backup copy stored under the same name with "_backup" appended. MonitoringFormulaOwner
 * creates a FormulaHandler when a node is attached. It validates after load, removes the formula
 * before a user delete, and reports errors in CheckFormula. On export and before saving, it
 * refreshes the backup with the formula that was last exported successfully. On export it falls
 * back to that backup when the current formula does not validate. MonitoringDoubleFormulaOwner
 * repeats all of this for a second formula parameter with its own handler, its own backup and
 * separate top and bottom error status ids.
 */
namespace EldeLio
{
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using EldeLio.Configuration.HelperClasses;
    using CALVETIX.IPEmotion.Acquisition.MalApi;

    #region Original Code

#pragma warning disable CA1001
    /// <summary>
    /// Defines the <see cref="MonitoringFormulaOwner" />
    /// </summary>
    public class MonitoringFormulaOwner : MonitoringChannel
    {
        /// <summary>
        /// Defines a constant for the parameter name
        /// </summary>
        protected readonly string FormulaStringParameterName;

        /// <summary>
        /// Gets the public members
        /// </summary>
        public FormulaHandler FormulaHandler { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitoringFormulaOwner"/> class.
        /// </summary>
        /// <param name="paramFormulaString">Defines the paramFormulaString</param>
        protected MonitoringFormulaOwner(string paramFormulaString = "term")
        {
            // The name is fixed at construction and defaults to "term"; the formula and backup
            // parameter names and the handler binding all derive from it.
            this.FormulaStringParameterName = paramFormulaString;
        }

        /// <summary>
        /// Sets the MalNode
        /// </summary>
        /// <param name="node">Defines the node</param>
        protected override void SetMalNode(IMalNode node)
        {
            base.SetMalNode(node);

            // The handler is bound to the node, to this parameter name and to the formula
            // workspace owner, after the base call has attached the node.
            this.FormulaHandler = new FormulaHandler(node, this.FormulaStringParameterName, this.GetFormulaWorkspaceOwner());
        }

        #region ISupportConfig implementation
        /// <summary>
        /// The InitAfterLoad
        /// </summary>
        public override void InitAfterLoad()
        {
            // The stored formula is validated before the base initialisation, and the returned
            // message is ignored here.
            this.FormulaHandler.ValidateFormula(false);

            base.InitAfterLoad();
        }

        /// <summary>
        /// The CleanupBeforeUserDelete
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            // The handler's formula is removed before the base cleanup runs.
            this.FormulaHandler.RemoveFormulaIfNecessary();

            base.CleanupBeforeUserDelete();
        }
        #endregion

        #region Formula related functions
        /// <summary>
        /// The GetFormula
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        [ExcludeFromCodeCoverage]
        public string GetFormula()
        {
            return this.Formula;
        }

        /// <summary>
        /// The SetFormula
        /// </summary>
        /// <param name="newFormula">Defines the newFormula</param>
        /// <returns>The <see cref="string"/></returns>
        [ExcludeFromCodeCoverage]
        public string SetFormula(string newFormula)
        {
            this.Formula = newFormula;
            // Always reports success with an empty message; no validation happens on this path.
            return string.Empty;
        }

        /// <summary>
        /// Gets or sets the Formula
        /// </summary>
        public string Formula
        {
            get
            {
                // The stored value is cast to string, so a non-string parameter value throws
                // InvalidCastException; a missing parameter gives string.Empty.
                return (string)this.MalNode.ReadParameterValue(this.FormulaStringParameterName, string.Empty);
            }

            protected set
            {
                this.MalNode.SetParameter(this.FormulaStringParameterName, value);
            }
        }

        /// <summary>
        /// Gets or sets the BackupFormula
        /// </summary>
        public string BackupFormula
        {
            get
            {
                // The backup lives in a parameter named after the formula parameter with "_backup"
                // appended, for example "term" becomes "term_backup".
                return (string)this.MalNode.ReadParameterValue(this.FormulaStringParameterName + "_backup", string.Empty);
            }

            set
            {
                this.MalNode.SetParameter(this.FormulaStringParameterName + "_backup", value);
            }
        }

        /// <summary>
        /// The CheckFormula
        /// </summary>
        /// <returns>The <see cref="ConfigurationState"/></returns>
        public virtual ConfigurationState CheckFormula()
        {
            ConfigurationState retval = ConfigurationState.Ok;
            // The error code is kept for the reference-not-found check below; the message alone
            // decides the formula error status.
            string errMsg = this.FormulaHandler.ValidateFormulaWithReturnCode(out uint errCode, false);
            bool hasFormulaErr = !string.IsNullOrEmpty(errMsg);

            retval |= ManageErrorStatus(this.FormulaHandler.FormulaErrorStatusId, errMsg, hasFormulaErr);

            // This is true only when the formula fails because a reference is not found and no
            // backup exists. For example, ErrorReferenceNotFound with BackupFormula "" raises the
            // external-reference status, while the same code with a non-empty backup does not,
            // because export can fall back to the backup.
            bool hasNoBackupFormula = string.IsNullOrEmpty(this.BackupFormula) && errCode == FormulaWorkspaceOwner.ErrorReferenceNotFound;
            retval |= ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorGeneralExternalReferenceNotFound, Configuration.Properties.Resources.ErrorCreationOfCfgTermFailed, hasNoBackupFormula);

            return retval;
        }

        /// <summary>
        /// The ValidateFormula
        /// </summary>
        /// <param name="newValue">Defines the newValue</param>
        /// <returns>The <see cref="string"/></returns>
        public string ValidateFormula(string newValue)
        {
            // Validates a candidate value from the caller and returns the handler's message.
            return this.FormulaHandler.ValidateFormula(newValue, true);
        }

        /// <summary>
        /// The ShowFormulaEditor
        /// </summary>
        /// <param name="nodes">Defines the nodes</param>
        [ExcludeFromCodeCoverage]
        public void ShowFormulaEditor(IMalNode[] nodes)
        {
            // Each node's extension is cast to MonitoringFormulaOwner, so a node with another
            // extension type throws; the handlers keep the order of the nodes.
            var handler = nodes.Select(x => ((MonitoringFormulaOwner)x.Extension).FormulaHandler).ToArray();
            this.ShowFormulaEditDialog(nodes, handler);
        }

        /// <summary>
        /// The ExportFormulaString
        /// </summary>
        /// <param name="iw">Defines the iw</param>
        public void ExportFormulaString(DatalogConfigurationWriter iw)
        {
            // The handler's export text is used only when the current formula validates with an
            // empty message; otherwise the result starts empty.
            string exportedFormula = string.IsNullOrEmpty(this.FormulaHandler.ValidateFormula(this.Formula, false))
                ? this.FormulaHandler.DoExport()
                : string.Empty;

            // An empty result falls back to the stored backup. A non-empty result that differs
            // from the backup replaces it. For example, an invalid formula with backup "a+b"
            // exports "a+b", while a valid export "c" over backup "a+b" writes "c" and stores it
            // as the new backup.
            if (string.IsNullOrEmpty(exportedFormula))
            {
                exportedFormula = this.BackupFormula;
            }
            else if ((this.BackupFormula != exportedFormula) && !string.IsNullOrEmpty(exportedFormula))
            {
                this.BackupFormula = exportedFormula;
            }

            // When both the export and the backup are empty, a status note is added, but the empty
            // parameter is still written below.
            if (string.IsNullOrEmpty(exportedFormula))
            {
                this.MalNode.AddStatusInformation(Configuration.Properties.Resources.InformationIncompleteFormulaExpression);
            }

            // The exported parameter key is the same name as the node's formula parameter.
            iw.WriteParameter(this.FormulaStringParameterName, exportedFormula, DatalogParameterType.StringWithoutInvComma);
        }

        /// <summary>
        /// The OnPreSaveEvent
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="System.EventArgs"/></param>
        public void OnPreSaveEvent(object sender, System.EventArgs e)
        {
            // Applies the same export as ExportFormulaString, but only to refresh the backup:
            // there is no fallback, no status note and nothing is written.
            string exportedFormula = string.IsNullOrEmpty(this.FormulaHandler.ValidateFormula(this.Formula, false))
                            ? this.FormulaHandler.DoExport()
                            : string.Empty;

            if ((this.BackupFormula != exportedFormula) && !string.IsNullOrEmpty(exportedFormula))
            {
                this.BackupFormula = exportedFormula;
            }
        }
        #endregion
    }
#pragma warning restore CA1001
    #endregion

    #region ProtecTRONIC specific changes

    /// <summary>
    /// Defines the <see cref="MonitoringDoubleFormulaOwner" />
    /// </summary>
    public class MonitoringDoubleFormulaOwner : MonitoringFormulaOwner
    {
        /// <summary>
        /// Defines a constant for the parameter name
        /// </summary>
        protected readonly string FormulaStringParameterName2;

        /// <summary>
        /// Gets the FormulaHandler 2
        /// </summary>
        public FormulaHandler FormulaHandler2 { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitoringDoubleFormulaOwner"/> class.
        /// </summary>
        /// <param name="paramFormulaString1">Defines the paramFormulaString1</param>
        /// <param name="paramFormulaString2">Defines the paramFormulaString2</param>
        protected MonitoringDoubleFormulaOwner(string paramFormulaString1, string paramFormulaString2)
            : base(paramFormulaString1)
        {
            // The first name goes to the base constructor and this one names the second formula;
            // here neither has a default.
            this.FormulaStringParameterName2 = paramFormulaString2;
        }

        /// <summary>
        /// Sets the MalNode
        /// </summary>
        /// <param name="node">Defines the node</param>
        protected override void SetMalNode(IMalNode node)
        {
            // The base call attaches the node and creates the first handler before the second
            // handler is created from this node.
            base.SetMalNode(node);

            this.FormulaHandler2 = new FormulaHandler(node, this.FormulaStringParameterName2, this.GetFormulaWorkspaceOwner());

            // The status ids are assigned after both handlers exist, so the top and bottom
            // formulas report their errors under different ids.
            this.FormulaHandler.FormulaErrorStatusId = LoggerObject.UniqueStatusId.ErrorFormulaTopInvalid;
            this.FormulaHandler2.FormulaErrorStatusId = LoggerObject.UniqueStatusId.ErrorFormulaBottomInvalid;
        }

        #region ISupportConfig implementation
        /// <summary>
        /// The InitAfterLoad
        /// </summary>
        public override void InitAfterLoad()
        {
            // The second formula is validated first; the base call then validates the first one.
            // The messages are ignored.
            this.FormulaHandler2.ValidateFormula(false);
            base.InitAfterLoad();
        }

        /// <summary>
        /// The CleanupBeforeUserDelete
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            // The second formula is removed first, then the base removes the first one and
            // continues its own cleanup.
            this.FormulaHandler2.RemoveFormulaIfNecessary();

            base.CleanupBeforeUserDelete();
        }
        #endregion

        #region Formula related functions
        /// <summary>
        /// Gets the Formula2
        /// </summary>
        public string Formula2
        {
            get
            {
                // Read-only here; the second parameter is changed through its handler or the node,
                // not through this property.
                return (string)this.MalNode.ReadParameterValue(this.FormulaStringParameterName2, string.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the BackupFormula2
        /// </summary>
        public string BackupFormula2
        {
            get
            {
                return (string)this.MalNode
                    .ReadParameterValue(this.FormulaStringParameterName2 + "_backup", string.Empty);
            }

            set
            {
                this.MalNode.SetParameter(this.FormulaStringParameterName2 + "_backup", value);
            }
        }

        /// <summary>
        /// The CheckFormula
        /// </summary>
        /// <returns>The <see cref="ConfigurationState"/></returns>
        public override ConfigurationState CheckFormula()
        {
            // This override replaces the base check and does not call it; both formulas are
            // evaluated here.
            ConfigurationState retval = ConfigurationState.Ok;

            #region Evaluate FormulaHandler 1
            string errMsg = this.FormulaHandler.ValidateFormulaWithReturnCode(out uint errCode, false);
            string errMsg2 = this.FormulaHandler2.ValidateFormulaWithReturnCode(out uint errCode2, false);
            bool hasFormulaErr = !string.IsNullOrEmpty(errMsg);
            bool hasFormula2Err = !string.IsNullOrEmpty(errMsg2);

            // Both formulas are always validated, and each error is reported under its own
            // handler's status id before the results are OR-combined.
            retval |= ManageErrorStatus(
                    this.FormulaHandler.FormulaErrorStatusId,
                    errMsg,
                    hasFormulaErr)
                    |
                    ManageErrorStatus(
                    this.FormulaHandler2.FormulaErrorStatusId,
                    errMsg2,
                    hasFormula2Err);
            #endregion

            #region Evaluate FormulaHandler 1+2
            // The backup check for the first formula is the same rule as in the base class: a
            // missing reference with no backup raises the external-reference status.
            bool hasNoBackupFormula = string.IsNullOrEmpty(this.BackupFormula) && errCode == FormulaWorkspaceOwner.ErrorReferenceNotFound;
            retval |= ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorGeneralExternalReferenceNotFound, Configuration.Properties.Resources.ErrorCreationOfCfgTermFailed, hasNoBackupFormula);

            // The second formula uses the same status id and message as the first, and its call is
            // applied after the first against that one id.
            bool hasNoBackupFormula2 = string.IsNullOrEmpty(this.BackupFormula2) && errCode2 == FormulaWorkspaceOwner.ErrorReferenceNotFound;
            retval |= ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorGeneralExternalReferenceNotFound, Configuration.Properties.Resources.ErrorCreationOfCfgTermFailed, hasNoBackupFormula2);
            #endregion

            return retval;
        }

        /// <summary>
        /// The ValidateFormula
        /// </summary>
        /// <param name="newValue">Defines the newValue</param>
        /// <returns>The <see cref="string"/></returns>
        public string ValidateFormula2(string newValue)
        {
            // Validates a candidate value for the second formula and returns the handler's
            // message.
            return this.FormulaHandler2.ValidateFormula(newValue, true);
        }

        /// <summary>
        /// The ShowFormulaEditor
        /// </summary>
        /// <param name="nodes">Defines the nodes</param>
        [ExcludeFromCodeCoverage]
        public void ShowFormulaEditor2(IMalNode[] nodes)
        {
            // Each node's extension is cast to MonitoringDoubleFormulaOwner to reach its second
            // handler; a node of another type throws.
            var handler = nodes.Select(x => ((MonitoringDoubleFormulaOwner)x.Extension).FormulaHandler2).ToArray();
            this.ShowFormulaEditDialog(nodes, handler);
        }

        /// <summary>
        /// The OnPreSaveEvent
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="System.EventArgs"/></param>
        public new void OnPreSaveEvent(object sender, System.EventArgs e)
        {
            // Because the method is declared with new, a call through a MonitoringFormulaOwner
            // reference runs only the base version. This version first refreshes the first backup,
            // then the second.
            base.OnPreSaveEvent(sender, e);

            // A validated second formula is exported; a non-empty result that differs from
            // BackupFormula2 becomes the new backup, and an empty result leaves the backup
            // unchanged.
            string exportedFormula2 = string.IsNullOrEmpty(this.FormulaHandler2.ValidateFormula(this.Formula2, false))
                            ? this.FormulaHandler2.DoExport()
                            : string.Empty;

            if ((this.BackupFormula2 != exportedFormula2) && !string.IsNullOrEmpty(exportedFormula2))
            {
                this.BackupFormula2 = exportedFormula2;
            }
        }
        #endregion
    }
    #endregion
}
