// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): the parameter object tree (objects, lists, collections), with the members the plug-in uses.
using System.Collections;
using System.Collections.Generic;

namespace CALVETIX.Acquisition.Model
{
    public interface ITraversable
    {
        int GetChildIndex(ITraversable node);
    }

    public interface ISerializable
    {
    }

    public interface IParamObject : ITraversable
    {
        IParamObject Parent { get; set; }
    }

    public interface IParamObjectList : IList
    {
    }

    public interface IGenericParamObjectCollection<T> : IList<T>
    {
    }
}
