namespace EldeLio
{
    using CALVETIX.IPEmotion.Acquisition.MalApi;

    /// <summary>
    /// ClassificationChannel class
    /// </summary>
    public class ClassificationChannel : ChannelLink, ISupportSubConfig
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the ClassificationChannel class
        /// </summary>
        public ClassificationChannel()
        {
        }
        #endregion

        #region methods

        /// <summary>
        /// Called after all children are successfully exported
        /// Check whether object can be exported
        /// </summary>
        /// <param name="iw">Configuration writer</param>
        /// <returns>Export signal</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // When CanExport fails nothing is written at all, not even an empty signal element,
            // and the caller still gets an empty string.
            if (!this.CanExport())
            {
                return string.Empty;
            }

            iw.WriteOpenTag("signal");
            // The base export runs after the open tag, so its output lands inside the signal
            // element; moving it outside the tags changes the exported structure.
            base.DoExport(iw);
            iw.WriteParameter("classes", this.MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("start", this.MalNode, DatalogParameterType.Double);
            iw.WriteParameter("end", this.MalNode, DatalogParameterType.Double);
            iw.WriteParameter("hysteresis", this.MalNode, DatalogParameterType.Double);
            Classification classification = this.MalNode.ParentMalNode.Extension as Classification;
            if (classification != null)
            {
                // Only these three methods get a reference value; other methods, or a parent
                // without a Classification extension, export no reference.
                if (classification.Method == "zerocrossing" || classification.Method == "peak" || classification.Method == "unidir")
                {
                    iw.WriteParameter("reference", this.MalNode, DatalogParameterType.Double);
                }
            }

            iw.WriteCloseTag("signal");
            return string.Empty;
        }
        #endregion
    }
}
