using CALVETIX.IPEmotion.Acquisition.MalApi;


namespace EldeLio
{
    /// <summary>
    /// IsSignal and IsTrigger are separate flags; nothing here stops both, or neither, from being
    /// true.
    /// </summary>
    public interface IFormulaOperand
    {
        IMalNode MalNode { get; }

        event NodeChangedEventHandler NodeChanged;

        bool IsSignal { get; }
        bool IsTrigger { get; }

        int Id { get; }

        /// <summary>
        /// This should be used only while generating temp list of operands from formula and disfavouring unused stored operands in node.
        /// </summary>
        bool DeletionRequested { get; }
    }
}
