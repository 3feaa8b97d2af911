/*
 * Holds one ECU's descriptive fields in backing fields, with defaults so strings start empty
 * rather than null. This class stores no protocols of its own. The Protocols getter asks the
 * inherited child list for IProtocol entries on each read, and RemoveProtocol removes the child
 * there. IsPropertyEditable approves a fixed set of property names and throws for any other.
 */
using CALVETIX.Acquisition.Model;
using CALVETIX.Import.Interfaces;
using CALVETIX.Shared.Model;
using System;
using System.Diagnostics.CodeAnalysis;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class EcuStub : SignalListStub, IEcu
    {
        public string A2LFile
        {
            get { return a2LFile; }
            set { a2LFile = value; }
        }

        public short EcuType
        {
            get { return ecuType; }
            set { ecuType = value; }
        }

        public string Epk
        {
            get { return epk; }
            set { epk = value; }
        }

        public uint EpkAddress
        {
            get { return epkAddress; }
            set { epkAddress = value; }
        }

        public IParamObjectList Protocols
        {
            // The list comes from the children held by the base class, so protocols added as
            // children show up here without a separate field.
            get { return GetChildListWithType(typeof(IProtocol), true); }
        }

        public void RemoveProtocol(IProtocol protocol)
        {
            RemoveChild(protocol);
        }

        public string Sgbd
        {
            get { return sgbd; }
            set { sgbd = value; }
        }

        public DateTime SourceDate
        {
            get { return sourceDate; }
            set { sourceDate = value; }
        }

        public string SourcePath
        {
            get { return sourcePath; }
            set { sourcePath = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public string EcuKey
        {
            get { return ecuKey; }
            set { ecuKey = value; }
        }

        public virtual bool IsPropertyEditable(string propertyType)
        {
            switch (propertyType)
            {
                // Only these four names return true. Any other name, such as "A2LFile", "EcuType"
                // or "Sgbd", throws instead of returning false.
                case PROPERTY_EPK:
                case PROPERTY_EPK_ADDRESS:
                case PROPERTY_SGBD:
                case PROPERTY_VERSION:
                    return true;
                default:
                    throw new NotImplementedException(String.Format("Unsupported Property: {0}", propertyType));
            }
        }

        private const string PROPERTY_EPK = "Epk";

        private const string PROPERTY_EPK_ADDRESS = "EpkAddress";

        /// <summary>
        /// The Sgbd property is matched under the name "DescriptionFile", so a caller checking
        /// "Sgbd" gets an exception.
        /// </summary>
        private const string PROPERTY_SGBD = "DescriptionFile";
        private const string PROPERTY_VERSION = "Version";
        private short ecuType;
        private uint epkAddress;
        private string sgbd = String.Empty;
        private string a2LFile = String.Empty;
        private string epk = String.Empty;
        /// <summary>
        /// The local time at construction is captured, so each new ECU gets a different date until
        /// SourceDate is set.
        /// </summary>
        private DateTime sourceDate = DateTime.Now;
        private string sourcePath = String.Empty;
        private string version = String.Empty;
        private string ecuKey = String.Empty;
    }
}
