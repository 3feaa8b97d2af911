/*
 * Conversion table that maps raw double keys to double values, kept sorted by key because the
 * class is itself a SortedDictionary. Adding an existing key with Add throws ArgumentException,
 * while the indexer overwrites the value. Only the linear transformation mode is supported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class CompuTabScalingStub : SortedDictionary<double, double>, ICompuTabScaling
    {
        public CompuTabScalingStub()
        {
            this.DefaultText = null;
            this.Factor = 1.0;
            this.Offset = 0.0;
        }

        #region ICompuTabScaling Members

        public TransformationMode TransformationMode
        {
            get
            {
                return TransformationMode.TM_Linear;
            }
            // Any value other than TM_Linear throws ApplicationException. Assigning TM_Linear is
            // accepted and changes nothing, since the getter always returns TM_Linear.
            set
            {
                if (value != TransformationMode.TM_Linear)
                {
                    throw new ApplicationException("Unsupported transformation mode for CompuTab");
                }
            }
        }
        public double Factor { get; set; }

        public double Offset { get; set; }

        public string DefaultText { get; set; }

        #endregion
    }
}
