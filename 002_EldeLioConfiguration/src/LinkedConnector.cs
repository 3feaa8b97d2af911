/*
 * A connector link whose active flag is the "selectChannel" parameter.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared;

namespace EldeLio
{
    public class LinkedConnector : ConnectorLink
    {
        protected override string ParameterNameLinkActive => "selectChannel";
    }
}
