/*
 * Configures a CAN FD connector held in MalNode, which is cast to IMalConnectorCanFd or
 * IMalConnectorCan for every read and write, and ConnectorCan supplies the shared steps. Creation
 * sets FD defaults, loading repairs the fast sample point, and turning FD off trims the DLC of
 * free-running database messages to 8. Export writes a "canch" block, adding the data rate and
 * fast sample point only while UseFd is true.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System;
using System.Linq;

namespace EldeLio
{
    public class ConnectorCanFd : ConnectorCan
    {
        /// <summary>
        /// The base class initialises first, then FD is switched on with a 2000000 data rate and a
        /// fast sample point of 75.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            ((IMalConnectorCanFd)MalNode).UseFd = true;
            ((IMalConnectorCanFd)MalNode).DataRate = 2000000;
            ((IMalConnectorCanFd)MalNode).SamplePointFast = 75;
        }

        public override void PatchAfterLoad(int major, int minor, int revision)
        {
            // A stored "samplepoint_fast" value is copied into the property, with 75 passed as the
            // read default, before the range check runs.
            if (MalNode.HasParameterValue("samplepoint_fast"))
            {
                double samplePointFast = (double)MalNode.ReadParameterValue("samplepoint_fast", 75d);
                ((IMalConnectorCanFd)MalNode).SamplePointFast = samplePointFast;
            }

            //samplepoint_fast has to be between 0 and 100
            if (((IMalConnectorCanFd)MalNode).SamplePointFast < 0 || ((IMalConnectorCanFd)MalNode).SamplePointFast > 100)
            {
                ((IMalConnectorCanFd)MalNode).SamplePointFast = 75;
            }

            // The base patch runs only after the fast sample point has been settled, so any value
            // it sees is already between 0 and 100; for example, 120 has been reset to 75.
            base.PatchAfterLoad(major, minor, revision);
        }

        //dlc > 8 gets adapted after use fd is set to false
        public void NotificationPropertyUseFd(bool newValue)
        {
            // Only switching FD off needs work, so turning it on returns with nothing changed.
            if (newValue == true) { return; }

            // The chain walks connector children, keeps CanProtocolFreerunning protocols, steps
            // into their message lists and then their messages, and keeps only IMalMessageCanDb
            // nodes, snapshotted into a list.
            foreach (IMalNode node in MalNode.ChildMalNodeList                                                              // get the childs from the connector of all nodes
                                                   .Where(x => x.Extension is CanProtocolFreerunning)                       // filter for the CanProtocolFreerunning
                                                   .SelectMany(manualProtocol => manualProtocol.ChildMalNodeList)           // select the message list (DbcMessageList) and get his childs
                                                   .SelectMany(messageList => messageList.ChildMalNodeList)                 // select the messages and get his childs
                                                   .Where(x => x is IMalMessageCanDb).ToList())                             // filter for IMalMessageCanDb (child of DbcMessageList) and convert to list
            {
                IMalMessageCanDb message = (IMalMessageCanDb)node;

                //set the dlc to the maximum value 
                if (message.Length > 8)
                {
                    // A message of length 64, for example, gets dlc 8 and one status notice;
                    // messages of 8 or less are left as they are.
                    node.SetParameter("dlc", 8);
                    node.AddStatusInformation(Configuration.Properties.Resources.NotificationDlcAdapted);
                }
            }
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (CanExport() == false)
                return string.Empty;

            MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingCanFd);

            // Both sample points are read before writing so that rounding notices can be attached
            // first.
            double samplePoint = ((IMalConnectorCan)((IMalConnectorCanFd)MalNode)).SamplePoint;
            double samplePointFast = ((IMalConnectorCanFd)MalNode).SamplePointFast;

            // When ValueRounded reports that a value will change under rounding, the user is told
            // the rounded number that RoundToInteger writes below.
            if (DatalogConfigurationWriter.ValueRounded(samplePoint))
                MalNode.AddStatusInformation(string.Format(Configuration.Properties.Resources.InformationExportCanSamplePointRounded, DatalogConfigurationWriter.RoundedValue(samplePoint)));
            if (DatalogConfigurationWriter.ValueRounded(samplePointFast))
                MalNode.AddStatusInformation(string.Format(Configuration.Properties.Resources.InformationExportCanSamplePointFastRounded, DatalogConfigurationWriter.RoundedValue(samplePointFast)));

            iw.WriteOpenTag("canch");

            iw.WriteParameter("num", MalNode, DatalogParameterType.Ushort);
            iw.WriteParameter("alias", MalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("canfd", ((IMalConnectorCanFd)MalNode).UseFd, DatalogParameterType.Bool);
            iw.WriteParameter("kbaud", ((IMalConnectorCan)((IMalConnectorCanFd)MalNode)).BaudRate, DatalogParameterType.BaudToKbaud);

            // FD mode writes bitrate_fast and both sample points, while classic mode writes the
            // normal sample point only.
            if (((IMalConnectorCanFd)MalNode).UseFd)
            {
                iw.WriteParameter("bitrate_fast", ((IMalConnectorCanFd)MalNode).DataRate, DatalogParameterType.Integer);
                iw.WriteParameter("samplepoint", samplePoint, DatalogParameterType.RoundToInteger);
                iw.WriteParameter("samplepoint_fast", samplePointFast, DatalogParameterType.RoundToInteger);
            }
            else
                iw.WriteParameter("samplepoint", samplePoint, DatalogParameterType.RoundToInteger);

            DoExportWakeOnCan(iw);

            // UseAcknowledge true is written as "off", false as "silent", without quotes.
            iw.WriteParameter("silent", ((IMalConnectorCan)MalNode).UseAcknowledge ? SilentTypes.off.ToString() : SilentTypes.silent.ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("timeout", MalNode, DatalogParameterType.Milliseconds);

            DoExportBusCheckSettings(iw);

            iw.WriteCloseTag("canch");

            return string.Empty;
        }
    }
}
