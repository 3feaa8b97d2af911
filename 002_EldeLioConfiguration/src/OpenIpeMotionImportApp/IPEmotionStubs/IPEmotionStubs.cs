/*
 * In-memory implementations of acquisition-model interfaces for diagnostic responses, their
 * parameters and DLT protocols. A response keeps its parameters in one list, and both
 * ParameterList and the add and remove methods reach that same list. A DLT protocol keeps its
 * messages in a parameter-object list and makes itself the parent of each message added through
 * AddMessage. The positive and negative response classes and the UDP and TCP protocol classes add
 * no members of their own; they only bring in the more specific interface.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    #region    DiagnosticResponse
    [ExcludeFromCodeCoverage]
    public class DiagnosticResponseStub : ParamObjectStub, IDiagnosticResponse
    {
        /// <summary>
        /// Created once and never replaced. ParameterList hands out this same instance, so changes
        /// made through it and through AddParameter or RemoveParameter all land in one list.
        /// </summary>
        private readonly IList<IDiagnosticResponseParameter> responseParameter = new List<IDiagnosticResponseParameter>();

        public DiagnosticResponseStub()
        {
        }

        public string ResponseKey { get; set; }
        public string Comment { get; set; }

        public IList<IDiagnosticResponseParameter> ParameterList
        {
            get { return this.responseParameter; }
        }

        /// <summary>
        /// Appends as given, with no check for null or duplicates, so one parameter can appear more
        /// than once.
        /// </summary>
        public void AddParameter(IDiagnosticResponseParameter parameter)
        {
            this.responseParameter.Add(parameter);
        }

        /// <summary>
        /// List&lt;T&gt;.Remove drops only the first equal entry and does nothing when the
        /// parameter is absent.
        /// </summary>
        public void RemoveParameter(IDiagnosticResponseParameter parameter)
        {
            this.responseParameter.Remove(parameter);
        }

        public virtual bool IsPropertyEditable(string propertyType)
        {
            throw new NotImplementedException(string.Format("Unsupported Property: {0}", propertyType));
        }
    }

    [ExcludeFromCodeCoverage]
    public class DiagnosticPositiveResponseStub : DiagnosticResponseStub, IDiagnosticPositiveResponse
    {
        public DiagnosticPositiveResponseStub()
        {
        }
    }

    [ExcludeFromCodeCoverage]
    public class DiagnosticNegativeResponseStub : DiagnosticResponseStub, IDiagnosticNegativeResponse
    {
        public DiagnosticNegativeResponseStub()
        {
        }
    }
    #endregion DiagnosticResponse

    #region DiagnosticResponseParameter
    [ExcludeFromCodeCoverage]
    public class DiagnosticResponseParameterStub : SignalStub, IDiagnosticResponseParameter
    {
        public DiagnosticResponseParameterStub()
        {
        }

        public StringEncodingType StringEncoding
        {
            get;
            set;
        }

        public StringLengthInfoType StringLengthInfo
        {
            get;
            set;
        }

        public StringTerminationType StringTermination
        {
            get;
            set;
        }

        public uint StringMinLength
        {
            get;
            set;
        }

        public uint StringMaxLength
        {
            get;
            set;
        }
    }

    #endregion DiagnosticResponseParameter

    #region DltProtocol
    [ExcludeFromCodeCoverage]
    public class DltProtocolStub : SignalListStub, IDltProtocolEthernet
    {
        private const string PROPERTY_BAUDRATE = "BaudRate";
        private const string PROPERTY_PROTOCOL_VERSION = "Version";

        /// <summary>
        /// Starts as an empty string, so EcuId on a new instance is never null unless a caller
        /// assigns null.
        /// </summary>
        public string EcuId { get; set; } = string.Empty;

        /// <summary>
        /// Get-only, so the list object is fixed for the life of the instance; only its contents
        /// change.
        /// </summary>
        public IParamObjectList MessageList { get; } = new ParamObjectListStub();

        public DltProtocolStub()
        {
        }

        public DltMessageLogLevelType LogLevel
        {
            get;
            set;
        }

        public bool TraceStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Parent is set before the message enters MessageList, so anything reached through the
        /// list already points back to this protocol.
        /// </summary>
        public void AddMessage(IDltMessage message)
        {
            message.Parent = this;
            this.MessageList.Add(message);
        }

        /// <summary>
        /// Only takes the message out of MessageList; its Parent is left as it was.
        /// </summary>
        public void RemoveMessage(IDltMessage message)
        {
            this.MessageList.Remove(message);
        }
        public uint Ip4Address { get; set; }
        public ushort PortNumber { get; set; }

        #region IParamObject Members
        /// <summary>
        /// Matches by exact, case-sensitive name. "BaudRate" is editable and "Version" is not. Any
        /// other name, null included, falls to default and throws NotImplementedException naming
        /// the property.
        /// </summary>
        public bool IsPropertyEditable(string propertyType)
        {
            switch (propertyType)
            {
                case PROPERTY_BAUDRATE:
                    return (true);

                case PROPERTY_PROTOCOL_VERSION:
                    return (false);
                default:
                    throw new NotImplementedException(string.Format("Unsupported Property: {0}", propertyType));
            }
        }
        #endregion
    }

    [ExcludeFromCodeCoverage]
    public class DltProtocolUdpStub : DltProtocolStub, IDltProtocolUdp
    {
        public DltProtocolUdpStub() { }
    }

    [ExcludeFromCodeCoverage]
    public class DltProtocolTcpStub : DltProtocolStub, IDltProtocolTcp
    {
        public DltProtocolTcpStub() { }
    }

    #endregion DLT protocol
}
