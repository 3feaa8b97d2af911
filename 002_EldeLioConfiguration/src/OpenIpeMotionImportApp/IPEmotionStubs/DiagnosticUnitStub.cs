/*
 * Holds a diagnostic unit's job sequences. Init, deinit and sign-of-life each take a single
 * sequence reference that starts as null. Other sequences sit in one collection that
 * AddDiagnosticJobSequence and RemoveDiagnosticJobSequence change. GetActiveJobSequenceList builds
 * a filtered copy of that collection.
 */
using System;
using CALVETIX.Acquisition.Model;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Shared.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class DiagnosticUnitStub : ParamObjectStub, IDiagnostic
    {
        public void AddDiagnosticJobSequence(IDiagnosticJobSequence seq)
        {
            jobSequenceList.Add(seq);
        }

        public IDiagnosticJobSequence DeinitSequence
        {
            get
            {
                return deinitSequence;
            }
            set
            {
                deinitSequence = value;
            }
        }

        public IDiagnosticJobSequence InitSequence
        {
            get
            {
                return initSequence;
            }
            set
            {
                initSequence = value;
            }
        }

        public IGenericParamObjectCollection<IDiagnosticJobSequence> JobSequenceList
        {
            get
            {
                return jobSequenceList;
            }
            set
            {
                // Assigning a collection always throws; the collection created at construction is
                // the only one, and callers change its contents instead.
                throw new NotImplementedException();
            }
        }

        public void RemoveDiagnosticJobSequence(IDiagnosticJobSequence seq)
        {
            jobSequenceList.Remove(seq);
        }

        public IDiagnosticJobSequence SignOfLifeSequence
        {
            get
            {
                return signOfLifeSequence;
            }
            set
            {
                signOfLifeSequence = value;
            }
        }

        /// <summary>
        /// This returns the same instance as the JobSequenceList getter, not a copy.
        /// </summary>
        public IGenericParamObjectCollection<IDiagnosticJobSequence> GetJobSequenceList()
        {
            return jobSequenceList;
        }

        public IGenericParamObjectCollection<IDiagnosticJobSequence> GetActiveJobSequenceList()
        {
            // A new collection is built on each call, so adding to or removing from the result
            // leaves jobSequenceList unchanged, although the sequence objects are shared.
            GenericParamObjectCollection<IDiagnosticJobSequence> activeList = new GenericParamObjectCollection<IDiagnosticJobSequence>();
            foreach (IDiagnosticJobSequence seq in jobSequenceList)
            {
                // The source order is kept. For example, [A active, B inactive, C active] yields
                // [A, C], and an empty list yields an empty collection.
                if (seq.Active)
                {
                    activeList.Add(seq);
                }
            }
            return activeList;
        }

        /// <summary>
        /// These setters do not add the sequence to jobSequenceList, so it is left out of
        /// GetActiveJobSequenceList unless it is also added there.
        /// </summary>
        private IDiagnosticJobSequence deinitSequence;
        private readonly GenericParamObjectCollection<IDiagnosticJobSequence> jobSequenceList = new GenericParamObjectCollection<IDiagnosticJobSequence>();
        private IDiagnosticJobSequence initSequence;
        private IDiagnosticJobSequence signOfLifeSequence;
    }
}
