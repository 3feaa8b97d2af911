namespace EldeLio
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using Properties = EldeLio.Configuration.Properties;

    /// <summary>Class of the Ethernet connector.</summary>
    public class ConnectorEth : ConnectorBusCore, IEthernetNetworkProvider, IEthernetDevice, IPatchAfterLoad
    {
        public bool PatchingDone { get; private set; } = false;

        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            ConnectorEthLinkManager.AddConnectorLink(MalNode);
        }

        public override void CleanupBeforeUserDelete()
        {
            base.CleanupBeforeUserDelete();
            ConnectorEthLinkManager.RemoveConnectorLink(MalNode);
        }

        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // IPEmotion earlier than 21 does not have the PLP active flag for Ethernet connectors, so we have to decide
            // it. The online list of addresses may contain several PLP addresses ones if there are several EthPLP
            // ECUs in the setup, so we restrict ourselves to the first of the giving addresses.
            if (major < 21 && !PlpActive)
            {
                List<IpV4AddressNetMask> plpAddresses = AddressNetmaskList.Where(x => PlpDevice.ReasonableIpAddresses.Contains(x)).ToList();
                if (plpAddresses.Count > 0 )
                {
                    PlpActive = true;
                    // Only the first matching address becomes the PLP address.
                    PlpIpAddress = plpAddresses[0].IpAddress;
                }
            }

            // Set even when nothing needed patching.
            PatchingDone = true;
        }

        /// <summary>Provide whether DHCP is activated for this device or not.</summary>
        public bool? Dhcp
        {
            get { return UseDhcpClient; }
        }

        /// <summary>Provide the main IP address of this device.</summary>
        public uint Address
        {
            get { return IpAddress; }
        }

        /// <summary>Provide additional network addresses of this device.</summary>
        public uint[] AddressList
        {
            get
            {
                var list = new List<uint>() { Address };
                // Alternate slots are numbered 1 to 5. A slot is used only if its parameter exists
                // and is active. The main address always comes first, even when zero.
                for (int i = 1; i <= 5; ++i)
                {
                    if (MalNode.HasParameterValue("altIpActive" + i) && (bool)MalNode.GetParameter("altIpActive" + i))
                    {
                        list.Add((uint)MalNode.GetParameter("altIpAddr" + i));
                    }
                }

                return list.ToArray();
            }
        }

        /// <summary>Provide the main netmask of this device.</summary>
        public uint Netmask
        {
            get { return (uint)MalNode.ReadParameterValue("nm", 0u); }
        }

        /// <summary>Provide the main network of this device.</summary>
        public uint Network
        {
            get { return Address & Netmask; }
        }

        /// <summary>Provide additional networks of this device.</summary>
        public uint[] NetworkList
        {
            get
            {
                var list = new List<uint>() { Network };
                for (int i = 1; i <= 5; ++i)
                {
                    if (MalNode.HasParameterValue("altIpActive" + i) && (bool)MalNode.GetParameter("altIpActive" + i))
                    {
                        // Each alternate network uses its own mask, not the main netmask.
                        list.Add(((uint)MalNode.GetParameter("altIpAddr" + i)) & ((uint)MalNode.GetParameter("altIpMask" + i)));
                    }
                }

                return list.ToArray();
            }
        }

        /// <summary>Provide a common list of IP address and network mask.</summary>
        public IpV4AddressNetMask[] AddressNetmaskList
        {
            get
            {
                var ip = new IpV4AddressNetMask(Address, Netmask);
                var list = new List<IpV4AddressNetMask>() { ip };
                for (int i = 1; i <= 5; ++i)
                {
                    if (MalNode.HasParameterValue("altIpActive" + i) && (bool)MalNode.GetParameter("altIpActive" + i))
                    {
                        list.Add(new IpV4AddressNetMask((uint)MalNode.GetParameter("altIpAddr" + i), (uint)MalNode.GetParameter("altIpMask" + i)));
                    }
                }

                return list.ToArray();
            }
        }

        /// <summary>Provide whether DHCP is activated.</summary>
        public bool CheckDhcp()
        {
            return UseDhcpClient;
        }

        /// <summary>Provide whether network mask is valid.</summary>
        /// <returns>The validition result.</returns>
        public bool CheckNetmask()
        {
            uint netmask = Netmask;
            if (netmask == 0u || netmask == uint.MaxValue)
            {
                return true;
            }

            uint hostMask = ~netmask;
            return ((hostMask + 1u) & hostMask) != 0u;
        }

        /// <summary>Check invalid IPs.</summary>
        /// <param name="ip">IP value.</param>
        /// <returns>The validation result.</returns>
        public bool CheckInvalidIpAddresses(uint ip)
        {
            // With DHCP or an unusable netmask, none of the address checks report a problem.
            if (CheckDhcp() || CheckNetmask())
            {
                return false;
            }

            return ip == 0u || (ip & ~Netmask) == 0u || (ip & ~Netmask) == ~Netmask;
        }

        /// <summary>Check invalid subnet.</summary>
        /// <param name="ip">IP value.</param>
        /// <returns>The validation result.</returns>
        public bool CheckInvalidSubnet(uint ip)
        {
            if (CheckDhcp() || CheckNetmask())
            {
                return false;
            }

            return Network != (ip & Netmask);
        }

        /// <summary>Check whether the IP is assigned to the IP provider.</summary>
        /// <param name="ip">The IP value.</param>
        /// <returns>The check result.</returns>
        public bool CheckIpAssignedToProvider(uint ip)
        {
            if (CheckDhcp() || CheckNetmask())
            {
                return false;
            }

            return IpAddress == ip;
        }

        /// <summary>Check whether the IP is assigned to an IP receiver.</summary>
        /// <param name="ip">The IP value.</param>
        /// <returns>The check result.</returns>
        public bool CheckIpAssignedToOtherMember(uint ip)
        {
            if (CheckDhcp() || CheckNetmask())
            {
                return false;
            }

            // True only when two or more child members share the address; one member holding it is
            // not reported.
            return GetChildNodesByInterfaceType(typeof(IEthernetDeviceMember)).Select(x => x.Extension as IEthernetDeviceMember).ToList().Count(x => x.Address == ip) > 1;
        }

        /// <summary>Get the bus type name of the connector.</summary>
        /// <returns>Bus type name.</returns>
        public override string GetBusType()
        {
            return "ethernet";
        }

        /// <summary>Get associated template names for sorting.</summary>
        /// <returns>List of template names.</returns>
        [SuppressMessage("NDepend", "ND1003:GoodPracticeInvokeOnceMethodsOverridableMethodInConstructor", Justification = "Was like this in project template")]
        protected override List<string> AssociatedTemplateNamesSort()
        {
            return new List<string>() { "ConnectorEthFront", "ConnectorEthFrontBarros", "ConnectorEthFeature", "ConnectorEthFeatureBarros", "ConnectorEthInternal", "ConnectorEthInternalBarros", "ConnectorEthOpenAbk", "ConnectorEthOpenAbkBarros", "ConnectorEthSfpBarros", "ConnectorEthManual", "ConnectorEthVlan", "ConnectorEthPlp" };
        }

        /// <summary>Gets the IP address of this connector.</summary>
        public virtual uint IpAddress
        {
            get
            {
                return (uint)MalNode.ReadParameterValue("ip", 0u);
            }

            set
            {
                MalNode.SetParameter("ip", value);
            }
        }

        /// <summary>Gets or sets a value indicating whether to use the DHCP client.</summary>
        public bool UseDhcpClient
        {
            get
            {
                return (bool)MalNode.ReadParameterValue("dhcpc", false);
            }

            set
            {
                MalNode.WriteParameterValue("dhcpc", value);
            }
        }

        /// <summary>Gets or sets a value indicating whether PTP is active.</summary>
        public bool PtpActive
        {
            get
            {
                // PTP, PLP and DHCP server settings exist only for Front and Manual connectors.
                // Other types read defaults and their setters ignore the value.
                return (this is ConnectorEthFront || this is ConnectorEthManual) && (bool)MalNode.GetParameter("ptpActive");
            }

            set
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    MalNode.SetParameter("ptpActive", value);
                }
            }
        }

        public enum PtpModes : byte
        {
            master = 0x00,
            slave  = 0x01
        }

        /// <summary>
        /// Gets or sets the ptp mode.
        /// </summary>
        public PtpModes PtpMode
        {
            get
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    return (PtpModes)(byte)MalNode.GetParameter("ptpMode");
                }

                return PtpModes.master;
            }

            set
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    MalNode.SetParameter("ptpMode", (byte)value);
                }
            }
        }

        public enum PtpLayers : byte
        {
            udp      = 0x00,
            ethernet = 0x01
        }

        /// <summary>
        /// Gets or sets the ptp layer.
        /// </summary>
        public PtpLayers PtpLayer
        {
            get
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    return (PtpLayers)(byte)MalNode.GetParameter("ptpLayer");
                }

                return PtpLayers.udp;
            }

            set
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    MalNode.SetParameter("ptpLayer", (byte)value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the ptp domain.
        /// </summary>
        public byte PtpDomain
        {
            get
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    return (byte)MalNode.GetParameter("ptpDomain");
                }

                return 0;
            }

            set
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    MalNode.SetParameter("ptpDomain", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the ptp announce interval.
        /// </summary>
        public int PtpAnnounceInterval
        {
            get
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    return GetPtpIntervalParamValue((double)MalNode.GetParameter("ptpAnnounceInterval"));
                }

                return 0;
            }

            set
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    MalNode.SetParameter("ptpAnnounceInterval", GetPtpIntervalTimeValue(value));
                }
            }
        }

        /// <summary>
        /// Gets or sets the ptp sync interval.
        /// </summary>
        public int PtpSyncInterval
        {
            get
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    return GetPtpIntervalParamValue((double)MalNode.GetParameter("ptpSyncInterval"));
                }

                return 0;
            }

            set
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    MalNode.SetParameter("ptpSyncInterval", GetPtpIntervalTimeValue(value));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use the ptpd tool even when the datamanager can handle ptp
        /// server.
        /// </summary>
        public bool ForceUsePtpd
        {
            get
            {
                return (this is ConnectorEthFront || this is ConnectorEthManual) && (bool)MalNode.GetParameter("forceUsePtpd");
            }

            set
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    MalNode.SetParameter("forceUsePtpd", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use a NIC supporting HW timestamps.
        /// </summary>
        public bool EnableHardwareTimestamp
        {
            get
            {
                return (this is ConnectorEthFront || this is ConnectorEthManual) && (bool)MalNode.GetParameter("ptpEnableHardwareTimestamp");
            }

            set
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    MalNode.SetParameter("ptpEnableHardwareTimestamp", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to flag that this acts as a DHCP server.
        /// </summary>
        public bool DhcpServerEnabled
        {
            get
            {
                return (this is ConnectorEthFront || this is ConnectorEthManual) && (bool)MalNode.GetParameter("dhcpSrvEnabled");
            }

            set
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    MalNode.SetParameter("dhcpSrvEnabled", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the DHCP Range min value.
        /// </summary>
        public uint DhcpServerRangeMin
        {
            get
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    return (uint)MalNode.GetParameter("range_min");
                }

                return 0;
            }

            set
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    MalNode.WriteParameterValue("range_min", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the DHCP Range max value.
        /// </summary>
        public uint DhcpServerRangeMax
        {
            get
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    return (uint)MalNode.GetParameter("range_max");
                }

                return 0;
            }

            set
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    MalNode.WriteParameterValue("range_max", value);
                }
            }
        }

        public static int GetPtpIntervalParamValue(double timeDoubleValueWithUnit)
        {
            // Converts an interval in seconds to a negated base-2 logarithm. The cast truncates
            // toward zero before negation. Example: 0.125 s gives 3, 1 s gives 0, 2 s gives -1,
            // 0.3 s gives 1.
            return (int)Math.Log(timeDoubleValueWithUnit, 2) * -1;
        }

        public static double GetPtpIntervalTimeValue(int paramValue)
        {
            // Inverse of the above: 3 gives 2^-3 = 0.125 s.
            return Math.Pow(2, -paramValue) ;
        }

        /// <summary>Constant for the plp netmask value.</summary>
        public const uint PlpNetmask = 0xffffff00;

        /// <summary>Gets a value indicating whether the Plp is active.</summary>
        public bool PlpActive
        {
            get
            {
                return (this is ConnectorEthFront || this is ConnectorEthManual) && (bool)MalNode.GetParameter("plpActive");
            }

            set
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    MalNode.SetParameter("plpActive", value);
                }
            }
        }

        /// <summary>Gets a value indicating whether TECMP is active.</summary>
        public bool TecmpActive => (this is ConnectorEthFront || this is ConnectorEthManual) && (bool)MalNode.ReadParameterValue("tecmpActive", false);

        /// <summary>Gets a value indicating whether the PLP devices on this interface are only listened to.</summary>
        public bool PassivePlp => (bool)MalNode.ReadParameterValue("passivePlp", false);

        /// <summary>Gets a value indicating whether the TECMP devices on this interface are only listened to.</summary>
        public bool PassiveTecmp => (bool)MalNode.ReadParameterValue("passiveTecmp", false);

        /// <summary>Gets the IP address under which PLP and TECMP devices are reached (the PLP address).</summary>
        public uint PlpTecmpIpAddress => PlpIpAddress;

        /// <summary>Gets the plp IP address.</summary>
        public uint PlpIpAddress
        {
            get
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    return (uint)MalNode.GetParameter("plpIpAddress");
                }

                return 0;
            }

            set
            {
                if (this is ConnectorEthFront || this is ConnectorEthManual)
                {
                    MalNode.WriteParameterValue("plpIpAddress", value);
                }
            }
        }

        /// <summary>
        /// Handle automatic node creation for EthEcu.
        /// </summary>
        public void ManageEcuConfigNodes()
        {
            IMalNode ecuConfigNode = MalNode.ChildMalNodeList.Find(x => x.TypeName == "EthPlpEcuConfiguration" || x.TypeName == "EthEcuConfiguration");

            if (ecuConfigNode != null)
            {
                foreach (var xcpEthernetEcu in ecuConfigNode.ChildExtensionList.OfType<Ecu>())
                {
                    // Source paths are restored before the protocols are read.
                    xcpEthernetEcu.RestoreSourcePath();
                }

                var ethernetXcpProtocols = ecuConfigNode.ChildMalNodeList.Where(x => x.TypeName == "EthPlpEcu" || x.TypeName == "EthEcu").SelectMany(ecu => ecu.ChildMalNodeList).Where(x => x.TypeName == "EthProtocolXcpUdp").ToList();

                if (ethernetXcpProtocols.Count == 0)
                {
                    return;
                }

                // When several XCP protocols exist across the ECUs, the last one found is used.
                var ethernetXcpProtocol = ethernetXcpProtocols.Last() as IMalProtocolXcpEthernet;

                if (ethernetXcpProtocol == null)
                {
                    return;
                }

                // The connector takes the XCP source address when it uses DHCP or has no address
                // yet.
                if (UseDhcpClient || IpAddress == 0)
                {
                    if (IpAddress != ethernetXcpProtocol.SourceIpAddress)
                    {
                        IpAddress = ethernetXcpProtocol.SourceIpAddress;
                        MalNode.AddStatusInformation(Properties.Resources.InformationEthConnectorIpUpdated);
                    }
                }

                // DHCP is switched off even when the address was already equal.
                if (UseDhcpClient)
                {
                    UseDhcpClient = false;
                    MalNode.AddStatusInformation(Properties.Resources.InformationEthConnectorDhcpDeactivated);
                }
            }
        }

        /// <summary>Process "OnImportFinish" event.</summary>
        /// <param name="sender">Data sender.</param>
        /// <param name="args">Event arguments.</param>
        [ExcludeFromCodeCoverage]
        public void OnImportFinishing(object sender, ImportFinishingEventArgs args)
        {
            // The import flag is cleared before the result check, so a failed import also clears
            // it.
            Logger logger = GetSystem();
            if (logger != null)
            {
                logger.ImportInProgress = false;
            }

            if (!args.Result)
            {
                return;
            }

            // Runs only for a successful import; signal mapping is initialised last.
            SynchronizeGetIdStringOfXcpProtocolNodes(XcpUpdateGetId);
            CreateUpdateExternalFiles(args.DescriptionFile);

            ManageEcuConfigNodes();

            if (logger != null)
            {
                logger.ValidateInvalidFormulas(string.Empty);
            }

            // Initialize signal mapping at end.
            SignalNamespace.InitializeSignalsAfterImport(MalNode, args.DescriptionFile);
        }

        /// <summary>Get a List of all ConnectorEth Mal nodes in the current MalSystem.</summary>
        /// <param name="malSystem">Mal system that is searched for ethernet connector Mal nodes.</param>
        /// <returns>A List which contains all ConnectorEth Mal nodes of the current MalSystem.</returns>
        public static List<IMalNode> GetAllConnectorEthNodesOfSystem(IMalSystem malSystem)
        {
            // A null system yields an empty list.
            if (malSystem == null)
            {
                return new List<IMalNode>();
            }

            return Connector.GetAllConnectorNodesOfSystem(malSystem).Where(x => x.Extension is ConnectorEth).ToList();
        }

        /// <summary>Get a List of all IEthernetDevice Mal nodes in the current MalSystem.</summary>
        /// <param name="malSystem">Mal system that is searched for ethernet connector Mal nodes.</param>
        /// <returns>A List which contains all IEthernetDevice Mal nodes of the current MalSystem.</returns>
        public static List<IMalNode> GetAllIEthernetDeviceNodesOfSystem(IMalSystem malSystem)
        {
            if (malSystem == null)
            {
                return new List<IMalNode>();
            }

            List<IMalNode> ethernetNodes = GetAllConnectorEthNodesOfSystem(malSystem);

            var videoboxGroup = malSystem.GetFirstChildOfType("VideoboxGroup", false);
            if (videoboxGroup != null)
            {
                // Videoboxes are appended after all Ethernet connectors.
                ethernetNodes.AddRange(videoboxGroup.ChildMalNodeList.Where(x => x.Extension is Videobox));
            }

            return ethernetNodes;
        }

        /// <summary>Propagation of notification of name change.</summary>
        /// <param name="newName">New name</param>
        public void NotificationPropertyName(string newName)
        {
            CustomLinkManager.RenameLinks(MalNode, CustomLinkType.ConnectorBus);
            CustomLinkManager.RenameLinks(MalNode, CustomLinkType.ConnectorEth);
            InternalBusStatistic.RenameConnector(MalNode);
            Mails.RenameConnector(MalNode);
        }

        /// <summary>Propagation of notification of activation change.</summary>
        /// <param name="newValue">The new value of Active.</param>
        public void NotificationPropertyActive(bool newValue)
        {
            CustomLinkManager.ActivateLinks(MalNode, CustomLinkType.ConnectorEth, newValue);
        }

        /// <summary>Process "NumChanged" event.</summary>
        /// <param name="newNum">New num.</param>
        public override void NotificationParameterNum(ushort newNum)
        {
            // The links reread their parameters from the node; newNum itself is not passed on.
            CustomLinkManager.SyncLinkParameters(MalNode, CustomLinkType.ConnectorEth);
        }

        /// <summary>Force to uncheck eventually other MalNode.</summary>
        /// <param name="newValue">The new LAN transfer value.</param>
        public void NotificationParameterLanTransfer(bool newValue)
        {
            if (!newValue)
            {
                return;
            }

            foreach (var mn in GetAllConnectorEthNodesOfSystem(MalNode.MalSystem))
            {
                // Only one Ethernet connector in the system may have LAN transfer. Enabling it
                // here clears it on all others.
                if (mn.Extension != this && (bool)mn.GetParameter("lan_transfer"))
                {
                    mn.WriteParameterValue("lan_transfer", false);
                }
            }
        }

        /// <summary>Process "DhcpClientChanged" event.</summary>
        /// <param name="newValue">The new value of the DHCP client flag.</param>
        public void NotificationParameterDhcpClient(bool newValue)
        {
            // Let's excluded DHCP clients and DHCP server from happening at the same time.
            if (newValue)
            {
                DhcpServerEnabled = false;
            }
        }

        /// <summary>Process "DhcpServerChanged" event.</summary>
        /// <param name="newValue">The new value of the DHCP server flag.</param>
        public void NotificationParameterDhcpServer(bool newValue)
        {
            if (newValue)
            {
                // Let's try to set a reasonable default range for the DHCP server.
                // If the Ethernet module address is in the upper part of the subnet, let's offer the rest of the
                // lower part of the subnet as default range, and the other way around, if the Ethernet address is in
                // the lower part. Just to make a suggestion so that the address range doesn't overlap with the
                // available range of addresses and is valid.
                if (IpAddress < ((IpAddress & Netmask) + (~Netmask - 1)))
                {
                    DhcpServerRangeMin = IpAddress + 1;
                    DhcpServerRangeMax = (IpAddress & Netmask) + (~Netmask - 1);
                }
                else
                {
                    DhcpServerRangeMin = (IpAddress & Netmask) + 1;
                    DhcpServerRangeMax = IpAddress - 1;
                }
            }
        }

        /// <summary>Validate the range input.</summary>
        /// <param name="newValue">The new Range value.</param>
        /// <returns>The validation message.</returns>
        public string ValidationParameterRange(uint newValue)
        {
            // A range bound must be in the main address's subnet under the main netmask.
            if ((IpAddress & Netmask) != (newValue & Netmask))
            {
                return Properties.Resources.ValidationErrorRangeNotInSubnet;
            }

            return string.Empty;
        }

        /// <summary>Validate the activation of DHCP client.</summary>
        /// <param name="newValue">The new DHCP Client flag value.</param>
        /// <returns>The validation message.</returns>
        public string ValidationParameterDhcpc(bool newValue)
        {
            // PLP and DHCP client exclude each other; ValidationParameterPlpActive checks the
            // other direction.
            if (newValue && PlpActive)
            {
                return Properties.Resources.ConnectorEthNotBothPlpDhcp;
            }

            return string.Empty;
        }

        /// <summary>Validate the activation of PLP.</summary>
        /// <param name="newValue">The new PLP flag value.</param>
        /// <returns>The validation message.</returns>
        public string ValidationParameterPlpActive(bool newValue)
        {
            if (newValue && UseDhcpClient)
            {
                return Properties.Resources.ConnectorEthNotBothPlpDhcp;
            }

            return string.Empty;
        }

        /// <summary>Provide whether minimum range cannot be higher than maximum range.</summary>
        /// <param name="newValue">The new value.</param>
        public void NotificationParameterRangeMin(uint newValue)
        {
            // Raising the minimum to or past the maximum moves the maximum up to the same value.
            if (newValue >= DhcpServerRangeMax)
            {
                DhcpServerRangeMax = newValue;
                MalNode.AddStatusInformation(Properties.Resources.InformationEthMaxRangeAdapted);
            }
        }

        /// <summary>Provide whether maximum range cannot be lower than minimum range.</summary>
        /// <param name="newValue">The new value.</param>
        public void NotificationParameterRangeMax(uint newValue)
        {
            // Lowering the maximum to or below the minimum moves the minimum down to the same
            // value.
            if (newValue <= DhcpServerRangeMin)
            {
                DhcpServerRangeMin = newValue;
                MalNode.AddStatusInformation(Properties.Resources.InformationEthMinRangeAdapted);
            }
        }

        /// <summary>Validate if given type can be added as a child.</summary>
        /// <param name="typeName">The type name.</param>
        /// <returns>True, if given type can be added.</returns>
        public virtual bool ValidateAddComponent(string typeName)
        {
            return true;
        }

        /// <summary>Check the IP and subnetmask and return whether there is a misconfiguration.</summary>
        /// <returns>The new configuration state.</returns>
        public ConfigurationState CheckIpAndSubnetMask()
        {
            ConfigurationState configurationState = ConfigurationState.Ok;

            // These connector types skip all address checks; their export also writes no
            // addresses.
            if (this is ConnectorEthInternal || this is ConnectorEthFeature || this is ConnectorEthOpenAbk)
            {
                return configurationState;
            }

            bool errorIpSubnetZero = false;
            bool errorSubnetConflict = false;
            bool errorIpSubnetBroadcast = false;
            string errorMessage = Properties.Resources.IpAddressAndSubnetMustBeProperlySet;

            // With the DHCP client on, no address or conflict checks are done.
            if (!UseDhcpClient)
            {
                // Primary network address check
                CheckNetworkSettings(Address, Netmask, ref errorIpSubnetZero, ref errorIpSubnetBroadcast);

                // Alternative network addresses check
                for (int i = 1; i <= 5; ++i)
                {
                    if ((bool)MalNode.GetParameter("altIpActive" + i))
                    {
                        CheckNetworkSettings((uint)MalNode.GetParameter("altIpAddr" + i), (uint)MalNode.GetParameter("altIpMask" + i), ref errorIpSubnetZero, ref errorIpSubnetBroadcast);
                    }
                }

                // Check for self address conflict
                HashSet<uint> hash = new HashSet<uint>();
                // HashSet.Add returns false for a repeat, so any duplicate among the own addresses
                // sets the conflict flag.
                errorSubnetConflict = !AddressList.All(hash.Add);

                // Check for address/subnet conflicts with other ethernet nodes
                foreach (IMalNode node in GetAllIEthernetDeviceNodesOfSystem(MalNode.MalSystem))
                {
                    IEthernetDevice ethernetDevice = node.Extension as IEthernetDevice;
                    if (ethernetDevice != null && ethernetDevice != this && node.Active)
                    {
                        // Peers on DHCP are skipped; a peer whose Dhcp is null counts as fixed.
                        if (ethernetDevice.Dhcp != null && (bool)ethernetDevice.Dhcp)
                        {
                            continue;
                        }

                        // Networks that contain all bits of PlpDevice.Network are not treated as
                        // conflicts. Any other network shared with an active peer is a conflict.
                        if (NetworkList.Any(o => (o & PlpDevice.Network) != PlpDevice.Network && ethernetDevice.NetworkList.Contains(o)))
                        {
                            // The message is changed only for these three peer types. If several
                            // peers conflict, the last one matched decides the text.
                            if (node.Extension is ConnectorEthFeature)
                            {
                                errorMessage = Properties.Resources.SubnetAlreadyReservedByEthFeature;
                            }

                            if (node.Extension is ConnectorEthInternal)
                            {
                                errorMessage = Properties.Resources.SubnetAlreadyReservedByEthInternal;
                            }

                            if (node.Extension is ConnectorEthOpenAbk)
                            {
                                errorMessage = Properties.Resources.SubnetAlreadyReservedByEthOpenAbk;
                            }

                            errorSubnetConflict = true;
                        }
                    }
                }
            }

            // The netmask warning is evaluated even when the DHCP client is on.
            var invalidNetmask = CheckNetmask();
            configurationState |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningInvalidNetmask, Properties.Resources.WarningInvalidNetmask, invalidNetmask);

            // The address warning is shown only for active nodes, and not while the netmask
            // warning is active.
            var warningActive = MalNode.Active && !invalidNetmask && (errorIpSubnetZero || errorSubnetConflict || errorIpSubnetBroadcast);
            configurationState |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningIpAddressAndSubnetMustBeProperlySet, errorMessage, warningActive);

            return configurationState;
        }

        private static void CheckNetworkSettings(uint addr, uint mask, ref bool errorIpSubnetZero, ref bool errorIpSubnetBroadcast)
        {
            // Flags a zero address, a zero mask, a network address or a broadcast address.
            errorIpSubnetZero |= addr == 0 || mask == 0 || (((addr & ~mask) == 0u) || ((addr & ~mask) == ~mask));
            errorIpSubnetBroadcast |= addr == ((addr & mask) + ~mask);
        }

        /// <summary>
        /// Checks the configuration of the DHCP Server.
        /// </summary>
        /// <returns>the new configuration state.</returns>
        public ConfigurationState CheckDhcpServerSettings()
        {
            ConfigurationState configurationState = ConfigurationState.Ok;

            // The server's own address must lie outside the lease range; both bounds are
            // inclusive.
            var warningDhcpAddrInRange = DhcpServerEnabled && IpAddress >= DhcpServerRangeMin && IpAddress <= DhcpServerRangeMax;
            configurationState          |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningEthDhcpAddrInRange, Properties.Resources.WarningEthDhcpAddrInRange, warningDhcpAddrInRange);

            // Both range ends must lie in the subnet of the main address, using the main netmask.
            var warningDhcpMinRangeNotValid = DhcpServerEnabled && ((IpAddress & Netmask) != (DhcpServerRangeMin & Netmask));
            configurationState          |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningEthDhcpMinRangeNotValid, Properties.Resources.WarningEthDhcpMinRangeNotValid, warningDhcpMinRangeNotValid);

            var warningDhcpMaxRangeNotValid = DhcpServerEnabled && ((IpAddress & Netmask) != (DhcpServerRangeMax & Netmask));
            configurationState          |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningEthDhcpMaxRangeNotValid, Properties.Resources.WarningEthDhcpMaxRangeNotValid, warningDhcpMaxRangeNotValid);

            return configurationState;
        }

        /// <summary>Check if the configuration is valid.</summary>
        /// <returns>The configuration state of the own device.</returns>
        public override ConfigurationState CheckConfiguration()
        {
            ConfigurationState configurationState = ConfigurationState.Ok;
            configurationState |= base.CheckConfiguration();

            // The PLP connector skips the address and DHCP server checks but keeps the base
            // checks.
            if (MalNode.TypeName != "ConnectorEthPlp")
            {
                configurationState |= CheckIpAndSubnetMask();

                configurationState |= CheckDhcpServerSettings();
            }

            return configurationState;
        }

        /// <summary>This method is overridden from the base class Connector. Here the Ethernet specific XML code will be generated.</summary>
        /// <param name="iw">DatalogConfigurationWriter for XML output.</param>
        /// <returns>A string with the result of the export as string (should be empty).</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            iw.WriteOpenTag("ethernetch");
            iw.WriteParameter("num", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("alias", MalNode.Name, DatalogParameterType.String);
            // Internal and feature connectors write no address, dhcpc or lan_transfer. OpenAbk
            // writes lan_transfer only. Static addresses, gateway and DNS are written only without
            // DHCP client.
            if (!(MalNode.Extension is ConnectorEthInternal) && !(MalNode.Extension is ConnectorEthFeature))
            {
                if (!(MalNode.Extension is ConnectorEthOpenAbk))
                {
                    if (!(bool)MalNode.GetParameter("dhcpc"))
                    {
                        WriteIpParameter(iw, IpAddress, Netmask);

                        for (int i = 1; i <= 5; ++i)
                        {
                            if ((bool)MalNode.GetParameter("altIpActive" + i))
                            {
                                uint ip = (uint)MalNode.GetParameter("altIpAddr" + i);
                                uint nm = (uint)MalNode.GetParameter("altIpMask" + i);
                                WriteIpParameter(iw, ip, nm);
                            }
                        }

                        iw.WriteParameter("gw", MalNode, DatalogParameterType.IpV4AddrNoNull);
                        iw.WriteParameter("dns", MalNode, DatalogParameterType.IpV4AddrNoNull);
                    }

                    iw.WriteParameter("dhcpc", MalNode, DatalogParameterType.Bool);
                }

                iw.WriteParameter("lan_transfer", MalNode, DatalogParameterType.Bool);
            }

            DoExportPlpData(iw);

            DoExportPtpSection(iw);

            DoExportDhcpServerSection(iw);

            iw.WriteCloseTag("ethernetch");

            return string.Empty;
        }

        /// <summary>Write IP and network mask configuration to the Datalog configuration.</summary>
        /// <param name="iw">The datalog configuration XML file.</param>
        /// <param name="ip">The IP address.</param>
        /// <param name="nm">The network mask.</param>
        protected static void WriteIpParameter(DatalogConfigurationWriter iw, uint ip, uint nm)
        {
            IpV4AddressNetMask param;
            param.IpAddress = ip;
            param.NetMask = nm;
            iw.WriteParameter("ip", param, DatalogParameterType.IpV4AddrNetMask);
        }

        /// <summary>Export the Datalog configuration XML file node for this device.</summary>
        /// <param name="iw">The datalog configuration XML file.</param>
        /// <param name="nodes">The Mal nodes for the Ethernet export.</param>
        public static void DoExportEthernet(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            // Separate the nodes list into two new lists that contain either VLAN nodes or non-VLAN nodes
            List<IMalNode> ethConnectorList = nodes.Where(x => EthConnectorTypeNames.Contains(x.TypeName)).ToList();
            // Nodes whose type is in neither list are not exported. Within each list the input
            // order is kept.
            List<IMalNode> vlanList = nodes.Where(x => EthConnectorVlanNames.Contains(x.TypeName)).ToList();

            // The ethernet tag is written only when at least one node will be exported.
            if (ethConnectorList.Count <= 0 && vlanList.Count <= 0)
            {
                return;
            }

            iw.WriteOpenTag("ethernet");

            // Start with writing XML code for non-VLAN resources
            foreach (IMalNode n in ethConnectorList)
            {
                (n.Extension as ConnectorEth).DoExport(iw);
            }

            // Then write code for VLAN resources
            foreach (IMalNode n in vlanList)
            {
                (n.Extension as ConnectorEthVlan).DoExport(iw);
            }

            iw.WriteCloseTag("ethernet");
        }

        private void DoExportDhcpServerSection(DatalogConfigurationWriter iw)
        {
            if (!DhcpServerEnabled)
            {
                return;
            }

            iw.WriteOpenTag("dhcp_server");
            iw.WriteParameter("authoritative", false, DatalogParameterType.Bool);
            iw.WriteOpenTag("subnet");
            // The subnet address is the main address masked with the main netmask.
            iw.WriteParameter("address", IpAddress & Netmask, DatalogParameterType.IpV4Addr);
            iw.WriteParameter("netmask", Netmask, DatalogParameterType.IpV4Addr);
            iw.WriteParameter("range_min", MalNode, DatalogParameterType.IpV4Addr);
            iw.WriteParameter("range_max", MalNode, DatalogParameterType.IpV4Addr);
            iw.WriteParameter("default_lease_time", MalNode, DatalogParameterType.Seconds);
            iw.WriteParameter("max_lease_time", MalNode, DatalogParameterType.Seconds);
            iw.WriteCloseTag("subnet");
            iw.WriteCloseTag("dhcp_server");
        }

        private void DoExportPtpSection(DatalogConfigurationWriter iw)
        {
            if (!PtpActive)
            {
                return;
            }

            iw.WriteOpenTag("ptp");
            iw.WriteParameter("mode", PtpMode.ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("layer", PtpLayer.ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("domain", PtpDomain, DatalogParameterType.Integer);
            iw.WriteParameter("announce_interval", PtpAnnounceInterval, DatalogParameterType.Integer);
            iw.WriteParameter("sync_interval", PtpSyncInterval, DatalogParameterType.Integer);
            iw.WriteParameter("force_use_ptpd", ForceUsePtpd, DatalogParameterType.Bool);
            iw.WriteParameter("enable_hardware_timestamp", EnableHardwareTimestamp, DatalogParameterType.Bool);
            iw.WriteCloseTag("ptp");
        }

        private void DoExportPlpData(DatalogConfigurationWriter iw)
        {
            if (!PlpActive)
            {
                return;
            }

            iw.WriteParameter("plp_ip", PlpIpAddress, DatalogParameterType.IpV4Addr);

            // The PLP address with netmask 0xffffff00 is added as an extra ip entry only if it is
            // not already the main address or an active alternate with that mask.
            bool skipPlp = IpAddress == PlpIpAddress && Netmask == PlpNetmask;

            for (int i = 1; i <= 5 && !skipPlp; ++i)
            {
                if ((bool)MalNode.GetParameter("altIpActive" + i))
                {
                    uint ip = (uint)MalNode.GetParameter("altIpAddr" + i);
                    uint nm = (uint)MalNode.GetParameter("altIpMask" + i);

                    if (ip == PlpIpAddress && nm == PlpNetmask)
                    {
                        skipPlp = true;
                    }
                }
            }

            if (!skipPlp)
            {
                WriteIpParameter(iw, PlpIpAddress, PlpNetmask);
            }
        }

        /// <summary>Different ethernet connector type names, provided by this module for internal use.</summary>
        private static readonly string[] EthConnectorTypeNames = new string[]
        {
            "ConnectorEthInternal",
            "ConnectorEthInternalBarros",
            "ConnectorEthFront",
            "ConnectorEthFrontBarros",
            "ConnectorEthSfpBarros",
            "ConnectorEthOpenAbk",
            "ConnectorEthOpenAbkBarros",
            "ConnectorEthManual",
            "ConnectorEthFeature",
            "ConnectorEthFeatureBarros",
            "ConnectorEthPlp"
        };

        /// <summary>Different ethernet connector VLAN type names, provided by this module for internal use.</summary>
        private static readonly string[] EthConnectorVlanNames = new string[]
        {
            "ConnectorEthVlan"
        };
    }
}
