namespace EldeLio
{
    using CALVETIX;
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using CALVETIX.IPEmotion.Acquisition.MalApiEx;
    using CALVETIX.Shared.Base;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    /// <summary>
    /// Class for DatasetLantavioBase handling.
    /// </summary>
    public class DatasetLantavioBase : DatasetMethodBase, ITriggerConfiguration, IMethod
    {
        /// <summary>
        /// Shall be called if object is created by user in configuration tree.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            // The handler is attached here and also in InitAfterLoad. CleanupBeforeUserDelete
            // removes one subscription.
            this.ModifyName(NodeSearchMode.Methods);
            ((IMalChannelLinkContainer)this.MalNode).ChannelLinkSelection += LantavioFileSignalSelectionHandler;
        }

        /// <summary>
        /// Shall be called if object is removed.
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            ((IMalChannelLinkContainer)this.MalNode).ChannelLinkSelection -= LantavioFileSignalSelectionHandler;
        }

        /// <summary>
        /// Will be called for already initialized objects.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override void InitAfterLoad()
        {
            ((IMalChannelLinkContainer)this.MalNode).ChannelLinkSelection += LantavioFileSignalSelectionHandler;
        }

        /// <summary>
        /// Gets the IMalNode of this method.
        /// </summary>
        public IMalNode MethodMalNode
        {
            get { return MalNode.ParentMalNode; }
        }

        /// <summary>
        /// Gets or sets the content of the alias parameter.
        /// </summary>
        public string Alias
        {
            get { return MalNode.ReadParameterValue("alias", string.Empty).ToString(); }
            set { MalNode.SetParameter("alias", value); }
        }

        /// <summary>
        /// Gets the name exported to the datalog configuration file.
        /// The placeholders in dataset.name will be replaced.
        /// </summary>
        public string ExportName
        {
            get { return DatasetProjectSettings.ReplaceParameterPlaceholders(this.MethodMalNode, this.MethodMalNode.Name); }
        }

        /// <summary>
        /// Gets the alias exported to the datalog configuration file.
        /// The placeholders in this method will be replaced.
        /// </summary>
        public string ExportAlias
        {
            get
            {
                // An alias equal to the parent's name exports as an empty alias. The comparison is
                // ordinal and case-sensitive.
                if (Alias == MethodMalNode.Name)
                {
                    return string.Empty;
                }

                return DatasetProjectSettings.ReplaceParameterPlaceholders(this.MalNode, this.Alias);
            }
        }

        /// <summary>
        /// Gets the name that will be exported to the file of the subconfiguration.
        /// The placeholders in dataset.name will be replaced.
        /// References will be exported via alias.
        /// </summary>
        public string SubConfigExportName
        {
            get
            {
                // We write the name of the linked master method, as it is the target where the trigger is fired to
                string exportName = ExportName;
                // The alias replaces the name only when the system references via alias and the
                // alias is not empty. Otherwise the plain ExportName is used.
                if (this.GetSystem().ReferenceViaAlias && !string.IsNullOrEmpty(this.Alias))
                {
                    exportName = DatasetProjectSettings.ReplaceParameterPlaceholders(this.MalNode, this.Alias);
                }

                return exportName;
            }
        }

        /// <summary>
        /// Record count notification function. It is called, when the name of the node has changed.
        /// </summary>
        /// <param name="newName">The new name.</param>
        public void NotificationPropertyName(string newName)
        {
            CustomLinkSingle.FindLinkUpdateValue(this.MalNode);
            var refChanged = new ReferenceChangedEventArgs(MalNode.Reference, PreviousReference, newName, PreviousName);

            NotificationBase.OperandReferenceChanged(MalNode.MalSystem, refChanged);
            FormulaScriptExpression.OperandReferenceChanged(MalNode.MalSystem, refChanged);
        }

        /// <summary>
        /// Handles the link selection (new src/trg to link to) of the lantavio method.
        /// </summary>
        /// <param name="sender">Sender object of this handler.</param>
        /// <param name="e">Argument structure with all needed information.</param>
        protected void LantavioFileSignalSelectionHandler(object sender, ChannelLinkSelectionEventArgs e)
        {
            // Only sources whose extension is a SignalNamespace are allowed. Video input and audio
            // input signals are excluded even though they pass that test.
            e.Allowed = ((IMalNode)e.SourceChannel).Extension is SignalNamespace && !(((IMalNode)e.SourceChannel).Extension is VideoInSignal) && !(((IMalNode)e.SourceChannel).Extension is AudioInSignal);
        }

        /// <summary>
        /// Checks whether measuring channels are linked.
        /// </summary>
        /// <returns>State describing the configuration validity status.</returns>
        public ConfigurationState CheckLinkedChannels()
        {
            int state = (int)ConfigurationState.Ok;

            // An empty child list also raises the warning. Every child's extension must be a
            // LoggerObject, or the cast throws.
            var warning = !MalNode.ChildMalNodeList.Where(x => ((LoggerObject)x.Extension).CanExport()).Any();

            state |= (int)ManageWarningStatus(UniqueStatusId.WarningNoLinkedChannel, Configuration.Properties.Resources.WarningNoLinkedChannel, warning);

            return (ConfigurationState)state;
        }

        /// <summary>
        /// Checks the configuration of this instance.
        /// </summary>
        /// <returns>State describing the configuration validity status.</returns>
        public override ConfigurationState CheckConfiguration()
        {
            // The bitwise OR evaluates every check, so no status update is skipped after an
            // earlier failure.
            return ConfigurationState.Ok | this.CheckMethodNameAndAlias() | CheckLinkedChannels() | this.CheckTriggerConfiguration();
        }

        /// <summary>
        /// Possible persistence types.
        /// </summary>
        protected enum PersistenceTypes
        {
            /// <summary>
            /// Dataset persistence.
            /// </summary>
            dataset,

            /// <summary>
            /// Configuration persistence.
            /// </summary>
            config,

            /// <summary>
            /// Ever persistence.
            /// </summary>
            ever,

            /// <summary>
            /// None persistence.
            /// </summary>
            none
        }
    }
}
