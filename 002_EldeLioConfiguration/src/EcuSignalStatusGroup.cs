namespace EldeLio
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// EcuStatusGroup. derived from Logger Object
    /// </summary>
    public class EcuSignalStatusGroup : LoggerObject
    {
        /// <summary>
        /// Gets called when the user has created a new node.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override void InitAfterUserCreate()
        {
            // The group has no setup of its own and only passes creation on to its children.
            this.InitAfterUserCreateForChildren();
        }

        /// <summary>
        /// This method gets called when the user wants to delete the node. Here you can
        /// do some cleanup for the extension.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
            // Deletion cleanup is likewise left entirely to the children.
            this.CleanupBeforeUserDeleteForChildren();
        }
    }
}
