/*
 * Exports a CCP station as one "station" block: the protocol node's settings, its bus reference,
 * its DAQ lists, seed and key, version check and compute methods. DoExportStations wraps every
 * exportable station in a node list inside a single "ccp" block and calls DoExport for each.
 * PatchAfterLoad moves an older single second-tester flag onto the two second-master-detection
 * parameters and then sets PatchingDone. DoExport clears the compute-method manager and refills it
 * from the active channels, and CcpChannel also updates the same manager per signal.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System;
using System.Collections.Generic;
using System.Linq;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
	public class EcuProtocolCcp : TriggerConfigForEcuProtocol, ILicensedFeature, ISignalEngineStation, ITriggerConfiguration, IPatchAfterLoad
	{
		/// <summary>
		/// Passes the parameter names for trigger mode, start and stop to the trigger base class,
		/// with the trigger marked selectable.
		/// </summary>
		public EcuProtocolCcp() : base("triggerMode", "start", "stop", TriggerSelectionOptions.Selectable)
		{
		}

		public string LicenceIdentifier
		{
			get
			{
				// Using seed and key appends a second identifier, giving "SE_CCP,SE_SKB".
				string text = "SE_CCP";
				if (((IMalProtcolCcp)this.MalNode).UseSeedAndKey)
				{
					text += ",SE_SKB";
				}
				return text;
			}
		}

		public string StationName
		{
			get
			{
				return this.MalNode.ParentMalNode.Name;
			}
		}

		public IMalNode StationNode
		{
			get
			{
				return this.MalNode.ParentMalNode;
			}
		}

		public bool SecondMasterDetectionCmd
		{
			get
			{
				// The second argument here is true, while SecondMasterDetectionDaq passes false.
				return (bool)this.MalNode.ReadParameterValue("SecondMasterDetectionCmd", true);
			}
		}

		public bool SecondMasterDetectionDaq
		{
			get
			{
				return (bool)this.MalNode.ReadParameterValue("SecondMasterDetectionDaq", false);
			}
		}

		public bool IsEpkCheckEnabled
		{
			get
			{
				return ((IMalProtcolCcp)this.MalNode).UseEpk;
			}
		}

		public bool IsSkbCheckEnabled
		{
			get
			{
				return ((IMalProtcolCcp)this.MalNode).UseSeedAndKey;
			}
		}

		public bool PatchingDone
		{
			get;
			private set;
		}

		private bool IdentificationSecondTesterPatchNeeded(int major, int minor, int revision)
		{
			// A patch is needed only when the stored version is below the listed thresholds and
			// the old parameter exists. For example, 19.10.6, 20.10.1 and any 21.x skip the patch,
			// while 19.10.5 or 20.9.9 apply it.
			return !((major == 19 && minor >= 10 && revision > 5) || (major == 20 && minor >= 10 && revision >= 1) || major >= 21) && this.MalNode.HasParameterValue("IdentificationSecondTester");
		}

		private void PatchIdentificationSecondTester()
		{
			// The old value is read before it is removed below, and both new parameters receive
			// that same value.
			if ((bool)this.MalNode.ReadParameterValue("IdentificationSecondTester", false))
			{
				this.MalNode.SetParameter("SecondMasterDetectionCmd", true);
				this.MalNode.SetParameter("SecondMasterDetectionDaq", true);
			}
			else
			{
				this.MalNode.SetParameter("SecondMasterDetectionCmd", false);
				this.MalNode.SetParameter("SecondMasterDetectionDaq", false);
			}
			this.MalNode.RemoveParameterValue("IdentificationSecondTester");
		}

		public void PatchAfterLoad(int major, int minor, int revision)
		{
			if (this.IdentificationSecondTesterPatchNeeded(major, minor, revision))
			{
				this.PatchIdentificationSecondTester();
			}
			// Set whether or not a patch was applied.
			this.PatchingDone = true;
		}

		public string GetDatalogAddressExtensionTypeName()
		{
			switch (((IMalProtcolCcp)this.MalNode).AddrExtensionType)
			{
			case AddressExtensionType.FIXED_DAQ:
				return "fixed_daq";
			case AddressExtensionType.FIXED_ODT:
				return "fixed_odt";
			default:
				// Any other type adds an exclamation status to the node and returns an empty
				// string, which DoExport still writes as address_extension.
				this.MalNode.AddStatusExclamation(Resources.ErrorNotSupportedAddressExtensionType);
				return string.Empty;
			}
		}

		public override string DoExport(DatalogConfigurationWriter iw)
		{
			if (!this.CanExport())
			{
				return string.Empty;
			}
			// The station must sit under a node whose extension is ConnectorCan, because that
			// ancestor supplies the bus alias or channel number further down.
			IMalNode ancestorWithExtensionType = this.GetAncestorWithExtensionType(typeof(ConnectorCan));
			if (ancestorWithExtensionType == null)
			{
				return string.Empty;
			}
			IMalProtcolCcp malProtcolCcp = this.MalNode as IMalProtcolCcp;
			if (malProtcolCcp == null)
			{
				return string.Empty;
			}
			this.MalNode.SetCurrentOperation(Resources.CurrentOperationExportingCcp);
			iw.WriteOpenTag("station");
			iw.WriteParameter("name", this.MalNode.ParentMalNode.Name, DatalogParameterType.String);
			this.DoExportTriggerConfig(iw);
			iw.WriteParameter("stationaddress", malProtcolCcp.StationID, DatalogParameterType.CanId);
			iw.WriteParameter("cro", malProtcolCcp.CRO, DatalogParameterType.CanId);
			iw.WriteParameter("dto", malProtcolCcp.DTO, DatalogParameterType.CanId);
			// Writes 1 when bit 31 of the identifier is set, otherwise 0.
			iw.WriteParameter("cro_extid", (malProtcolCcp.CRO & 2147483648U) == 2147483648U ? 1 : 0, DatalogParameterType.Integer);
			iw.WriteParameter("dto_extid", (malProtcolCcp.DTO & 2147483648U) == 2147483648U ? 1 : 0, DatalogParameterType.Integer);
			iw.WriteParameter("byteorder", this.GetDatalogByteOrderName(malProtcolCcp.ByteOrder), DatalogParameterType.StringWithoutInvComma);
			// A requested start sync is kept only if optional commands are enabled and their list
			// contains 8. Otherwise false is written and an information status is added.
			bool flag = (bool)this.MalNode.ReadParameterValue("daqlistsstartsync", false);
			if (flag)
			{
				List<byte> list = malProtcolCcp.OptionalCmdList.ToList<byte>();
				if (!malProtcolCcp.UseOptionalCmds || !list.Contains(8))
				{
					flag = false;
					this.MalNode.AddStatusInformation(Resources.InformationDaqListStartSyncNotSupported);
				}
			}
			iw.WriteParameter("daqlistsstartsync", flag, DatalogParameterType.Bool);
			if (malProtcolCcp.UseOptionalCmds)
			{
				foreach (byte b in malProtcolCcp.OptionalCmdList)
				{
					iw.WriteParameter("supported_optional_command", b, DatalogParameterType.IntegerHex);
				}
			}
			iw.WriteParameter("address_extension", this.GetDatalogAddressExtensionTypeName(), DatalogParameterType.StringWithoutInvComma);
			iw.WriteParameter("bytes_only", ((IMalProtcolCcp)this.MalNode).BytesOnly, DatalogParameterType.Bool);
			iw.WriteParameter("second_master_detection_master_com", this.SecondMasterDetectionCmd, DatalogParameterType.Bool);
			iw.WriteParameter("second_master_detection_daq_running", this.SecondMasterDetectionDaq, DatalogParameterType.Bool);
			iw.WriteOpenTag("bus");
			iw.WriteLine("bustype=can");
			// The system setting decides whether the connector is referenced by its name or by its
			// channel number.
			if (this.GetSystem().ReferenceViaAlias)
			{
				iw.WriteParameter("chalias", ancestorWithExtensionType.Name, DatalogParameterType.String);
			}
			else
			{
				iw.WriteParameter("chnum", ((Connector)ancestorWithExtensionType.Extension).ChannelNumber, DatalogParameterType.Ushort);
			}
			iw.WriteCloseTag("bus");
			foreach (IMalNode malNode in this.MalNode.ChildMalNodeList)
			{
				EcuDaqListCcp ecuDaqListCcp = malNode.Extension as EcuDaqListCcp;
				// Display-only DAQ lists are skipped here, because their signals write their own
				// update rate and trigger block in CcpChannel.
				if (ecuDaqListCcp != null && ((IMalDaqListCcp)malNode).DaqType != DaqListType.DISPLAY_ONLY)
				{
					ecuDaqListCcp.DoExport(iw);
				}
			}
			this.ExportSeedAndKey(iw, malProtcolCcp.UseSeedAndKey, ((IMalNode)malProtcolCcp).CustomDirectory, malProtcolCcp.SeedAndKeyFilename);
			this.DoExportVersionCheck(iw, malProtcolCcp.UseEpk);
			List<IMalChannel> activeChannelList = this.MalNode.GetActiveChannelList();
			// Clearing first drops methods from earlier exports, so the exported set covers only
			// the channels that are active now.
			this.ComputeMethodsManager.ClearAllMethods();
			this.ComputeMethodsManager.Update(activeChannelList);
			this.ComputeMethodsManager.DoExport(iw);
			iw.WriteCloseTag("station");
			return string.Empty;
		}

		public static void DoExportStations(DatalogConfigurationWriter iw, List<IMalNode> nodes)
		{
			// Filtering first lets the "ccp" tag be left out when no station can export. DoExport
			// repeats the CanExport check itself.
			List<IMalNode> list = (from x in nodes
			where x.Extension is EcuProtocolCcp && ((EcuProtocolCcp)x.Extension).CanExport()
			select x).ToList<IMalNode>();
			if (list.Count <= 0)
			{
				return;
			}
			iw.WriteOpenTag("ccp");
			foreach (IMalNode malNode in list)
			{
				((EcuProtocolCcp)malNode.Extension).DoExport(iw);
			}
			iw.WriteCloseTag("ccp");
		}
	}
}
