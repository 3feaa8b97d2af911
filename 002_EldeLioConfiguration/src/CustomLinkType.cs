/*
 * Kinds of target a custom link can reference, such as connectors, triggers, datasets and
 * stations.
 */
namespace EldeLio
{
    public enum CustomLinkType
    {
        ConnectorBus,
        ConnectorEth,
        Trigger,
        TriggerForStorage,
        Dataset,
        DatasetFileFormat,
        J1939Station,
        DltStation,
        XcpStation,
        FileServer,
        DiagnosticJobSequence
    }
}
