/*
 * Holds a DTC DOP's name, short name and trouble-code list. The list is created once and exposed
 * live. AddDtc appends without a null or duplicate check and ClearDtcList empties it.
 */
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Model;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// Stub class for DtcDop
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DtcDopStub : IDtcDop
    {

        public string Name { get; set; }

        public string ShortName { get; set; }

        public IList<IDiagnosticTroubleCode> DiagnosticTroubleCodeList
        {
            get
            {
                return dtcList;
            }
        }
        public void ClearDtcList()
        {
            dtcList.Clear();
        }

        public void AddDtc(IDiagnosticTroubleCode dtc)
        {
            dtcList.Add(dtc);
        }

        private readonly IList<IDiagnosticTroubleCode> dtcList = new List<IDiagnosticTroubleCode>();
    }
}
