/*
 * Base behaviour for satellite interface nodes. On creation the node adjusts its name using
 * satellite-interface search mode and initialises its children; on deletion it cleans them up. The
 * configuration check raises an error when another satellite interface under any Ethernet feature
 * connector has the same name.
 */
using System.Linq;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class SatelliteInterfaceBase : LoggerObject
    {
        public override void InitAfterUserCreate()
        {
            ModifyName(NodeSearchMode.SatelliteInterfaces);

            InitAfterUserCreateForChildren();
        }

        public override void CleanupBeforeUserDelete()
        {
            CleanupBeforeUserDeleteForChildren();
        }

        public override ConfigurationState CheckConfiguration()
        {
            var state = ConfigurationState.Ok;

            // The count includes this node itself, so a result above 1 means at least one other
            // node shares the name. Example: two interfaces named "A" give 2, and the error is
            // raised on both.
            var isError = MalNode.MalSystem.ChildMalNodeList
                .Where(x => x.Extension is ConnectorEthFeature)
                .SelectMany(feature => feature.ChildMalNodeList)
                .Where(x => x.Extension is SatelliteInterfaceBase && x.Name == MalNode.Name)
                .Count() > 1;

            state |= ManageWarningStatus(UniqueStatusId.ErrorNotAllowedEqualNames, Resources.ErrorNotAllowedEqualNames, isError);

            return state;
        }

        protected override string[] GetIndexSelectionTypeNames()
        {
            // Index selection uses the same sorted type-name list that ConnectorEthFeature defines
            // for its children.
            return ConnectorEthFeature.SortedChildNodeTypeNames;
        }
    }
}
