namespace EldeLio
{
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Properties = EldeLio.Configuration.Properties;

    /// <summary>
    /// DisplayMessageWarningParameter class
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DisplayMessageWarningParameter : LoggerObject
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the DisplayMessageWarningParameter class
        /// </summary>
        public DisplayMessageWarningParameter()
        {
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets a value indicating whether use static value
        /// </summary>
        public bool UseStaticValue
        {
            get
            {
                return (bool)this.MalNode.GetParameter("UseStaticValue");
            }
        }

        /// <summary>
        /// Gets a value indicating whether use dynamic value
        /// </summary>
        public bool UseDynamicValue
        {
            get
            {
                return (bool)this.MalNode.GetParameter("UseDynamicValue");
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Initialization handler after method selected by user, but is not
        /// yet part of tree
        /// </summary>
        public override void InitAfterUserCreate()
        {
            this.ModifyName(NodeSearchMode.Local);
        }

        /// <summary>
        /// Refreshes configuration/property display after parameter change
        /// </summary>
        /// <param name="newValue">New parameter value</param>
        public void ChangeNotificationUseStaticValue(bool newValue)
        {
            // The two flags are kept mutually exclusive. Turning static on writes dynamic off and
            // the reverse, so normally exactly one of "value" and "dynamic_value" is exported.
            this.MalNode.WriteParameterValue("UseDynamicValue", !newValue);
        }

        /// <summary>
        /// Refreshes configuration/property display after parameter change
        /// </summary>
        /// <param name="newValue">New parameter value</param>
        public void ChangeNotificationUseDynamicValue(bool newValue)
        {
            // Mirror of the handler above; UseStaticValue is stored as the inverse of the new
            // dynamic setting.
            this.MalNode.WriteParameterValue("UseStaticValue", !newValue);
        }

        /// <summary>
        /// Get selectable signals
        /// </summary>
        /// <param name="nodes">List of selected nodes</param>
        /// <returns>List with the selectable signals</returns>
        public List<IMalChannel> GetSelectableSignals(IMalNode[] nodes)
        {
            // The nodes argument does not narrow the result. Every active channel in the whole
            // system is considered, and only those whose extension is a SignalNamespace are
            // offered.
            var activeChannels = ((IMalNode)this.MalNode.MalSystem).GetActiveChannelList();
            return activeChannels.Where(x => x.Extension is SignalNamespace).ToList();
        }

        /// <summary>
        /// Dialog to select signals
        /// </summary>
        /// <param name="nodes">list of nodes</param>
        [ExcludeFromCodeCoverage]
        public void ShowSignalSelection(IMalNode[] nodes)
        {
            ShowSelectionDialog(nodes, "dynamic_value", GetSelectableSignals(nodes), Properties.Resources.DialogTitle_Signal);
        }

        /// <summary>
        /// Checks whether names of parameters are unique
        /// </summary>
        /// <returns>ConfigurationState</returns>
        public ConfigurationState CheckParameterNamesUnique()
        {
            ConfigurationState state = ConfigurationState.Ok;

            bool bTwiceInstantiated = false;

            // Checks every sibling, not only this node, so a duplicate pair anywhere under the
            // same parent raises the error here too. Example: siblings "a", "b", "a" set the flag
            // even when this node is "b". The cost grows with the square of the sibling count.
            foreach (var parameterNode in this.MalNode.ParentMalNode.ChildMalNodeList)
            {
                bTwiceInstantiated |= this.MalNode.ParentMalNode.ChildMalNodeList.Count(x => x.Name == parameterNode.Name) > 1;
            }

            state |= this.ManageWarningStatus(UniqueStatusId.ErrorNotAllowedEqualNames, Properties.Resources.ErrorNotAllowedEqualNames, bTwiceInstantiated);
            return state;
        }

        /// <summary>
        /// Check configuration
        /// </summary>
        /// <returns>Configuration state</returns>
        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | this.CheckParameterNamesUnique();
        }

        /// <summary>
        /// Export this message warning parameter
        /// </summary>
        /// <param name="iw">Datalog Iw</param>
        /// <returns>Returns this string</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // Returns an empty string on every path; the output goes to the writer, not to the
            // return value.
            if (!this.CanExport())
            {
                return string.Empty;
            }

            iw.WriteOpenTag("parameter");

            iw.WriteParameter("name", this.MalNode.Name, DatalogParameterType.String);

            // If neither flag is set, only the name is written inside the parameter tag.
            if (this.UseStaticValue)
            {
                iw.WriteParameter("value", this.MalNode, DatalogParameterType.String);
            }

            if (this.UseDynamicValue)
            {
                iw.WriteParameter("dynamic_value", this.MalNode, DatalogParameterType.StringWithoutInvComma);
            }

            iw.WriteCloseTag("parameter");

            return string.Empty;
        }
        #endregion
    }
}
