using System.Diagnostics.CodeAnalysis;

namespace EldeLio
{
    /// <summary>
    /// This class is used in time interval configuration, where user can add multiple time servers
    /// </summary>
    public class TimeServerNode : LoggerObject
    {
        // This class need an extension object for configuration representation, therefore its own type.

        /// <summary>
        /// Fires user function, after node creation and graph incorporation.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override void InitAfterUserCreate()
        {
            // No setup of its own; creation is only forwarded to the child nodes.
            InitAfterUserCreateForChildren();
        }
    }
}
