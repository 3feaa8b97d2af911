using CALVETIX.Acquisition.Model;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// Stub implementation of CALVETIX acquisition model interface ISignalArray.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SignalArrayStub
        : List<ISignal>
        , ISignalArray
    {
        /// <summary>
        /// Explicit interface member that hands the call to List&lt;ISignal&gt;.AddRange, so the
        /// items are appended in the order the collection yields them.
        /// </summary>
        void ISignalArray.AddRange(IEnumerable<ISignal> collection)
        {
            base.AddRange(collection);
        }
    }
}
