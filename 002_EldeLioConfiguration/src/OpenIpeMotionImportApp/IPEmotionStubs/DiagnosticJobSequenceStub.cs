/*
 * Keeps a group of diagnostic jobs together with a comment, an active flag, an insertion-order
 * number and a key. Jobs are added and removed only through AddJob and RemoveJob, which forward to
 * one collection created with the object.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class DiagnosticJobSequenceStub : ParamObjectStub, IDiagnosticJobSequence
    {
        /// <summary>
        /// Comment starts empty rather than null.
        /// </summary>
        private string comment = string.Empty;
        /// <summary>
        /// The collection is readonly and created once, so JobList hands out the same collection
        /// for the object's whole life.
        /// </summary>
        private readonly GenericParamObjectCollection<IDiagnosticJob> jobList = new GenericParamObjectCollection<IDiagnosticJob>();
        private int insOrder;
        private bool active;

        public DiagnosticJobSequenceStub()
        {
        }
        
        public bool Active 
        { 
            get
            {
                return active;
            } 
            set
            {
                active = value;
            }
        }

        public void AddJob(IDiagnosticJob job)
        {
            this.jobList.Add(job);
        }

        public string Comment
        {
            get { return this.comment; }
            set { this.comment = value; }
        }

        public IGenericParamObjectCollection<IDiagnosticJob> JobList 
        { 
            get { return this.jobList; }
            set { throw new NotImplementedException(); }
        }

        public int InsOrder 
        { 
            get
            {
                return insOrder;
            }
            set
            {
                insOrder = value; 
            }
        }

        public void RemoveJob(IDiagnosticJob job)
        {
            this.jobList.Remove(job);
        }

        public string JobSequenceKey { get; set; }
    }
}
