/*
 * Exports a DLT message as a "dlt" element holding its station, its message id and one "element"
 * per signal size definition. DoExport first requires CanExport, meaning a DLT message with a
 * resolvable station, and then at least one active signal that maps to a message element;
 * otherwise nothing is written. TranslationLengthType classifies each size definition,
 * GenerateLengthTypeCfgString turns the class into a config keyword, and that class decides which
 * length parameters follow.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;

namespace EldeLio
{
    public class MessageDlt : Message
    {
        /// <summary>
        /// Classifies how a DLT string element's length is determined; Unknown maps to an empty
        /// keyword on export.
        /// </summary>
        private enum LengthType
        {
            Unknown = 0,
            Fixed = 1,
            LeadingLengthInfo = 2,
            TerminationChar = 3,
            EndOfMessage = 4,
        }

    #region CanExport & Export

        /// <summary>
        /// Checks run in order: no termination and no length info gives Fixed; prefixed length info
        /// with a positive bit count gives LeadingLengthInfo; then EOM termination; then CR or NUL
        /// termination. A PL definition with zero prefix bits therefore falls through to the
        /// termination checks, and anything left over is Unknown.
        /// </summary>
        private static LengthType TranslationLengthType(IMalDltSignalSizeDefinition sig)
        {
            if (sig.StringTermination == CALVETIX.Shared.Types.StringTerminationType.NONE &&
                sig.StringLengthInfo == CALVETIX.Shared.Types.StringLengthInfoType.NONE)
            {
                return LengthType.Fixed;
            }
            else if (sig.StringLengthInfo == CALVETIX.Shared.Types.StringLengthInfoType.PL &&
                     sig.PrefixedLengthBits > 0)
            {
                return LengthType.LeadingLengthInfo;
            }
            else if (sig.StringTermination == CALVETIX.Shared.Types.StringTerminationType.EOM)
            {
                return LengthType.EndOfMessage;
            }
            else if (sig.StringTermination == CALVETIX.Shared.Types.StringTerminationType.CR ||
                    sig.StringTermination == CALVETIX.Shared.Types.StringTerminationType.NUL)
            {
                return LengthType.TerminationChar;
            }
            else
            {
                return LengthType.Unknown;
            }
        }

        private static string GenerateLengthTypeCfgString(LengthType lt)
        {
            switch (lt)
            {
                case LengthType.Fixed:
                    return "fixed";
                case LengthType.LeadingLengthInfo:
                    return "leading_length_info";
                case LengthType.TerminationChar:
                    return "termination_char";
                case LengthType.EndOfMessage:
                    return "end_of_message";
                case LengthType.Unknown:
                default:
                    return string.Empty;
            }
        }

        public override bool CanExport()
        {
            if (!(MalNode is IMalMessageDlt))
            {
                return false;
            }

            // Without a station node there would be no station name to write, so the message is
            // rejected.
            if (SignalDlt.GetStationNode(MalNode) == null)
            {
                return false;
            }

            return true;
        }

        private static bool MessageHasExportableElements(IMalMessageDlt malMessage)
        {
            List<IMalSignalDlt> malSignalList = malMessage.SignalList;

            // alle Elemente haben sizedefinition. Im Gegenteil gilt dies nicht
            if (malMessage.SignalSizeDefinitionCount == 0)
            {
                // With no size definitions there are no elements to write, so the message is
                // skipped before any signal is inspected.
                return false;
            }

            foreach (IMalSignalDlt malSignal in malSignalList)
            {
                // A signal counts only if it is active and SignalDlt finds its element index; a
                // negative index means no matching element.
                if (malSignal.Active &&
                    SignalDlt.FindMessageElementIndex(malMessage, malSignal) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            IMalMessageDlt malDltMessage = (IMalMessageDlt)MalNode;
            if (!MessageHasExportableElements(malDltMessage))
            {
                return string.Empty;
            }

            iw.WriteOpenTag("dlt");

            // station
            IMalNode stationNode = SignalDlt.GetStationNode(MalNode);
            iw.WriteParameter("station", stationNode.Name, DatalogParameterType.String);

            // message_id
            iw.WriteParameter("message_id", malDltMessage.MessageId, DatalogParameterType.Uint);

            // FZ betrachten die SizeDefinitions statt den Signals
            for (int iMsgElem = 0; iMsgElem < malDltMessage.SignalSizeDefinitionCount; iMsgElem++)
            {
                // Elements are numbered by size-definition index rather than by signal, so num
                // runs from 0 to SignalSizeDefinitionCount - 1.
                IMalDltSignalSizeDefinition malDltSignalSizeDefinition = malDltMessage.GetSignalSizeDefinition(iMsgElem);

                iw.WriteOpenTag("element");

                // num
                iw.WriteParameter("num", iMsgElem, DatalogParameterType.Integer);

                LengthType lengthType = TranslationLengthType(malDltSignalSizeDefinition);
                iw.WriteParameter("lengthtype", GenerateLengthTypeCfgString(lengthType), DatalogParameterType.StringWithoutInvComma);

                if (lengthType == LengthType.Fixed)
                {
                    // Bits are rounded up to whole bytes: a BitCount of 12 gives 1 + 1 = 2, and a
                    // BitCount of 16 gives 2 + 0 = 2.
                    iw.WriteParameter("bytelength", ((malDltSignalSizeDefinition.BitCount / 8) + ((malDltSignalSizeDefinition.BitCount % 8 == 0) ? 0 : 1)), DatalogParameterType.Uint);
                }
                else if (lengthType == LengthType.LeadingLengthInfo)
                {
                    // The length prefix uses the same rounding, so 4 prefix bits give a 1-byte
                    // length field.
                    iw.WriteParameter("lengthfield_bytelength", ((malDltSignalSizeDefinition.PrefixedLengthBits / 8) + ((malDltSignalSizeDefinition.PrefixedLengthBits % 8 == 0) ? 0 : 1)), DatalogParameterType.Uint);
                }
                else if (lengthType == LengthType.TerminationChar)
                {
                    int terminationChar = 0;
                    if (malDltSignalSizeDefinition.StringTermination == CALVETIX.Shared.Types.StringTerminationType.NUL)
                    {
                        terminationChar = 0xff;
                    }
                    iw.WriteParameter("termination_char", terminationChar, DatalogParameterType.Uint);
                }

                // Min and max byte lengths are written for every termination-char element, but for
                // end-of-message elements only when the length info is MINMAX.
                if (lengthType == LengthType.TerminationChar ||
                   (lengthType == LengthType.EndOfMessage && malDltSignalSizeDefinition.StringLengthInfo == CALVETIX.Shared.Types.StringLengthInfoType.MINMAX))
                {
                    iw.WriteParameter("min_bytelength", malDltSignalSizeDefinition.StringMinLength, DatalogParameterType.Uint);
                    iw.WriteParameter("max_bytelength", malDltSignalSizeDefinition.StringMaxLength, DatalogParameterType.Uint);
                }

                iw.WriteCloseTag("element");
            }

            iw.WriteCloseTag("dlt");

            // Output goes through the writer, and the string result is always empty, including on
            // the early returns.
            return string.Empty;
        }
    #endregion CanExport & Export
    }
}
