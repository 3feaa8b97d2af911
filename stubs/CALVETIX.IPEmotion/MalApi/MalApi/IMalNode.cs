// Stand-in for the IPEmotion host's MAL API (CALVETIX.IPEmotion.Acquisition.MalApi): the members the plug-in uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CALVETIX.Shared.Types;

namespace CALVETIX.IPEmotion.Acquisition.MalApi
{
    /// <summary>A node of the host's project tree; the plug-in's object for the node is its <see cref="Extension"/>.</summary>
    public interface IMalNode
    {
        string Name { get; set; }
        string Comment { get; set; }
        bool Active { get; set; }
        bool Visible { get; set; }
        string TypeName { get; }
        string TypeId { get; }
        string Reference { get; }
        string ExternalSource { get; set; }
        string CustomDirectory { get; }
        double SampleRate { get; }

        IMalNodeExtension Extension { get; }
        IMalNodeExtension ParentExtension { get; }
        IMalNode ParentMalNode { get; }
        List<IMalNode> ChildMalNodeList { get; }
        List<IMalNodeExtension> ChildExtensionList { get; }
        IMalSystem MalSystem { get; }
        IMalConfiguration MalConfiguration { get; }
        IMalDescription MalDescription { get; }

        /// <summary>Raised before the node is deleted; a handler sets Cancel to keep it.</summary>
        event CancelEventHandler MalNodeDeletion;

        IMalNode AddComponent(string typeName);
        void RemoveComponent(IMalNode node, bool userDelete = true);
        void MoveComponent(IMalNode node, int index);
        void ChangeComponent(IMalNode node, string newTypeName);

        IMalNode GetAncestorOfType(string typeName);
        IMalNode GetAncestorOfType(Type type);
        /// <summary>The children of the type; without the flag the whole subtree (the plug-in finds PLP connectors below their devices so).</summary>
        List<IMalNode> GetChildListOfType(string typeName, bool includeGrandChildren = true);
        IMalNode GetFirstChildOfType(string typeName, bool includeGrandChildren = true);
        List<IMalChannel> GetChannelList();
        List<IMalChannel> GetActiveChannelList();

        object GetParameter(string name);
        void SetParameter(string name, object value);
        object ReadParameterValue(string name, object defaultValue);
        void WriteParameterValue(string name, object value);
        bool HasParameterValue(string name);
        void RemoveParameterValue(string name);
        List<string> GetParameterList();
        string FormatParameterValue(string name, object value);
        object ScanParameterValue(string name, object value, ref string error);

        void AddStatusInformation(string text);
        void AddStatusExclamation(string text);
        /// <summary>Shows a status message kept by id (replaced by a later one with the id, removed by RemoveStatus).</summary>
        void AddStatus(ushort id, StatusType type, string text);
        void RemoveStatus(ushort id);
        void AddPopupMessage(StatusType type, string text);
        void AddLoggingError(DateTime time, string text);
        void TraceInformation(string text);
        void SetCurrentOperation(string text);

        // Scaling of a channel; the plug-in also sets it through IMalNode (EcuSignalStatus).
        TransformationMode TransformationMode { get; set; }
        void AddVerbalTablePoint(double min, double max, string text);
    }
}
