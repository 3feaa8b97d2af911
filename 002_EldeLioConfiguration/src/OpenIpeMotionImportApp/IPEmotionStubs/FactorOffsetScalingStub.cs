/*
 * Provides a linear scaling whose transformation mode is fixed at FactorOffset. Factor and Offset
 * start at 1 and 0, so the scaling begins as identity until they are set.
 */
using System;

using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;
using System.Diagnostics.CodeAnalysis;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class FactorOffsetScalingStub : IFactorOffsetScaling
    {
        public FactorOffsetScalingStub()
        {
            Factor = 1;
            Offset = 0;
        }

        public TransformationMode TransformationMode
        {
            get
            {
                return TransformationMode.FactorOffset;
            }
            set
            {
                // Setting FactorOffset has no effect and any other mode throws
                // ApplicationException, so the getter's constant stays true.
                if (value != TransformationMode.FactorOffset)
                {
                    throw new ApplicationException("Unsupported transformation mode for FactorOffsetScaling");
                }
            }
        }

        public double Factor
        {
            get;
            set;
        }

        public double Offset
        {
            get;
            set;
        }
    }
}
