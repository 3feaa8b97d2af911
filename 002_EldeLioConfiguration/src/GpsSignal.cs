/*
 * Represents one GPS value, such as position, time, speed or precision, and maps its node type
 * name to a base name and an exported subtype keyword. SubType drives both export and
 * InitAfterUserCreate, which tags latitude, longitude and elevation channels with matching special
 * tasks after base initialization. DoExport writes a gps element under a fixed 'GPS' namespace,
 * including the sample rate and signal check settings. The signal can be chosen as a trigger
 * source.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Import.Interfaces;
using CALVETIX.Shared.Types;
using System.ComponentModel;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
    /// <summary>
    /// Signal from the GPS unit.
    /// </summary>
    public class GpsSignal : TriggerConfigForSignal, ITriggerConfiguration, ISignalCheckConfiguration, ISupportSubConfig
    {
        /// <summary>
        /// Marks the signal as selectable when a trigger source is picked.
        /// </summary>
        public GpsSignal() : base(selectionOptions: TriggerSelectionOptions.Selectable)
        {
        }

        public override bool SupportsTimeout() => false;

        /// <summary>
        /// Fixed namespace, already quoted, used when namespaces are enabled; otherwise it is
        /// empty.
        /// </summary>
        public override string NamespacePath => Option_UseNamespace ? "'GPS'" : string.Empty;

        /// <summary>
        /// Read-only in property grids; unknown type names give an empty base name.
        /// </summary>
        [ReadOnly(true)]
        public string BaseName
        {
            get
            {
                switch (MalNode.TypeName)
                {
                    case "GpsSignalDate":
                        return Properties.SignalBaseNames.GpsSignalDate;
                    case "GpsSignalElevation":
                        return Properties.SignalBaseNames.GpsSignalElevation;
                    case "GpsSignalHdop":
                        return Properties.SignalBaseNames.GpsSignalHdop;
                    case "GpsSignalHdopM":
                        return Properties.SignalBaseNames.GpsSignalHdopM;
                    case "GpsSignalHeading":
                        return Properties.SignalBaseNames.GpsSignalHeading;
                    case "GpsSignalLatitude":
                        return Properties.SignalBaseNames.GpsSignalLatitude;
                    case "GpsSignalLongitude":
                        return Properties.SignalBaseNames.GpsSignalLongitude;
                    case "GpsSignalSatellitesActive":
                        return Properties.SignalBaseNames.GpsSignalSatellitesActive;
                    case "GpsSignalStatus":
                        return Properties.SignalBaseNames.GpsSignalStatus;
                    case "GpsSignalTime":
                        return Properties.SignalBaseNames.GpsSignalTime;
                    case "GpsSignalVelocity":
                        return Properties.SignalBaseNames.GpsSignalVelocity;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// The subtype keyword is written on export and also read by InitAfterUserCreate. Date,
        /// time and status use gps-prefixed keywords.
        /// </summary>
        protected string SubType
        {
            get
            {
                switch (MalNode.TypeName)
                {
                    case "GpsSignalDate":
                        return "gpsdate";
                    case "GpsSignalElevation":
                        return "elevation";
                    case "GpsSignalHdop":
                        return "hdop";
                    case "GpsSignalHdopM":
                        return "hdop_m";
                    case "GpsSignalHeading":
                        return "heading";
                    case "GpsSignalLatitude":
                        return "latitude";
                    case "GpsSignalLongitude":
                        return "longitude";
                    case "GpsSignalSatellitesActive":
                        return "satellites_active";
                    case "GpsSignalStatus":
                        return "gpsstatus";
                    case "GpsSignalTime":
                        return "gpstime";
                    case "GpsSignalVelocity":
                        return "velocity";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Base initialization runs first. Afterwards the three position-related subtypes get a
        /// special task, and every other subtype keeps whatever the base set.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();

            // Switching on the exported keyword ties the special task to the same mapping as the
            // subtype; for example, a latitude node gets SpecialTask.LATITUDE.
            switch (SubType)
            {
                case "latitude":
                    (MalNode as IMalChannel).SpecialTask = SpecialTask.LATITUDE;
                    return;
                case "longitude":
                    (MalNode as IMalChannel).SpecialTask = SpecialTask.LONGITUDE;
                    return;
                case "elevation":
                    (MalNode as IMalChannel).SpecialTask = SpecialTask.ELEVATION;
                    return;
            }
        }

        /// <summary>
        /// Writes one gps element and always returns an empty string; nothing is written when
        /// CanExport fails.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }
            MalNode.SetCurrentOperation(Properties.Resources.CurrentOperationExportingGpsSignals);

            iw.WriteOpenTag("gps");
            iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", MalNode.Comment, DatalogParameterType.String);
            iw.WriteParameter("source", Source, DatalogParameterType.String);
            iw.WriteParameter("subtype", SubType, DatalogParameterType.StringWithoutInvComma);
            // The node's sample rate is exported as the GPS update rate.
            iw.WriteParameter("updaterate", MalNode.SampleRate, DatalogParameterType.Double);
            Signal.DoExportPersistence(MalNode, iw);
            // The special task text is requested with a null node argument, whereas bus statistic
            // signals pass their node.
            iw.WriteParameter("special", GetSpecialTaskAsString(null), DatalogParameterType.String);
            if (ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", GetDecimalPlaces(), DatalogParameterType.Integer);
            }
            iw.WriteParameter("signalnumber", MalNode, DatalogParameterType.StringWithoutInvComma);
            // Signal check settings go before the computation method, which keeps the element's
            // parameter order.
            DoExportSignalCheckSettings(iw);
            Signal.DoExportCompuMethod(MalNode, iw);
            iw.WriteCloseTag("gps");

            return string.Empty;
        }
    }
}
