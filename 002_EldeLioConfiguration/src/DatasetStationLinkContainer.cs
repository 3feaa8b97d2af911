/*
 * A dataset whose children are links to logged stations. Creation adds the links before
 * initialising children, and loading only resynchronises them. The configuration check ORs
 * together the name, trigger, exportable-station and link-state checks. Renaming pushes the
 * reference change to notifications and formula expressions.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Linq;

namespace EldeLio
{
    public class DatasetStationLinkContainer : DatasetMethodMasterBase, ITriggerConfiguration, IMethod
    {
        /// <summary>
        /// Links are added first so that child initialisation sees them.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            AddCustomLinks();
            InitAfterUserCreateForChildren();
        }

        public override void InitAfterLoad()
        {
            SyncCustomLinks();
        }

        public override void CleanupBeforeUserDelete()
        {
            CleanupBeforeUserDeleteForChildren();
        }

        /// <summary>
        /// The method node is the parent, and the export name and alias are measured against its
        /// name.
        /// </summary>
        public IMalNode MethodMalNode => MalNode.ParentMalNode;

        public string Alias
        {
            get { return MalNode.ReadParameterValue("alias", string.Empty).ToString(); }
            set { MalNode.SetParameter("alias", value); }
        }

        public string ExportName => DatasetProjectSettings.ReplaceParameterPlaceholders(MethodMalNode, MethodMalNode.Name);
        /// <summary>
        /// An alias equal to the method name, for example "Log1" with name "Log1", is written as
        /// empty; any other alias has its placeholders replaced.
        /// </summary>
        public string ExportAlias => Alias == MethodMalNode.Name ? string.Empty : DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, Alias);

        public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
        {
            // A new link starts with the same active state as its target.
            linkNode.Active = linkTargetNode.Active;
        }

        public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
        {
            return -1;
        }

        public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
        {
            return string.Empty;
        }

        public ConfigurationState CheckStateOfCustomLinks()
        {
            ConfigurationState currentState = ConfigurationState.Ok;

            // A warning is raised when a child link node is inactive while its link itself is
            // still flagged active.
            bool warningInactiveStation = MalNode.ChildMalNodeList.Any(link => !link.Active && ((CustomLink)link.Extension).LinkActive);
            currentState |= ManageWarningStatus(UniqueStatusId.WarningLoggedStationInactive, Configuration.Properties.Resources.WarningLoggedStationInactive, warningInactiveStation);

            return currentState;
        }

        public ConfigurationState CheckExportableStations()
        {
            bool warning = !MalNode.ChildMalNodeList.Any(x => ((LoggerObject)x.Extension).CanExport());
            return ManageWarningStatus(UniqueStatusId.WarningNoStationExportable, Configuration.Properties.Resources.WarningNoStationExportable, warning);
        }

        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | CheckMethodNameAndAlias() | CheckTriggerConfiguration() | CheckExportableStations() | CheckStateOfCustomLinks();
        }

        public void NotificationPropertyName(string newName)
        {
            // The link value is updated first, then the old and new reference and name go to
            // notifications and to formula expressions, so operands that name this dataset follow
            // the rename.
            CustomLinkSingle.FindLinkUpdateValue(MalNode);

            ReferenceChangedEventArgs args = new ReferenceChangedEventArgs(MalNode.Reference, PreviousReference, newName, PreviousName);
            NotificationBase.OperandReferenceChanged(MalNode.MalSystem, args);
            FormulaScriptExpression.OperandReferenceChanged(MalNode.MalSystem, args);
        }
    }
}
