/*
 * Validates and exports network upload destinations. Each destination checks that its host
 * parameter is a recognizable host name and writes host, port, path, username and password into a
 * destination element. The container writes a destinations wrapper and calls DoExport on each
 * child. Each child's own CanExport decides whether it writes anything.
 */
using System;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApi.Export;
using CALVETIX.IPEmotion.Acquisition.MalApi.Import;
using CALVETIX.Shared;
using CALVETIX.Visual.Controls.Contributor;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class DatasetNetworkDestination : LoggerObject
    {
        string Hostname => MalNode.GetParameter("host").ToString();
        string Username => MalNode.GetParameter("username").ToString();

        public ConfigurationState CheckHostnameFormat()
        {
            ConfigurationState state = ConfigurationState.Ok;
            // Uri.CheckHostName returns Unknown for names it cannot classify, such as "my host"
            // with a space, which raises the warning. A plain name like "logger-01" is classified
            // as Dns and passes.
            bool warning = UriHostNameType.Unknown == Uri.CheckHostName(Hostname);
            // The result of ManageWarningStatus is OR-ed into the state, so its flags combine with
            // Ok in CheckConfiguration.
            state |= ManageWarningStatus(UniqueStatusId.WarningInvalidHostname, Resources.ValidationHostnameFormatFailure, warning);
            return state;
        }

        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | CheckHostnameFormat();

        }
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport()) { return string.Empty; }

            iw.WriteOpenTag("destination");

            iw.WriteParameter("host", MalNode, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("port", MalNode, DatalogParameterType.Ushort);
            iw.WriteParameter("path", MalNode, DatalogParameterType.StringWithoutInvComma);
            // support for varialbel replacement in parameter, in this case username
            iw.WriteParameter("username", DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, Username), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("password", MalNode, DatalogParameterType.StringWithoutInvComma);
            iw.WriteCloseTag("destination");

            return string.Empty;
        }
    }
    public class DatasetNetworkDestinations : LoggerObject
    {
        public override bool CanExport()
        {
            // With no child destinations this returns false, so no empty destinations element is
            // written.
            return ((MalNode.ChildMalNodeList.Count > 0) && (base.CanExport()));
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport()) { return string.Empty; }

            iw.WriteOpenTag("destinations");
            foreach (var destination in MalNode.ChildMalNodeList)
            {
                ((LoggerObject)destination.Extension).DoExport(iw);
            }
            iw.WriteCloseTag("destinations");

            return string.Empty;
        }

    }

}
