/*
 * Holds the SMTP mail settings: host, port, security, authentication, credentials and sender. It
 * links to a network connector by that connector's name. After load, nodes from major version 15
 * are converted into "Mail" components, and the node is then set active. Static helpers keep the
 * linked connector name valid when connectors are renamed or deleted. The validation checks host,
 * sender and linked connector, and DoExport writes them as "messaging/mail/smtpsmarthost".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldeLio;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Diagnostics.CodeAnalysis;

namespace EldeLio
{
    public class Mails : LoggerObject, IPatchAfterLoad
    {
        /// <summary>
        /// Byte values from the "authmethod" parameter: 0 is none and 1 is plain. The name is
        /// exported as text.
        /// </summary>
        private enum AuthenticationMethodTypes { none, plain }

        /// <summary>
        /// Byte values from the "commsecurity" parameter: 0 is none and 1 is starttls.
        /// </summary>
        private enum CommunicationSecurityTypes { none, starttls }

        public bool PatchingDone
        {
            get; private set;
        }

        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // version 15: the old mail nodes become "Mail" nodes
            if (major == 15)
            {
                // ToList snapshots the matching children, so removing old nodes inside the loop
                // does not alter the sequence being enumerated.
                foreach (IMalNode oldMailNode in MalNode.ChildMalNodeList.Where(x=>x.TypeId == "31434145-0022-0008-3143-414520202020").ToList())
                {
                    var _newNode = MalNode.AddComponent("Mail");
                    _newNode.Active = oldMailNode.Active;
                    _newNode.Name = oldMailNode.Name;
                    _newNode.Comment = oldMailNode.Comment;
                    // Missing parameters on the old node become empty strings in the new Mail
                    // node.
                    _newNode.SetParameter("text", oldMailNode.ReadParameterValue("text", string.Empty).ToString());
                    _newNode.SetParameter("RecipientList", oldMailNode.ReadParameterValue("RecipientList", string.Empty).ToString());
                    _newNode.SetParameter("MailTrigger", oldMailNode.ReadParameterValue("MailTrigger", string.Empty).ToString());
                    MalNode.RemoveComponent(oldMailNode);
                }
            }
            // Runs for every loaded version, not only version 15.
            MalNode.Active = true;
            PatchingDone = true;
        }
        #region Mail Parameters

        private string Hostname
        {
            get { return MalNode.GetParameter("address").ToString();  }
        }

        private string Sender
        {
            // Placeholders are resolved before use, so CheckSender validates exactly the text that
            // DoExport writes.
            get { return DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, MalNode.GetParameter("sender").ToString()); }
        }

        public string LinkedConnectorName
        {
            get { return (string)MalNode.GetParameter("connectorName"); }
            set { MalNode.SetParameter("connectorName", value); }
        }

        public IMalNode LinkedConnector
        {
            // Resolves the stored name against the current candidates and yields null when no name
            // matches, including an empty name.
            get { return GetPossibleLinkedConnectors().Find(x => x.Name.Equals(LinkedConnectorName)); }
        }
        #endregion

        #region validation helper
        /// <summary>
        /// Call this after a rename, while PreviousName still holds the old name. Only a link that
        /// names that old name is moved to the new one.
        /// </summary>
        public static void RenameConnector(IMalNode connectorNode)
        {
            // Only the first top-level "Mails" node is considered.
            var mails = ((IMalNode)connectorNode.MalSystem).GetFirstChildOfType("Mails", false);
            if (mails == null)
                return;

            var mailNode = mails.Extension as Mails;
            if (mailNode == null)
                return;

            var linkedName = mailNode.LinkedConnectorName;
            if (string.IsNullOrEmpty(linkedName) || linkedName != ((LoggerObject)connectorNode.Extension).PreviousName)
                return;

            mailNode.LinkedConnectorName = connectorNode.Name;
        }

        public static void ConnectorDeleted(IMalNode connectorNode)
        {
            var mails = ((IMalNode)connectorNode.MalSystem).GetFirstChildOfType("Mails", false);
            if (mails == null)
                return;

            var mailNode = mails.Extension as Mails;
            if (mailNode == null)
                return;

            var linkedName = mailNode.LinkedConnectorName;
            var connectorName = connectorNode.Name;
            // Only clears a link that names the deleted connector. The empty name then triggers
            // WarningLinkedConnectorEmpty in CheckLinkedConnector.
            if (string.IsNullOrEmpty(linkedName) || linkedName != connectorName)
                return;

            mailNode.LinkedConnectorName = string.Empty;
        }

        #endregion
        public List<IMalNode> GetPossibleLinkedConnectors()
        {
            // Only top-level system children with a PPP, manual Ethernet or front Ethernet
            // connector extension qualify.
            return ((IMalNode)MalNode.MalSystem).ChildMalNodeList.Where(x => x.Extension is ConnectorPpp || x.Extension is ConnectorEthManual || x.Extension is ConnectorEthFront).ToList();
        }

        [ExcludeFromCodeCoverage]
        public void ShowMailConnectionSelection(IMalNode[] nodes)
        {
            // A null selection means nothing was picked, and the method then leaves every node
            // untouched.
            var selectedNode = ShowSelectionDialog(nodes, null, GetPossibleLinkedConnectors(), Resources.DialogTitle_Connector);
            if (selectedNode == null)
                return;

            // The chosen connector's name is written to every node in the selection.
            foreach (var node in nodes)
                ((Mails)node.Extension).LinkedConnectorName = selectedNode.Name;
        }

        #region Validation
        public ConfigurationState CheckHostnameFormat()
        {
            var state = ConfigurationState.Ok;
            // CheckHostName returns Unknown for empty text or text such as a name containing a
            // space, which raises the warning. DNS names and IP literals pass.
            var warning = Uri.CheckHostName(Hostname) == UriHostNameType.Unknown;
            state |= ManageWarningStatus(UniqueStatusId.WarningInvalidHostname, Resources.ValidationHostnameFormatFailure, warning);

            return state;
        }

        public ConfigurationState CheckSender()
        {
            var state = ConfigurationState.Ok;
            // A comma, semicolon or space signals more than one address or stray spacing. The
            // detailed address check runs only when none of these is present.
            var warning = !(Sender.IndexOfAny(",; ".ToCharArray()) == -1);
            state |= ManageWarningStatus(UniqueStatusId.WarningInvalidSender, Resources.WarningFormatFailureEmailAddress, warning);
            if (!warning)
            {
                // An empty or null helper message means the address is accepted. Any other text
                // becomes the warning shown under the same status id.
                var helperMessage = Helper.CheckEmailAddress(Sender);
                warning = !string.IsNullOrEmpty(helperMessage);
                state |= ManageWarningStatus(UniqueStatusId.WarningInvalidSender, helperMessage, warning);
            }
            return state;
        }

        public ConfigurationState CheckLinkedConnector()
        {
            var state = ConfigurationState.Ok;

            // With no resolved connector only the empty warning applies. The inactive check then
            // gets false, so the two warnings never hold together.
            var warning = LinkedConnector == null;
            state |= ManageWarningStatus(UniqueStatusId.WarningLinkedConnectorEmpty, Resources.WarningLinkedConnectorEmpty, warning);
            warning = !warning && !LinkedConnector.Active;
            state |= ManageWarningStatus(UniqueStatusId.WarningLinkedConnectorInactive, string.Format(Resources.WarningLinkedConnectorInactive, LinkedConnectorName), warning);

            return state;
        }

        public override ConfigurationState CheckConfiguration()
        {
            // The flags are OR-combined and all three checks always run, so each updates its own
            // statuses.
            return ConfigurationState.Ok
                   | CheckHostnameFormat()
                   | CheckSender()
                   | CheckLinkedConnector();
        }
        #endregion

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            iw.WriteOpenTag("mail");

            iw.WriteOpenTag("smtpsmarthost");
            iw.WriteParameter("address", MalNode, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("port", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("commsecurity", ((CommunicationSecurityTypes)(byte)MalNode.GetParameter("commsecurity")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("authmethod", ((AuthenticationMethodTypes)(byte)MalNode.GetParameter("authmethod")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("username", MalNode, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("password", MalNode, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("sender", Sender, DatalogParameterType.StringWithoutInvComma);

            if (LinkedConnector != null)
            {
                // Connectors whose extension is a ConnectorEth export as lan; any other linked
                // connector exports as ppp.
                var connectionType = LinkedConnector.Extension is ConnectorEth ? "lan" : "ppp";
                iw.WriteParameter("connection_type", connectionType, DatalogParameterType.StringWithoutInvComma);
                // Only lan links export a channel number, taken from the connector's "num"
                // parameter. Without a linked connector, neither connection_type nor chnum is
                // written.
                if (connectionType == "lan")
                    iw.WriteParameter("chnum", LinkedConnector.GetParameter("num"), DatalogParameterType.Integer);
            }

            iw.WriteCloseTag("smtpsmarthost");

            iw.WriteCloseTag("mail");

            return string.Empty;
        }

        public static void DoExportMessaging( DatalogConfigurationWriter iw, List<IMalNode> nodes )
        {
            // The messaging element is written even when the list holds no "Mails" node, and it
            // then stays empty.
            iw.WriteOpenTag( "messaging" );

            // Only the first node whose type name is "Mails" is exported.
            IMalNode mailNode = nodes.Find( x=>x.TypeName == "Mails" );
            if(mailNode != null)
                ((Mails)mailNode.Extension).DoExport( iw );

            iw.WriteCloseTag( "messaging" );
        }
    }
}
