/*
 * Base class for special project settings groups. It stores an item selection mode, an XML tag
 * name and the name of an "all items" key. In SelectAll mode the export writes only the key set to
 * 1. Otherwise it writes 0 followed by the elements of the selected children. The configuration
 * check warns when user selection is active but no child is selected. Subclasses supply the
 * warning text and the tag, either through the constructor or through SetCfgSpecialType before the
 * base export runs.
 */
using EcuCommBase;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApi.Export;
using CALVETIX.Shared;
using CALVETIX.Visual.Controls.Contributor;
using System.Linq;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public abstract class DatasetSpecialProjectSettings : LoggerObject
    {
        #region extension specific

        /// <summary>
        /// Text used for the warning raised when user selection is active and no child parameter is
        /// selected.
        /// </summary>
        protected abstract string WarningStringForNoParameterSelected();

        // extension specific data
        public ItemSelectionOptions ItemSelectionMode
        {
            get
            {
                // The mode is stored as an sbyte parameter and cast through sbyte to the enum,
                // whose defined values are 0 and 1.
                return (ItemSelectionOptions)(sbyte)MalNode.GetParameter("itemSelectionMode");
            }
            set
            {
                MalNode.SetParameter("itemSelectionMode", (sbyte)value);
            }
        }

        /// <summary>
        /// Used as both the opening and closing tag in DoExport. It is set either by the
        /// constructor or by SetCfgSpecialType, which the XCP subclass calls on every export.
        /// </summary>
        string _cfgSpecialType;
        /// <summary>
        /// Name of the integer parameter written as 1 in SelectAll mode and 0 in any other mode.
        /// </summary>
        private readonly string _allSelectionKey;

        protected DatasetSpecialProjectSettings(string allSelectionKey)
        {
            _allSelectionKey = allSelectionKey;
        }

        protected DatasetSpecialProjectSettings(string cfgType, string allSelectionKey)
            : this(allSelectionKey)
        {
            _cfgSpecialType = cfgType;
        }

        protected void SetCfgSpecialType(string type)
        {
            _cfgSpecialType = type;
        }

        #endregion

        #region ILoggerExtension implementation

        public enum ItemSelectionOptions
        {
            SelectUser = 0,
            SelectAll = 1
        };

        public override void InitAfterUserCreate()
        {
            AddCustomLinks();
        }

        public override void InitAfterLoad()
        {
            SyncCustomLinks();
        }
        #endregion

        #region name notifications

        public void NotificationItemSelectionMode(int newValue)
        {
            ItemSelectionOptions opt = (ItemSelectionOptions)newValue;
            switch (opt)
            {
                case ItemSelectionOptions.SelectAll:
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region IWarningInformation implementation

        protected ConfigurationState CheckStateOfCustomLinks()
        {
            ConfigurationState state = ConfigurationState.Ok;
            bool warning = false;
            if (ItemSelectionMode == ItemSelectionOptions.SelectUser)
            {
                // Only children whose extension implements IDatasetSpecialParameter are
                // considered. An empty child list also raises the warning. In SelectAll mode the
                // warning stays false.
                warning = !MalNode.ChildMalNodeList.Where(x => (x.Extension is IDatasetSpecialParameter)).Any(y => ((IDatasetSpecialParameter)y.Extension).Selected);
            }

            state |= ManageWarningStatus(UniqueStatusId.WarningNoSelectedSpecialParameter, WarningStringForNoParameterSelected(), warning);
            return state;
        }

        #endregion

        #region IConfigurationProvider implementation
        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | CheckStateOfCustomLinks();
        }

        #endregion

        #region IRecordDatalogXmlExport implementation
        private void DoExportSelectedChildNodes(DatalogConfigurationWriter iw)
        {
            // The foreach casts each child extension to IDatasetSpecialParameter, so every child
            // of this node is expected to implement it.
            foreach (IDatasetSpecialParameter ecu in MalNode.ChildExtensionList)
            {
                if (ecu.Selected)
                {
                    ecu.ExportParameters(iw);
                }
            }
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if(!CanExport()) { return string.Empty; }

            iw.WriteOpenTag(_cfgSpecialType);
            // For example, SelectAll with the bus subclass gives channel_alias_comments containing
            // all_channels=1 and no children. SelectUser writes all_channels=0 followed by one
            // element per selected child.
            if (ItemSelectionMode == ItemSelectionOptions.SelectAll)
            {
                iw.WriteParameter(_allSelectionKey, 1, DatalogParameterType.Integer);
            }
            else
            {
                iw.WriteParameter(_allSelectionKey, 0, DatalogParameterType.Integer);
                if (ItemSelectionMode == ItemSelectionOptions.SelectUser)
                {
                    DoExportSelectedChildNodes(iw);
                }
            }
            iw.WriteCloseTag(_cfgSpecialType);
            return string.Empty;
        }
        #endregion
    }
}
