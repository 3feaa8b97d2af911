using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;


namespace EldeLio
{
    /// <summary>
    /// Links pair a target node with a link node, and both are passed as IMalNode.
    /// </summary>
    public interface ICustomLinkContainer
    {
        string GetLinkTypeName(IMalNode linkTargetNode);
        IMalNode AddComponent(string typeName, string name);
        List<IMalNode> GetLinkTargetNodes();

        /// <summary>
        /// basic init only for target and link
        /// </summary>
        void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode);
        /// <summary>
        /// Returns a plain int index; this interface defines no separate not-found value.
        /// </summary>
        int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode);

        /// <summary>
        /// If it is a custom-link then parameter named "Type" exists with a clear text name.
        /// </summary>
        /// <returns>name of the target type of this link</returns>
        string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode);

        /// <summary>
        /// Checks all existing links for topological validity.
        /// </summary>
        ConfigurationState CheckStateOfCustomLinks();
    }

}
