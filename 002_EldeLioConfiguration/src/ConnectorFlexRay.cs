/*
 * Writes a FlexRay connector node as a flexraych block and tells whether wake-on-FlexRay is
 * offered. DoExport reads the node through IMalConnectorFlexRay and maps baud rate and wakeup
 * channel to small integers. It then writes the channel enables, a set of receive-only zeros and a
 * long list of protocol values copied one to one from the node. The timeout and the inherited
 * bus-check settings come last. WakeOnFlexRayTypes is protected, so derived exporters write wofr
 * the same way.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using System;

namespace EldeLio
{
    public class ConnectorFlexRay : TriggerConfigForConnectorBus
    {
        public ConnectorFlexRay()
            : base(TriggerSelectionOptions.Selectable)
        {
        }

        public override string GetBusType()
        { return "flexray"; }

        /// <summary>
        /// Returns false when the node has no system, unlike the CAN connector, and false on a
        /// SystemLoggerUcrosExtFr system. Every other system type returns true.
        /// </summary>
        public bool WakeOnFlexRaySupported
        {
            get
            {
                if (MalNode.MalSystem == null)
                    return false;

                string malSystemTypeName = ((IMalNode)MalNode.MalSystem).TypeName;

                if (malSystemTypeName == "SystemLoggerUcrosExtFr")
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The stored wofr byte is cast to this enum and written by name. So 0 is off, 1 is wofr
        /// and 2 is wofr_keepawake, and renaming a member changes the exported token.
        /// </summary>
        protected enum WakeOnFlexRayTypes { off, wofr, wofr_keepawake };
        

        /// <summary>
        /// Returns an empty string in three cases: when CanExport refuses, when the node is not
        /// IMalConnectorFlexRay, and after a full write. The result therefore does not show whether
        /// anything was written.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return String.Empty;

            var fr = MalNode as IMalConnectorFlexRay;
            if (fr == null)
                return String.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingFlexRay);

            int baudRatePrescaler;
            // Only rates 2500000 and 5000000 map to prescalers 2 and 1. Every other rate, 10000000
            // included, writes 0.
            switch (Convert.ToUInt32(fr.BaudRate))
            {
                case 2500000: baudRatePrescaler = 2; break;
                case 5000000: baudRatePrescaler = 1; break;
                default: baudRatePrescaler = 0; break;
            }

            int wakeupChannel;
            // Channel A and the combined AB both give wakeup channel 0, and B gives 1. Any other
            // value also falls back to 0.
            switch (fr.WakeupChannel)
            {
                case FlexRayChannelRef.A:
                case FlexRayChannelRef.AB:
                    {
                        wakeupChannel = 0;
                        break;
                    }
                case FlexRayChannelRef.B:
                    {
                        wakeupChannel = 1;
                        break;
                    }
                default:
                    {
                        wakeupChannel = 0;
                        break;
                    }
            }

            iw.WriteOpenTag("flexraych");
            iw.WriteParameter("num", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("alias", MalNode.Name, DatalogParameterType.String);

            var wofr = (WakeOnFlexRayTypes)(byte)MalNode.GetParameter("wofr");
            iw.WriteParameter("wofr", wofr.ToString(), DatalogParameterType.StringWithoutInvComma);
            // ccha and cchb are set independently: AB writes true for both, A only for ccha, and B
            // only for cchb.
            iw.WriteParameter("ccha", fr.ChannelRef == FlexRayChannelRef.A || fr.ChannelRef == FlexRayChannelRef.AB, DatalogParameterType.Bool);
            iw.WriteParameter("cchb", fr.ChannelRef == FlexRayChannelRef.B || fr.ChannelRef == FlexRayChannelRef.AB, DatalogParameterType.Bool);

            // due to the fact of the receive only - all values are set to "0" here.
            iw.WriteParameter("mtsa", 0, DatalogParameterType.Integer);
            iw.WriteParameter("mtsb", 0, DatalogParameterType.Integer);

            iw.WriteParameter("transmit_startup_frame_in_key_slot", fr.KeySlotUsedForStartup, DatalogParameterType.Bool);
            iw.WriteParameter("transmit_sync_frame_in_key_slot", fr.KeySlotUsedForSync, DatalogParameterType.Bool);

            iw.WriteParameter("wakeup_channel", wakeupChannel, DatalogParameterType.Integer);
            iw.WriteParameter("decoding_correction", fr.DecodingCorrection, DatalogParameterType.Integer);
            // These three values are constant zeros and are not read from the node.
            iw.WriteParameter("extern_offset_control", 0, DatalogParameterType.Integer);
            iw.WriteParameter("extern_rate_control", 0, DatalogParameterType.Integer);
            iw.WriteParameter("sample_point_position", 0, DatalogParameterType.Integer);
            // The prescaler computed in the switch above is written here. The values around it are
            // copied straight from the node, and their order in the output follows the order of
            // these calls.
            iw.WriteParameter("baudrate_prescaler", baudRatePrescaler, DatalogParameterType.Integer);
            iw.WriteParameter("cluster_drift_damping", fr.ClusterDriftDamping, DatalogParameterType.Integer);
            iw.WriteParameter("max_drift", fr.MaxDrift, DatalogParameterType.Integer);
            iw.WriteParameter("extern_offset_correction", fr.ExternOffsetCorrection, DatalogParameterType.Integer);
            iw.WriteParameter("extern_rate_correction", fr.ExternRateCorrection, DatalogParameterType.Integer);
            iw.WriteParameter("latest_tx", fr.LatestTx, DatalogParameterType.Integer);
            iw.WriteParameter("micro_per_cycle", fr.MicroPerCycle, DatalogParameterType.Integer);
            iw.WriteParameter("offset_correction_out", fr.OffsetCorrectionOut, DatalogParameterType.Integer);
            iw.WriteParameter("rate_correction_out", fr.RateCorrectionOut, DatalogParameterType.Integer);
            iw.WriteParameter("delay_compensation_a", fr.DelayCompensationA, DatalogParameterType.Integer);
            iw.WriteParameter("delay_compensation_b", fr.DelayCompensationB, DatalogParameterType.Integer);
            iw.WriteParameter("wakeup_pattern", fr.WakeupPattern, DatalogParameterType.Integer);
            iw.WriteParameter("allow_halt_due_to_clock", fr.AllowHaltDueToClock, DatalogParameterType.Bool);
            iw.WriteParameter("accepted_startup_range", fr.AcceptedStartupRange, DatalogParameterType.Integer);
            iw.WriteParameter("micro_initial_offset_a", fr.MicroInitialOffsetA, DatalogParameterType.Integer);
            iw.WriteParameter("micro_initial_offset_b", fr.MicroInitialOffsetB, DatalogParameterType.Integer);
            iw.WriteParameter("single_slot_enabled", fr.SingleSlotEnabled, DatalogParameterType.Bool);
            iw.WriteParameter("listen_timeout", fr.ListenTimeout, DatalogParameterType.Integer);
            iw.WriteParameter("allow_passive_to_active", fr.AllowPassiveToActive, DatalogParameterType.Integer);
            iw.WriteParameter("cold_start_attempts", fr.ColdStartAttempts, DatalogParameterType.Integer);
            iw.WriteParameter("action_point_offset", fr.ActionPointOffset, DatalogParameterType.Integer);
            iw.WriteParameter("dynamic_slot_idle_phase", fr.DynamicSlotIdlePhase, DatalogParameterType.Integer);
            iw.WriteParameter("minislot", fr.Minislot, DatalogParameterType.Integer);
            iw.WriteParameter("minislot_action_point_offset", fr.MinislotActionPointOffset, DatalogParameterType.Integer);
            iw.WriteParameter("n_i_t", fr.Nit, DatalogParameterType.Integer);
            iw.WriteParameter("static_slot", fr.StaticSlot, DatalogParameterType.Integer);
            iw.WriteParameter("t_s_s_transmitter", fr.TssTransmitter, DatalogParameterType.Integer);
            iw.WriteParameter("wakeup_symbol_rx_idle", fr.WakeupSymbolRxIdle, DatalogParameterType.Integer);
            iw.WriteParameter("wakeup_symbol_rx_low", fr.WakeupSymbolRxLow, DatalogParameterType.Integer);
            iw.WriteParameter("wakeup_symbol_rx_window", fr.WakeupSymbolRxWindow, DatalogParameterType.Integer);
            iw.WriteParameter("wakeup_symbol_tx_idle", fr.WakeupSymbolTxIdle, DatalogParameterType.Integer);
            iw.WriteParameter("wakeup_symbol_tx_low", fr.WakeupSymbolTxLow, DatalogParameterType.Integer);
            iw.WriteParameter("listen_noise", fr.ListenNoise, DatalogParameterType.Integer);
            iw.WriteParameter("macro_per_cycle", fr.MacroPerCycle, DatalogParameterType.Integer);
            iw.WriteParameter("max_without_clock_correction_fatal", fr.MaxWithoutClockCorrectionFatal, DatalogParameterType.Integer);
            iw.WriteParameter("max_without_clock_correction_passive", fr.MaxWithoutClockCorrectionPassive, DatalogParameterType.Integer);
            iw.WriteParameter("network_management_vector_length", fr.NetworkManagementVectorLength, DatalogParameterType.Integer);
            iw.WriteParameter("number_of_minislots", fr.NumberOfMinislots, DatalogParameterType.Integer);
            iw.WriteParameter("number_of_static_slots", fr.NumberOfStaticSlots, DatalogParameterType.Integer);
            iw.WriteParameter("offset_correction_start", fr.OffsetCorrectionStart, DatalogParameterType.Integer);
            iw.WriteParameter("payload_length_static", fr.PayloadLengthStatic, DatalogParameterType.Integer);
            iw.WriteParameter("sync_node_max", fr.SyncNodeMax, DatalogParameterType.Integer);
            iw.WriteParameter("cas_rx_low_max", fr.CasRxLowMax, DatalogParameterType.Integer);
            iw.WriteParameter("macro_initial_offset_a", fr.MacroInitialOffsetA, DatalogParameterType.Integer);
            iw.WriteParameter("macro_initial_offset_b", fr.MacroInitialOffsetB, DatalogParameterType.Integer);
            // The timeout is taken from the node in milliseconds. The bus-check settings must
            // follow it before the block is closed.
            iw.WriteParameter("timeout", MalNode, DatalogParameterType.Milliseconds);

            DoExportBusCheckSettings(iw);
            
            iw.WriteCloseTag("flexraych");
            return String.Empty;
        }
    }
}
