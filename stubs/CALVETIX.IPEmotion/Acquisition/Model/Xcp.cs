// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): XCP, with the members the plug-in uses.
using System.Collections.Generic;
using CALVETIX.Shared.Types;

namespace CALVETIX.Acquisition.Model
{
    public interface IXcpSignal
    {
    }

    public interface IXcpFxSignal
    {
    }

    public interface IXcpDaqList : IParamObject
    {
        double SampleInterval { get; }
    }

    public interface IXcpDaqListImporter : IXcpDaqList, IXcpDaqTransLayer
    {
    }

    public interface IXcpDaqTransLayer
    {
    }

    public interface IXcpDaqCan
    {
    }

    public interface IXcpPredefinedDaqList
    {
    }

    public interface IXcpCalibrationPage : IParamObject
    {
    }

    public interface IXcpProtocol : IParamObject, IProtocol
    {
        bool StoreDaqSupported { get; set; }
        void AddDaqList(IXcpDaqList daqList);
        void AddCalibrationPage(IXcpCalibrationPage page);
    }

    public interface IXcpProtocolTransLayer
    {
        ushort TransportLayerVersion { get; set; }
        string TransportLayerName { get; set; }
    }

    public interface IXcpProtocolImporter
    {
    }

    public interface IXcpProtocolCan
    {
    }

    public interface IXcpProtocolCanFd
    {
    }

    public interface IXcpProtocolEthernet
    {
    }

    public interface IXcpProtocolTcp
    {
    }

    public interface IXcpProtocolUdp
    {
    }

    public interface IXcpProtocolIxxatFlexRay
    {
    }

    public interface IXcpProtocolFlexRay
    {
        IXcpProtocolFlexRayBuffer InitialCmdBuffer { get; }
        IXcpProtocolFlexRayBuffer InitialCmdResponseOrErrorBuffer { get; }
        IList<IXcpProtocolFlexRayBuffer> PoolBuffer { get; }
        void SetInitialCmdBuffer(IXcpProtocolFlexRayBuffer bufferToSet);
        void SetInitialCmdResponseOrErrorBuffer(IXcpProtocolFlexRayBuffer bufferToSet);
        void AddPoolBuffer(IXcpProtocolFlexRayBuffer bufferToAdd);
        void RemovePoolBuffer(IXcpProtocolFlexRayBuffer bufferToRemove);
    }

    public interface IXcpProtocolFlexRayBuffer
    {
        byte BufferId { get; }
        ushort LpduSlotId { get; }
        byte LpduOffset { get; }
        byte LpduCycleRepetition { get; }
        byte BufferLen { get; }
        bool BufferLenFixed { get; }
        PacketAssignmentType XcpPacketDaq { get; }
    }

    public interface ICpuLoadConsumption
    {
        double CpuLoadDaqFactor { get; }
        double CpuLoadOdtFactorDaq { get; }
        double CpuLoadOdtEntryFactor { get; }
        IDictionary<ushort, double> OdtEntrySizeFactorTable { get; }
    }
}
