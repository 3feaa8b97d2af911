/*
 * Validates and exports digital-input channels. The channel-number check compares only digital
 * inputs under the same parent node. DoExport writes a meas_digital block with the common channel
 * parameters, persistence, timeout, optional decimal places, signal-check settings and the compu
 * method.
 */
using System;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using EldeLio;
using EldeLio.Configuration.Properties;


namespace EldeLio
{
    public class SignalDigitalIn : SignalCustom, ISignalCheckConfiguration, ITriggerConfiguration
    {
        public override string NamespacePath
        {
            get
            {
                if(Option_UseNamespace)
                {
                    return "'DIN'";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public override ConfigurationState CheckHardwareChannelNumberAlreadyAssigned()
        {
            int returnValue = (int)ConfigurationState.Ok;

            // The `is` test also matches subclasses such as SignalDigitalInArcos, and digital
            // inputs keep a number space separate from analog and thermo channels.
            var channelList = MalNode.ParentMalNode.GetChannelList().Where(x => x.Extension is SignalDigitalIn).ToList();

            // The channel counts itself, so more than one match means another digital input shares
            // its chnum.
            bool error = (channelList.Where(x => (ushort)x.GetParameter("chnum") == (ushort)MalNode.GetParameter("chnum")).Count() > 1);
            returnValue |= (int)ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorChannelNumberAlreadyAssigned, Resources.ErrorChannelNumberAlreadyAssigned, error);
            return (ConfigurationState)returnValue;
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // Nothing is written for a channel that cannot be exported, and the method always
            // returns an empty string; the output goes through iw.
            if (!this.CanExport()) return string.Empty;

            IMalSignal currentMeas = (IMalSignal)MalNode;

            iw.WriteOpenTag("meas_digital");

            iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", MalNode.Comment, DatalogParameterType.String);
            iw.WriteParameter("unit", currentMeas.PhysicalUnit, DatalogParameterType.String);
            iw.WriteParameter("chnum", MalNode, DatalogParameterType.Ushort);
            iw.WriteParameter("special", this.GetSpecialTaskAsString(), DatalogParameterType.String);
            iw.WriteParameter("source", this.Source, DatalogParameterType.String);
            iw.WriteParameter("updaterate", MalNode.SampleRate, DatalogParameterType.Double);

            Signal.DoExportPersistence(MalNode, iw);
            iw.WriteParameter("signalnumber", MalNode, DatalogParameterType.StringWithoutInvComma);

            DoExportTimeout(iw);

            if (ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", GetDecimalPlaces(), DatalogParameterType.Integer);
            }

            // Unlike the analog and thermo exports, digital inputs also write their signal-check
            // settings.
            DoExportSignalCheckSettings(iw);

            Signal.DoExportCompuMethod(MalNode, iw);

            iw.WriteCloseTag("meas_digital");

            return string.Empty;
        }
    }
}
