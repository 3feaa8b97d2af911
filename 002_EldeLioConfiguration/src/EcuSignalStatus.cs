/*
 * Turns an ECU status signal into a yes/no channel and writes it to the datalog configuration as a
 * calc element. The calc element's term combines the name of the ECU node three levels up with a
 * status keyword. On user creation the node gets a 0/1 verbal table, and unless it is the DAQ-list
 * subclass its name is prefixed with the ECU node's name. StatusType and BaseName map the node's
 * type name to fixed strings. DoExport writes only when CanExport accepts the whole node chain.
 */
using System;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

namespace EldeLio
{
  public class EcuSignalStatus : SignalNamespace
  {

    #region LoggerObject members

    public override void InitAfterUserCreate ()
    {
      MalNode.TransformationMode = TransformationMode.VerbalTable;
      MalNode.AddVerbalTablePoint (0, 0, Resources.VTabNo);
      MalNode.AddVerbalTablePoint (1, 1, Resources.VTabYes);

      //if we are in status signal of epk, change the node name
      if (!(this is EcuSignalStatusDaqList))
      {
        ProgrammaticNodeNameChange = true;
        // Prefixes the great-grandparent's name, so an ECU node "E1" and a node "Status" give "E1
        // Status".
        MalNode.Name = String.Format ("{0} {1}", MalNode.ParentMalNode.ParentMalNode.ParentMalNode.Name, MalNode.Name);
        ProgrammaticNodeNameChange = false;
      }      

      base.InitAfterUserCreate ();

    }
    #endregion

    public string StatusType
    {
      get
      {
        switch (MalNode.TypeName)
        {
          case "SignalEngineStatusDaqListConfigured":
            return "configured";

          case "SignalEngineStatusDaqListStarted":
            return "started";

          case "SignalEngineStatusEpkVersioncheckResult":
            return "versioncheck_result";

          case "SignalEngineStatusStationConnected":
            return "connected";

        }
        // Any other type name yields an empty keyword, so the exported term ends right after the
        // dot.
        return string.Empty;
      }
    }

    public virtual string BaseName
    {
      get
      {
        switch (MalNode.TypeName)
        {
          case "SignalEngineStatusEpkVersioncheckResult":
            return SignalBaseNames.SignalEngineStatusEpkVersioncheckResult;
          case "SignalEngineStatusStationConnected":
            return SignalBaseNames.SignalEngineStatusStationConnected;
        }
        // Only the versioncheck and station-connected types have a base name here; the DAQ-list
        // subclass builds its own.
        return string.Empty;
      }      
    }

    public override bool CanExport ()
    {
      if (!MalNode.Active)
        return false;

      if (!MalNode.ParentMalNode.Active)
        return false;

      if (!MalNode.ParentMalNode.ParentMalNode.Active)
        return false;

      if (!MalNode.ParentMalNode.ParentMalNode.ParentMalNode.Active)
        return false;

      // Besides all four levels being active, the ECU's own configuration check must return Ok;
      // the cast requires that extension to be an Ecu.
      if (((Ecu) MalNode.ParentMalNode.ParentMalNode.ParentMalNode.Extension).CheckConfiguration() != ConfigurationState.Ok)
        return false;

      return true;
    }

    public override string DoExport (DatalogConfigurationWriter iw, IMalNode malNode)
    {
      if (!CanExport ())
        return string.Empty;
      
      // For an ECU node "E1" of the station-connected type the term is 'E1'.connected.
      string term = String.Format ("'{0}'.{1}", MalNode.ParentMalNode.ParentMalNode.ParentMalNode.Name, StatusType);

      iw.WriteOpenTag ("calc");

      iw.WriteParameter ("name", malNode.Name, DatalogParameterType.String);
      iw.WriteParameter ("term", term, DatalogParameterType.StringWithoutInvComma);

      iw.WriteCloseTag ("calc");

      // The output goes to the writer; the returned string is always empty.
      return string.Empty;

    }
  }
}
