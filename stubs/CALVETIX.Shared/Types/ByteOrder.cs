// Stand-in for the host's CALVETIX.Shared.Types.ByteOrder: every value name the plug-in uses.
namespace CALVETIX.Shared.Types
{
    // The plug-in's revisions use several names for one byte order; names of one order share its value.
    // Switches that tell MotorolaMsbFirst from MotorolaLsbFirst and DecreasingValues from
    // DecreasingValuesContiguous keep those apart.
    public enum ByteOrder
    {
        Intel = 0,
        IntelFormat = Intel,
        IntelMsbFirst = Intel,
        LITTLE_ENDIAN = Intel,
        IncreasingValues = Intel,

        // Motorola, start bit = most significant bit ("backward").
        Motorola_MSB = 1,
        Motorola = Motorola_MSB,
        MotorolaBW = Motorola_MSB,
        MotorolaMsbFirst = Motorola_MSB,
        MSB = Motorola_MSB,
        MsbFirst = Motorola_MSB,
        DecreasingValues = Motorola_MSB,

        // Motorola, start bit = least significant bit ("forward").
        Motorola_LSB = 2,
        MotorolaFWLsb = Motorola_LSB,
        MotorolaLsbFirst = Motorola_LSB,
        DecreasingValuesContiguous = Motorola_LSB,

        Undefined = 3
    }
}
