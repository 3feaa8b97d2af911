/*
 * Validates and exports digital-output channels. The channel-number check compares only digital
 * outputs under the same parent node, and CheckConfiguration adds the formula check to the base
 * checks. DoExport writes an out_digital block that carries the formula and its parameters.
 */
using System;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class SignalDigitalOut : SignalCustom, IMalFormulaOwnerExtension
    {
        public override string NamespacePath
        {
            get
            {
                if (Option_UseNamespace)
                {
                    return "'DOUT'";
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

            // Digital outputs keep their own number space, so an output may share a chnum with a
            // digital input.
            var channelList = MalNode.ParentMalNode.GetChannelList().Where(x => x.Extension is SignalDigitalOut).ToList();

            // The channel counts itself, so more than one match means another output shares its
            // chnum.
            bool error = (channelList.Where(x => (ushort)x.GetParameter("chnum") == (ushort)MalNode.GetParameter("chnum")).Count() > 1);
            returnValue |= (int)ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorChannelNumberAlreadyAssigned, Resources.ErrorChannelNumberAlreadyAssigned, error);
            return (ConfigurationState)returnValue;
        }

        public override ConfigurationState CheckConfiguration()
        {
            // The formula check's state is ORed with the base result, so either one can set
            // warning or error bits.
            return ConfigurationState.Ok | base.CheckConfiguration() | CheckFormula();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!this.CanExport()) return string.Empty;

            IMalSignal currentMeas = (IMalSignal)MalNode;

            iw.WriteOpenTag("out_digital");

            iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", MalNode.Comment, DatalogParameterType.String);
            iw.WriteParameter("unit", currentMeas.PhysicalUnit, DatalogParameterType.String);
            iw.WriteParameter("chnum", MalNode, DatalogParameterType.Ushort);
            iw.WriteParameter("source", this.Source, DatalogParameterType.String);

            // The output's formula and its parameters are written here; unlike the input exports,
            // this block has no special, updaterate or timeout entry.
            ExportFormulaWithParameters(iw);

            Signal.DoExportPersistence(MalNode, iw);

            // Here decimal_places comes before signalnumber, the reverse of the order in the input
            // exports.
            if (ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", GetDecimalPlaces(), DatalogParameterType.Integer);
            }

            iw.WriteParameter("signalnumber", MalNode, DatalogParameterType.StringWithoutInvComma);

            Signal.DoExportCompuMethod(MalNode, iw);

            iw.WriteCloseTag("out_digital");

            return string.Empty;
        }
    }
}
