namespace EldeLio
{
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// DisplayMessageWarning class
    /// </summary>
#pragma warning disable CS0618 // Type or member is obsolete
    [ExcludeFromCodeCoverage]
    public class DisplayMessageWarning : NotificationMessage
#pragma warning restore CS0618 // Type or member is obsolete
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the DisplayMessageWarning class
        /// </summary>
        public DisplayMessageWarning()
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Export object and all children
        /// </summary>
        /// <param name="iw">Configuration writer</param>
        /// <returns>String with export info</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!this.CanExport())
            {
                return string.Empty;
            }

            iw.WriteOpenTag("hid_limitwarning");

            // Priority and class are written before the children, so they come first inside the
            // limit warning element.
            iw.WriteParameter("priority", this.MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("class", this.MalNode, DatalogParameterType.StringWithoutInvComma);

            // Every child extension must be a LoggerObject or the cast throws. The strings the
            // children return are discarded.
            foreach (var node in this.MalNode.ChildMalNodeList)
            {
                ((LoggerObject)node.Extension).DoExport(iw);
            }

            iw.WriteCloseTag("hid_limitwarning");

            return string.Empty;
        }
        #endregion
    }
}
