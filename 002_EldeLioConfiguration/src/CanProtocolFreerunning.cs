using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class CanProtocolFreerunning : LoggerObject, ISupportSubConfig
    {

        public override void InitAfterUserCreate()
        {
            this.InitAfterUserCreateForChildren();
        }

        /// <summary>
        /// Cleans up the children before the user deletes this element.
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            this.CleanupBeforeUserDeleteForChildren();
        }

        /// <summary>
        /// Applies validation before CanDb export.
        /// </summary>
        /// <returns>Returns error message or empty string.</returns>
        public string ValidationBeforeCanDbExport()
        {
            if (!GetAllChildNodesFlat(this.MalNode, false).Any(x => x is IMalChannel && x.Active))
            {
                return Resources.WarningAtLeastOneChannelMustBeSetActive;
            }

            if ((SignalNamespace.CheckNamespaceUnique(this.MalNode) | Configuration.HelperClasses.Helper.CheckConfiguration(this.MalNode)) != ConfigurationState.Ok)
            {
                return Resources.ErrorExportNotPossibleDueToErrorsWithinTheConfiguration;
            }

            return string.Empty;
        }

        /// <summary>
        /// Evaluates the file name for CanDb export file.
        /// </summary>
        /// <param name="initialName">Initial file name.</param>
        /// <returns>File name.</returns>
        [ExcludeFromCodeCoverage]
        public string GetCanDbExportFileName(string initialName)
        {
            return this.MalNode.Name;
        }

        /// <summary>
        /// Exports to CanDb.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <returns>Error message or empty string.</returns>
        [ExcludeFromCodeCoverage]
        public string ExportToCanDb(string fileName)
        {
            return this.ExportToCanDb(fileName, "CANdb");
        }

        /// <summary>
        /// Exports to XML CanDb.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <returns>Error message or empty string.</returns>
        [ExcludeFromCodeCoverage]
        public string ExportToXmlCanDb(string fileName)
        {
            return this.ExportToCanDb(fileName, "XML CANdb");
        }

        [ExcludeFromCodeCoverage]
        private string ExportToCanDb(string fileName, string typeName)
        {
            if (this.GetAncestorWithExtensionType(new[] { typeof(ConnectorCan), typeof(ConnectorCanVirtual) }) is IMalConnectorCan connectorCan == false)
            {
                return Resources.ErrorCanDbExportFailed;
            }

            if (this.MalNode is IMalNodeEx node == false)
            {
                return Resources.ErrorCanDbExportFailed;
            }

            var result = node.DoExportToCanDb(fileName, typeName, connectorCan.BaudRate);

            if (string.IsNullOrEmpty(result) == false)
            {
                return result;
            }

            return string.Empty;
        }

    }
}
