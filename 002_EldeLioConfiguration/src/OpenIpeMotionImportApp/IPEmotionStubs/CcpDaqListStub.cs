/*
 * DAQ list for CCP that keeps its signals as inherited children and adds a CAN identifier, an
 * event number, a first PID, a list number and a list length.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class CcpDaqListStub : DaqListStub, ICcpDaqListImporter
    {
        private const string PROPERTY_CAN_ID = "CanId";
        private const string PROPERTY_LIST_LENGTH = "Length";

        public override int MaxPollingChannelCount => 253;

        #region ICCPDaqList Members

        public void AddSignal(ICcpSignal signal, bool signalAlreadyExists)
        {
            this.AddChild(signal);
        }

        public uint CanId { get; set; }

        public void RemoveSignal(ICcpSignal signal, bool signalWillBeReused)
        {
            this.RemoveChild(signal);
        }

        public uint EventNumber { get; set; }

        public uint FirstPid { get; set; }

        public uint ListNumber { get; set; }

        public byte ListLength { get; set; }

        #endregion

        #region ISynchronizableImporterObject Members

        /// <summary>
        /// "CanId" and "Length" are accepted here. Every other name falls through to DaqListStub,
        /// which accepts six more names and throws NotImplementedException for the rest.
        /// </summary>
        public override bool IsPropertyEditable(string propertyType)
        {
            if (propertyType == PROPERTY_CAN_ID || propertyType == PROPERTY_LIST_LENGTH)
            {
                return true;
            }

            return base.IsPropertyEditable(propertyType);
        }

        #endregion
    }
}
