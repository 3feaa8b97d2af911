/*
 * Supplies the acquisition model objects an importer asks for, with one create method per kind of
 * item, each returning a newly built in-memory object of a matching class. Most methods ignore
 * their arguments, so the kind of object depends only on which method is called. A few pass a
 * signal type, category or address type into the new object, pick a variant from the runtime type
 * of a transport layer, or check where an ECU sits in its parent chain. Four query methods at the
 * end answer per-protocol limits and capabilities from one shared grouping of ProtocolTypes
 * values.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using CALVETIX.Acquisition.Model;
using CALVETIX.Import.Interfaces;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// The attribute keeps the class out of code coverage measurement. The factory holds no state,
    /// so every call builds a separate object and calls can come in any order.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AcquisitionFactoryStub : IAcquisitionFactory, IAcquisitionFactoryImporter
    {
        public IEcuList CreateEcuList()
        {
            return new EcuConfigurationStub();
        }

        /// <summary>
        /// protoType is not read, so every ECU is the same EcuStub class whatever its protocol.
        /// </summary>
        public IEcu CreateEcu(ProtocolTypes protoType)
        {
            return new EcuStub();
        }

        /// <summary>
        /// The ECU argument is not read, so nothing here links the returned protocol to it.
        /// </summary>
        public IFreeRunningProtocol CreateFreeRunningProtocol(IEcu ecu)
        {
            return new FreeRunningProtocolStub();
        }

        public IFreeRunningProtocol CreateFreeRunningProtocol(IFreeRunningProtocol protToClone)
        {
            throw new NotImplementedException();
        }

        public ICanMessageList CreateCanMessageList()
        {
            return new CanMessageListStub();
        }

        public ICanMessage CreateCanMessage()
        {
            return new CanMessageStub();
        }

        public ICanDBSignal CreateCanDBSignal()
        {
            return new CanDBSignalStub();
        }

        public IDataFilter CreateDataFilter()
        {
            return new SignalDataFilterStub();
        }

        /// <summary>
        /// The ECU argument is not read here. The same holds for the other creators below that take
        /// only an ECU, except CreateXcpProtocolCan and CreateXcpProtocolCanFd, which inspect its
        /// parent chain.
        /// </summary>
        public ILinProtocol CreateLinProtocol(IEcu ecu)
        {
            return new LinProtocolStub();
        }

        public ICcpProtocol CreateCcpProtocol(IEcu ecu)
        {
            return new CcpProtocolStub();
        }

        public ICcpSignal CreateCcpSignal(ISignal signal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The imported signal type is handed to the new signal's constructor, so it is fixed when
        /// the signal is created.
        /// </summary>
        public ICcpSignal CreateCcpSignal(ImportedSignalType signalType)
        {
            return new CcpSignalStub(signalType);
        }

        public ICcpDaqList CreateCcpDaqList()
        {
            return new CcpDaqListStub();
        }

        public IKwpOnCanProtocol CreateKocProtocol(IEcu ecu)
        {
            return new KwpOnCanProtocolStub();
        }

        public IUdsProtocol CreateUdsProtocol(IEcu ecu)
        {
            return new UdsProtocolStub();
        }

        public IUdsProtocolCanFd CreateUdsProtocolCanFd(IEcu ecu)
        {
            return new UdsProtocolCanFdStub();
        }

        public IUdsProtocolEth CreateUdsProtocolEth(IEcu ecu)
        {
            return new UdsProtocolEthStub();
        }

        public IKwpOnCanSignal CreateKocSignal()
        {
            return new KwpOnCanSignalStub();
        }

        public IUdsSignal CreateUdsSignal()
        {
            return new UdsSignalStub();
        }

        public IXcpDaqCan CreateXcpDaqCan()
        {
            return new XcpDaqListCanStub();
        }

        /// <summary>
        /// A DAQ transport layer that is already an XcpDaqListCanStub is itself returned as the DAQ
        /// list, so list and layer are one object. Any other layer, null included (the is test is
        /// false for null), gets a fresh generic XcpDaqListStub.
        /// </summary>
        public IXcpDaqList CreateXcpDaqList(IXcpDaqTransLayer daqTransLayer)
        {
            if (daqTransLayer is XcpDaqListCanStub)
            {
                return daqTransLayer as XcpDaqListCanStub;
            }

            return new XcpDaqListStub();
        }

        /// <summary>
        /// This does not wrap the transport layer: when the passed object's class is one of the six
        /// listed protocol classes, that very object comes back as the protocol. For example, a
        /// layer whose class is XcpProtocolUdpStub is returned unchanged. A null layer gives a new
        /// XcpProtocolStub, and a non-null layer of any other class gives null, so a caller may get
        /// null.
        /// </summary>
        public IXcpProtocol CreateXcpProtocol(IEcu ecum, IXcpProtocolTransLayer transLayer)
        {
            if (transLayer == null)
            {
                return new XcpProtocolStub();
            }
            // XcpProtocolCanFdStub derives from XcpProtocolCanStub, so an FD object would also
            // pass the CAN test below. Either branch returns the same reference.
            if (transLayer is XcpProtocolCanFdStub)
            {
                return transLayer as XcpProtocolCanFdStub;
            }
            if (transLayer is XcpProtocolCanStub)
            {
                return transLayer as XcpProtocolCanStub;
            }
            if (transLayer is XcpProtocolTcpFxStub)
            {
                return transLayer as XcpProtocolTcpFxStub;
            }
            if (transLayer is XcpProtocolTcpStub && !(transLayer is XcpProtocolTcpFxStub))
            {
                return transLayer as XcpProtocolTcpStub;
            }
            if (transLayer is XcpProtocolUdpStub)
            {
                return transLayer as XcpProtocolUdpStub;
            }
            if (transLayer is XcpProtocolFlexRayStub)
            {
                return transLayer as XcpProtocolFlexRayStub;
            }

            // Reached only for a non-null layer whose class matches none of the tests above.
            return null;
        }

        /// <summary>
        /// Returns a protocol only when the ECU hangs under a bus connector importer, either
        /// directly or through an ECU list one level up. Example: ECU, then IEcuList, then
        /// IBusConnectorImporter yields a protocol; ECU, then IEcuList, then anything else, or a
        /// null Parent, yields null. A null ecu throws NullReferenceException on the Parent access.
        /// </summary>
        public IXcpProtocolCan CreateXcpProtocolCan(IEcu ecu)
        {
            if ((ecu.Parent as IBusConnectorImporter) == null && !(ecu.Parent is IEcuList))
            {
                return null;
            }
            else if(ecu.Parent is IEcuList)
            {
                // ecu.Parent is known to be non-null here because the is test passed, so only the
                // grandparent can be missing.
                if((ecu.Parent.Parent as IBusConnectorImporter) == null)
                {
                    return null;
                }
            }

            // Each protocol gets its own new transport layer object, and none is shared between
            // calls.
            return new XcpProtocolCanStub(new XcpProtocolCanTranslayerStub());
        }

        /// <summary>
        /// Uses the same parent-chain rule as CreateXcpProtocolCan; only the protocol and transport
        /// layer classes differ.
        /// </summary>
        public IXcpProtocolCanFd CreateXcpProtocolCanFd(IEcu ecu)
        {
            if ((ecu.Parent as IBusConnectorImporter) == null && !(ecu.Parent is IEcuList))
            {
                return null;
            }
            else if (ecu.Parent is IEcuList)
            {
                if ((ecu.Parent.Parent as IBusConnectorImporter) == null)
                {
                    return null;
                }
            }

            return new XcpProtocolCanFdStub(new XcpProtocolCanFdTranslayerStub());
        }

        public IXcpProtocolEthernet CreateXcpProtocolEthernet(IEcu ecu)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The Ixxat FlexRay variant is built as the TCP Fx class on the UDP/TCP transport layer
        /// class. It does not use the FlexRay transport layer that CreateXcpProtocolFlexRay uses.
        /// </summary>
        public IXcpProtocolIxxatFlexRay CreateXcpProtocolIxxatFlexRay(IEcu ecu)
        {
            return new XcpProtocolTcpFxStub(new XcpProtocolUdpAndTcpTranslayerStub());
        }

        public IXcpProtocolTcp CreateXcpProtocolTcp(IEcu ecu)
        {
            return new XcpProtocolTcpStub(new XcpProtocolUdpAndTcpTranslayerStub());
        }

        public IXcpProtocolUdp CreateXcpProtocolUdp(IEcu ecu)
        {
            return new XcpProtocolUdpStub(new XcpProtocolUdpAndTcpTranslayerStub());
        }

        public IXcpProtocolFlexRay CreateXcpProtocolFlexRay(IEcu ecu)
        {
            return new XcpProtocolFlexRayStub(new XcpProtocolFlexRayTranslayerStub());
        }

        public IXcpSignal CreateXcpSignal()
        {
            return new XcpSignalStub();
        }

        public IXcpSignal CreateXcpSignal(ImportedSignalType signalType)
        {
            return new XcpSignalStub(signalType);
        }

        public IXcpSignal CreateXcpFxSignal()
        {
            return new XcpFxSignalStub();
        }

        public IDiagnostic CreateDiagnostic()
        {
            return new DiagnosticUnitStub();
        }

        public IDiagnosticJobSequence CreateDiagnosticJobSequence()
        {
            return new DiagnosticJobSequenceStub();
        }

        public IDiagnosticJob CreateDiagnosticJob()
        {
            return new DiagnosticJobStub();
        }

        public IDiagnosticJobParameter CreateDiagnosticJobParameter()
        {
            return new DiagnosticJobParameterStub();
        }

        public IParamObjectList CreateParamObjectList()
        {
            throw new NotImplementedException();
        }

        public IOdt CreateOdt()
        {
            return new OdtStub();
        }

        public IOdtEntry CreateOdtEntry()
        {
            return new OdtEntryStub();
        }

        public IOdtEntryList CreateOdtEntryList()
        {
            throw new NotImplementedException();
        }

        public IOdtList CreateOdtList()
        {
            throw new NotImplementedException();
        }

        public IXcpDaqList CreateXcpDaqList()
        {
            throw new NotImplementedException();
        }

        public IXcpPredefinedDaqList CreateXcpPredefinedDaqList()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Chooses by interface, not by class: any layer implementing IXcpDaqCan gets the CAN
        /// predefined list, and anything else, null included, gets the generic one. This differs
        /// from CreateXcpDaqList above, which tests for the concrete XcpDaqListCanStub and returns
        /// the layer itself.
        /// </summary>
        public IXcpPredefinedDaqList CreateXcpPredefinedDaqList(IXcpDaqTransLayer daqTransLayer)
        {
            if (!(daqTransLayer is IXcpDaqCan))
            {
                return new XcpPredefinedDaqListStub();
            }

            return new XcpPredefinedDaqListCanStub();
        }

        public IXcpProtocol CreateXcpProtocol(IEcu ecu)
        {
            throw new NotImplementedException();
        }

        public IXcpSignal CreateXcpSignal(int id)
        {
            throw new NotImplementedException();
        }

        public IXcpProtocolFlexRayBuffer CreateXcpProtocolFlexRayBuffer()
        {
            return new XcpProtocolFlexRayBufferStub();
        }

        public IFactorOffsetScaling CreateFactorOffsetScaling()
        {
            return new FactorOffsetScalingStub();
        }

        public IVTabScaling CreateVTabScaling(ISignal signal)
        {
            return new VTabScalingStub();
        }

        public ICompuTabScaling CreateCompuTabScaling(ISignal signal)
        {
            return new CompuTabScalingStub();
        }

        public IFlexRayProtocol CreateFlexRayProtocol(IEcu ecu)
        {
            return new FlexRayProtocolStub();
        }

        public IFlexRayFrame CreateFlexRayFrame()
        {
            return new FlexRayFrameStub();
        }

        public IFlexRaySignalMultiCycle CreateFlexRaySignalMultiCycle()
        {
            return new FlexRaySignalMultiCycleStub();
        }

        public IFlexRaySignal CreateFlexRaySignal()
        {
            return new FlexRaySignalStub();
        }

        public IJ1939Protocol CreateJ1939Protocol(IEcu ecu)
        {
            return new J1939ProtocolStub();
        }

        public IJ1939Message CreateJ1939Message()
        {
            return new J1939MessageStub();
        }

        public IJ1939Signal CreateJ1939Signal()
        {
            return new J1939SignalStub();
        }

        public IJ1939DiagnosticMessage CreateJ1939DiagnosticMessage()
        {
            return new J1939DiagnosticMessageStub();
        }

        public IJ1939SpnStatusSignal CreateJ1939SpnStatusSignal()
        {
            return new J1939SpnStatusSignalStub();
        }

        public IJ1939SpnStatusFMISignal CreateJ1939SpnStatusFMISignal()
        {
            return new J1939SpnStatusFMISignalStub();
        }

        public IJ1939SpnStatusOccuranceCountSignal CreateJ1939SpnStatusOccuranceCountSignal()
        {
            return new J1939SpnStatusOccuranceCountSignalStub();
        }

        public ICcpCalibrationPage CreateCcpCalibrationPage()
        {
            return new CcpCalibrationPageStub();
        }

        public IXcpCalibrationPage CreateXcpCalibrationPage()
        {
            return new XcpCalibrationPageStub();
        }

        public IGmLanProtocol CreateGmLanProtocol(IEcu ecu)
        {
            return new GmLanProtocolStub();
        }

        public IGmLanExSignal CreateGmLanSignal()
        {
            return new GmLanSignalStub();
        }

        public ITransmissionClass CreateGmLanTransmissionClass(TransmissionCategory category)
        {
            return new GmLanTransmissionClassStub(category);
        }

        public IDtcDop CreateDtcDop()
        {
            return new DtcDopStub();
        }

        public IDiagnosticTroubleCode CreateDiagnosticTroubleCode()
        {
            return new DiagnosticTroubleCodeStub();
        }

        public ISomeIpProtocol CreateSomeIpProtocol(IEcu ecu)
        {
            return new SomeIpProtocolStub();
        }

        /// <summary>
        /// The address type is handed to the new transport layer's constructor.
        /// CreatePduIpTransportLayer below builds its layer the same way.
        /// </summary>
        public ISomeIpTransportLayer CreateSomeIpTransportLayer(EthernetAddressType ipType)
        {
            return new SomeIpTransportLayerStub(ipType);
        }

        public ISomeIpMessage CreateSomeIpMessage()
        {
            return new SomeIpMessageStub();
        }

        public ISomeIpSignal CreateSomeIpSignal()
        {
            return new SomeIpSignalStub();
        }

        public IPduProtocol CreatePduProtocol(IEcu ecu)
        {
            return new PduProtocolStub();
        }
        public IPduIpTransportLayer CreatePduIpTransportLayer(EthernetAddressType ipType)
        {
            return new PduIpTransportLayerStub(ipType);
        }

        public IPduMessage CreatePduMessage()
        {
            return new PduMessageStub();
        }

        public IPduSignal CreatePduSignal()
        {
            return new PduSignalStub();
        }

        public IPdu CreatePdu()
        {
            return new PduStub();
        }

        /// <summary>
        /// Dynamic PDU signals are the same classes as ordinary CAN DB and FlexRay signals; only
        /// the method name differs.
        /// </summary>
        public ICanDBSignal CreateCanDBDynamicPDUSignal()
        {
            return new CanDBSignalStub();
        }

        public IFlexRaySignal CreateFlexRayDynamicPDUSignal()
        {
            return new FlexRaySignalStub();
        }

        public IDiagnosticPositiveResponse CreateDiagnosticPositiveResponse()
        {
            return new DiagnosticPositiveResponseStub();
        }

        public IDiagnosticNegativeResponse CreateDiagnosticNegativeResponse()
        {
            return new DiagnosticNegativeResponseStub();
        }

        public IDiagnosticResponseParameter CreateDiagnosticResponseParameter()
        {
            return new DiagnosticResponseParameterStub();
        }

        /// <summary>
        /// Builds the same class as CreateDiagnosticJobParameter.
        /// </summary>
        public IDiagnosticJobParameter CreateDiagnosticJobParameterSignal()
        {
            return new DiagnosticJobParameterStub();
        }

        public IDltProtocolTcp CreateDltProtocolTcp(IEcu ecu)
        {
            return new DltProtocolTcpStub();
        }

        public IDltProtocolUdp CreateDltProtocolUdp(IEcu ecu)
        {
            return new DltProtocolUdpStub();
        }

        public IDltMessage CreateDltMessage()
        {
            return new DltMessageStub();
        }

        public IDltSignal CreateDltSignal()
        {
            return new DltSignalStub();
        }

        /// <summary>
        /// Returns a fixed count for CC, for the group of five XCP types plus CAN_DYNAMIC_PDU, and
        /// for LIN_COM. Example: XCP_ON_UDP_IP falls into the shared group and gets 252. Any
        /// protocol type not named in a case returns 0.
        /// </summary>
        public int GetMaxPollingChannelCount(ProtocolTypes protoType)
        {
            switch (protoType)
            {
                case ProtocolTypes.CC:
                    return 253;
                case ProtocolTypes.XCP_ON_CAN:
                case ProtocolTypes.XCP_ON_ETH:
                case ProtocolTypes.XCP_ON_TCP_IP:
                case ProtocolTypes.XCP_ON_UDP_IP:
                case ProtocolTypes.XCP_ON_IXXAT_FLEXRAY:
                case ProtocolTypes.CAN_DYNAMIC_PDU:
                    return 252;
                case ProtocolTypes.LIN_COM:
                    return 255;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Uses the same six-member group as the channel limit: true for the five XCP types and
        /// CAN_DYNAMIC_PDU, false for everything else. LIN_COM, which has a channel limit, still
        /// returns false, and the explicit CC case gives the same answer as default.
        /// ConsiderBitMask and CanSplitSignals repeat this exact mapping, so changing the group
        /// means editing all four switches.
        /// </summary>
        public bool CanCombineSignals(ProtocolTypes protoType)
        {
            switch (protoType)
            {
                case ProtocolTypes.CC:
                    return false;
                case ProtocolTypes.XCP_ON_CAN:
                case ProtocolTypes.XCP_ON_ETH:
                case ProtocolTypes.XCP_ON_TCP_IP:
                case ProtocolTypes.XCP_ON_UDP_IP:
                case ProtocolTypes.XCP_ON_IXXAT_FLEXRAY:
                case ProtocolTypes.CAN_DYNAMIC_PDU:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same mapping as CanCombineSignals.
        /// </summary>
        public bool ConsiderBitMask(ProtocolTypes protoType)
        {
            switch (protoType)
            {
                case ProtocolTypes.CC:
                    return false;
                case ProtocolTypes.XCP_ON_CAN:
                case ProtocolTypes.XCP_ON_ETH:
                case ProtocolTypes.XCP_ON_TCP_IP:
                case ProtocolTypes.XCP_ON_UDP_IP:
                case ProtocolTypes.XCP_ON_IXXAT_FLEXRAY:
                case ProtocolTypes.CAN_DYNAMIC_PDU:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A third copy of the mapping; keep it in step with the two above and with
        /// GetMaxPollingChannelCount.
        /// </summary>
        public bool CanSplitSignals(ProtocolTypes protoType)
        {
            switch (protoType)
            {
                case ProtocolTypes.CC:
                    return false;
                case ProtocolTypes.XCP_ON_CAN:
                case ProtocolTypes.XCP_ON_ETH:
                case ProtocolTypes.XCP_ON_TCP_IP:
                case ProtocolTypes.XCP_ON_UDP_IP:
                case ProtocolTypes.XCP_ON_IXXAT_FLEXRAY:
                case ProtocolTypes.CAN_DYNAMIC_PDU:
                    return true;
                default:
                    return false;
            }
        }
    }
}
