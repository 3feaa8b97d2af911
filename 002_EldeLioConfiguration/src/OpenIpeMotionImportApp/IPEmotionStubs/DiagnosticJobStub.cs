/*
 * Holds one diagnostic job as plain backing fields plus five lists: parameters, DTC DOPs,
 * functional classes, and positive and negative responses. The lists are created once per instance
 * and their getters hand out the live list, so callers change them in place. Response lists also
 * keep a parent link: adding a response sets its Parent to this job and removing it sets Parent to
 * null. Setters for ParameterList throw and setters for the response lists discard the value, so a
 * list instance never changes after construction. GetByteStream and IsPropertyEditable return
 * fixed results that do not depend on field values.
 */
using CALVETIX.Acquisition.Model;
using CALVETIX.Import.Interfaces;
using CALVETIX.Shared.Model;
using CALVETIX.Shared.Types;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class DiagnosticJobStub : ParamObjectStub, IDiagnosticJob
    {

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        /// <summary>
        /// This class does no null or duplicate check; the item goes into the same collection that
        /// ParameterList returns.
        /// </summary>
        public void AddParameter(IDiagnosticJobParameter job)
        {
            paramList.Add(job);
        }

        public string JobKey { get; set; }

        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        /// <summary>
        /// Transforms parameter to byte stream for validation purpose.
        /// </summary>
        /// <returns>an empty byte stream</returns>
        public byte[] GetByteStream()
        {
            // A new zero-length array is returned on each call, so the stream is empty for every
            // job whatever its fields hold.
            return new byte[0];
        }

        public int InsOrder
        {
            get { return insOrder; }
            set { insOrder = value; }
        }

        public ushort JobIdent
        {
            get { return jobIdent; }
            set { jobIdent = value; }
        }

        public uint JobRequestRate
        {
            get { return jobRequestRate; }
            set { jobRequestRate = value; }
        }

        public short JobType
        {
            get { return jobType; }
            set { jobType = value; }
        }

        public JobMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        /// <summary>
        /// There is no setter; callers can only change the contents, either through this live list
        /// or through ClearDtcDops and AddDtcDop.
        /// </summary>
        public IList<IDtcDop> DtcDops
        {
            get { return dtcDops; }
        }

        public void ClearDtcDops()
        {
            dtcDops.Clear();
        }

        public void AddDtcDop(IDtcDop dtcDop)
        {
            dtcDops.Add(dtcDop);
        }

        public IGenericParamObjectCollection<IDiagnosticJobParameter> ParameterList
        {
            get
            {
                return paramList;
            }
            set
            {
                // Assigning a collection always throws, so parameters change only through
                // AddParameter, RemoveParameter or the returned collection.
                throw new NotImplementedException();
            }
        }

        public void RemoveParameter(IDiagnosticJobParameter param)
        {
            paramList.Remove(param);
        }

        /// <summary>
        /// The list add comes first and the parent link second. The cast needs the response to
        /// implement IParamObject, otherwise it throws InvalidCastException, and a null response
        /// throws when Parent is set.
        /// </summary>
        public void AddPositiveResponse(IDiagnosticPositiveResponse responseMessage)
        {
            positiveResponseList.Add(responseMessage);
            ((IParamObject)responseMessage).Parent = this;
        }

        /// <summary>
        /// Parent is cleared before the removal, even when the response was never in this job's
        /// list.
        /// </summary>
        public void RemovePositiveResponse(IDiagnosticPositiveResponse responseMessage)
        {
            ((IParamObject)responseMessage).Parent = null;
            positiveResponseList.Remove(responseMessage);
        }

        public IList<IDiagnosticPositiveResponse> PositiveResponseList
        {
            get
            {
                return positiveResponseList;
            }
            // The assigned value is dropped so the list built at construction stays in place.
            set
            {
                // ignore
            }
        }

        public void AddNegativeResponse(IDiagnosticNegativeResponse responseMessage)
        {
            negativeResponseList.Add(responseMessage);
            ((IParamObject)responseMessage).Parent = this;
        }

        public void RemoveNegativeResponse(IDiagnosticNegativeResponse responseMessage)
        {
            ((IParamObject)responseMessage).Parent = null;
            negativeResponseList.Remove(responseMessage);
        }

        public IList<IDiagnosticNegativeResponse> NegativeResponseList
        {
            get
            {
                return negativeResponseList;
            }
            set
            {
                // ignore
            }
        }

        /// <summary>
        /// There is no add method here; entries are added through the returned list.
        /// </summary>
        public IList<string> FunctionalClasses
        {
            get { return functionalClasses; }
        }

        public virtual bool IsPropertyEditable(string propertyType)
        {
            // Every property name throws here, including null, so no property is reported as
            // editable or read-only.
            throw new NotImplementedException(String.Format("Unsupported Property: {0}", propertyType));
        }

        private bool active;
        private string comment = String.Empty;
        private readonly GenericParamObjectCollection<IDiagnosticJobParameter> paramList = new GenericParamObjectCollection<IDiagnosticJobParameter>();
        private int insOrder;
        private ushort jobIdent;
        private uint jobRequestRate;
        private short jobType;
        /// <summary>
        /// A new job starts in ApplPlusCan mode until Mode is set.
        /// </summary>
        private JobMode mode = JobMode.ApplPlusCan;
        private readonly IList<IDtcDop> dtcDops = new List<IDtcDop>();
        private readonly IList<string> functionalClasses = new List<string>();
        private readonly IList<IDiagnosticPositiveResponse> positiveResponseList = new List<IDiagnosticPositiveResponse>();
        private readonly IList<IDiagnosticNegativeResponse> negativeResponseList = new List<IDiagnosticNegativeResponse>();
    }
}
