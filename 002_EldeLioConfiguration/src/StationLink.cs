/*
 * A link to one logged station, whose active flag is stored in the "logStation" parameter.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class StationLink : CustomLink
    {
        protected override string ParameterNameLinkActive => "logStation";

        public override void SyncParameters()
        {
        }

        public ConfigurationState CheckLinkedStation()
        {
            ConfigurationState currentState = ConfigurationState.Ok;

            // An active link warns when its target is missing or cannot export, while an inactive
            // link never warns.
            bool linkError = LinkActive && (LinkTargetNode == null || !((LoggerObject)LinkTargetNode.Extension).CanExport());
            currentState |= ManageWarningStatus(UniqueStatusId.WarningStationWontBeExported, Configuration.Properties.Resources.WarningStationWontBeExported, linkError);

            return currentState;
        }

        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | CheckLinkedStation();
        }
    }
}
