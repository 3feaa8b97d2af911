/*
 * Handles a J1939 station node: keeps its J1939Station custom links current, checks its name
 * against other J1939 protocol nodes, and exports it. The lifecycle overrides add links after
 * create and load and remove them before delete; both init paths also clear the flag that lets a
 * name match another station's. Export goes through DoExportStations, which gathers exportable
 * stations under a j1939 element, and DoExport, which writes each station with an optional DTC
 * format and a bus block for the connector three levels above the node.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base;
using CALVETIX.Visual.Controls;

namespace EldeLio
{
    /// <summary>
    /// Represents a station of the CAN protocol bus J1939.
    /// </summary>
    public class EcuProtocolJ1939 : EcuProtocolStationBase, ISignalEngineStation, ISupportSubConfig
    {
        #region ISignalEngineStation

        public string StationName => StationNode.Name;

        public IMalNode StationNode => MalNode;

        #endregion

        #region ILoggerObject members

        [ExcludeFromCodeCoverage]
        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.J1939Station);
            // From here on renames are checked against other J1939 station names.
            _temporarilyAllowEqualName = false;
        }

        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
            CustomLinkManager.RemoveLinks(MalNode, CustomLinkType.J1939Station);
            base.CleanupBeforeUserDelete();
        }

        [ExcludeFromCodeCoverage]
        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.J1939Station);
            _temporarilyAllowEqualName = false;
        }

        #endregion

        #region properties

        public override string ValidationPropertyName(string newName)
        {
            if (!_temporarilyAllowEqualName)
            {
                // Looks up CanProtocolJ1939 nodes in the system other than this one; a matching
                // name on any of them, active or not, rejects the rename.
                var otherNode = ((IMalNode)MalNode.MalSystem).GetChildListOfType("CanProtocolJ1939", true).FirstOrDefault(x => x != MalNode && x.Name == newName);

                if (otherNode != null)
                {
                    return Resources.ErrorNotAllowedEqualNames;
                }
            }


            return base.ValidationPropertyName(newName);
        }

        public void NotificationPropertyName(string newName)
        {
            CustomLinkManager.RenameLinks(MalNode, CustomLinkType.J1939Station);
        }

        public void NotificationPropertyActive(bool newActiveState)
        {
            CustomLinkManager.ActivateLinks(MalNode, CustomLinkType.J1939Station, newActiveState);
        }

        /// <summary>
        /// Walks three parents up from the station node; DoExport casts this node's extension to
        /// ConnectorCan and to Connector, so the tree must hold a CAN connector at that level.
        /// </summary>
        public IMalNode ConnectorNode => StationNode.ParentMalNode.ParentMalNode.ParentMalNode;

        /// <summary>
        /// Starts true, so name validation skips the duplicate check until InitAfterUserCreate or
        /// InitAfterLoad sets it false.
        /// </summary>
        private bool _temporarilyAllowEqualName = true;

        #endregion

        #region export

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport()) return string.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingJ1939);

            iw.WriteOpenTag("station");
            iw.WriteParameter("name", StationName, DatalogParameterType.String);
            // Only the first child of type CanMessageJ1939Diagnostic is consulted.
            var j1939Diag = MalNode.ChildMalNodeList.Find(x => x.TypeName == "CanMessageJ1939Diagnostic");
            if (j1939Diag != null)
            {
                // The parameter is cast to byte and dtcformat is written only for 1 to 3; a value
                // such as 0 or 4 leaves the attribute out.
                var val = (byte)j1939Diag.GetParameter("spnConversionMethod");
                if (val >= 1 && val <= 3)
                {
                    iw.WriteParameter("dtcformat", val, DatalogParameterType.Byte);
                }
            }
            iw.WriteOpenTag("bus");
            iw.WriteParameter("bustype", ((ConnectorCan)ConnectorNode.Extension).BusType, DatalogParameterType.StringWithoutInvComma);

            // The system setting decides whether the channel is identified by the connector's name
            // as an alias or by its channel number.
            if (GetSystem().ReferenceViaAlias)
            {
                iw.WriteParameter("chalias", ConnectorNode.Name, DatalogParameterType.String);
            }
            else
            {
                iw.WriteParameter("chnum", ((Connector)ConnectorNode.Extension).ChannelNumber, DatalogParameterType.Ushort);
            }

            iw.WriteCloseTag("bus");
            iw.WriteCloseTag("station");

            return string.Empty;
        }

        public static void DoExportStations(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // Gathers only nodes with this extension that pass CanExport; when none do, no j1939
            // element is written.
            var cs = nodes.Where(x => x.Extension is EcuProtocolJ1939 && ((EcuProtocolJ1939)x.Extension).CanExport()).ToList();
            if (cs.Count == 0)
                return;

            iw.WriteOpenTag("j1939");

            foreach (var c in cs)
                ((EcuProtocolJ1939)c.Extension).DoExport(iw);

            iw.WriteCloseTag("j1939");
        }

        #endregion
    }
}
