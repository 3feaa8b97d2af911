using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEformulaCtc.Wrapper;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base.ErrorHandling;
using System.Linq;
using System.Xml.Serialization;

namespace EldeLio
{
    /// <summary>
    /// Link of a trigger to a trigger level of a trigger group or monitoring range.
    /// </summary>
    public class TriggerLevelLevel : DoubleFormulaOwner
    {
        /// <summary>
        /// Formula is the set term and Formula2 is the reset term.
        /// </summary>
        public TriggerLevelLevel() : base("setterm", "resetterm")
        { }

        /// <summary>
        /// Mode of the trigger e.g. set and reset value.
        /// </summary>
        public byte Mode
        {
            // The unboxing cast requires the parameter to hold a byte. Mode 1 enables the reset
            // term.
            get { return (byte)MalNode.GetParameter("Mode"); }
        }

        /// <summary>
        /// Initializes the level.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            // priority for new items
            if (MalNode.ParentMalNode.ChildMalNodeList.All(x => (x != MalNode)))
                MalNode.WriteParameterValue("priority", (uint)MalNode.ParentMalNode.ChildMalNodeList.Count + 1);

            // The priority above is assigned only while the node is not yet in its parent's list,
            // as count + 1; with three existing levels it gets 4.
            base.InitAfterUserCreate();
        }

        /// <summary>
        /// Fixes priorities for child nodes.
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            // The node is moved to the end before the child priorities are set, so the remaining
            // levels keep their relative order ahead of it.
            MalNode.ParentMalNode.MoveComponent(MalNode, MalNode.ParentMalNode.ChildMalNodeList.Count - 1);
            Helper.SetPriorityForChildren(MalNode.ParentMalNode);

            base.CleanupBeforeUserDelete();
        }

        /// <summary>
        /// Check mode validation
        /// </summary>
        public string ValidationParameterMode(byte newValue)
        {
            // A mode change only refreshes the formula status and is never rejected.
            CheckFormulas();
            return string.Empty;
        }

        /// <summary>
        /// Check for validation of formula
        /// </summary>
        public string ValidateFormulaSet(string newFormula)
        {
            // The other formula is revalidated so its status stays current; only the result for
            // the new formula is returned.
            ValidateFormula2(Formula2);
            return ValidateFormula(newFormula);
        }

        public string ValidateFormulaReset(string newFormula)
        {
            ValidateFormula(Formula);
            return ValidateFormula2(newFormula);
        }


        /// <summary>
        /// Main Check formula topFormula and bottomOperand
        /// </summary>
        public ConfigurationState CheckFormulas()
        {
            ConfigurationState state = ConfigurationState.Ok;

            bool topFormulaInvalid = false;
            bool bottomFormulaInvalid = false;

            string Err_TopFormula = FormulaHandler.ValidateFormula(false);
            string Err_BottomFormula = FormulaHandler2.ValidateFormula(false);
            topFormulaInvalid = !string.IsNullOrEmpty(Err_TopFormula);
            // Reset-term errors count only in mode 1.
            bottomFormulaInvalid = Mode == 1 && !string.IsNullOrEmpty(Err_BottomFormula);

            // Both calls always run, so a formula that is now valid clears its earlier error.
            state |= ManageErrorStatus(UniqueStatusId.ErrorFormulaTopInvalid, Err_TopFormula, topFormulaInvalid);
            state |= ManageErrorStatus(UniqueStatusId.ErrorFormulaBottomInvalid, Err_BottomFormula, bottomFormulaInvalid);


            return state;
        }

        /// <summary>
        /// Check configuration of the object.
        /// This is called when opening the configuration with "Check configuration".
        /// </summary>
        /// <returns>Configuration state of the this object</returns>
        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | CheckFormulas();
        }

        /// <summary>
        /// Implement the export to XML file in DataLog format
        /// </summary>
        /// <param name="iw">Data log writer</param>
        /// <returns>Empty string. If an error occurs, it is returned</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            iw.WriteOpenTag("level");

            // The unboxing cast requires priority to be stored as uint.
            iw.WriteParameter("num", (uint)MalNode.GetParameter("priority"), DatalogParameterType.Integer);

            ExportFormulaString(iw);

            // The reset term is exported only in mode 1, matching the check above.
            if (Mode == 1)
                ExportFormulaString2(iw);

            iw.WriteParameter("timeout", MalNode, DatalogParameterType.Milliseconds);

            iw.WriteCloseTag("level");

            return string.Empty;
        }
    }
}
