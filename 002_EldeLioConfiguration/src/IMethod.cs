using CALVETIX.IPEmotion.Acquisition.MalApi;


namespace EldeLio
{
    public interface IMethod
    {
        /// <summary>
        /// get MalNode of method
        /// </summary>
        IMalNode MalNode { get; }

        /// <summary>
        /// adds a string with information + "dataset index" to Status- and Error-list for SG-, GPS and CAN-signals to trace faulty source
        /// </summary>
        string ValidationPropertyName(string newName);

        /// <summary>
        /// used to inform method engines about a new item name
        /// </summary>
        void NotificationPropertyName(string newName);

        /// <summary>
        /// Exposed alongside MalNode; the interface does not say whether both refer to the same
        /// node.
        /// </summary>
        IMalNode MethodMalNode { get; }

        /// <summary>
        /// Alias
        /// </summary>
        string Alias { get; set; }

        /// <summary>
        /// ExportAlias falls back to this value when no Alias is defined.
        /// </summary>
        string ExportName { get; }

        /// <summary>
        /// returns the alias or the "ExportName", if no alias is defined
        /// </summary>
        string ExportAlias { get; }
    }
}
