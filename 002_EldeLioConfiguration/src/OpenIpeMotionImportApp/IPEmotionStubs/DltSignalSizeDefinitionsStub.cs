/*
 * Keeps an ordered in-memory list of DLT size definitions. Entries come only from CreateNewEntry
 * or AddEntryClone; each builds a DltSignalSizeDefinitionStub, appends it and returns it so the
 * caller can fill it or keep it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs;

[SuppressMessage("ReSharper", "UnassignedGetOnlyAutoProperty")]
[ExcludeFromCodeCoverage]
public class DltSignalSizeDefinitionsStub : IDltSignalSizeDefinitions
{
    /// <summary>
    /// Insertion order is index order for GetEntry; for example, two CreateNewEntry calls give
    /// indexes 0 and 1.
    /// </summary>
    private readonly List<IDltSignalSizeDefinition> _signalDefinitions = new();

    public IDltSignalSizeDefinition CreateNewEntry()
    {
        var newDefinition = new DltSignalSizeDefinitionStub();
        _signalDefinitions.Add(newDefinition);

        return newDefinition;
    }

    public IDltSignalSizeDefinition AddEntryClone(IDltSignalSizeDefinition source)
    {
        var newDefinition = new DltSignalSizeDefinitionStub(source);
        _signalDefinitions.Add(newDefinition);

        return newDefinition;
    }

    public void Clear()
    {
        _signalDefinitions.Clear();
    }

    public int GetEntryCount()
    {
        return _signalDefinitions.Count;
    }

    public IDltSignalSizeDefinition GetEntry(int index)
    {
        // The cast holds because every stored entry was created as DltSignalSizeDefinitionStub
        // above. An index outside 0 to GetEntryCount()-1 throws ArgumentOutOfRangeException from
        // the list.
        return (DltSignalSizeDefinitionStub)_signalDefinitions[index];
    }
}
