using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// Gateway of a bus connector: forwards the messages its ID filters let through from the connector it belongs to
    /// (the source) to the target connector named in its "target" parameter.
    /// </summary>
    public class Gateway : LoggerObject
    {
        /// <summary>
        /// The nearest ancestor with a Connector extension.
        /// </summary>
        public IMalNode SourceConnector => GetAncestorWithExtensionType(typeof(Connector));

        public string TargetConnector
        {
            get { return MalNode.ReadParameterValue("target", string.Empty).ToString(); }
            set { MalNode.SetParameter("target", value); }
        }

        /// <summary>A deleted connector is no longer the target of any gateway.</summary>
        public static void ConnectorDeleted(IMalNode connector)
        {
            // Targets are matched by name; a matching gateway is left with an empty target.
            foreach (var gateway in GetGateways(connector.MalSystem).Where(x => x.TargetConnector == connector.Name))
            {
                gateway.TargetConnector = string.Empty;
            }
        }

        /// <summary>Gateways keep pointing at a renamed target connector.</summary>
        public static void RenameConnector(IMalNode connector)
        {
            // Must run while PreviousName still holds the old name, or no gateway matches.
            var previousName = ((LoggerObject)connector.Extension).PreviousName;
            foreach (var gateway in GetGateways(connector.MalSystem).Where(x => x.TargetConnector == previousName))
            {
                gateway.TargetConnector = connector.Name;
            }
        }

        private static System.Collections.Generic.IEnumerable<Gateway> GetGateways(IMalSystem system)
        {
            // With no system there is nothing to search; ToList takes a snapshot before targets
            // are changed.
            return system == null ? Enumerable.Empty<Gateway>() : GetAllChildNodesFlat((IMalNode)system).Select(x => x.Extension).OfType<Gateway>().ToList();
        }
    }
}
