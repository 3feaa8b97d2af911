// Stand-in for the host's CALVETIX.Shared.Types.CanMessageHelper: the start bit conversions the plug-in calls.
namespace CALVETIX.Shared.Types
{
    // Bits are numbered as in a DBC file (byte * 8 + bit, bit 0 = least significant bit of a byte).
    // Intel and Motorola forward LSB give the signal's least significant bit, Motorola (backward MSB) its
    // most significant bit; a conversion keeps the least significant bit where it is.
    public static class CanMessageHelper
    {
        public static int IntelToMotorolaStartbit(int startBit, int bitCount)
        {
            return BigEndianIndex(BigEndianIndex(startBit) - (bitCount - 1));
        }

        public static int MotorolaToIntelStartbit(int startBit, int bitCount)
        {
            return BigEndianIndex(BigEndianIndex(startBit) + (bitCount - 1));
        }

        public static int IntelToMotorolaForwardwardLsbStartbit(int startBit, int bitCount)
        {
            return startBit;
        }

        public static int MotorolaForwardwardLsbToIntelStartbit(int startBit, int bitCount)
        {
            return startBit;
        }

        public static int MotorolaForwardLsbToMotorolaBackwardMsbStartbit(int startBit, int bitCount)
        {
            return IntelToMotorolaStartbit(startBit, bitCount);
        }

        // Position of a bit when the message is read as one big-endian number from its first bit on,
        // and back (the mapping is its own inverse: it mirrors the bit within its byte).
        private static int BigEndianIndex(int bit)
        {
            int byteIndex = bit >= 0 ? bit / 8 : (bit - 7) / 8;
            return byteIndex * 8 + 7 - (bit - byteIndex * 8);
        }
    }
}
