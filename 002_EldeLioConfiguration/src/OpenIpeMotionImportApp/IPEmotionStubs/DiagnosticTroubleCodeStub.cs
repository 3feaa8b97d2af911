using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Model;
using System.Diagnostics.CodeAnalysis;
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// Stub class for DiagnosticTroubleCode
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DiagnosticTroubleCodeStub : IDiagnosticTroubleCode
    {
        /// <summary>Gets or sets the Name.</summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>Gets or sets the Text.</summary>
        public string Text
        {
            get;
            set;
        }

        /// <summary>Gets the Level.</summary>
        public byte Level
        {
            get;
            set;
        }

        /// <summary>
        /// Unsigned code with no validation, like the other members here. It starts at zero, and
        /// the strings start as null.
        /// </summary>
        public uint TroubleCode
        {
            get;
            set;
        }
    }
}
