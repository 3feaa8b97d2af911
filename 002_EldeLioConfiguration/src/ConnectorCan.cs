/*
 * Configures one CAN connector node and writes it out. It sets and repairs the sample point and
 * reports whether wake-on-CAN is available. It checks and runs CAN database exports, and turns
 * dialog filters into one wake-on-CAN id and mask. Every member works on the shared MalNode, cast
 * to IMalConnectorCan for the sample point, baud rate and acknowledge. DoExport calls
 * DoExportWakeOnCan and then the inherited bus-check export, and that call order fixes the order
 * of the output.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Types;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections.Generic;

namespace EldeLio
{
    public class ConnectorCan : TriggerConfigForConnectorBus, ILicensedFeature, IPatchAfterLoad
    {
        public ConnectorCan()
            : base(TriggerSelectionOptions.Selectable)
        {
        }

        /// <summary>
        /// The base initialisation runs first, so the 75 percent sample point set here replaces
        /// anything it assigned.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            ((IMalConnectorCan)MalNode).SamplePoint = 75.0;
        }

        #region ILicensedFeature Members

        /// <summary>
        /// Asks for the EDITION_DL licence only while acknowledge is on, and returns an empty
        /// identifier otherwise.
        /// </summary>
        public string LicenceIdentifier
        {
            get
            {
                if (((IMalConnectorCan) MalNode).UseAcknowledge)
                    return "EDITION_DL";
                return String.Empty;
            }
        }

        #endregion

        public override string GetBusType()
        { return "can"; }

        /// <summary>
        /// The version numbers are not used. A stored samplepoint parameter, if present, replaces
        /// the property. Any value outside 0 to 100 is then reset to 75, so 120 becomes 75 while 0
        /// and 100 stay. PatchingDone is set only after both steps.
        /// </summary>
        public virtual void PatchAfterLoad(int major, int minor, int revision)
        {
            // patch omit sample point
            if (MalNode.HasParameterValue("samplepoint"))
            {
                double sp = (double) MalNode.ReadParameterValue("samplepoint", 75.0);
                ((IMalConnectorCan) MalNode).SamplePoint = sp;
            }
            if (((IMalConnectorCan) MalNode).SamplePoint < 0.0 || ((IMalConnectorCan) MalNode).SamplePoint > 100.0)
            {
                ((IMalConnectorCan) MalNode).SamplePoint = 75.0;
            }
            PatchingDone = true;
        }

        public bool PatchingDone { get; protected set; }


        /// <summary>
        /// Returns true when there is no system. On a SystemLoggerUcrosExtCan system it counts
        /// siblings with this TypeId up to and including this node, so only the first four answer
        /// true. A fifth connector, or one missing from its parent's children, gets false. Every
        /// other system type returns true.
        /// </summary>
        public bool WakeOnCanSupported
        {
            get
            {
                if (MalNode.MalSystem == null)
                    return true;

                string malSystemTypeName = ((IMalNode)MalNode.MalSystem).TypeName;
                if (malSystemTypeName == "SystemLoggerUcrosExtCan")
                {
                    int typeIdCounter = 0;
                    foreach (IMalNode child in MalNode.ParentMalNode.ChildMalNodeList)
                    {
                        if (child.TypeId == MalNode.TypeId)
                            typeIdCounter++;

                        if (child == MalNode)
                            return (typeIdCounter <= 4);
                    }
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// An empty result allows the CAN database export. It returns a warning when no active
        /// channel exists anywhere below the connector, and otherwise an error when either check
        /// returns non-zero. The ints are joined with |, so both checks always run.
        /// </summary>
        public string ValidationBeforeCanDbExport()
        {
            if (
                !
                    LoggerObject.GetAllChildNodesFlat(MalNode, false)
                                .Any(x => x is IMalChannel && x.Active))
            {
                return Resources.WarningAtLeastOneChannelMustBeSetActive;
            }
            if ((SignalNamespace.CheckNamespaceUnique(MalNode) | Helper.CheckConfiguration(MalNode)) != 0)
                return Resources.ErrorExportNotPossibleDueToErrorsWithinTheConfiguration;

            return String.Empty;
        }

        [ExcludeFromCodeCoverage]
        public string GetCanDbExportFileName(string initialName)
        {
            return MalNode.Name;
        }

        [ExcludeFromCodeCoverage]
        public string ExportToCanDb(string fileName)
        {
            return ExportToCanDb(fileName, "CANdb");
        }

        [ExcludeFromCodeCoverage]
        public string ExportToXmlCanDb(string fileName)
        {
            return ExportToCanDb(fileName, "XML CANdb");
        }


        /// <summary>
        /// Returns the failure message when the node lacks IMalConnectorCan or IMalNodeEx.
        /// Otherwise it passes the connector's baud rate to DoExportToCanDb and returns its
        /// message, with null turned into an empty string.
        /// </summary>
        [ExcludeFromCodeCoverage]
        string ExportToCanDb(string fileName, string typeName)
        {
            IMalConnectorCan con = MalNode as IMalConnectorCan;
            if (con == null)
                return Resources.ErrorCanDbExportFailed;

            IMalNodeEx malNodeEx = MalNode as IMalNodeEx;
            if (malNodeEx == null)
                return Resources.ErrorCanDbExportFailed;

            string s = malNodeEx.DoExportToCanDb(fileName, typeName, con.BaudRate);
            if (!String.IsNullOrEmpty(s))
                return s;

            return String.Empty;
        }

        /// <summary>
        /// This struct is used for filter calculation. It contains the necessary MaskValue pair
        /// </summary>
        public struct FilterPair
        {
            public uint Value;
            public uint Mask;
        }

        /// <summary>
        /// Bits 11 to 28 (0x1FFFF800) come from the extended filter alone. A lower bit stays in the
        /// mask only where both masks include it and both values agree. Example: std 0x123/0x7FF
        /// and ext 0x80000123/0x9FFFFFFF give mask 0x1FFFFFFF and value 0x123. Bit 31 differs
        /// between the two values, so it drops out.
        /// </summary>
        public static FilterPair CalculateFilterSettingsFromStdAndExt(FilterPair std, FilterPair ext)
        {
            FilterPair pair = new FilterPair();
            pair.Mask = ext.Mask
                & (std.Mask | 0x1FFFF800)
                & ~(ext.Value ^ std.Value);
            pair.Value = ext.Value
                & (std.Value | 0x1FFFF800)
                & pair.Mask;

            return pair;
        }

        /// <summary>
        /// After OK, flattens the filters of every connector in the dialog. It takes only the first
        /// used standard and the first used extended filter, and writes the result to every node
        /// passed in.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void ShowAcceptanceFilterDialog(IMalNode[] nodes)
        {
            IPEDialogHelper.AcceptanceFilterParams aParams = new IPEDialogHelper.AcceptanceFilterParams(Resources.DialogTitle_AcceptanceFilter + ": " + MalNode.Name);
            var filterDlg = IPEDialogHelper.GetAcceptanceFilterDialog(aParams);
            if (filterDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            var lFilters = filterDlg.ConnectorFilterLists.Keys.SelectMany(connectorIndex => filterDlg.ConnectorFilterLists[connectorIndex]).ToList();

            List<ICanIdFilter> listOfFilters;

            if (lFilters.Count >= 0)
                listOfFilters = lFilters;
            else
                return;

            bool isSettingStdUsed = false;
            bool isSettingExtUsed = false;
            FilterPair stdFilterPair = new FilterPair();
            FilterPair extFilterPair = new FilterPair();

            foreach (var filter in listOfFilters)
            {
                // first filter should be taken from used acceptance filters
                if (!filter.FilterUsed)
                    continue;

                if (filter.FilterType == CanIdFilterType.StandardFilter && !isSettingStdUsed)
                {
                    stdFilterPair.Value = filter.Value;
                    stdFilterPair.Mask = filter.Mask;
                    isSettingStdUsed = true;
                    continue;
                }

                if (filter.FilterType == CanIdFilterType.ExtendedFilter && !isSettingExtUsed)
                {
                    // Bit 31 marks the pair as extended; DoExportWakeOnCan reads it back to decide
                    // whether to widen the mask.
                    extFilterPair.Value = filter.Value | 0x80000000;
                    extFilterPair.Mask = filter.Mask | 0x80000000;
                    isSettingExtUsed = true;
                    continue;
                }
            }

            // calculate the woc filter mask and value
            FilterPair wocFilter = new FilterPair();
            // Both kinds are merged and bit 31 is set again. One kind is used as it is. With none,
            // the pair stays zero, so 0 is written for id and mask.
            if (isSettingStdUsed && isSettingExtUsed)
            {
                wocFilter = CalculateFilterSettingsFromStdAndExt(stdFilterPair, extFilterPair);
                wocFilter.Value |= 0x80000000;
                wocFilter.Mask |= 0x80000000;
            }
            else
            {
                if (isSettingStdUsed)
                    wocFilter = stdFilterPair;
                else if (isSettingExtUsed)
                    wocFilter = extFilterPair;
            }

            // set the calculated filter for each node
            foreach (IMalNode node in nodes)
            {
                node.SetParameter("wocid", wocFilter.Value);
                node.SetParameter("wocidmask", wocFilter.Mask);
            }
        }

        /// <summary>
        /// Export writes these names through ToString, so member names are the output tokens. The
        /// woc byte is cast to WakeOnCanTypes, mapping 0 to off through 3 to woc_keepawake.
        /// </summary>
        protected enum SilentTypes { silent, off };
        protected enum WakeOnCanTypes { off, woc, woc_nml, woc_keepawake };


        /// <summary>
        /// Returns an empty string whether CanExport refuses or the block is written. canfd is
        /// always false. When rounding the sample point changes it, a status note gives the rounded
        /// value.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return String.Empty;

            double sp = ((IMalConnectorCan)MalNode).SamplePoint;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingCan);

            if (DatalogConfigurationWriter.ValueRounded(sp))
                MalNode.AddStatusInformation(String.Format(Resources.InformationExportCanSamplePointRounded,
                                            DatalogConfigurationWriter.RoundedValue(sp)));

            iw.WriteOpenTag("canch");
            iw.WriteParameter("num", MalNode, DatalogParameterType.Ushort);
            iw.WriteParameter("alias", MalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("canfd", false, DatalogParameterType.Bool);
            iw.WriteParameter("kbaud", ((IMalConnectorCan)MalNode).BaudRate, DatalogParameterType.BaudToKbaud);

            iw.WriteParameter("samplepoint", sp, DatalogParameterType.RoundToInteger);

            DoExportWakeOnCan(iw);

            SilentTypes silent;
            // UseAcknowledge true writes silent=off; false writes silent=silent.
            if (((IMalConnectorCan)MalNode).UseAcknowledge)
                silent = SilentTypes.off;
            else
                silent = SilentTypes.silent;
            iw.WriteParameter("silent", silent.ToString(), DatalogParameterType.StringWithoutInvComma);

            iw.WriteParameter("timeout", MalNode, DatalogParameterType.Milliseconds);

            DoExportBusCheckSettings (iw);

            iw.WriteCloseTag("canch");
            return String.Empty;
        }

        /// <summary>
        /// A mask without bit 31 belongs to a standard id, so bits 11 to 28 are set, turning 0x7FF
        /// into 0x1FFFFFFF. With wake-on-CAN off, all four values are still written, as 0.
        /// </summary>
        protected void DoExportWakeOnCan(DatalogConfigurationWriter iw)
        {
            var woc = (WakeOnCanTypes)(byte)MalNode.GetParameter("woc");
            iw.WriteParameter("woc", woc.ToString(), DatalogParameterType.StringWithoutInvComma);

            if (woc != WakeOnCanTypes.off)
            {
                iw.WriteParameter("wocid", MalNode, DatalogParameterType.CanId);
                uint wocidMask = (uint)MalNode.GetParameter("wocidmask");
                if ((wocidMask & 0x80000000) == 0)
                {
                    wocidMask |= 0x1FFFF800;
                }
                iw.WriteParameter("wocidmask", wocidMask, DatalogParameterType.CanId);
                
                iw.WriteParameter("wocdata", MalNode, DatalogParameterType.Ulong);
                iw.WriteParameter("wocdatamask", MalNode, DatalogParameterType.Ulong);
            }
            else
            {
                iw.WriteParameter("wocid", 0, DatalogParameterType.Integer);
                iw.WriteParameter("wocidmask", 0, DatalogParameterType.Integer);
                iw.WriteParameter("wocdata", 0, DatalogParameterType.Integer);
                iw.WriteParameter("wocdatamask", 0, DatalogParameterType.Integer);
            }
        }
    }
}
