/*
 * Trace type that reuses BusTraceBase behaviour, adding only link-container interfaces.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class EthTrace : BusTraceBase, IConnectorEthLinkContainer, ICustomLinkContainer
    {
    }
}
