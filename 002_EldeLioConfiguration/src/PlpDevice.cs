/*
 * Device node that checks whether its parent Ethernet connector is set up for it. The check runs
 * inside CheckConfiguration and raises an error status when the device and its parent are both
 * active but the parent either uses DHCP or has a PLP address outside a fixed list. Creation and
 * deletion are passed on to the children.
 */
using System.Collections.Generic;
using CALVETIX.Import.Interfaces;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Base.Types;
using CALVETIX.Shared.Types;

namespace EldeLio {
    
    public class PlpDevice : LoggerObject {

        /// <summary>
        /// Expression-bodied, so each read builds a new list and callers may change their copy
        /// without affecting later reads.
        /// </summary>
        public static List<IpV4AddressNetMask> ReasonableIpAddresses =>
            new List<IpV4AddressNetMask> {
                new IpV4AddressNetMask(0x0A680310, 0xffffff00), 
                new IpV4AddressNetMask(0x0A680311, 0xffffff00), 
                new IpV4AddressNetMask(0x0A680312, 0xffffff00)};

        public static uint Network => 0x0A680300;

        public override void InitAfterUserCreate() {
            base.InitAfterUserCreate();
            InitAfterUserCreateForChildren();
        }

        /// <summary>
        /// Children are cleaned up before the base cleanup, the reverse of creation, where base
        /// runs first.
        /// </summary>
        public override void CleanupBeforeUserDelete() {
            CleanupBeforeUserDeleteForChildren();
            base.CleanupBeforeUserDelete();
        }

        private static bool IpConfigurationCorrect(ConnectorEth ethIface) {
            if (!ethIface.PlpActive) {
                return false;
            }
            // An inactive PLP setting fails before the lookup. Otherwise the interface's PLP
            // address is paired with the same mask the list entries use, and the list is asked
            // whether it contains that pair.
            return ReasonableIpAddresses.Contains(new IpV4AddressNetMask(ethIface.PlpIpAddress, 0xffffff00));
        }

        public ConfigurationState CheckParentNetworkSettings() {
            var state = ConfigurationState.Ok;

            var ethIface = MalNode.ParentMalNode.Extension as ConnectorEth;
            // No conflict is reported when either node is inactive or the parent is not a
            // ConnectorEth; the flag is passed to ManageErrorStatus whether it is true or false.
            var conflict = MalNode.Active && MalNode.ParentMalNode.Active && ethIface != null && 
                           (ethIface.UseDhcpClient || !IpConfigurationCorrect(ethIface));
            state |= ManageErrorStatus(UniqueStatusId.ErrorPlpIpMustBeActivatedAndSelected, Configuration.Properties.Resources.ErrorPlpIpMustBeActivatedAndSelected, conflict);
            return state;
        }

        public override ConfigurationState CheckConfiguration() {
            return ConfigurationState.Ok | base.CheckConfiguration() | CheckParentNetworkSettings();
        }
    }
}
