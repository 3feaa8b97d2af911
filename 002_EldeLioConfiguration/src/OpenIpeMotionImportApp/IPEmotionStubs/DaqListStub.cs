/*
 * Abstract base for DAQ lists that stores signals through the inherited signal list and keeps the
 * list's type, sampling interval and combining options. Subclasses extend IsPropertyEditable and
 * may override MaxPollingChannelCount. Names this class does not know make it throw
 * NotImplementedException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public abstract class DaqListStub : SignalListStub, IDaqListImporter
    {
        private const string PROPERTY_NAME = "Name";
        private const string PROPERTY_DAQ_TYPE = "DaqType";
        private const string PROPERTY_EVENT_NUMBER = "EventNumber";
        private const string PROPERTY_FIRST_PID = "FirstPid";
        private const string PROPERTY_LIST_NUMBER = "ListNumber";
        private const string PROPERTY_SAMPLE_RATE = "SampleRate";

        /// <summary>
        /// A new list starts with DT_Undefined and a SampleInterval of 1000 until the importer
        /// assigns real values.
        /// </summary>
        public DaqListStub()
        {
            this.DaqType = DaqType.DT_Undefined;
            SampleInterval = 1000;
        }

        #region IDaqList Members

        public DaqType DaqType { get; set; }

        public double SampleInterval { get; set; }

        /// <summary>
        /// Reports true for every list without checking its contents.
        /// </summary>
        public bool IsValid => true;

        /// <summary>
        /// Writes the period straight into SampleInterval without conversion, so
        /// SetSamplePeriod(10) leaves SampleInterval at 10.
        /// </summary>
        public void SetSamplePeriod(double period)
        {
            this.SampleInterval = period;
        }

        public virtual int MaxPollingChannelCount => 253;

        public bool CanCombineSignals { get; set; }

        public bool ConsiderBitMask { get; set; }

        public bool CanSplitSignals { get; set; }

        public string ListKey { get; set; }

        #endregion

        #region ISynchronizableImporterObject Members

        public virtual bool IsPropertyEditable(string propertyType)
        {
            if (propertyType == PROPERTY_NAME ||
                propertyType == PROPERTY_DAQ_TYPE ||
                propertyType == PROPERTY_EVENT_NUMBER ||
                propertyType == PROPERTY_FIRST_PID ||
                propertyType == PROPERTY_LIST_NUMBER ||
                propertyType == PROPERTY_SAMPLE_RATE)
            {
                return true;
            }

            throw new NotImplementedException($"Unsupported Property: {propertyType}");
        }

        #endregion
    }
}
