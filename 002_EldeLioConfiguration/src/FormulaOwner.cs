using System;
using System.Collections.Generic;
using System.Linq;
using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// Base of the nodes that own a formula (calculated signals, triggers): the formula is kept in a parameter,
    /// validated in the project's formula workspace and exported in the logger's syntax, with its calctables.
    /// </summary>
    public class FormulaOwner : LoggerObject
    {
        protected readonly string FormulaStringParameterName;

        public FormulaHandler FormulaHandler { get; protected set; }

        /// <summary>
        /// Shared by all formula owners, so every instance gets its own Id, starting at 1.
        /// </summary>
        private static int _lastOperandId;

        protected FormulaOwner(string paramFormulaString = "term")
        {
            FormulaStringParameterName = paramFormulaString;
            // The interlocked increment keeps Ids distinct even when nodes are created on several
            // threads.
            Id = System.Threading.Interlocked.Increment(ref _lastOperandId);
        }

        #region formula operand (signals and triggers are operands of other formulas)

        public int Id { get; }

        public virtual bool IsSignal => false;

        public virtual bool IsTrigger => false;

        /// <summary>Raised when the operand is renamed (with the change) or goes away (without).</summary>
        public event NodeChangedEventHandler NodeChanged;

        /// <summary>The operand goes away: the workspace forgets it and the formulas using it are validated again.</summary>
        protected void RemoveOperand()
        {
            // Only nodes that are operands are registered in the workspace, so only they need
            // removing.
            if (this is IFormulaOperand operand)
            {
                GetSystem()?.RemoveVariable(operand);
            }
            // Null event args mean the operand is gone; a rename passes its change instead.
            NodeChanged?.Invoke(this, null);
        }

        #endregion

        protected override void SetMalNode(IMalNode node)
        {
            base.SetMalNode(node);
            // The handler is bound to this node and parameter, so it is rebuilt whenever the node
            // is set.
            FormulaHandler = new FormulaHandler(node, FormulaStringParameterName, GetFormulaWorkspaceOwner());
        }

        public override void InitAfterLoad()
        {
            // Validated without setting a status, before the base class finishes loading.
            FormulaHandler.ValidateFormula(false);
            base.InitAfterLoad();
        }

        public override void CleanupBeforeUserDelete()
        {
            // The formula leaves the workspace before the base cleanup runs.
            FormulaHandler.RemoveFormulaIfNecessary();
            base.CleanupBeforeUserDelete();
        }

        public string Formula
        {
            get { return (string)MalNode.ReadParameterValue(FormulaStringParameterName, string.Empty); }
            protected set { MalNode.SetParameter(FormulaStringParameterName, value); }
        }

        public string BackupFormula
        {
            // Kept in a sibling parameter with a "_backup" suffix, e.g. "term" and "term_backup".
            get { return (string)MalNode.ReadParameterValue(FormulaStringParameterName + "_backup", string.Empty); }
            set { MalNode.SetParameter(FormulaStringParameterName + "_backup", value); }
        }

        /// <summary>
        /// The calctables of the formula as it stands at the export (its current name and term), written to the calcdefines
        /// section when its term is written: the formula is valid, or its last valid export stands in. A node without the
        /// formula parameter keeps the calctables of its handler.
        /// </summary>
        public virtual List<FormulaSyntaxConverter.Calctable> Calctables
        {
            get
            {
                if (!MalNode.HasParameterValue(FormulaStringParameterName))
                {
                    return FormulaHandler.Calctables;
                }
                // Same rule as ExportFormulaString: a term is written when the formula is valid or
                // a backup exists.
                bool termWritten = string.IsNullOrEmpty(FormulaHandler.ValidateFormula(Formula, false)) || !string.IsNullOrEmpty(BackupFormula);
                return termWritten && !string.IsNullOrEmpty(FormulaHandler.DoExport()) ? FormulaHandler.Calctables : new List<FormulaSyntaxConverter.Calctable>();
            }
        }

        public virtual ConfigurationState CheckFormula()
        {
            var errMsg = FormulaHandler.ValidateFormulaWithReturnCode(out uint errCode, false);
            var state = ManageErrorStatus(FormulaHandler.FormulaErrorStatusId, errMsg, !string.IsNullOrEmpty(errMsg));
            // A missing reference with no backup leaves nothing to export, so it gets its own
            // error.
            var hasNoBackupFormula = string.IsNullOrEmpty(BackupFormula) && errCode == FormulaWorkspaceOwner.ErrorReferenceNotFound;
            // Both statuses are combined, so either one marks the node.
            return state | ManageErrorStatus(UniqueStatusId.ErrorGeneralExternalReferenceNotFound,
                Configuration.Properties.Resources.ErrorCreationOfCfgTermFailed, hasNoBackupFormula);
        }

        /// <summary>Property grid validation of the formula parameter.</summary>
        public virtual string ValidateFormula(string newValue)
        {
            return FormulaHandler.ValidateFormula(newValue, true);
        }

        /// <summary>The last valid export stands in when the formula can't be exported at save time.</summary>
        public void OnPreSaveEvent(object sender, EventArgs e)
        {
            // Only a valid, non-empty export replaces the backup; an invalid formula leaves the
            // last backup in place.
            var exportedFormula = string.IsNullOrEmpty(FormulaHandler.ValidateFormula(Formula, false)) ? FormulaHandler.DoExport() : string.Empty;
            if (!string.IsNullOrEmpty(exportedFormula) && BackupFormula != exportedFormula)
            {
                BackupFormula = exportedFormula;
            }
        }

        public void ShowFormulaEditor(IMalNode[] nodes)
        {
            // Every node must carry a FormulaOwner extension, or the cast throws.
            ShowFormulaEditDialog(nodes, nodes.Select(x => ((FormulaOwner)x.Extension).FormulaHandler).ToArray());
        }

        /// <summary>
        /// A renamed operand (channel or trigger) keeps its place in the workspace and in every formula that uses it.
        /// </summary>
        protected virtual void ChannelReferenceChanged(ReferenceChangedEventArgs e, string newName)
        {
            // Inactive nodes don't update the workspace, but listeners are still told of the
            // rename.
            if (this is IFormulaOperand operand && MalNode.Active)
            {
                GetSystem().SetVariable(operand, newName, MalNode.Reference);
            }
            NodeChanged?.Invoke(this, e);
        }

        /// <summary>
        /// After an import replaced channels, the formulas that used one of the replaced channels are validated again.
        /// </summary>
        public static void SynchronizeSignalNamesOnConfiguationChange(IMalSystem system, List<IMalChannel> channelsOnImportStarting)
        {
            var channels = system.GetChannelList();
            // Replaced means present when the import started but no longer in the system; only
            // names are compared.
            var replaced = channelsOnImportStarting.Where(x => !channels.Contains(x)).Select(x => x.Name).ToList();
            foreach (var owner in GetAllChildNodesFlat((IMalNode)system).Select(x => x.Extension).OfType<FormulaOwner>())
            {
                // Matched by variable name, so a formula naming the channel by reference is not
                // revalidated here.
                if (FormulaWorkspaceOwner.GetVariableNames(owner.Formula).Any(replaced.Contains))
                {
                    owner.FormulaHandler.ValidateFormula(true);
                }
            }
        }

        /// <summary>
        /// Writes the formula in the logger's syntax; the last valid export stands in while the formula is invalid.
        /// </summary>
        public void ExportFormulaString(DatalogConfigurationWriter iw)
        {
            // Order matters: export, fall back to the backup, refresh the backup, flag an empty
            // result, then write.
            var exportedFormula = string.IsNullOrEmpty(FormulaHandler.ValidateFormula(Formula, false)) ? FormulaHandler.DoExport() : string.Empty;
            if (string.IsNullOrEmpty(exportedFormula))
            {
                exportedFormula = BackupFormula;
            }
            else if (BackupFormula != exportedFormula)
            {
                BackupFormula = exportedFormula;
            }
            if (string.IsNullOrEmpty(exportedFormula))
            {
                // An empty term is still written below, with an information status on the node.
                MalNode.AddStatusInformation(Configuration.Properties.Resources.InformationIncompleteFormulaExpression);
            }
            iw.WriteParameter(FormulaStringParameterName, exportedFormula, DatalogParameterType.StringWithoutInvComma);
        }
    }
}
