/*
 * Implements the parameter-object tree of the import model in memory with little behavior of its
 * own. ParamObjectStub is the base node: it keeps children in an untyped ArrayList and keeps a
 * Parent reference, which only AddChild, InsertChildAt and RemoveChild set or clear. The list and
 * collection classes are views over that same inherited childList, and several of their members
 * edit it directly without touching Parent. OdtStub builds its entry collection from a descendant
 * walk, SignalListStub flattens nested signal lists, and SignalStub derives its sign and sampling
 * rate from other state. Most other members just hold a field or return a fixed null, 0 or false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CALVETIX.Acquisition.Model;
using CALVETIX.Import.Interfaces;
using CALVETIX.Shared.Base.ErrorHandling;
using CALVETIX.Shared.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// ODT entry values are kept in plain fields with no range checks, so any byte or UInt32 value
    /// is accepted as given.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class OdtEntryStub : ParamObjectStub, IOdtEntry, ISynchronizableImporterObject
    {

        #region Fields

        byte entryNumber;
        UInt32 address;
        byte addressExt;
        byte offset;
        byte size;

        #endregion

        #region Constructors

        public OdtEntryStub()
            : base()
        {
        }

        #endregion

        #region IOdtEntry Members

        public byte EntryNumber
        {
            get
            {
                return entryNumber;
            }
            set
            {
                this.entryNumber = value;
            }
        }

        public UInt32 Address
        {
            get
            {
                return address;
            }
            set
            {
                this.address = value;
            }
        }

        public byte AddressExt
        {
            get
            {
                return addressExt;
            }
            set
            {
                addressExt = value;
            }
        }

        public byte Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }

        public byte Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }
        /// <summary>
        /// The switch has only a default branch, so every property name, including null, throws
        /// NotImplementedException; no editability can be read from this class.
        /// </summary>
        public virtual bool IsPropertyEditable(string propertyType)
        {
            switch (propertyType)
            {
                default:
                    throw new NotImplementedException(String.Format("Unsupported Property: {0}", propertyType));
            }
        }
        #endregion


    }

    /// <summary>
    /// Typed facade over the inherited childList. Add goes through AddChild and so makes this
    /// collection the item's Parent, while Insert and RemoveAt edit childList directly and leave
    /// Parent unchanged. Contains and CopyTo throw a plain Exception.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class GenericParamObjectCollection<_Type> : ParamObjectListStub, IGenericParamObjectCollection<_Type>, ISignalList where _Type : IParamObject
    {
        public void Add(_Type item)
        {
            AddChild(item);
        }


        public bool Contains(_Type item)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void CopyTo(_Type[] array, int arrayIndex)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Returns false and changes nothing when the item is absent. Otherwise RemoveChild removes
        /// the first equal occurrence and clears the item's Parent only if it still points at this
        /// collection.
        /// </summary>
        public bool Remove(_Type item)
        {
            if (childList.Contains(item))
            {
                this.RemoveChild(item);
                return true;
            }
            return false;
        }

        /// <summary>
        /// An element of another type, for example one stored through the untyped base Add, throws
        /// InvalidCastException here and stops the enumeration.
        /// </summary>
        private _Type GetAt(int i)
        {
            return (_Type)this.childList[i];
        }
        /// <summary>
        /// Reads by index and rechecks Count on each step, so changes to childList during iteration
        /// raise no exception, unlike ArrayList's own enumerator.
        /// </summary>
        public IEnumerator<_Type> GetEnumerator()
        {
            for (int i = 0; i < childList.Count; i++)
            {
                yield return GetAt(i);
            }
        }

        /// <summary>
        /// Uses ArrayList.IndexOf, so the result is the first matching position, or -1 when the
        /// item is absent.
        /// </summary>
        public int IndexOf(_Type item)
        {

            return this.GetChildIndex(item);
        }

        /// <summary>
        /// Bypasses InsertChildAt, so the inserted item's Parent is not assigned.
        /// </summary>
        public void Insert(int index, _Type item)
        {
            childList.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            childList.RemoveAt(index);
        }

        /// <summary>
        /// The getter goes through GetChildAt, which returns null for any index on an empty list
        /// and throws for an out-of-range index on a non-empty one. The setter discards the value,
        /// so assignment through the indexer has no effect.
        /// </summary>
        public _Type this[int index]
        {
            get
            {
                return (_Type)this.GetChildAt(index);
            }
            set { }
        }

        /// <summary>
        /// Returns null rather than an empty array, so callers must check for null.
        /// </summary>
        public virtual ISignalArray GetSignalList()
        {
            return null;
        }

        public ISignalArray GetActiveSignalList()
        {
            return null;
        }
    }

    /// <summary>
    /// Only fixes the element type to IOdt; all behavior comes from the generic collection.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class OdtListStub : GenericParamObjectCollection<IOdt>, IOdtList
    {
 
    }

    [ExcludeFromCodeCoverage]
    public class OdtStub : ParamObjectStub, IOdt, ISynchronizableImporterObject
    {
        byte number;
        public OdtStub()
        {
        }

        public byte Number
        {
            get
            {
                return number;
            }

            set
            {
                number = value;
            }
        }

        /// <summary>
        /// Uses AddChild, so the entry's Parent becomes this ODT and duplicates are allowed.
        /// </summary>
        public void AddOdtEntry(IOdtEntry odtEntry)
        {
            this.AddChild(odtEntry);
        }

        /// <summary>
        /// Builds a new collection on every read from all descendants that are instances of
        /// OdtEntryStub. Entries implemented by other IOdtEntry types are left out, and edits to
        /// the returned collection don't reach this ODT. Because collection.Add goes through
        /// AddChild, each returned entry's Parent is reassigned to the new collection as a side
        /// effect of this getter.
        /// </summary>
        public IOdtEntryList OdtEntries
        {
            get
            {
                OdtEntryCollectionStub collection = new OdtEntryCollectionStub();
                foreach (var item in this.GetChildListWithType(typeof(OdtEntryStub), true))
                {
                    collection.Add((OdtEntryStub) item);
                }
               
                return collection;
            }
        }

        /// <summary>
        /// RemoveChild clears the entry's Parent only if it still points at this ODT, which is no
        /// longer the case after OdtEntries has been read.
        /// </summary>
        public void RemoveOdtEntry(IOdtEntry odtEntry)
        {
            this.RemoveChild(odtEntry);
        }

        /// <summary>
        /// Same as the entry class: the switch has no cases, so every property name throws.
        /// </summary>
        public virtual bool IsPropertyEditable(string propertyType)
        {
            switch (propertyType)
            {
                default:
                    throw new NotImplementedException(String.Format("Unsupported Property: {0}", propertyType));
            }
        }
    }

    /// <summary>
    /// Only fixes the element type to IOdtEntry; all behavior comes from the generic collection.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class OdtEntryCollectionStub : GenericParamObjectCollection<IOdtEntry>, IOdtEntryList 
    {
 
    }

    /// <summary>
    /// List interface over the inherited childList. The IParamObject-typed Add, Insert and Remove
    /// and the indexer setter edit childList directly without setting Parent. The untyped Insert,
    /// the untyped Remove and RemoveAt go through InsertChildAt or RemoveChild and so do maintain
    /// Parent.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ParamObjectListStub : ParamObjectStub, IParamObjectList
    {
        public ParamObjectListStub()
            : base()
        {
            id = -1;
        }

        #region IList<IParamObject> Members

        /// <summary>
        /// The getter casts to ParamObjectStub, so reading a slot that holds any other IParamObject
        /// implementation throws InvalidCastException.
        /// </summary>
        public IParamObject this[int index]
        {
            get
            {
                return (ParamObjectStub)childList[index];
            }
            set
            {
                childList[index] = value;
            }
        }

        /// <summary>
        /// Refuses to add the list to itself and returns -1 in that case. Otherwise it returns the
        /// new position from ArrayList.Add: on an empty list, Add(a) gives 0, Add(b) gives 1, and
        /// Add(this) gives -1 and stores nothing.
        /// </summary>
        public int Add(IParamObject value)
        {
            if (this == value)
                return -1;

            return this.childList.Add(value);
        }

        /// <summary>
        /// Appends the items of poList in their enumeration order, without the self-check of Add
        /// and without setting Parent.
        /// </summary>
        public void AddRange(IParamObjectList poList)
        {
            this.childList.AddRange(poList);
        }


        public void Insert(int index, IParamObject value)
        {
            this.childList.Insert(index, value);
        }

        public int IndexOf(IParamObject value)
        {
            return this.childList.IndexOf(value);
        }

        public bool Contains(IParamObject value)
        {
            return this.childList.Contains(value);
        }

        public void Remove(IParamObject value)
        {
            this.childList.Remove(value);
        }

        public void CopyTo(IParamObject[] array, int index)
        {
            this.childList.CopyTo(array, index);
        }

        public void Clear()
        {
            childList.Clear();
        }

        #endregion

        /// <summary>
        /// Enumerates each item as ParamObjectStub, so an item of another type throws
        /// InvalidCastException. Each item goes through the typed Add, which skips this list itself
        /// if it appears.
        /// </summary>
        public void AddList(IParamObjectList list)
        {
            foreach (ParamObjectStub mpo in list)
            {
                this.Add(mpo);
            }
        }

        #region ICollection Members

        public bool IsSynchronized
        {
            get { return childList.IsSynchronized; }
        }

        public int Count
        {
            get { return childList.Count; }
        }

        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            this.childList.CopyTo(array, index);
        }

        public Object SyncRoot
        {
            get { return childList.SyncRoot; }
        }

        #endregion

        #region IList Members

        /// <summary>
        /// Values that are not IParamObject are ignored and -1 is returned. The returned index
        /// comes from GetChildIndex, which finds the first occurrence, so adding a duplicate
        /// reports the earlier position: with [a], Add(a) gives [a, a] and returns 0.
        /// </summary>
        public int Add(Object value)
        {
            if (value is IParamObject)
            {
                this.childList.Add(value);
                return ((ITraversable)this).GetChildIndex((IParamObject)value);
            }
            return -1;
        }

        /// <summary>
        /// Values that are not IParamObject give false without searching.
        /// </summary>
        public bool Contains(Object value)
        {
            return value is IParamObject && this.Contains((IParamObject)value);
        }

        /// <summary>
        /// Returns -1 for values that are not IParamObject, and otherwise the first matching
        /// position.
        /// </summary>
        public int IndexOf(Object value)
        {
            if (value is IParamObject)
            {
                return ((ITraversable)this).GetChildIndex((IParamObject)value);
            }

            return -1;
        }

        /// <summary>
        /// Values that are not IParamObject are silently ignored; accepted values get this list as
        /// Parent through InsertChildAt.
        /// </summary>
        public void Insert(int index, Object value)
        {
            if (value is IParamObject)
            {
                this.InsertChildAt(index, (IParamObject)value);
            }
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Goes through RemoveChild, so unlike the typed Remove it clears Parent when Parent points
        /// here.
        /// </summary>
        public void Remove(Object value)
        {
            if (value is IParamObject)
            {
                this.RemoveChild((IParamObject)value);
            }
        }

        /// <summary>
        /// Reads the item at the index and then removes its first equal occurrence, which may sit
        /// at another position when duplicates exist: [a, b, a] with RemoveAt(2) becomes [b, a].
        /// </summary>
        public void RemoveAt(int index)
        {
            IParamObject child = this[index];
            this.RemoveChild(child);
        }

        /// <summary>
        /// Reading goes through the typed indexer and its cast; writing a value that is not
        /// IParamObject is silently ignored.
        /// </summary>
        Object System.Collections.IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                if (value is IParamObject)
                {
                    this[index] = (IParamObject)value;
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Base tree node. Children live in childList and the up-link is the Parent field. GetParent,
    /// GetParamList, Clone and the GetChildWithType overloads return null, and IsChildOfAncestor
    /// returns false.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ParamObjectStub : IParamObject
    {
        #region Fields

        protected int id;
        protected IParamObject parent;
        protected bool isRooted;
      
        protected string name = string.Empty;
        protected string text = string.Empty;
        protected string type = string.Empty;
        /// <summary>
        /// Holds children of any type. Every collection view in this file reads and writes this
        /// list, and only the three child-modification methods below keep Parent in step with it.
        /// </summary>
        protected ArrayList childList = new ArrayList();

        #endregion

        #region Constructors

        public ParamObjectStub()
        {
            this.id = -1;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The base check accepts every value and returns its string form; a null value throws
        /// NullReferenceException here. An override may return null together with an
        /// errorDescription to make the Name setter reject the value.
        /// </summary>
        protected virtual object GetCheckedValue(object value, ref string errorDescription)
        {
            return value.ToString();
        }

        #region ICloneable

        /// <summary>
        /// Returns null, so no copy is made and the IDServer is not used.
        /// </summary>
        public virtual object Clone(IDServer idServer)
        {
            return null;
        }

        #endregion

        #region ISerializable

        /// <summary>
        /// Takes only the id; the attributes, parameters and children that are passed in are
        /// ignored.
        /// </summary>
        public virtual void ReadObject(int inId, Hashtable attributeList, Hashtable paramList, ISerializable[] children)
        {
            this.id = inId;
        }

        /// <summary>
        /// Writes back only the id; the three other outputs are always null.
        /// </summary>
        public virtual void WriteObject(out int outId, out Hashtable attributeList, out Hashtable paramList, out ISerializable[] children)
        {
            outId = this.id;
            attributeList = null;
            paramList = null;
            children = null;
        }

        #endregion

        #region ITraversable

        #region ITraversable - Attribut Methods

        public int GetParamCount()
        {
            return 0;
        }



        #endregion

        #region ITraversable - Hierarchische Methoden

        /// <summary>
        /// Always returns null whatever Parent holds, so walking upward must use the Parent
        /// property.
        /// </summary>
        public ITraversable GetParent()
        {
            return null;
        }

        public int GetChildCount()
        {
            return childList.Count;
        }

        public IEnumerable GetChildList()
        {
            return this.childList;
        }

        public int GetChildIndex(ITraversable node)
        {
            return childList.IndexOf(node);
        }

        public bool IsChildOfAncestor(ITraversable ancestor)
        {
            return false;
        }

        /// <summary>
        /// True when childList is empty.
        /// </summary>
        public bool IsLeaf()
        {
            return this.GetChildCount() <= 0;
        }

        /// <summary>
        /// A boxed enum is unboxed to int, which works only when the enum's underlying type is int
        /// and otherwise throws InvalidCastException. Any non-enum value, including a boxed int
        /// such as 2, returns null, and a null argument throws NullReferenceException.
        /// </summary>
        public ITraversable GetChildAt(object enumIndex)
        {
            if (enumIndex.GetType().IsEnum)
            {
                return GetChildAt((int)enumIndex);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// An empty list gives null for any index. A non-empty list throws
        /// ArgumentOutOfRangeException for a bad index and gives null for an element that is not
        /// ITraversable.
        /// </summary>
        public ITraversable GetChildAt(int index)
        {
            if (this.childList.Count == 0)
                return null;

            return childList[index] as ITraversable;

        }

        #endregion

        public IEnumerable GetParamList()
        {
            return null;
        }

        /// <summary>
        /// Enumerates childList directly. GetChildListWithType and the foreach loops in the list
        /// classes rely on this to reach the children.
        /// </summary>
        public virtual IEnumerator GetEnumerator()
        {
            return this.childList.GetEnumerator();
        }
        #endregion

        #region INamedObject

        /// <summary>
        /// There is no setter; the id is -1 from the constructor until ReadObject assigns it.
        /// </summary>
        public int ID
        {
            get
            {
                return this.id;
            }
        }

        public virtual string Name
        { 
            get
            {
                return name;
            }

            // The value passes through GetCheckedValue; a null result throws ApplicationException
            // with the description set by the check, and the stored name is left unchanged.
            set
            {
                string errorDescription = string.Empty;

                var checkedValue = GetCheckedValue(value, ref errorDescription);

                if (checkedValue == null)
                    throw new ApplicationException(errorDescription);

                name = (string)checkedValue;
            }
        }

        /// <summary>
        /// Falls back to Name when no text has been set or it is empty.
        /// </summary>
        public string Text
        {
            get
            {
                if (!String.IsNullOrEmpty(this.text))
                    return this.text;
                return this.Name;
            }
            set
            {
                this.text = value;
            }
        }

        public virtual string Type
        {
            get
            {
                return type;
            }

            set
            {
                this.type = value;
            }
        }
        #endregion



        #region IParamObject

        public IParamObject Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }

        /// <summary>
        /// Starts at the parent, not at this object, and returns the nearest ancestor that is an
        /// instance of the given type, or null when the chain ends. Parent links must not form a
        /// cycle, or the loop never ends.
        /// </summary>
        public IParamObject GetAncestorWithType(Type ancestor)
        {
            IParamObject tmpParent = this.Parent;
            while (tmpParent != null)
            {
                if (ancestor.IsInstanceOfType(tmpParent))
                    return tmpParent;

                tmpParent = tmpParent.Parent;
            }
            return null;
        }

        public IParamObjectList GetAllAncestor()
        {
            return null;
        }

        public IParamObject GetChildWithType(Type childType)
        {
            return null;
        }

        public IParamObject GetChildWithType(Type childType, bool withDescendant)
        {
            return null;
        }

        public bool IsRooted
        {
            get
            {
                return this.isRooted;
            }
        }

        /// <summary>
        /// Collects into a new list, and this object itself is never included. The order is
        /// depth-first pre-order: for A containing B (which contains C) and then D, the result is
        /// B, C, D. A null childType matches every node. Matching uses IsInstanceOfType, so an
        /// interface type works, and the typed Add leaves the Parent of each collected node
        /// unchanged.
        /// </summary>
        public IParamObjectList GetChildListWithType(Type childType, bool withDescendant)
        {
            ParamObjectListStub mpList = new ParamObjectListStub();
            this.GetChildListWithType(this, ref mpList, childType, withDescendant);
            return mpList;
        }

        /// <summary>
        /// Checks only direct children, casting each to ParamObjectStub. IsSubclassOf ignores
        /// interfaces, so passing an interface type always gives false, unlike the instance test in
        /// GetChildListWithType.
        /// </summary>
        public bool HasChildrenOfType(Type childType)
        {
            foreach (ParamObjectStub mpo in childList)
            {
                if (mpo.GetType().IsSubclassOf(childType) || mpo.GetType() == childType)
                    return true;
            }
            return false;
        }

        #region child list modification

        /// <summary>
        /// Appends without removing the child from any previous parent's list, so an object can sit
        /// in two child lists while Parent names only the latest one. Duplicates are allowed.
        /// </summary>
        public void AddChild(object child)
        {
            this.childList.Add(child);
            if (child is IParamObject)
            {
                ((IParamObject)child).Parent = this;
            }
        }

        public void InsertChildAt(int index, object child)
        {
            this.childList.Insert(index, child);
            if (child is IParamObject)
            {
                ((IParamObject)child).Parent = this;
            }
        }

        /// <summary>
        /// Removes the first equal occurrence. Parent is cleared only if it still points here, so
        /// removing a child whose Parent is another node leaves that link intact.
        /// </summary>
        public void RemoveChild(object child)
        {
            this.childList.Remove(child);
            if (child is IParamObject && ((IParamObject)child).Parent == this)
            {
                ((IParamObject)child).Parent = null;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Each child is cast to ParamObjectStub. When a node finds itself among its own children,
        /// it returns instead of skipping that child, so the siblings after it are not visited.
        /// Self-containment is the only cycle that is checked.
        /// </summary>
        private void GetChildListWithType(ParamObjectStub parentObj, ref ParamObjectListStub list, Type childType, bool withDescendant)
        {
            foreach (ParamObjectStub mpo in parentObj)
            {
                if (mpo == parentObj)
                    return;

                if (null != childType)
                {
                    if (childType.IsInstanceOfType(mpo))
                        list.Add(mpo);
                }
                else
                {
                    list.Add(mpo);
                }
                if (withDescendant)
                    this.GetChildListWithType(mpo, ref list, childType, true);
            }
        }
        #endregion

        #endregion

        #endregion
    }

    

    /// <summary>
    /// Holds filter index, mask and value as plain bytes with no validation.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SignalDataFilterStub : ParamObjectStub, IDataFilter
    {
        
        #region Fields

        private byte filterIndex;
        private byte filterMask;
        private byte filterValue;
        #endregion

        #region Constructors

        public SignalDataFilterStub()
            : base()
        {

        }

        #endregion

        #region IDataFilter Members

        public System.Byte FilterIndex
        {
            get
            {
                return this.filterIndex;
            }

            set
            {
                this.filterIndex = value;
            }
        }

        public byte FilterMask
        {
            get
            {
                return this.filterMask;
            }
            set
            {
                this.filterMask = value;
            }
        }

        public byte FilterValue
        {
            get
            {
                return this.filterValue;
            }
            set
            {
                this.filterValue = value;
            }
        }
        #endregion

        
    }

    [ExcludeFromCodeCoverage]
    public class SignalListStub : ParamObjectStub, ISignalList
    {
        #region Constructors

        public SignalListStub()
            : base()
        {
        }

        #endregion

        #region ISignalList Members

        /// <summary>
        /// Builds a new array on each call. Direct ISignal children are added as they are, nested
        /// ISignalList children are expanded recursively, and other children are skipped: [s1,
        /// L(s2, s3), s4] gives [s1, s2, s3, s4]. An item that is both is treated as a signal.
        /// </summary>
        public ISignalArray GetSignalList()
        {
            ISignalArray sigList = new SignalArrayStub();
            foreach (var item in this.childList)
            {
                if (item is ISignal)
                {
                    sigList.Add(item as ISignal);
                }
                else if (item is ISignalList)
                {
                    ISignalList list = (ISignalList)item;
                    sigList.AddRange(list.GetSignalList());
                }
            }

            return sigList;
        }

        /// <summary>
        /// Filters the flattened result, so active signals inside nested lists are included.
        /// Signals start inactive and are left out until Active is set.
        /// </summary>
        public ISignalArray GetActiveSignalList()
        {
            ISignalArray sigList = new SignalArrayStub();
            foreach (ISignal sig in this.GetSignalList())
            {
                if (sig.Active)
                    sigList.Add(sig);
            }

            return sigList;
        }

        /// <summary>
        /// AddSignal and Add do the same thing: both go through AddChild and make this list the
        /// signal's Parent.
        /// </summary>
        public void AddSignal(SignalStub signal)
        {
            AddChild(signal);
        }

        public void RemoveSignal(SignalStub signal)
        {
            this.RemoveChild(signal);
        }

        public void Add(SignalStub signal)
        {
            this.AddChild(signal);
        }

        /// <summary>
        /// Removes directly from childList, so unlike RemoveSignal the signal's Parent still points
        /// here afterwards.
        /// </summary>
        public void Remove(SignalStub signal)
        {
            this.childList.Remove(signal);
        }
        #endregion

        /// <summary>
        /// Goes through InsertChildAt, so Parent is set; a pos greater than Count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void InsertSignalAt(SignalStub signal, int pos)
        {
            this.InsertChildAt(pos, signal);
        }
    }

    [ExcludeFromCodeCoverage]
    public class SignalStub : ParamObjectStub, ISignal, ISynchronizableImporterObject
    {
        #region Constants

        /// <summary>
        /// These are the exact, case-sensitive names that IsPropertyEditable recognises. The
        /// bit-count and start-bit names are protected so that subclasses can use them.
        /// </summary>
        protected const string PROPERTY_BIT_COUNT = "BitCount";
        private const string PROPERTY_BIT_MASK = "BitMask";
        private const string PROPERTY_BYTE_ORDER = "ByteOrder";
        private const string PROPERTY_COMMENT = "Comment";
        private const string PROPERTY_DATA_TYPE = "DataType";
        private const string PROPERTY_DIGITS_AFTER_DECIMAL_POINT = "DigitsAfterDecimalPoint";
        private const string PROPERTY_DISPLAY_IDENTIFIER = "DisplayIdentifier";
        private const string PROPERTY_IS_SIGNED = "IsSigned";
        private const string PROPERTY_FACTOR = "Factor";
        private const string PROPERTY_OFFSET = "Offset";
        private const string PROPERTY_SAMPLING_RATE = "SamplingRate";
        protected const string PROPERTY_START_BIT = "StartBit";
        private const string PROPERTY_UNIT = "PhysicalUnit";
        private const string PROPERTY_DATA_DIRECTION = "DataDirection";
        private const string PROPERTY_CYCLIC = "Cyclic";
        private const string PROPERTY_UPDATE_BIT_POSITION = "UpdateBitPosition";
        private const string PROPERTY_BIT_OPERATION_MODE = "BitOperationMode";
        private const string PROPERTY_BIT_SHIFT_COUNT = "ShiftCount";
        private const string PROPERTY_BIT_SIGN_EXTENDED = "SignExtend";
        #endregion

        #region Fields

       
        private bool active;
        private string comment = String.Empty;
 
        private DataType dataType = DataType.Undefined;
 
        /// <summary>
        /// Until they are set, the physical range defaults to 0 to 10, the bit mask to all 64 bits
        /// set, the bit count to 16, the byte order to MSB and the data type to Undefined.
        /// </summary>
        private double physMin;
        private double physMax = 10;
 
        private string unit = String.Empty;
  
        private ulong bitMask = 0xFFFFFFFFFFFFFFFF;
        private int bitCount = 16;
        private int startBit = 0;
        
        private ByteOrder byteOrder = ByteOrder.MSB;

        private string defaultText;

        private int digits = -1; // no digits

        private string signalKey = string.Empty;
        private string displayIdentifier = string.Empty;

        
        #endregion

        #region Constructors

        /// <summary>
        /// New signals are read-direction and cyclic; Active stays false.
        /// </summary>
        public SignalStub()
        {
            DataDirection = DataDirection.AsRead;
            Cyclic = true;
        }

        #endregion

        #region ISignal Members

        public virtual bool Active
        {
            get
            {
                return this.active;
            }
            set
            {
                this.active = value;
            }
        }

        public String Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                comment = value;
            }
        }

        public DataType DataType
        {
            get
            {
                return this.dataType;
            }
            set
            {
                this.dataType = value;
            }
        }

         /// <summary>
         /// For a signal implementing ICcpSignal or IXcpSignal whose Parent is the matching DAQ
         /// list type, the rate is computed as 1000 divided by that list's SampleInterval, so an
         /// interval of 10 gives 100. In every other case the stored value is returned. The setter
         /// rejects any value that is not greater than zero, NaN included; a value it stores is not
         /// used while such a DAQ parent is present.
         /// </summary>
         public double SamplingRate
        {
            get
            {
                if (this is ICcpSignal)
                {
                    ICcpDaqList daqList = this.Parent as ICcpDaqList;
                    if (daqList != null)
                    {
                        return 1000 / daqList.SampleInterval;
                    }
                } 
                else if (this is IXcpSignal)
                {
                    IXcpDaqList daqList = this.Parent as IXcpDaqList;
                    if (daqList != null)
                    {
                        return 1000 / daqList.SampleInterval;
                    }
                }

                return samplingRate;
            }
            set
            {
                if (value > 0)
                {
                    samplingRate = value;
                }
                else
                {
                    throw new ApplicationException("Sample rate must be positive non null.");
                }
            }
        }
        /// <summary>
        /// Defaults to 0, so a signal whose rate was never set reports 0 even though the setter
        /// rejects 0.
        /// </summary>
        double samplingRate;

        public double PhysMin
        {
            get
            {
                return this.physMin;
            }
            set
            {
                this.physMin = value;
            }
        }

        public double PhysMax
        {
            get
            {
                return this.physMax;
            }
            set
            {
                this.physMax = value;
            }
        }

        public String Unit
        {
            get
            {
                return this.unit;
            }
            set
            {
                this.unit = value;
            }
        }

        public int StartBit
        {
            get
            {
                return this.startBit;
            }
            set
            {
                this.startBit = value;
            }
        }

        

        public ulong BitMask
        {
            get
            {
                return this.bitMask;
            }
            set
            {
                this.bitMask = value;
            }
        }

        public int BitCount
        {
            get
            {
                return this.bitCount;
            }
            set
            {
                this.bitCount = value;
            }
        }

        public ByteOrder ByteOrder
        {
            get
            {
                return this.byteOrder;
            }
            set
            {
                this.byteOrder = value;
            }
        }

 

        /// <summary>
        /// Nothing in these classes assigns defaultText, so this returns null.
        /// </summary>
        public String DefaultText
        {
            get { return defaultText; }
        }

        /// <summary>
        /// Signed integer, signed fix-point and signed counter types give true, and their unsigned
        /// counterparts give false. Every other type, including the default Undefined, gives true.
        /// </summary>
        public Boolean IsSigned
        {
            get
            {
                switch (DataType)
                {
                    case DataType.SInt8:
                    case DataType.SInt16:
                    case DataType.SInt32:
                    case DataType.SInt64:
                    case DataType.ParameterFixPointSigned:
                    case DataType.SCounter:
                        return true;
                    case DataType.UInt8:
                    case DataType.UInt16:
                    case DataType.UInt32:
                    case DataType.UInt64:
                    case DataType.ParameterFixPointUnsigned:
                    case DataType.UCounter:
                        return false;
                    default:
                        return true;
                }
            }
            // Only the eight plain integer types are changed, each to the type of the same width
            // with the other sign: SInt16 set to false becomes UInt16, while UInt16 set to false
            // stays as it is. Counter, fix-point and other types ignore the value, so their
            // IsSigned result does not change.
            set
            {
                switch (DataType)
                {
                    case DataType.SInt8:
                        if(!value)
                            DataType = DataType.UInt8;
                        break;
                    case DataType.SInt16:
                        if (!value)
                            DataType = DataType.UInt16;
                        break;
                    case DataType.SInt32:
                        if (!value)
                            DataType = DataType.UInt32;
                        break;
                    case DataType.SInt64:
                        if (!value)
                            DataType = DataType.UInt64;
                        break;
                    case DataType.UInt8:
                        if (value)
                            DataType = DataType.SInt8;
                        break;
                    case DataType.UInt16:
                        if (value)
                            DataType = DataType.SInt16;
                        break;
                    case DataType.UInt32:
                        if (value)
                            DataType = DataType.SInt32;
                        break;
                    case DataType.UInt64:
                        if (value)
                            DataType = DataType.SInt64;
                        break;
                    
                }
            }
        }

        /// <summary>
        /// Created lazily as an identity scaling with factor 1 and offset 0. Assigning null makes
        /// the next read create a fresh identity scaling.
        /// </summary>
        public IScaling OptScaling
        {
            get
            {
                if (null == optScaling)
                {
                    optScaling = new FactorOffsetScalingStub();
                    ((FactorOffsetScalingStub)optScaling).Factor = 1;
                    ((FactorOffsetScalingStub)optScaling).Offset = 0;

                }
                return this.optScaling;
            }
            set
            {
                this.optScaling = value;
            }
        }
        protected IScaling optScaling;

        /// <summary>
        /// Only equal bounds are rejected, and the order is not checked: (5, 5) throws, while (10,
        /// 0) stores a minimum of 10 and a maximum of 0.
        /// </summary>
        public void SetPhysicalRange(double min, double max)
        {
            if (min == max)
                throw new ParameterValueInvalidException("Minimum und Maximum dürfen nicht gleich sein.");
            physMin = min;
            physMax = max;
        }

        /// <summary>
        /// Applies the same equality check but stores nothing, so a valid call has no effect.
        /// </summary>
        public void SetDisplayRange(double min, double max)
        {
            if (min == max)
                throw new ParameterValueInvalidException("Minimum und Maximum dürfen nicht gleich sein.");
        }
        #endregion

        #region Signal Members

        public int DigitsAfterDecimalPoint
        {
            get
            {
                return this.digits;
            }
            set
            {
                this.digits = value;
            }
        }

        /// <summary>
        /// Set to AsRead by the constructor.
        /// </summary>
        public DataDirection DataDirection
        { get; set; }

        public string SignalKey
        {
            get
            {
                return signalKey;
            }
            set
            {
                signalKey = value;
            }
        }

        /// <summary>
        /// Falls back to Name when no identifier has been set or it is empty.
        /// </summary>
        public string DisplayIdentifier
        {
            get
            {
                if (!String.IsNullOrEmpty(displayIdentifier))
                    return displayIdentifier;

                return this.Name;
            }
            set
            {
                this.displayIdentifier = value;
            }
        }

        public ImportedSignalType SignalType
        { get; protected set; }

        public bool Cyclic
        { get; set; }

        public byte[] InitialValue
        {
            get;
            set;
        }

        public bool UseInitialValue
        {
            get;
            set;
        }


        private string compuMethod = String.Empty;

        public string CompuMethod
        {
            get
            {
                return this.compuMethod;
            }
            set
            {
                compuMethod = value;
            }
        }
        #endregion


        #region ISynchronizableImporterObject Members

        /// <summary>
        /// Matches names exactly: the key for Unit is "PhysicalUnit", so asking about "Unit" throws
        /// NotImplementedException, as does any other name not listed here.
        /// </summary>
        public virtual bool IsPropertyEditable(string propertyType)
        {
            switch (propertyType)
            {
                // editable
                case PROPERTY_COMMENT:
                case PROPERTY_DIGITS_AFTER_DECIMAL_POINT:
                case PROPERTY_FACTOR:
                case PROPERTY_OFFSET:
                case PROPERTY_SAMPLING_RATE:
                case PROPERTY_UNIT:
                case PROPERTY_DISPLAY_IDENTIFIER:
                case PROPERTY_CYCLIC:
                case PROPERTY_UPDATE_BIT_POSITION:
                    return true;

                // not editable
                case PROPERTY_BIT_COUNT:
                case PROPERTY_BIT_MASK:
                case PROPERTY_BYTE_ORDER:
                case PROPERTY_DATA_TYPE:
                case PROPERTY_IS_SIGNED:
                case PROPERTY_START_BIT:
                case PROPERTY_DATA_DIRECTION:
                case PROPERTY_BIT_OPERATION_MODE:
                case PROPERTY_BIT_SHIFT_COUNT:
                case PROPERTY_BIT_SIGN_EXTENDED:
                    return false;

                default:
                    throw new NotImplementedException(String.Format("Unsupported Property: {0}", propertyType));
            }
        }

        #endregion
    }

    /// <summary>
    /// Adds an array index, which defaults to -1, and a name part that is always empty; ArrayIndex
    /// is reported as not editable.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ArraySignalStub : SignalStub
    {
        private int arrayIndex = -1;
        private const string PROPERTY_ARRAY_INDEX = "ArrayIndex";
 
        public ArraySignalStub()
            : base()
        {
        }

        public int ArrayIndex
        {
            get
            {
                return this.arrayIndex;
            }
            set
            {
                this.arrayIndex = value;
            }
        }
 
 
        public string SplittedName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Handles only the array-index name and defers everything else, so unknown names still
        /// throw from the base method.
        /// </summary>
        public override bool IsPropertyEditable(string propertyType)
        {
            if (propertyType == PROPERTY_ARRAY_INDEX)
                return false;
            else
                return base.IsPropertyEditable(propertyType);
        }
    }

}
