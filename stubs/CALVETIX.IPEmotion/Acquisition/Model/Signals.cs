// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): signals, signal lists and signal data filters, with the members the plug-in uses.
using System.Collections.Generic;
using CALVETIX.Shared.Types;

namespace CALVETIX.Acquisition.Model
{
    public interface ISignal : IParamObject
    {
        bool Active { get; }
    }

    public interface ISignalList
    {
        ISignalArray GetSignalList();
    }

    public interface ISignalArray : IList<ISignal>
    {
        void AddRange(IEnumerable<ISignal> collection);
    }

    public interface IDataFilter : IParamObject
    {
    }

    public interface IVariableSizedSignalDefinition
    {
        int PrefixedLengthBits { get; }
        StringTerminationType StringTermination { get; }
        StringEncodingType StringEncoding { get; }
        StringLengthInfoType StringLengthInfo { get; }
        uint StringMinLength { get; }
        uint StringMaxLength { get; }
    }

    public interface IImportedSignal
    {
    }

    public interface IMultidimensionalArraySignal
    {
    }

    public interface ICharacteristicDescription
    {
    }
}
