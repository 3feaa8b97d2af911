// Stand-in for the maker's CALVETIX.Shared.Base.ErrorHandling library: only the members 004 and 002 call.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace CALVETIX.Shared.Base.ErrorHandling
{
    public enum ErrorCode { CanDatabaseInvalidBitPosition }

    public enum AddInfoKey { CanId }

    public enum MsgSink { Log, File }

    // Both spellings are used by the callers (two versions of the library).
    public enum MessageType { Info, Warning, Error, warning = Warning }

    public class ExtendedApplicationException : ApplicationException
    {
        public ExtendedApplicationException(ErrorCode errorCode) : base(errorCode.ToString())
        {
            ErrorCode = errorCode;
        }

        public ErrorCode ErrorCode { get; }

        private Dictionary<AddInfoKey, object> AdditionalInfo { get; } = new Dictionary<AddInfoKey, object>();

        public override string Message =>
            base.Message + (AdditionalInfo.Count == 0 ? "" : " (" + string.Join(", ", AdditionalInfo) + ")");

        public ExtendedApplicationException AddInfo(AddInfoKey key, object value)
        {
            AdditionalInfo[key] = value;
            return this;
        }
    }

    public static class LogMessageHandler
    {
        public static void AddMessage(MsgSink sink, DateTime time, MessageType type, string message, string source)
        {
            Trace.WriteLine($"{time:yyyy-MM-dd HH:mm:ss} {type} [{source}] {message}", sink.ToString());
        }
    }
}
