/*
 * Provides the namespace path and the Connector-ancestor export gate shared by CAN database
 * signals. Trigger settings are set up as selectable through the base constructor.
 */
using System;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class SignalCanDbBase : TriggerConfigForSignal, ITriggerConfiguration, ISignalCheckConfiguration
    {
        public SignalCanDbBase() : base(null, null, null, null, TriggerSelectionOptions.Selectable) { }

        public override string NamespacePath
        {
            get
            {
                // With namespaces off, or with no parent or grandparent, the path is empty.
                if (!Option_UseNamespace || MalNode.ParentMalNode is null || MalNode.ParentMalNode.ParentMalNode is null) return String.Empty;
                var signal = MalNode as IMalChannel;
                // The message may be the direct parent or the grandparent, for example when a PDU
                // sits between them.
                var messageCanDb = (MalNode.ParentMalNode as IMalMessageCanDb) ?? MalNode.ParentMalNode.ParentMalNode as IMalMessageCanDb;
                if (signal is null || messageCanDb is null) return String.Empty;
                var canBusName = signal.ConnectionInfo;
                var canFilterName = MalNode.ParentMalNode.Name;
                // Masking to 29 bits drops the flag in bit 31: 0x80000123 becomes 291, giving
                // 'bus'::'filter'::'291', where filter is the direct parent's name.
                var canId = messageCanDb.CanID & 0x1fffffff;
                return $@"'{canBusName}'::'{canFilterName}'::'{canId}'";
            }
        }

        public override bool CanExport()
        {
            // Signals with no Connector ancestor cannot name a CAN channel, so they are not
            // exported.
            if (GetAncestorWithExtensionType(typeof(Connector)) is null) return false;
            return base.CanExport();
        }
    }
}
