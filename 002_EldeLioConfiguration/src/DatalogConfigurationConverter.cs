/*
 * Turns IPv4 addresses and netmasks stored as 32-bit integers into text, as a dotted quad or as a
 * prefix length; the struct only pairs the raw values, and the static methods keep no state.
 */
using System;

namespace EldeLio
{
    public struct IpV4AddressNetMask
    {
        public uint IpAddress;

        public uint NetMask;

        public IpV4AddressNetMask(uint ip, uint nm)
        {
            IpAddress = ip;
            NetMask = nm;
        }
    }

    public class DatalogConfigurationConverter
    {
        /// <summary>
        /// Konvertiert eine uint mit einer ip-Adresse in einen String.
        /// </summary>
        /// <returns>Die als String repräsentierte IP-Adresse.</returns>
        public static string ConvertUintToIpv4String(uint val)
        {
            byte[] ip = new byte[4];
            // Each byte is masked and shifted down, so 0xC0A80101 gives ip[3]=192, ip[2]=168,
            // ip[1]=1 and ip[0]=1.
            ip[0] = Convert.ToByte(val & 0x000000FF);
            ip[1] = Convert.ToByte((val & 0x0000FF00) >> 8);
            ip[2] = Convert.ToByte((val & 0x00FF0000) >> 16);
            ip[3] = Convert.ToByte((val & 0xFF000000) >> 24);

            return $"{ip[3]}.{ip[2]}.{ip[1]}.{ip[0]}";
        }

        public static string ConvertUintToBitMaskCount(uint netmask)
        {
            int count = 0;
            uint mask = 0x8000_0000;

            // Counts every set bit, not only the leading ones: 0xFFFFFF00 gives "24", and zero
            // gives "0".
            for (int i = 0; i < 32; i++)
            {
                if ((netmask & mask) != 0)
                {
                    count++;
                }
                mask >>= 1;
            }

            return $"{count}";
        }
    }
}
