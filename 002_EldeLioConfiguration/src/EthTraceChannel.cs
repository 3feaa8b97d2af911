/*
 * Defines a trace channel for the listed Ethernet connector types. Its export records the linked
 * target's bus type on the node, then writes a `bus` element holding that type and the channel
 * reference. The reference is either the node name as alias or the channel number, plus a mapped
 * number when it differs.
 */
using System;

using CALVETIX.IPEmotion.Acquisition.MalApi;

using CALVETIX.Import.BaseClasses;
using CALVETIX.Import.Handler;

using Newtonsoft.Json;

using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class EthTraceChannel : TraceChannelBase
    {
        /// <summary>
        /// A new array is built on every read.
        /// </summary>
        protected override string [] ConnectorTypeNames
        {
            get
            {
                return new string []{ "ConnectorEthInternal",
                                      "ConnectorEthInternalBarros",
                                      "ConnectorEthFront", 
                                      "ConnectorEthFrontBarros", 
                                      "ConnectorEthOpenAbk", 
                                      "ConnectorEthOpenAbkBarros",
                                      "ConnectorEthManual", 
                                      "ConnectorEthFeatureBarros", 
                                      "ConnectorEthVlan"  
                                    };
            }
        }

        public override string DoExport (DatalogConfigurationWriter iw)
        {
            if (LinkTargetNode != null)
            {
                // Refreshes the hidden `_BusType` parameter from the linked target's extension,
                // cast to `IBusType`, before `CanExport` is checked, so it updates even when
                // nothing is exported.
                MalNode.SetParameter("_BusType", ((IBusType)LinkTargetNode.Extension).BusType);
            }

            if (!CanExport())
            {
                return String.Empty;
            }

            iw.WriteOpenTag("bus");
            // `"ethernet"` is passed as the default for an unset `_BusType`.
            iw.WriteParameter("bustype", MalNode.ReadParameterValue("_BusType", "ethernet").ToString(),
                                         DatalogParameterType.StringWithoutInvComma);

            // A system-wide setting picks between referencing the channel by node name or by
            // number.
            if (GetSystem().ReferenceViaAlias)
            {
                iw.WriteParameter("chalias", MalNode.Name, DatalogParameterType.String);
            }
            else
            {
                iw.WriteParameter("chnum", ChannelNumber, DatalogParameterType.Integer);
            }

            // The mapped number is written only when supported and different from `ChannelNumber`.
            if (SupportsAlternativeChannelNumber && this.ChannelNumber != ChannelNumberMapped)
            {
                iw.WriteParameter("chnum_mapped", ChannelNumberMapped, DatalogParameterType.Integer);
            }

            iw.WriteCloseTag("bus");

            return String.Empty;
        }
    }
}
