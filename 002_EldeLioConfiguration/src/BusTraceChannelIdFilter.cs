/*
 * Holds one identifier filter rule below a bus trace channel or gateway and exports it as a
 * `filterrule` element. The lower and upper identifiers live in MAL node parameters whose names
 * depend on the parent's interface type. The stored identifiers carry the CAN extended flag in bit
 * 31. `LowerFrameId`/`UpperFrameId` hold the same values with that bit cleared for editing, and
 * the validation and notification callbacks keep the two forms in step. Because interface
 * detection reads the parent node's extension, `InitAfterParentInit` has to run once that
 * extension exists.
 */
using System;
using System.Windows.Forms;

using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Import.Handler;

using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class BusTraceChannelIdFilter : LoggerObject
    {
        /// <summary>
        /// The parameter name behind each identifier is chosen by interface type, so the parent
        /// must already be set up before this runs.
        /// </summary>
        public void InitAfterParentInit()
        {
            LowerFrameId    = ConvertFromSpecialToGeneral(LowerIdentifier);
            UpperFrameId    = ConvertFromSpecialToGeneral(UpperIdentifier);
        }

        #region "Properties"

        /// <summary>
        /// `DoExport` treats 0 as a single identifier and any other value as a from/to range;
        /// `CheckIdentifierRange` tests only for 1.
        /// </summary>
        public int Mode
        {
            get { return (int)MalNode.GetParameter("Mode"); }
        }

        /// <summary>
        /// Raw stored value; for CAN, bit 31 carries the extended flag.
        /// </summary>
        public uint LowerIdentifier
        {
            get { return (uint)MalNode.GetParameter(LowerIdString()); }
            set { MalNode.SetParameter(LowerIdString(), value); }
        }

        public uint UpperIdentifier
        {
            get { return (uint)MalNode.GetParameter(UpperIdString()); }
            set { MalNode.SetParameter(UpperIdString(), value); }
        }

        /// <summary>
        /// Frame ID without the flag bit; it lives only on this object and is written back to the
        /// node through `NotificationLowerFrameId`.
        /// </summary>
        public UInt32 LowerFrameId { get; set; }

        public UInt32 UpperFrameId { get; set; }

        /// <summary>
        /// LIN is tested before FlexRay, and every other case, including a gateway parent, falls
        /// back to the CAN parameter names.
        /// </summary>
        private string LowerIdString()
        {
            if (IsLinInterface)
            {
                return "LowerLinId";
            }
            else if (IsFlexRayInterface)
            {
                return "LowerFlexRayId";
            }
            return "LowerCanId";
        }

        private string UpperIdString()
        {
            if (IsLinInterface)
            {
                return "UpperLinId";
            }
            else if (IsFlexRayInterface)
            {
                return "UpperFlexRayId";
            }
            return "UpperCanId";
        }


        #endregion

        #region "Handling of identifier ranges"

        /// <summary>
        /// Bounds are inclusive, and an empty string means valid; for example, 64 against 0..63
        /// yields the formatted out-of-range message.
        /// </summary>
        private static string ValidateIdRange (UInt32 value, UInt32 lowerBoundary, UInt32 upperBoundary)
        {
            if (value < lowerBoundary)
            {
                return String.Format(Resources.ErrorValueOutOfRange, lowerBoundary, upperBoundary);
            }
            if (value > upperBoundary)
            {
                return String.Format(Resources.ErrorValueOutOfRange, lowerBoundary, upperBoundary);
            }

            return String.Empty;
        }

        private static UInt32 LowerBoundary
        {
            get { return 0; }
        }

        /// <summary>
        /// 63 for LIN, 2047 for FlexRay and for standard 11-bit CAN, and 536870911 (0x1FFFFFFF, 29
        /// bits) for extended CAN; `extended` matters only on CAN.
        /// </summary>
        private UInt32 UpperBoundary(bool extended)
        {
            if (IsLinInterface)
            {
                return 63;
            }
            else if (IsFlexRayInterface)
            {
                return 2047;
            }
            else if (extended)
            {
               return 536870911;
            }
            else
            {
                return 2047;
            }
        }

        private string ValidateIdRange(UInt32 value, bool extended)
        {
            return ValidateIdRange(value, LowerBoundary, UpperBoundary(extended));
        }

        /// <summary>
        /// Maps each failure to a message: empty text gives the empty-element error; "-1" or
        /// "4294967296" overflow and report the allowed range; non-numeric text is not a number; an
        /// unconvertible type gives the no-conversion text.
        /// </summary>
        private string ValidateIdRange(object value, bool extended)
        {
            if (String.IsNullOrEmpty(value.ToString()))
            {
                return Resources.ErrorElementMustNotBeEmpty;
            }

            try
            {
                UInt32 newId = Convert.ToUInt32(value);
                return ValidateIdRange(newId, extended);
            }
            catch (OverflowException)
            {
                return String.Format(Resources.ErrorValueOutOfRange, LowerBoundary, UpperBoundary(extended));                
            }
            catch (FormatException)
            {
                return Resources.ErrorInputNotANumber;
            }
            catch (InvalidCastException)
            {
                return Resources.ErrorInputNoConversionAvailable;
            }
        }

        /// <summary>
        /// Bit 31 set marks an extended CAN ID, e.g. 0x80000123 is extended ID 0x123.
        /// </summary>
        private static bool CanIdExtended(UInt32 id)
        {
            return (id & 0x80000000) == 0x80000000;
        }

        private UInt32 ConvertFromSpecialToGeneral(UInt32 specialId)
        {
            // remove extended flag
            return specialId & 0x7FFFFFFF;
        }

        /// <summary>
        /// Inverse of `ConvertFromSpecialToGeneral`: 0x123 with `extended` true becomes 0x80000123,
        /// and masking with 0x7FFFFFFF returns 0x123.
        /// </summary>
        private static UInt32 ConvertFromGeneralToSpecial(UInt32 generalId, bool extended)
        {
            UInt32 flags = 0;

            if (extended)
            {
                flags |= 0x80000000;
            }

            return generalId | flags;
        }

        /// <summary>
        /// Recomputes the frame ID from the stored parameter, not from the argument.
        /// </summary>
        public void NotificationLowerId(UInt32 newValue)
        {
            LowerFrameId = ConvertFromSpecialToGeneral(LowerIdentifier);
        }

        public void NotificationUpperId(UInt32 newValue)
        {
            UpperFrameId = ConvertFromSpecialToGeneral(UpperIdentifier);
            UpperFrameId = ConvertFromSpecialToGeneral(UpperIdentifier);
        }

        /// <summary>
        /// The extended flag comes from the currently stored identifier, so the bound in force
        /// follows its existing CAN format.
        /// </summary>
        public string ValidationLowerFrameId(object newValue)
        {
            return ValidateIdRange(newValue, CanIdExtended(LowerIdentifier));
        }

        public string ValidationUpperFrameId(object newValue)
        {
            return ValidateIdRange(newValue, CanIdExtended(UpperIdentifier));
        }

        /// <summary>
        /// Writes the edited frame ID back with the previously stored extended flag reapplied.
        /// </summary>
        public void NotificationLowerFrameId(object newValue)
        {
            LowerIdentifier = ConvertFromGeneralToSpecial(Convert.ToUInt32(newValue), CanIdExtended(LowerIdentifier));
        }

        public void NotificationUpperFrameId(object newValue)
        {
            UpperIdentifier = ConvertFromGeneralToSpecial(Convert.ToUInt32(newValue), CanIdExtended(UpperIdentifier));
        }

        #endregion

        #region "Interface checks"

        /// <summary>
        /// Only the CAN test also accepts a gateway parent, by checking its source connector; the
        /// LIN and FlexRay tests know only bus trace channels.
        /// </summary>
        public bool IsCanInterface
        {
            get { 
                BusTraceChannel busTraceChannel = (MalNode.ParentMalNode.Extension as BusTraceChannel);
                if (busTraceChannel != null)
                {
                    return busTraceChannel.LinkTargetNode is IMalConnectorCan;
                }

                Gateway gateway = (MalNode.ParentMalNode.Extension as Gateway);
                if (gateway != null)
                {
                    return (gateway.SourceConnector is IMalConnectorCan);
                }

                return false;
            }
        }

        public bool IsLinInterface
        {
            get {

                BusTraceChannel busTraceChannel = (MalNode.ParentMalNode.Extension as BusTraceChannel);
                if (busTraceChannel != null)
                {
                    return busTraceChannel.LinkTargetNode is IMalConnectorLin;
                }
                return false;
            }
        }

        public bool IsFlexRayInterface
        {
            get
            {

                BusTraceChannel busTraceChannel = (MalNode.ParentMalNode.Extension as BusTraceChannel);
                if (busTraceChannel != null)
                {
                    return busTraceChannel.LinkTargetNode is IMalConnectorFlexRay;
                }
                return false;
            }
        }

        #endregion

        #region "Checks"


        /// <summary>
        /// A range rule with lower above upper raises the error through `ManageErrorStatus`. The
        /// raw values are compared, flag bit included, so extended 0x10 (0x80000010) against
        /// standard 0x20 is reported.
        /// </summary>
        public ConfigurationState CheckIdentifierRange()
        {
            int configState = (int)ConfigurationState.Ok;

            bool valueToBeChecked = ((this.Mode == 1) && (this.LowerIdentifier > this.UpperIdentifier));
            configState |= (int)ManageErrorStatus(UniqueStatusId.ErrorIdFilterRangeInvalid, Resources.ErrorIdFilterRangeInvalid, valueToBeChecked);

            return (ConfigurationState)configState;
        }


        #endregion

        #region "Validation during import"

        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok |
                   CheckIdentifierRange();
        }

        #endregion

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if ( ! CanExport())
            {
                return string.Empty;
            }

            iw.WriteOpenTag("filterrule");

            // The parent's `defaultaction` value 0 maps to `exclude`, and any other value maps to
            // `include`.
            BusTraceChannel.DefaultAction action = ((int)MalNode.ParentMalNode.GetParameter("defaultaction") == 0) ? BusTraceChannel.DefaultAction.exclude : 
                                                                                                                      BusTraceChannel.DefaultAction.include;
            
            iw.WriteParameter("action", action.ToString(), DatalogParameterType.StringWithoutInvComma);

            if (IsCanInterface)
            {
                if (this.Mode == 0)
                {
                    UInt32 id = this.LowerIdentifier;
                    // `extid` is derived from bit 31, while the id itself is passed raw, flag
                    // included, as a `CanId`.
                    iw.WriteParameter("extid", ((id & 0x80000000) == 0x80000000), DatalogParameterType.Bool);
                    iw.WriteParameter("id", id, DatalogParameterType.CanId);
                }
                else
                {
                    UInt32 fromCanId = this.LowerIdentifier;
                    UInt32 toCanId   = this.UpperIdentifier;
                    // The range counts as extended if either bound has the flag set.
                    iw.WriteParameter("extid", (((fromCanId | toCanId) & 0x80000000) == 0x80000000), DatalogParameterType.Bool);
                    iw.WriteParameter("fromid", fromCanId, DatalogParameterType.CanId);
                    iw.WriteParameter("toid", toCanId, DatalogParameterType.CanId);
                }
            }
            else
            {
                if (this.Mode == 0)
                {
                    // id-filter without extended id
                    iw.WriteParameter("id", this.LowerIdentifier, DatalogParameterType.IntegerHex);
                }
                else
                {
                    // Non-CAN identifiers are written raw as hexadecimal, with no `extid`.
                    iw.WriteParameter("fromid", this.LowerIdentifier, DatalogParameterType.IntegerHex);
                    iw.WriteParameter("toid", this.UpperIdentifier, DatalogParameterType.IntegerHex);
                }
                if (IsFlexRayInterface)
                {
                    // The node itself is passed here instead of a value.
                    iw.WriteParameter("flexraycyclediv", MalNode, DatalogParameterType.Integer);
                    iw.WriteParameter("flexraycyclemod", MalNode, DatalogParameterType.Integer);
                }

            }

            // Every path that passes `CanExport` closes the tag and returns an empty string.
            iw.WriteCloseTag("filterrule");

            return string.Empty;
        }
    }
}
