// Host stand-in: the IPEmotion host's CAN database export (IMalNodeEx.DoExportToCanDb), written with the maker's
// CAN database export library, which is this repository's 004 (CALVETIX.Export.CanDB).
using System;
using System.IO;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using Db = CALVETIX.Export.CanDB;

namespace CALVETIX.IPEmotion.Host
{
    internal static class MalCanDbExport
    {
        /// <summary>
        /// Writes the active CAN messages below the node with their active signals as a CAN database ("CANdb": .dbc,
        /// "XML CANdb": XML); returns the names the writer adapted, one a line.
        /// </summary>
        public static string Write(MalNode node, string fileName, string typeName, double baudRate)
        {
            var messages = node.Subtree(n => n.Active).OfType<IMalMessageCanDb>().Select(ToCanMessage).ToList();
            var canDb = new Db.CanDB { Baudrate = (uint)baudRate, IsFd = messages.Any(m => m.IsFd) };
            canDb.AddNode(node.Name, messages);
            using (Stream stream = File.Create(fileName))
            {
                if (typeName == "XML CANdb")
                {
                    Db.XMLCanDbWriter.Write(stream, canDb);
                    return string.Empty;
                }
                using (var writer = new Db.CanDBWriter(stream))
                {
                    writer.Write(canDb, false);
                    return string.Join(Environment.NewLine, writer.AdaptedNameMessageList);
                }
            }
        }

        private static Db.CanMessage ToCanMessage(IMalMessageCanDb message)
        {
            var canMessage = new Db.CanMessage(message.CanID, message.Name, (byte)message.Length, 0, true) { Comment = message.Comment };
            foreach (IMalSignal signal in message.GetActiveChannelList().OfType<IMalSignal>())
            {
                canMessage.AddSignal(ToCanDbSignal(signal, message.CanID));
                canMessage.IsFd |= (signal.Extension as IMalCanDbExportExtensionFd)?.IsFd ?? false;
            }
            return canMessage;
        }

        private static Db.CanDBSignal ToCanDbSignal(IMalSignal signal, uint canId)
        {
            // A .dbc gives a Motorola signal's most significant bit as start bit.
            int startBit = signal.ByteOrder == ByteOrder.Motorola_LSB
                ? CanMessageHelper.MotorolaForwardLsbToMotorolaBackwardMsbStartbit(signal.StartBit, signal.BitCount)
                : signal.StartBit;
            Db.DataType dataType = ToCanDbDataType(signal.DataType, signal.BitCount);
            var scaling = new Db.FactorOffsetScaling(signal.ScalingFactor, signal.ScalingOffset);
            Db.VTabScaling vTab = null;
            if (signal.TransformationMode == TransformationMode.VerbalTable)
            {
                vTab = new Db.VTabScaling(dataType, scaling);
                for (int i = 0; i < signal.VerbalTableSize; i++)
                {
                    double min = 0, max = 0;
                    string text = null;
                    signal.GetVerbalTablePoint(i, ref min, ref max, ref text);
                    vTab.AddRange(min, max, text);
                }
            }
            return new Db.CanDBSignal(signal.Name, signal.Comment, signal.PhysicalUnit, canId,
                signal.ByteOrder == ByteOrder.Intel ? Db.ByteOrder.INTEL : Db.ByteOrder.MOTOROLA,
                new Db.Range { Min = signal.PhysicalMin, Max = signal.PhysicalMax },
                new Db.DataFormat((uint)startBit, dataType, (uint)signal.BitCount, signal.DataType.IsNumberSigned()),
                scaling, vTab: vTab);
        }

        /// <summary>The raw value's type: IEEE float of 32 or 64 bits, else the smallest integer that holds the bits.</summary>
        private static Db.DataType ToCanDbDataType(DataType dataType, int bitCount)
        {
            if (dataType.IsFloat() && (bitCount == 32 || bitCount == 64))
            {
                return bitCount == 32 ? Db.DataType.Float32 : Db.DataType.Float64;
            }
            bool signed = dataType.IsNumberSigned();
            if (bitCount <= 8)
            {
                return signed ? Db.DataType.SInt8 : Db.DataType.UInt8;
            }
            if (bitCount <= 16)
            {
                return signed ? Db.DataType.SInt16 : Db.DataType.UInt16;
            }
            if (bitCount <= 32)
            {
                return signed ? Db.DataType.SInt32 : Db.DataType.UInt32;
            }
            return signed ? Db.DataType.SInt64 : Db.DataType.UInt64;
        }
    }
}
