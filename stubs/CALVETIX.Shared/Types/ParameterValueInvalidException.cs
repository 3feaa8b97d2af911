// Stand-in for the host's CALVETIX.Shared.Types.ParameterValueInvalidException.
using System;

namespace CALVETIX.Shared.Types
{
    public class ParameterValueInvalidException : Exception
    {
        public ParameterValueInvalidException(string message) : base(message)
        {
        }
    }
}
