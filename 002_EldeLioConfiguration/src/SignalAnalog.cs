/*
 * Validates and exports analog-input and thermocouple channels. The shared base SignalAnalogThermo
 * checks hardware channel numbers across both kinds. It treats a channel in up/down counter mode
 * as also occupying the number after it, and picks a free number when one must be assigned.
 * SignalAnalog adds threshold checks for its counting modes and writes a meas_analog block whose
 * parameters depend on the sensor mode. SignalThermo writes the same block with the fixed mode
 * thermocouple and a thermocouple type, and every check folds its result into a ConfigurationState
 * by bitwise OR.
 */
using System;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    /// <summary>
    /// Common base for SignalAnalog and SignalThermo; its checks look only at channels whose
    /// extension is one of these two, so both kinds share one channel-number space.
    /// </summary>
    public class SignalAnalogThermo : SignalCustom
    {
        public override ConfigurationState CheckHardwareChannelNumberAlreadyAssigned()
        {
            int returnValue = (int)ConfigurationState.Ok;

            // Candidates come from the whole system (MalSystem), not just the parent node, and
            // include both analog and thermo channels.
            var channelList = MalNode.MalSystem.GetChannelList().Where(x => x.Extension is SignalAnalog || x.Extension is SignalThermo).ToList();

            // The current channel is itself in the list, so a count above one means another
            // channel has the same chnum; two channels on 4 give a count of 2 and raise the error.
            bool error = (channelList.Where(x => (ushort)x.GetParameter("chnum") == (ushort)MalNode.GetParameter("chnum")).Count() > 1);
            // ManageErrorStatus receives the condition together with the status id and message,
            // and the state it returns is ORed into the result.
            returnValue |= (int)ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorChannelNumberAlreadyAssigned, Resources.ErrorChannelNumberAlreadyAssigned, error);
            return (ConfigurationState)returnValue;
        }

        /// <summary>
        /// Überprüft ob für ein Event 2 HardwareChannelNumber von analogOrThermo-DigitalEinGänge benötigt werden. Falls ja wird geprüft ob entsprechende Nummer (HardwareChannelNumber) bereits belegt.
        /// </summary>
        /// <returns></returns>
        public ConfigurationState CheckTwoHardwChNumsNeededButSecondAlreadyAssigned()
        {
            int result = (int)ConfigurationState.Ok;
            bool needsChNum = false;
            // Only a channel in up/down counter mode needs the following number as well; in any
            // other mode needsChNum stays false and the warning condition passed below is false.
            if (((SensorMode)((IMalSignal)MalNode).SensorMode) == SensorMode.MAL_SENSOR_OPERATION_MODE_COUNTER_UP_DOWN)
            {
                // Unlike the duplicate check above, this search is limited to channels under the
                // parent node.
                var channelList = MalNode.ParentMalNode.GetChannelList().Where(x => x.Extension is SignalAnalog || x.Extension is SignalThermo).ToList();

                var chNum = ((ushort)MalNode.GetParameter("chnum"));

                // Looks for a channel on the next number, so a counter on 6 checks for a channel
                // on 7; the ushort cast wraps 65535 + 1 to 0.
                needsChNum = channelList.Any(x => ((ushort)x.GetParameter("chnum")) == (ushort)(chNum + 1));
            }

            // A conflict here is reported as a warning, not as an error.
            result |= (int)ManageWarningStatus(LoggerObject.UniqueStatusId.WarningChannelNumberNeededForEventWithDirection, Resources.ChannelNumberNeededForEventWithDirection, needsChNum);
            return (ConfigurationState)result;
        }

        /// <summary>
        /// Überprüft ob eventuell ein DigitalIn vorhanden ist mit einer HardwareChannelNumber die von einem analog-DigitalIn blockiert wird.
        /// </summary>
        /// <returns></returns>
        public ConfigurationState CheckHardwareChannelNumberBlockedByHiddenCounter()
        {
            int result = (int)ConfigurationState.Ok;

            var channelList = MalNode.ParentMalNode.GetChannelList().Where(x => x.Extension is SignalAnalog || x.Extension is SignalThermo).ToList();

            var chNum = ((ushort)MalNode.GetParameter("chnum"));

            // Mirror of the previous check: channel 7 is flagged when a channel on 6 runs in
            // up/down counter mode. For chNum 0 the ushort cast wraps the lookup to 65535.
            var isBlocked = channelList.Any(x => ((ushort)x.GetParameter("chnum")) == (ushort)(chNum - 1) && ((SensorMode)((IMalSignal)x).SensorMode) == SensorMode.MAL_SENSOR_OPERATION_MODE_COUNTER_UP_DOWN);

            result |= (int)ManageWarningStatus(LoggerObject.UniqueStatusId.WarningChannelNumberBlockedByEventWithDirection, Resources.ChannelNumberBlockedByEventWithDirection, isBlocked);
            return (ConfigurationState)result;
        }

        /// <summary>
        /// Sucht ab der aktuellen HardwareChannelNumber die erste Nummer, die weder von einem anderen Kanal benutzt
        /// noch von einem Event mit Richtung auf der vorherigen Nummer blockiert wird, und übernimmt diese.
        /// </summary>
        protected override void ModifyHardwareChannelNumber()
        {
            var channelList = MalNode.MalSystem.GetChannelList().Where(x => x.Extension is SignalAnalog || x.Extension is SignalThermo).ToList();

            // Scans upward from the current number with an exclusive upper limit; if no number
            // below it is free, ChannelNumber and InitializeChannelNumber stay unchanged.
            for (ushort chnum = ChannelNumber; chnum < (ushort)ChannelNumberLimit.Max; chnum++)
            {
                // Channels still flagged InitializeChannelNumber are ignored, so a number held
                // only by a channel awaiting assignment counts as free.
                var isUsed = channelList.Any(x => !((SignalCustom)x.Extension).InitializeChannelNumber && chnum == ((SignalCustom)x.Extension).ChannelNumber);
                // A number is also unusable when the channel one below it is an up/down counter.
                // With an up/down counter on 3 and a scan starting at 3, 3 is used and 4 is
                // blocked, so 5 is chosen if no channel holds it.
                var secondHwChIsUsed = channelList.Any(x => chnum - 1 == ((SignalCustom)x.Extension).ChannelNumber && ((IMalSignal)x).SensorMode == SensorMode.MAL_SENSOR_OPERATION_MODE_COUNTER_UP_DOWN);

                if (!isUsed && !secondHwChIsUsed)
                {
                    ChannelNumber = chnum;
                    // Clearing the flag makes this channel count as holding the chosen number when
                    // other channels run the same scan.
                    InitializeChannelNumber = false;
                    return;
                }
            }
        }

        public override ConfigurationState CheckConfiguration()
        {
            // Combines the base checks with both counter-pair warnings by bitwise OR, so a bit set
            // by any check survives.
            return ConfigurationState.Ok | base.CheckConfiguration() | CheckTwoHardwChNumsNeededButSecondAlreadyAssigned() | CheckHardwareChannelNumberBlockedByHiddenCounter();
        }
    }

    public class SignalAnalog : SignalAnalogThermo
    {
        public override string NamespacePath
        {
            get
            {
                if(Option_UseNamespace)
                {
                    return "'ANALOG'";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Member values match the byte stored in count_triggeredge; ToString of the member gives
        /// the text written by DoExport.
        /// </summary>
        private enum CountTriggerEdgeTypes
        {
            rising = 0,
            falling
        }

        /// <summary>
        /// Member values match the byte stored in count_updown_direction, whose name is exported in
        /// up/down counter mode.
        /// </summary>
        private enum CountDirectionTypes
        {
            normal = 0,
            inverted
        }

        private double InputRange
        {
            get
            {
                // Picks SensorMin when it is negative, else SensorMax: a range of -10 to 10 gives
                // -10, a range of 0 to 10 gives 10.
                return (((IMalSignal)MalNode).SensorMin < 0) ? ((IMalSignal)MalNode).SensorMin : ((IMalSignal)MalNode).SensorMax;
            }
        }

        private double SupplyVoltage
        {
            get
            {
                // Read with 5.0 passed as the default, then negated when BipolarSupplyVoltage is
                // set, so 5.0 becomes -5.0.
                double tmpVoltage = ((double)MalNode.ReadParameterValue("supplyvoltage", 5.0));
                if ((bool)MalNode.ReadParameterValue("BipolarSupplyVoltage", false))
                {
                    tmpVoltage = -tmpVoltage;
                }

                return tmpVoltage;
            }
        }

        private double ThresholdOn
        {
            get
            {
                return (double)MalNode.ReadParameterValue("ThresholdOn", 0.0);
            }
        }

        private double ThresholdOff
        {
            get
            {
                return (double)MalNode.ReadParameterValue("ThresholdOff", 0.0);
            }
        }

        private double TriggerLevel
        {
            get
            {
                // Lies midway between the thresholds: On 3.0 and Off 1.0 give a hysteresis of 2.0
                // and a level of 3.0 - 2.0 / 2 = 2.0.
                return (ThresholdOn - TriggerLevelHysteresis / 2.0);
            }
        }

        private double TriggerLevelHysteresis
        {
            get
            {
                // Positive only when ThresholdOn is above ThresholdOff; CheckThresholdValidity
                // requires it to stay within TriggerLevelHysteresisLimits.
                return ThresholdOn - ThresholdOff;
            }
        }

        /// <summary>
        /// Bounds on ThresholdOn - ThresholdOff; both ends are accepted, because
        /// CheckThresholdValidity compares strictly.
        /// </summary>
        private struct TriggerLevelHysteresisLimits
        {
            public const double Min = 0.1;
            public const double Max = 20;
        }

        private CountTriggerEdgeTypes CountTriggerEdge
        {
            get
            {
                // A stored byte other than 0 or 1 still casts, and ToString then yields the number
                // instead of a member name.
                return (CountTriggerEdgeTypes)((byte)MalNode.GetParameter("count_triggeredge"));
            }
        }
        private CountDirectionTypes CountDirection
        {
            get
            {
                return (CountDirectionTypes)((byte)MalNode.GetParameter("count_updown_direction"));
            }
        }

        public ConfigurationState CheckThresholdValidity()
        {
            int returnValue = (int)ConfigurationState.Ok;

            string error = string.Empty;

            // Each later failing test overwrites the message, so the last one wins: On 1.0 and Off
            // 2.0 give a difference of -1.0, which also fails the minimum test, and the minimum
            // message is reported.
            if(ThresholdOn < ThresholdOff)
            {
                error = Resources.ErrorValueThresholdOffGreaterThanOn;
            }

            if((ThresholdOn - ThresholdOff) > TriggerLevelHysteresisLimits.Max)
            {
                error = Resources.ErrorValueThresholdDifferenceMax;
            }

            if ((ThresholdOn - ThresholdOff) < TriggerLevelHysteresisLimits.Min)
            {
                error = Resources.ErrorValueThresholdDifferenceMin;
            }

            // An empty message means all three tests passed; ManageWarningStatus is still called,
            // with false.
            bool isThresholdInvalid = !string.IsNullOrEmpty(error);

            returnValue |= (int)ManageWarningStatus(LoggerObject.UniqueStatusId.WarningThresholdOnOffInvalid, error, isThresholdInvalid);

            return (ConfigurationState)returnValue;
        }

        public override ConfigurationState CheckConfiguration()
        {
            ConfigurationState stateVal = ConfigurationState.Ok;
            stateVal |= base.CheckConfiguration();

            var val =  ((IMalSignal)MalNode).SensorMode;
            // Thresholds matter only in the three counting modes; direct analog and PWM skip this
            // check.
            if (val == SensorMode.MAL_SENSOR_OPERATION_MODE_COUNTER ||
                val == SensorMode.MAL_SENSOR_OPERATION_MODE_DIGITAL ||
                val == SensorMode.MAL_SENSOR_OPERATION_MODE_COUNTER_UP_DOWN)
            {
                stateVal |= CheckThresholdValidity();
            }

            return stateVal;
        }

        public string ModeType
        {
            get
            {
                // An empty result makes CanExport return false. As coded, COUNTER maps to
                // frequency and DIGITAL maps to counter.
                switch (((IMalSignal)MalNode).SensorMode)
                {
                    case SensorMode.MAL_SENSOR_DIRECT: return "analog";
                    case SensorMode.MAL_SENSOR_OPERATION_MODE_COUNTER: return "frequency";
                    case SensorMode.MAL_SENSOR_OPERATION_MODE_DIGITAL: return "counter";
                    case SensorMode.MAL_SENSOR_OPERATION_MODE_COUNTER_UP_DOWN: return "counter-up-down";
                    case SensorMode.MAL_SENSOR_OPERATION_MODE_PWM: return "pwm";
                    default: return string.Empty;
                }
            }
        }

        public override bool CanExport()
        {
            // Sensor modes that ModeType does not map are rejected before the base class decides.
            if(string.IsNullOrEmpty(ModeType))
            {
                return false;
            }
            else
            {
                return base.CanExport();
            }
        }
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // Nothing is written for a channel that cannot be exported; in every case the output
            // goes through iw and the return value is an empty string.
            if (!this.CanExport()) return string.Empty;

            IMalSignal currentMeas = (IMalSignal)MalNode;

            iw.WriteOpenTag("meas_analog");

            iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", MalNode.Comment, DatalogParameterType.String);
            iw.WriteParameter("unit", currentMeas.PhysicalUnit, DatalogParameterType.String);
            // The node itself is passed for chnum and the other node-backed parameters, instead of
            // a value read here.
            iw.WriteParameter("chnum", MalNode, DatalogParameterType.Ushort);
            iw.WriteParameter("special", this.GetSpecialTaskAsString(), DatalogParameterType.String);
            iw.WriteParameter("source", this.Source, DatalogParameterType.String);

            iw.WriteParameter("updaterate", MalNode.SampleRate, DatalogParameterType.Double);
            iw.WriteParameter("mode", this.ModeType, DatalogParameterType.StringWithoutInvComma);

            // Supply voltage is written only when the signal supports it and EnableSupplyVoltage
            // is set, read with false as the default.
            bool writeSupplyVoltage = SupportsSensorSupplyVoltage && (bool)MalNode.ReadParameterValue("EnableSupplyVoltage", false);

            // Each mode writes its own subset: only COUNTER adds count_timeout, only
            // COUNTER_UP_DOWN adds count_updown_direction, PWM writes just the edge and delay, and
            // direct analog writes inputrange. Modes absent here have already failed CanExport.
            switch (currentMeas.SensorMode)
            {
                case SensorMode.MAL_SENSOR_DIRECT:
                    iw.WriteParameter("inputrange", InputRange, DatalogParameterType.Double);
                    if (writeSupplyVoltage) iw.WriteParameter("supplyvoltage", SupplyVoltage, DatalogParameterType.Double);
                break;
                case SensorMode.MAL_SENSOR_OPERATION_MODE_COUNTER:
                    if (writeSupplyVoltage) iw.WriteParameter("supplyvoltage", SupplyVoltage, DatalogParameterType.Double);
                    iw.WriteParameter("count_triggerlevel", TriggerLevel, DatalogParameterType.Double);
                    iw.WriteParameter("count_triggerlevel_hysteresis", TriggerLevelHysteresis, DatalogParameterType.Double);
                    iw.WriteParameter("count_triggeredge", CountTriggerEdge.ToString(), DatalogParameterType.StringWithoutInvComma);
                    iw.WriteParameter("count_triggerdelay", MalNode, DatalogParameterType.Microseconds);
                    iw.WriteParameter("count_prescaler", MalNode, DatalogParameterType.Integer);
                    iw.WriteParameter("count_timeout", MalNode, DatalogParameterType.Milliseconds);
                break;
                case SensorMode.MAL_SENSOR_OPERATION_MODE_DIGITAL:
                    if (writeSupplyVoltage) iw.WriteParameter("supplyvoltage", SupplyVoltage, DatalogParameterType.Double);
                    iw.WriteParameter("count_triggerlevel", TriggerLevel, DatalogParameterType.Double);
                    iw.WriteParameter("count_triggerlevel_hysteresis", TriggerLevelHysteresis, DatalogParameterType.Double);
                    iw.WriteParameter("count_triggeredge", CountTriggerEdge.ToString(), DatalogParameterType.StringWithoutInvComma);
                    iw.WriteParameter("count_triggerdelay", MalNode, DatalogParameterType.Microseconds);
                    iw.WriteParameter("count_prescaler", MalNode, DatalogParameterType.Integer);
                break;
                case SensorMode.MAL_SENSOR_OPERATION_MODE_COUNTER_UP_DOWN:
                    if (writeSupplyVoltage) iw.WriteParameter("supplyvoltage", SupplyVoltage, DatalogParameterType.Double);
                    iw.WriteParameter("count_triggerlevel", TriggerLevel, DatalogParameterType.Double);
                    iw.WriteParameter("count_triggerlevel_hysteresis", TriggerLevelHysteresis, DatalogParameterType.Double);
                    iw.WriteParameter("count_triggeredge", CountTriggerEdge.ToString(), DatalogParameterType.StringWithoutInvComma);
                    iw.WriteParameter("count_updown_direction", CountDirection.ToString(), DatalogParameterType.StringWithoutInvComma);
                    iw.WriteParameter("count_triggerdelay", MalNode, DatalogParameterType.Microseconds);
                    iw.WriteParameter("count_prescaler", MalNode, DatalogParameterType.Integer);
                break;
                case SensorMode.MAL_SENSOR_OPERATION_MODE_PWM:
                    if (writeSupplyVoltage) iw.WriteParameter("supplyvoltage", SupplyVoltage, DatalogParameterType.Double);
                    iw.WriteParameter("count_triggeredge", CountTriggerEdge.ToString(), DatalogParameterType.StringWithoutInvComma);
                    iw.WriteParameter("count_triggerdelay", MalNode, DatalogParameterType.Microseconds);
                break;
            }

            // The parameters from here on are written in the same order for every mode.
            Signal.DoExportPersistence(MalNode, iw);
            iw.WriteParameter("signalnumber", MalNode, DatalogParameterType.StringWithoutInvComma);

            DoExportTimeout(iw);

            if (ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", GetDecimalPlaces(), DatalogParameterType.Integer);
            }

            Signal.DoExportCompuMethod(MalNode, iw);

            iw.WriteCloseTag("meas_analog");

            return string.Empty;
        }
    }

    /// <summary>
    /// Writes the same meas_analog block as SignalAnalog, but keeps the inherited
    /// CheckConfiguration and so has no threshold check.
    /// </summary>
    public class SignalThermo : SignalAnalogThermo
    {
        public override string NamespacePath
        {
            get
            {
                if (Option_UseNamespace)
                {
                    return "'THERMO'";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// The property has the same name as the MalApi enum, so inside this class the enum has to
        /// be written fully qualified, as on the next line.
        /// </summary>
        private string SensorMode
        {
            get
            {
                // Only type K maps to a letter; any other sensor mode exports an empty tctype.
                return ((IMalSignal)MalNode).SensorMode == CALVETIX.IPEmotion.Acquisition.MalApi.SensorMode.MAL_SENSOR_THERMOCOUPLE_TYPE_K ? "K" : string.Empty;
            }
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!this.CanExport()) return string.Empty;

            IMalSignal currentMeas = (IMalSignal)MalNode;

            iw.WriteOpenTag("meas_analog");

            iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", MalNode.Comment, DatalogParameterType.String);
            iw.WriteParameter("unit", currentMeas.PhysicalUnit, DatalogParameterType.String);
            iw.WriteParameter("chnum", MalNode, DatalogParameterType.Ushort);
            iw.WriteParameter("special", this.GetSpecialTaskAsString(), DatalogParameterType.String);
            iw.WriteParameter("source", this.Source, DatalogParameterType.String);
            iw.WriteParameter("updaterate", MalNode.SampleRate, DatalogParameterType.Double);
            // The mode is fixed here, unlike the analog export, which derives it from the sensor
            // mode.
            iw.WriteParameter("mode", "thermocouple", DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("tctype", this.SensorMode, DatalogParameterType.StringWithoutInvComma);

            Signal.DoExportPersistence(MalNode, iw);
            iw.WriteParameter("signalnumber", MalNode, DatalogParameterType.StringWithoutInvComma);

            DoExportTimeout(iw);

            if (ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", GetDecimalPlaces(), DatalogParameterType.Integer);
            }

            Signal.DoExportCompuMethod(MalNode, iw);

            iw.WriteCloseTag("meas_analog");

            return string.Empty;
        }
    }
}
