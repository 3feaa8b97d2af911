using CALVETIX.IPEmotion.Acquisition;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Import.Dialog;
using Newtonsoft.Json;
using System.Xml.Schema;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    /// <summary>
    /// Base for bus connectors. Each instance subscribes to its node's import events on create or
    /// load, and unsubscribes on user delete.
    /// </summary>
    public abstract class ConnectorBus : ConnectorBusCore
    {
        /// <summary>
        /// Initializes the node just after it has been newly created by the user.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            // Only for nodes the user creates. Loaded nodes keep the channel number and name they
            // were stored with.
            AutoAssignChannelNumberAndName();
            ((IMalConnectorBus)MalNode).ImportStarting += OnImportStarting;
            ((IMalConnectorBus)MalNode).ImportFinishing += OnImportFinishing;
            base.InitAfterUserCreate();
            // Links are added after base initialisation, both here and after load.
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.ConnectorBus);
        }

        /// <summary>
        /// what ever needs to be called after the object has been instantiated and the object has been loaded.
        /// </summary>
        public override void InitAfterLoad()
        {
            ((IMalConnectorBus)MalNode).ImportStarting += OnImportStarting;
            ((IMalConnectorBus)MalNode).ImportFinishing += OnImportFinishing;
            base.InitAfterLoad();
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.ConnectorBus);
        }

        /// <summary>
        /// Clean up all resources like references to external objects.
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            // Base cleanup runs first. Links, gateway entries and import handlers for this node
            // are removed afterwards.
            base.CleanupBeforeUserDelete();
            CustomLinkManager.RemoveLinks(MalNode, CustomLinkType.ConnectorBus);
            Gateway.ConnectorDeleted(MalNode);
            ((IMalConnectorBus)MalNode).ImportStarting -= OnImportStarting;
            ((IMalConnectorBus)MalNode).ImportFinishing -= OnImportFinishing;
        }

        public bool IsGatewayAddable(string typeName)
        {
            // True only when the system has more than one CAN or virtual CAN connector. For
            // example, one CAN plus one virtual CAN gives 2 > 1, so true. The typeName argument is
            // not used.
            return Connector.GetAllConnectorNodesOfSystem(MalNode.MalSystem).Count(x => (x.Extension is ConnectorCan) || (x.Extension is ConnectorCanVirtual)) > 1;
        }
        public bool IsRunstateAddable(string typeName)
        {
            // Allows at most one Runstate per system. It returns false once any connector in the
            // system already has a Runstate child.
            return !Connector.GetAllConnectorNodesOfSystem(MalNode.MalSystem).SelectMany(x => x.ChildMalNodeList).Any(x => x.Extension is Runstate);
        }
        public void NotificationPropertyName(string newName)
        {
            CustomLinkManager.RenameLinks(MalNode, CustomLinkType.ConnectorBus);
            Gateway.RenameConnector(MalNode);
            InternalBusStatistic.RenameConnector(MalNode);

            // Built from the previous reference and name so that operands, notifications and
            // formula scripts still pointing at the old name get updated.
            var args = new ReferenceChangedEventArgs(MalNode.Reference, PreviousReference, newName, PreviousName);
            NotificationBase.OperandReferenceChanged(MalNode.MalSystem, args);
            FormulaScriptExpression.OperandReferenceChanged(MalNode.MalSystem, args);
        }

        public void NotificationPropertyActive(bool newValue)
        {
            CustomLinkManager.ActivateLinks(MalNode, CustomLinkType.ConnectorBus, newValue);
        }

        public override void NotificationParameterNum(ushort newNum)
        {
            CustomLinkManager.SyncLinkParameters(MalNode, CustomLinkType.ConnectorBus);
        }

        [ExcludeFromCodeCoverage]
        public void OnImportFinishing(object sender, ImportFinishingEventArgs args)
        {
            // The import flag is cleared before the result check, so it is also reset when the
            // import fails.
            var malSystem = GetSystem();
            if (malSystem != null)
            {
                malSystem.ImportInProgress = false;
            }
            if (!args.Result)
            {
                return;
            }

            // Reached only for successful imports. Signal names are synchronised against the
            // channel snapshot taken when the import started.
            FormulaOwner.SynchronizeSignalNamesOnConfiguationChange(MalNode.MalSystem, ChannelsOnImportStarting);
            SynchronizeGetIdStringOfXcpProtocolNodes(XcpUpdateGetId);
            CreateUpdateExternalFiles(args.DescriptionFile);

            // Only the first child implementing IMalEcuConfiguration is searched for ECUs.
            var ecuNode = MalNode.ChildMalNodeList.Find(x => x is IMalEcuConfiguration);
            if (ecuNode != null)
            {
                foreach (var ecu in ecuNode.ChildExtensionList.OfType<Ecu>())
                {
                    ecu.RestoreSourcePath();
                }
            }

            if (malSystem != null)
            {
                malSystem.ValidateInvalidFormulas("");
            }

            SignalNamespace.InitializeSignalsAfterImport(MalNode, args.DescriptionFile);
        }

        public override bool CanExport()
        {
            // A bus under an inactive satellite interface is never exported.
            if (MalNode.ParentExtension is SatelliteInterfaceBase && !MalNode.ParentMalNode.Active)
            {
                return false;
            }
            return base.CanExport();
        }

        public static void DoExportCanLinFlexray(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // A null or empty list writes nothing, not even empty tags.
            if (nodes == null || nodes.Count == 0)
                return;

            // Nodes are matched by exact TypeName, and the casts below rely on the extension
            // matching that name. Inside the tag, output order is CAN, CAN FD, virtual CAN, then
            // CAN FD PLP, whatever the input order.
            var cans = nodes.Where(x => x.TypeName == "ConnectorCan").ToList();
            var cansfd = nodes.Where(x => x.TypeName == "ConnectorCanFd").ToList();
            var virtualCans = nodes.Where(x => x.TypeName == "ConnectorCanVirtual").ToList();
            var cansplp = nodes.Where(x => x.TypeName == "ConnectorCanFdPlp").ToList();
            // The group tag is written only when at least one matching node exists. The same holds
            // for lin and flexray.
            if (cans.Count > 0 || cansfd.Count > 0 || virtualCans.Count > 0 || cansplp.Count > 0)
            {
                iw.WriteOpenTag("can");
                foreach (var childNode in cans)
                {
                    ((ConnectorCan)childNode.Extension).DoExport(iw);
                }
                foreach (var childNode in cansfd)
                {
                    ((ConnectorCanFd)childNode.Extension).DoExport(iw);
                }
                foreach (var childNode in virtualCans)
                {
                    ((ConnectorCanVirtual)childNode.Extension).DoExport(iw);
                }
                foreach (var childNode in cansplp)
                {
                    ((ConnectorCanFdPlp)childNode.Extension).DoExport(iw);
                }
                iw.WriteCloseTag("can");
            }

            var lins = nodes.Where(x => x.TypeName == "ConnectorLin").ToList();
            var linsplp = nodes.Where(x => x.TypeName == "ConnectorLinPlp").ToList();
            if (lins.Count > 0 || linsplp.Count > 0)
            {
                iw.WriteOpenTag("lin");
                foreach (var childNode in lins)
                {
                    ((ConnectorLin)childNode.Extension).DoExport(iw);
                }
                foreach (var childNode in linsplp)
                {
                    ((ConnectorLinPlp)childNode.Extension).DoExport(iw);
                }
                iw.WriteCloseTag("lin");
            }

            var flexrays = nodes.Where(x => x.TypeName == "ConnectorFlexRay").ToList();
            var flexraysplp = nodes.Where(x => x.TypeName == "ConnectorFlexRayPlp").ToList();
            if (flexrays.Count > 0 || flexraysplp.Count > 0)
            {
                iw.WriteOpenTag("flexray");
                foreach (var childNode in flexrays)
                {
                    ((ConnectorFlexRay)childNode.Extension).DoExport(iw);
                }
                foreach (var childNode in flexraysplp)
                {
                    ((ConnectorFlexRayPlp)childNode.Extension).DoExport(iw);
                }
                iw.WriteCloseTag("flexray");
            }
        }
    }
}
