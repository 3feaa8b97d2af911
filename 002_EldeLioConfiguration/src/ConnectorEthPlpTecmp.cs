/*
 * Writes one Ethernet channel of a device into the datalog configuration as an ethernetch element,
 * with its number, alias, and optional passive bus-spec id and link-up/link-down event id
 * parameters. DoExport runs only when CanExport passes. That requires an active channel and a
 * parent LoggerObject that can itself export, before the base check applies. Each property reads
 * the MalNode again on every access, so the export reflects the node's parameters at the moment it
 * runs.
 */
using System;

using CALVETIX;
using CALVETIX.Shared.Model;
using CALVETIX.Visual.Dialogs;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Base.ErrorHandling;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class ConnectorEthPlpTecmp : ConnectorEth, ILicensedFeature
    {
        public bool PassiveBusSpecIdActivated
        {
            get
            {
                // Read with false passed to ReadParameterValue as the fallback value; the result
                // is unboxed, so the stored value must be a bool.
                return (bool)MalNode.ReadParameterValue("passiveBusSpecIdActivated", false);
            }
        }
        public uint PassiveBusSpecId
        {
            get
            {
                return (uint)MalNode.ReadParameterValue("passive_tecmp_plp_busspecid", 0);
            }
        }

        public bool TecmpPlpLinkUpEventIdActive
        {
            get
            {
                // The && short-circuits: for any node type name other than exactly ConnectorEthPlp
                // this yields false without reading tecmpPlpLinkupEventIdActive.
                return this.MalNode.TypeName == "ConnectorEthPlp" && (bool)MalNode.GetParameter("tecmpPlpLinkupEventIdActive");
            }
        }

        public bool TecmpPlpLinkDownEventIdActive
        {
            get
            {
                return this.MalNode.TypeName == "ConnectorEthPlp" && (bool)MalNode.GetParameter("tecmpPlpLinkdownEventIdActive");
            }
        }

        #region ILicensedFeature implementation
        public string LicenceIdentifier
        {
            get
            {
                return PlpTecmpDevice.LicencesForChannel(MalNode);
            }
        }
        #endregion

        public override bool ValidateAddComponent(string typeName)
        {
            if (typeName == "InternalBusStatistic")
            {
                // Only InternalBusStatistic is vetoed, and only under these two parent types;
                // every other type name or parent is allowed.
                if (MalNode.ParentMalNode.TypeName == "PlpDeviceTechnicaCm1000High12" || MalNode.ParentMalNode.TypeName == "PlpDeviceTechnicaCm100High12")
                {
                    return false;
                }
            }
            return true;
        }

        public override void InitAfterUserCreate()
        {
            this.AutoAssignChannelNumberAndName();
            base.InitAfterUserCreate();
        }

        public override bool CanExport()
        {
            if (this.IsInactive())
            {
                return false;
            }

            // The parent's Extension is cast to LoggerObject, so a parent with another extension
            // type throws InvalidCastException here rather than returning false.
            if (!((LoggerObject)this.MalNode.ParentMalNode.Extension).CanExport())
            {
                return false;
            }

            return base.CanExport();
        }

        private void DoExportPlpTecmpData(DatalogConfigurationWriter iw)
        {
            if (TecmpPlpLinkUpEventIdActive)
            {
                iw.WriteParameter("tecmp_plp_linkup_eventid", MalNode, DatalogParameterType.Uint);
            }
            if (TecmpPlpLinkDownEventIdActive)
            {
                iw.WriteParameter("tecmp_plp_linkdown_eventid", MalNode, DatalogParameterType.Uint);
            }
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!this.CanExport())
            {
                return string.Empty;
            }

            MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingEthernet);

            // The returned string is empty in every path; all output goes through iw, in the order
            // number, alias, passive id, then event ids.
            iw.WriteOpenTag("ethernetch");

            iw.WriteParameter("num", MalNode, DatalogParameterType.Integer);

            iw.WriteParameter("alias", this.MalNode.Name, DatalogParameterType.String);

            if (PassiveBusSpecIdActivated)
            {
                iw.WriteParameter("passive_tecmp_plp_busspecid", PassiveBusSpecId, DatalogParameterType.Uint);
            }

            this.DoExportPlpTecmpData(iw);

            iw.WriteCloseTag("ethernetch");

            return string.Empty;
        }
    }
}
