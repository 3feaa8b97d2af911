/*
 * Decides whether a CCP/XCP signal channel may be exported, by walking up from the signal node
 * through its DAQ list, protocol and ECU ancestors. Every ancestor must exist and be active, and
 * the ECU and the channel itself must both pass their configuration checks. The configuration
 * check adds one rule to the base checks: no special task may be assigned to this channel type.
 */
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class ChannelBaseCcpXcp : EcuSignalDaqList, ITriggerConfiguration, ISignalCheckConfiguration
    {
        public override bool SupportsSpecialTask
        {
            get { return false; }
        }

        /// <summary>
        /// Yields null rather than throwing when the chain is shorter than three levels, so callers
        /// must test for null before reading Active.
        /// </summary>
        protected IMalNode StationNode
        {
            get
            {
                // _MalNode is the Signal Node.
                // _MalNode.ParentMalNode is the DaqList Node.
                // _MalNode.ParentMalNode.ParentMalNode is the protocol object (_MalNode has no ParentMalNode if it is a PredicationSignal)
                // _MalNode.ParentMalNode.ParentMalNode.ParentMalNode is the ECU object.
                if ((MalNode.ParentMalNode != null) && (MalNode.ParentMalNode.ParentMalNode != null) && (MalNode.ParentMalNode.ParentMalNode.ParentMalNode != null))
                    return MalNode.ParentMalNode.ParentMalNode.ParentMalNode;
                else
                    return null;
            }
        }

        /// <summary>
        /// Grandparent of the signal node, or null when the signal has no parent or grandparent.
        /// </summary>
        protected IMalNode ProtocolNode
        {
            get
            {
                if ((MalNode.ParentMalNode != null) && (MalNode.ParentMalNode.ParentMalNode != null))
                    return MalNode.ParentMalNode.ParentMalNode;
                else
                    return null;
            }
        }

        /// <summary>
        /// Unlike the other ancestor properties, this returns the parent directly and can be null
        /// without any guard.
        /// </summary>
        protected IMalNode DaqListNode
        {
            get { return MalNode.ParentMalNode; }
        }

        public ConfigurationState CheckNoSpecialTaskAssigned()
        {
            int state = 0;
            // True when any special task other than Invalid is set; this condition goes to
            // ManageWarningStatus together with the CCP/XCP special-task warning id.
            bool results = (
                ((IMalChannel)MalNode).SpecialTask != IMalChannel.SpecialTaskType.Invalid
            );
            return (ConfigurationState)(state | (int)ManageWarningStatus(LoggerObject.UniqueStatusId.WarningNoSpecialTaskAllowedForCcpXcp, Resources.WarningNoSpecialTaskAllowedForCcpXcp, results));
        }

        public override ConfigurationState CheckConfiguration()
        {
            // Combines the states with bitwise OR, so a state raised by either the base checks or
            // the special-task check stays in the result that CanExport compares against Ok.
            return ConfigurationState.Ok
                | base.CheckConfiguration()
                | CheckNoSpecialTaskAssigned();
        }

        public override bool CanExport()
        {
            // Checks run from the signal upward and stop at the first failure, so the ECU's
            // configuration is only evaluated once every node on the path exists and is active.
            if (!MalNode.Active)
                return false;

            if ((DaqListNode == null) || !(DaqListNode.Active))
                return false;

            if ((ProtocolNode == null) || !(ProtocolNode.Active))
                return false;

            if ((StationNode == null) || !(StationNode.Active))
                return false;

            // Any nonzero ECU state blocks export, even when this channel's own checks pass.
            if (((Ecu)StationNode.Extension).CheckConfiguration() != 0)
                return false;

            return (CheckConfiguration() == ConfigurationState.Ok);
        }
    }
}
