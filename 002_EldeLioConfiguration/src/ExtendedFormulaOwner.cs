/*
 * Formula owner on the "term" parameter that enables its moving-average and delay depths only when
 * the converted formula expression contains the matching keyword. Before checking, validating or
 * exporting, it reads movingavgdepth from the node and sets the handler's MeanIsMovingavg flag, so
 * the flag matches the current formula and depth.
 */
using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class ExtendedFormulaOwner : FormulaOwner
    {
        private bool EnableParameter(string key)
        {
            try
            {
                FormulaSyntaxConverter converter =
                    new FormulaSyntaxConverter(Formula, null, true, "");
                // This is a plain substring test on the converted expression. Any exception during
                // conversion returns false, so a formula that cannot be converted disables both
                // depths.
                return converter.ExpressionCTC.Contains(key);
            }
            catch
            {
                return false;
            }
        }

        public bool EnableMovingAvgDepth
        {
            get { return EnableParameter("movingavg"); }
        }

        public bool EnableDelayDepth
        {
            get { return EnableParameter("delay"); }
        }

        private void UpdateMeanIsMovingavg()
        {
            uint depth = (uint)MalNode.ReadParameterValue("movingavgdepth", (uint)0);

            // For example, a formula using movingavg with depth 0 gives false, while depth 5 gives
            // true.
            FormulaHandler.MeanIsMovingavg = EnableMovingAvgDepth && (depth != 0);
        }

        public override ConfigurationState CheckFormula()
        {
            UpdateMeanIsMovingavg();
            return base.CheckFormula();
        }

        public override string ValidateFormula(string newValue)
        {
            UpdateMeanIsMovingavg();
            return base.ValidateFormula(newValue);
        }

        public void NotificationParameterMovingavgdepth(uint newValue)
        {
            // Revalidates the stored formula, and this path reads the depth again from the node.
            ValidateFormula(Formula);
        }

        public void ExportFormulaWithParameters(DatalogConfigurationWriter iw)
        {
            // call UpdateMeanIsMovingavg first, otherwise the mean flag is not written correctly
            UpdateMeanIsMovingavg();

            // the mean for [term] and the global variables movingavgdepth and delaydepth
            // will be exported as well independently of their real use in the formula.
            ExportFormulaString(iw);
            iw.WriteParameter("movingavgdepth", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("delaydepth", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("updaterate", MalNode.SampleRate, DatalogParameterType.Double);
        }

        // Constructor
        public ExtendedFormulaOwner()
            : base("term")
        {
        }
    }
}
