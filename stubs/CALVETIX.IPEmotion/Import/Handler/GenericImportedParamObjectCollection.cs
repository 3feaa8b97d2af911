// Stand-in for the IPEmotion host's import handler (CALVETIX.Import.Handler): the collections of imported parameter objects the plug-in creates.
using System.Collections.Generic;
using CALVETIX.Acquisition.Model;

namespace CALVETIX.Import.Handler
{
    public class GenericImportedParamObjectCollection<T> : List<T>, IGenericParamObjectCollection<T>
    {
    }

    public class ImportedTransmissionClassList : GenericImportedParamObjectCollection<ITransmissionClass>, ITransmissionClassList
    {
    }
}
