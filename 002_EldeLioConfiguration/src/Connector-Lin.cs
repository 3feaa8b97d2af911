/*
 * Exports a LIN bus connector as a linch block built from its node parameters, followed by the
 * shared bus-check settings. It also adds a licensed variant that exports only when the node is
 * active and its parent logger object allows export.
 */
using CALVETIX.Acquisition.Model.Configuration;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
	// id:30
	// name:Connector_Lin
	public class ConnectorLin : TriggerConfigForConnectorBus, IBusCheckConfiguration
	{
		#region types

		/// <summary>
		/// Declaration order gives these members the values 0 to 2, which match the byte stored in
		/// the "wol" parameter.
		/// </summary>
		protected enum WakeOnLinTypes
		{
			off,
			wol,
			wol_keepawake
		}
		#endregion

		public override string GetBusType()
		{
			return "lin";
		}

        public override string DoExport(DatalogConfigurationWriter iw)
		{
			if (!CanExport())
				return string.Empty;
			MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingLin);
			iw.WriteOpenTag("linch");
			iw.WriteParameter("num", MalNode, DatalogParameterType.Ushort); // 65535 is max. (from system)
			iw.WriteParameter("alias", MalNode.Name, DatalogParameterType.String); // user alias
			iw.WriteParameter("timeout", MalNode, DatalogParameterType.Milliseconds); // 65535ms ~ 65s
			// The byte is cast to the enum and written by member name, so 2 becomes wol_keepawake;
			// a value with no member is written as its digits.
			iw.WriteParameter("wol", ((WakeOnLinTypes)(byte)MalNode.GetParameter("wol")).ToString(), DatalogParameterType.StringWithoutInvComma); // string, ignoring "
			iw.WriteParameter("wolid", MalNode, DatalogParameterType.Integer);
			iw.WriteParameter("wolidmask", MalNode, DatalogParameterType.Integer);
			iw.WriteParameter("woldata", MalNode, DatalogParameterType.Integer);
			iw.WriteParameter("woldatamask", MalNode, DatalogParameterType.Integer);
			// The bus-check settings are written inside linch, before the closing tag.
			DoExportBusCheckSettings(iw);
			iw.WriteCloseTag("linch");
			return string.Empty;
		}

		public ConnectorLin() : base(TriggerSelectionOptions.Selectable) { }
	}

	// id:500070
	// name:ConnectorLinPlp
	public class ConnectorLinPlp : ConnectorLin, ILicensedFeature
	{
		public string LicenceIdentifier => "BI_PLP";

		/// <summary>
		/// Export stops when this node is inactive or when the parent's LoggerObject refuses
		/// export; only then do the base rules apply.
		/// </summary>
		public override bool CanExport()
		{
			if (IsInactive())
				return false;

			if (!((LoggerObject)MalNode.ParentMalNode.Extension).CanExport())
				return false;

			return base.CanExport();
		}
	}
}
