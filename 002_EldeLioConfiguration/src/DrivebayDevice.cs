/*
 * Wraps the drivebay node's eject-authorization flag and its unmount trigger configuration,
 * validates that trigger setup, and writes a drivebay block to the datalog configuration.
 * DoExportSettings finds the first node of type Drivebay in the given list and exports it through
 * DoExport.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;

namespace EldeLio
{
	public class Drivebay : TriggerConfigForDrivebay
	{
		#region Properties		

		public bool EjectRequiresAuthorization
		{
			// false is passed as the fallback value for the eject flag.
			get { return (bool)MalNode.ReadParameterValue("eject_requires_authorization", false); }
			set { MalNode.SetParameter("eject_requires_authorization", value); }
		}
		#endregion

		#region Error Handling

		public override ConfigurationState CheckConfiguration()
		{
			return ConfigurationState.Ok | CheckTriggerConfiguration();
		}
		#endregion

		#region Export Handling		

		public override string DoExport(DatalogConfigurationWriter iw)
		{
			if (!CanExport()) 
			{ 
				return string.Empty; 
			}

			iw.WriteOpenTag("drivebay");
			// The eject flag is left out for the two Barros logger system types, while the trigger
			// configuration is written for every system.
			if ((MalNode.MalSystem.TypeName != "SystemLoggerBarros") && (MalNode.MalSystem.TypeName != "SystemLoggerBarros20"))
			{
				iw.WriteParameter("eject_requires_authorization", MalNode, DatalogParameterType.Bool);
			}
			DoExportTriggerConfig(iw);
			iw.WriteCloseTag("drivebay");

			return string.Empty;
		}

		public static void DoExportSettings(DatalogConfigurationWriter iw, List<IMalNode> nodes)
		{
			IMalNode drivebayNode = nodes.Find(x => x.TypeName == "Drivebay");
			if (drivebayNode != null)
			{
				((Drivebay)drivebayNode.Extension).DoExport(iw);
			}
		}
		#endregion

		/// <summary>
		/// Hands the parameter names of both unmount triggers to the trigger base, using the
		/// Selectable option.
		/// </summary>
		public Drivebay() : base("unmount_trigger_a", "unmount_trigger_b", TriggerSelectionOptions.Selectable) { }
	}
}
