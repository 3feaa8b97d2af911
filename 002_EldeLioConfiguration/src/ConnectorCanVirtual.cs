/*
 * Represents a virtual CAN connector that exports itself as a "canch_virtual" entry with number
 * and alias and can export its node to CANdb. ValidationBeforeCanDbExport is the check to run
 * before exporting: it returns an empty string when export may go ahead and a message otherwise.
 * Both public export methods go through one private method and differ only in the format name they
 * pass.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
	public class ConnectorCanVirtual : ConnectorBus
	{
		public override string GetBusType()
		{
			return "can";
		}

		public string ValidationBeforeCanDbExport()
		{
			// Scans all descendant nodes. When none is an active channel, the warning is returned
			// before the configuration checks run.
			if (!LoggerObject.GetAllChildNodesFlat(this.MalNode, false).Any((IMalNode x) => x is IMalChannel && x.Active))
			{
				return Resources.WarningAtLeastOneChannelMustBeSetActive;
			}
			// The non-short-circuit | runs both checks even when the first one already reports a
			// problem.
			if ((SignalNamespace.CheckNamespaceUnique(this.MalNode) | Helper.CheckConfiguration(this.MalNode)) != 0)
			{
				return Resources.ErrorExportNotPossibleDueToErrorsWithinTheConfiguration;
			}
			return string.Empty;
		}

		[ExcludeFromCodeCoverage]
		public string GetCanDbExportFileName(string initialName)
		{
			return this.MalNode.Name;
		}

		[ExcludeFromCodeCoverage]
		public string ExportToCanDb(string fileName)
		{
			return this.ExportToCanDb(fileName, "CANdb");
		}

		[ExcludeFromCodeCoverage]
		public string ExportToXmlCanDb(string fileName)
		{
			return this.ExportToCanDb(fileName, "XML CANdb");
		}

		[ExcludeFromCodeCoverage]
		private string ExportToCanDb(string fileName, string typeName)
		{
			IMalConnectorCan malConnectorCan = this.MalNode as IMalConnectorCan;
			if (malConnectorCan == null)
			{
				return Resources.ErrorCanDbExportFailed;
			}
			IMalNodeEx malNodeEx = this.MalNode as IMalNodeEx;
			if (malNodeEx == null)
			{
				return Resources.ErrorCanDbExportFailed;
			}
			// A non-empty result is an error message and is passed through. Null or empty becomes
			// empty, which means success.
			string text = malNodeEx.DoExportToCanDb(fileName, typeName, malConnectorCan.BaudRate);
			if (!string.IsNullOrEmpty(text))
			{
				return text;
			}
			return string.Empty;
		}

		public override string DoExport(DatalogConfigurationWriter iw)
		{
			if (!this.CanExport())
			{
				return string.Empty;
			}
			this.MalNode.SetCurrentOperation(Resources.CurrentOperationExportingCan);
			iw.WriteOpenTag("canch_virtual");
			iw.WriteParameter("num", this.MalNode, DatalogParameterType.Ushort);
			iw.WriteParameter("alias", this.MalNode.Name, DatalogParameterType.String);
			iw.WriteCloseTag("canch_virtual");
			return string.Empty;
		}
	}
}
