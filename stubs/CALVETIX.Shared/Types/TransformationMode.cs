// Stand-in for the host's CALVETIX.Shared.Types.TransformationMode: every value name the plug-in uses.
namespace CALVETIX.Shared.Types
{
    // Names of one mode from different revisions share its value (the switches keep Off, Interpolate,
    // VerbalTable and Normalize apart, and FactorOffset from Linearize).
    public enum TransformationMode
    {
        // Plain factor/offset scaling.
        Off = 0,
        FactorOffset = Off,

        // Interpolation table.
        Linearize = 1,
        Interpolate = Linearize,
        TM_Linear = Linearize,

        // Verbal (value to text) table.
        VerbalTable = 2,
        Nominal = VerbalTable,
        Value_to_Text = VerbalTable,

        Text_to_Value = 3,
        Normalize = 4,
        PublicInterface = 5
    }
}
