/*
 * PPP connection, sold as the licensed feature "DT_PPP", that the user cannot delete. Its modem
 * settings come from the system's ConnectorPpp node. Both the creation and load paths set the
 * deletion flag and attach the deletion handler, and user deletion detaches it. Validation reports
 * an error when this connection is active but the connector is not. Export is skipped unless
 * exactly one connector exists.
 */
using EldeLio.Configuration.Properties;
using System.Collections.Generic;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
    {
    public class DataTransferConnectionPpp : DataTransferConnection, ILicensedFeature
    {
        public string LicenceIdentifier => "DT_PPP";

        public override void InitAfterUserCreate()
        {
            // Set before base initialisation runs, on the same path that adds this connection's
            // targets.
            DeletionAllowed = false;
            MalNode.MalNodeDeletion += MalNode_MalNodeDeletion;
            base.InitAfterUserCreate();
        }

        public override void InitAfterLoad()
        {
            DeletionAllowed = false;
            MalNode.MalNodeDeletion += MalNode_MalNodeDeletion;
            base.InitAfterLoad();
        }

        public override void CleanupBeforeUserDelete()
        {
            // Detaches the handler attached in InitAfterUserCreate or InitAfterLoad, before the
            // base cleanup removes targets.
            MalNode.MalNodeDeletion -= MalNode_MalNodeDeletion;
            base.CleanupBeforeUserDelete();
        }

        public override string Type => "ppp";

        public ConfigurationState CheckConnectorActive()
        {
            // Check AMU PPP connector is active
            bool invalidSettings_1 = false;
            // nameof(ConnectorPpp) gives the type name "ConnectorPpp" that is searched for among
            // direct system children.
            List<IMalNode> malNodes = MalNode.MalSystem.GetChildListOfType(nameof(ConnectorPpp), false);
            // With zero connectors or more than one, the flag stays false and no error is
            // reported.
            if (malNodes.Count == 1)
                invalidSettings_1 = !malNodes[0].Active && MalNode.Active;

            return ConfigurationState.Ok
                | ManageErrorStatus(UniqueStatusId.ErrorPppConnectorInactive, 
                    Resources.ErrorPppConnectorInactive, invalidSettings_1);
        }

        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | CheckConnectorActive();
        }

        /// <summary>
        /// Returns null unless exactly one connector exists. Each access searches again, so
        /// DoExport repeats the lookup for every read.
        /// </summary>
        IMalNode ConnectorPpp { get
            {
                var malNodes = MalNode.MalSystem.GetChildListOfType(nameof(ConnectorPpp), false);
                if (malNodes.Count == 1)
                    return malNodes[0];
                return null; } }

        public override bool CanExport()
        {
            // if connector node is not present, return false.
            if (!base.CanExport()) return false;
            // With no connector, or with several, DoExport writes nothing.
            return ConnectorPpp != null;
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingPpp);

            iw.WriteOpenTag("ppp");
            // Unlike the limits below, "persistent" is read from the connector node, not from this
            // connection.
            iw.WriteParameter("persistent", ConnectorPpp, DatalogParameterType.Bool);

            iw.WriteParameter("max_occurrence", ((MaxOccurrenceTypes)(byte)MalNode.GetParameter("max_occurrence")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("max_occurrence_interval", MalNode, DatalogParameterType.Minutes);
            iw.WriteParameter("max_datatransfer", ((MaxDataTransferTypes)(byte)MalNode.GetParameter("max_datatransfer")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("max_datatransfer_interval", MalNode, DatalogParameterType.Minutes);

            iw.WriteParameter("md5sum_recheckiterations", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("md5sum_recheckdelay", MalNode, DatalogParameterType.Milliseconds);
            iw.WriteParameter("md5sum_maxfailedchecks", MalNode, DatalogParameterType.Integer);
            
            // The peer block holds the credentials from the connector, plus the file server and
            // time server exports. All of it is nested inside peer, which is closed before ppp.
            iw.WriteOpenTag("peer");

            iw.WriteParameter("provider", ConnectorPpp, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("apn", ConnectorPpp, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("user", ConnectorPpp, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("pw", ConnectorPpp, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("pin", ConnectorPpp, DatalogParameterType.StringWithoutInvComma);

            var fileserverGroup = MalNode.GetFirstChildOfType("FileServerNode", false);
            if (fileserverGroup != null)
                foreach (var childMalNode in fileserverGroup.ChildMalNodeList)
                    ((FileServer)childMalNode.Extension).DoExport(iw);

            var timeserverGroup = MalNode.GetFirstChildOfType("TimeServerNode", false);
            if (timeserverGroup != null)
                foreach (var childMalNode in timeserverGroup.ChildMalNodeList)
                    ((TimeServer)childMalNode.Extension).DoExport(iw);

            iw.WriteCloseTag("peer");

            iw.WriteCloseTag("ppp");

            return string.Empty;
        }
    }
}
