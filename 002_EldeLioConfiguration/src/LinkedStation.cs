/*
 * A custom link to an XCP station that uses "selectStation" as its active parameter.
 * SyncParameters copies the station name into the public Name field only when a target exists and
 * its extension is EcuProtocolXcp. Otherwise Name keeps its last value.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class LinkedXcpStation : CustomLink
    {
        public string Name;

        protected override string ParameterNameLinkActive => "selectStation";

        public override void SyncParameters()
        {
            if (LinkTargetNode == null)
            {
                return;
            }

            if (!(LinkTargetNode.Extension is EcuProtocolXcp station))
            {
                return;
            }

            SyncNames(station.StationName);
        }

        protected void SyncNames(string newName)
        {
            Name = newName;
        }
    }
}
