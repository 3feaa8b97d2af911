/*
 * Adds a second formula, stored in another node parameter, to the single formula that FormulaOwner
 * handles, and runs load, validation, cleanup, editing and export on both. SetMalNode must run
 * first, because it creates FormulaHandler2 for the node and gives each handler its own error
 * status id. The second handler then follows the base handler through each step. CheckFormula
 * combines the results of both validations into one ConfigurationState.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class DoubleFormulaOwner : FormulaOwner
    {
        /// <summary>
        /// Error code that both validations in CheckFormula compare against to detect a failed term
        /// creation.
        /// </summary>
        private const uint TermCreationFailedCode = FormulaWorkspaceOwner.ErrorTermCreationFailed;

        protected readonly string FormulaStringParameterName2;
        public FormulaHandler FormulaHandler2 { get; protected set; }

        public override List<FormulaSyntaxConverter.Calctable> Calctables
        {
            get
            {
                List<FormulaSyntaxConverter.Calctable> tables = base.Calctables;
                // The second formula's tables are added only when its export gives non-empty text,
                // so an empty second formula adds no tables.
                if (!string.IsNullOrEmpty(FormulaHandler2.DoExport()))
                {
                    tables.AddRange(FormulaHandler2.Calctables);
                }

                return tables;
            }
        }

        protected DoubleFormulaOwner(string paramFormulaString1, string paramFormulaString2) 
            : base(paramFormulaString1)
        {
            FormulaStringParameterName2 = paramFormulaString2;
        }

        // make Formula2 field publicly readable
        public string Formula2
        {
            get { return (string)MalNode.ReadParameterValue(FormulaStringParameterName2, string.Empty); }
        }

        protected override void SetMalNode(IMalNode node)
        {
            base.SetMalNode(node);
            // FormulaHandler2 stays null until this runs, so every member that uses it needs the
            // node to be set first.
            FormulaHandler2 = new FormulaHandler(node, FormulaStringParameterName2, GetFormulaWorkspaceOwner());
            // Separate status ids keep the errors of the two formulas apart in ManageErrorStatus.
            FormulaHandler.FormulaErrorStatusId = LoggerObject.UniqueStatusId.ErrorFormulaTopInvalid;
            FormulaHandler2.FormulaErrorStatusId = LoggerObject.UniqueStatusId.ErrorFormulaBottomInvalid;
        }

        public override void InitAfterLoad()
        {
            // Both formulas are validated before the base load logic runs.
            FormulaHandler.ValidateFormula(false);
            FormulaHandler2.ValidateFormula(false);

            base.InitAfterLoad();
        }

        public override void CleanupBeforeUserDelete()
        {
            // The second formula is removed before the base cleanup runs.
            FormulaHandler2.RemoveFormulaIfNecessary();
            base.CleanupBeforeUserDelete();
        }

        [ExcludeFromCodeCoverage]
        public override ConfigurationState CheckFormula()
        {
            ConfigurationState state = ConfigurationState.Ok;

            uint errCode;
            string validationResult =
              FormulaHandler.ValidateFormulaWithReturnCode(out errCode, false);

            uint errCode2;
            string validationResult2 =
              FormulaHandler2.ValidateFormulaWithReturnCode(out errCode2, false);

            bool blnValidationResultIsNotNull = !string.IsNullOrEmpty(validationResult);
            bool blnValidationResult2IsNotNull = !string.IsNullOrEmpty(validationResult2);

            // Each ManageErrorStatus result is OR-ed into state, so one accumulated value is
            // returned.
            state |= ManageErrorStatus(FormulaHandler.FormulaErrorStatusId, validationResult, blnValidationResultIsNotNull);
            state |= ManageErrorStatus(FormulaHandler2.FormulaErrorStatusId, validationResult2, blnValidationResult2IsNotNull);

            // A term-creation failure is reported only when BackupFormula is empty. Both formulas
            // report it under the same status id and message.
            bool blnBackupFormulaIsNullOrEmpty = string.IsNullOrEmpty(BackupFormula);
            // Term creation fails? (scripting error)
            bool wrongFormula1 = blnBackupFormulaIsNullOrEmpty &&
                                 errCode == TermCreationFailedCode;

            state |= ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorGeneralExternalReferenceNotFound, Resources.ErrorCreationOfCfgTermFailed, wrongFormula1);

            // Term creation fails? (scripting error)
            bool wrongFormula2 = blnBackupFormulaIsNullOrEmpty &&
                                 errCode2 == TermCreationFailedCode;

            state |= ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorGeneralExternalReferenceNotFound, Resources.ErrorCreationOfCfgTermFailed, wrongFormula2);

            return state;
        }

        public string ValidateFormula2(string newValue)
        {
            return FormulaHandler2.ValidateFormula(newValue, true);
        }

        [ExcludeFromCodeCoverage]
        public void ShowFormulaEditor2(IMalNode[] nodes)
        {
            // Each node's Extension is cast to DoubleFormulaOwner, so a node with any other
            // extension type throws InvalidCastException.
            FormulaHandler[] nodeFormulas = nodes.Select(x => ((DoubleFormulaOwner)x.Extension).FormulaHandler2).ToArray();
            ShowFormulaEditDialog(nodes, nodeFormulas);
        }

        public void ExportFormulaString2(DatalogConfigurationWriter iw)
        {
            // Writes the exported second formula under its own parameter name.
            iw.WriteParameter(FormulaStringParameterName2, FormulaHandler2.DoExport(), DatalogParameterType.StringWithoutInvComma);
        }
    }
}
