/*
 * Validates, renames, lists and exports the start/stop trigger settings of an ECU protocol
 * station, whose values live as named parameters on MalNode. Mode, StartTrigger and StopTrigger
 * read and write those parameters under names fixed in the constructor. CheckTriggerConfiguration
 * uses Mode to decide which triggers to test, then reports eight warning statuses through
 * ManageWarningStatus. TriggerOnReferenceChanged and ReferencedTriggerNames keep trigger names
 * consistent when referenced objects are renamed. DoExportTriggerConfig writes the same parameters
 * to a DatalogConfigurationWriter, again chosen by Mode.
 */
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;

namespace EldeLio
{
  /// <summary>
  /// <see cref="TriggerConfigMode"/>-Object  
  /// TriggerConfigMode-Object - Baseclass for Trigger Config behaviour 
  /// </summary>
  public class TriggerConfigForEcuProtocol : EcuProtocolStationBase
  {
    /// <summary>
    /// Parameter names under which mode, start and stop trigger are stored on MalNode; set once in
    /// the constructor, and a null name makes the matching property return a default and drop
    /// writes.
    /// </summary>
    private readonly string _paramTriggerMode;
    private readonly string _paramStartTrigger;
    private readonly string _paramStopTrigger;

    /// <summary>
    /// Text placed in the empty-trigger warnings instead of a trigger name, since an empty trigger
    /// has no name to show; subclasses can replace it through StartTriggerDescription and
    /// StopTriggerDescription.
    /// </summary>
    private string _startTriggerDescription = Resources.StartTrigger;
    private string _stopTriggerDescription = Resources.StopTrigger;

    /// <summary>
    /// Initializes a new instance of the <see cref="TriggerConfigForEcuProtocol"/> class.
    /// </summary>
    /// <param name="paramTriggerMode">Name for trigger mode</param>
    /// <param name="paramStartTrigger">Name for starttrigger</param>
    /// <param name="paramStopTrigger">Name for stoptrigger</param>
    /// <param name="selectionOptions">Type of trigger selection used in dialog</param>
    protected TriggerConfigForEcuProtocol(string paramTriggerMode = "triggerMode", string paramStartTrigger = "start",
                                      string paramStopTrigger = "stop", TriggerSelectionOptions selectionOptions = TriggerSelectionOptions.Selectable)
    {
      _paramTriggerMode = paramTriggerMode;
      _paramStartTrigger = paramStartTrigger;
      _paramStopTrigger = paramStopTrigger;

      // Exposed for the dialog; the two Show*TriggerSelection methods of this class pass
      // Selectable rather than this value.
      SelectionOptions = selectionOptions;
    }

    /// <summary>
    /// Gets or sets the start trigger description.
    /// </summary>
    /// <value>
    /// The start trigger description.
    /// </value>
    protected string StartTriggerDescription
    {
      get { return _startTriggerDescription; }
      set { _startTriggerDescription = value; }
    }

    /// <summary>
    /// Gets or sets the stop trigger description.
    /// </summary>
    /// <value>
    /// The stop trigger description.
    /// </value>
    protected string StopTriggerDescription
    {
      get { return _stopTriggerDescription; }
      set { _stopTriggerDescription = value; }
    }

    /// <summary>
    /// <see cref="TriggerSelectionOptions"/> used in dialog
    /// </summary>
    public TriggerSelectionOptions SelectionOptions
    {
      get;
      private set;
    }

    /// <summary>
    /// Doing triggerconfigcheck 
    /// </summary> 
    /// <param name="isTriggerConfigEnabled">Enables the trigger config check</param>
    /// <returns>Configuration State value</returns>
    protected ConfigurationState CheckTriggerConfiguration(bool isTriggerConfigEnabled)
    {
      // Every ManageWarningStatus result is OR-ed into this, so the returned state combines all
      // eight warning outcomes.
      var currentState = ConfigurationState.Ok;

      var checkForStartTrigger = false;
      var checkForStopTrigger = false;

      // StartIsInvertedStop tests only the start trigger and StartAndStopTrigger tests both; any
      // other mode, or a disabled check, leaves both flags false.
      if (isTriggerConfigEnabled)
      {
        switch (Mode)
        {
          case TriggerConfigMode.StartIsInvertedStop:
            checkForStartTrigger = true;
            break;

          case TriggerConfigMode.StartAndStopTrigger:
            checkForStartTrigger = true;
            checkForStopTrigger = true;
            break;
        }
      }

      #region check start trigger

      var isEmpty = false;
      var isMissing = false;
      var isInactive = false;
      var isInvalid = false;

      if (checkForStartTrigger)
      {
        // The four tests run in this order and short-circuit, so at most one flag ends up true: an
        // empty StartTrigger sets isEmpty and IsTriggerMissing is never called, while a non-empty
        // name that is missing sets only isMissing.
        isEmpty = IsTriggerEmpty(StartTrigger);
        isMissing = !isEmpty && IsTriggerMissing(StartTrigger);
        isInactive = !isEmpty && !isMissing && IsTriggerInactive(StartTrigger);
        isInvalid = !isEmpty && !isMissing && !isInactive && IsTriggerInvalid(StartTrigger);
      }

      // All four start warnings are reported on every call, with false when the test was skipped
      // or failed, so each status id receives its current flag whether or not the start trigger
      // was tested.
      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningStartTriggerEmpty,
        string.Format(Resources.WarningTriggerEmpty, StartTriggerDescription),
        isEmpty);

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningStartTriggerMissing,
        string.Format(Resources.WarningTriggerMissing, StartTrigger),
        isMissing);

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningStartTriggerInactive,
        string.Format(Resources.WarningTriggerInactive, StartTrigger),
        isInactive);

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningStartTriggerInvalid,
        string.Format(Resources.WarningTriggerInvalid, StartTrigger),
        isInvalid);

      #endregion

      #region check stop trigger

      // Reset so the start trigger results do not leak into the stop trigger warnings when the
      // stop trigger is not tested.
      isEmpty = false;
      isMissing = false;
      isInactive = false;
      isInvalid = false;

      if (checkForStopTrigger)
      {
        // Same ordered short-circuit chain as for the start trigger.
        isEmpty = IsTriggerEmpty(StopTrigger);
        isMissing = !isEmpty && IsTriggerMissing(StopTrigger);
        isInactive = !isEmpty && !isMissing && IsTriggerInactive(StopTrigger);
        isInvalid = !isEmpty && !isMissing && !isInactive && IsTriggerInvalid(StopTrigger);
      }

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningStopTriggerEmpty,
        string.Format(Resources.WarningTriggerEmpty, StopTriggerDescription),
        isEmpty);

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningStopTriggerMissing,
        string.Format(Resources.WarningTriggerMissing, StopTrigger),
        isMissing);

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningStopTriggerInactive,
        string.Format(Resources.WarningTriggerInactive, StopTrigger),
        isInactive);

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningStopTriggerInvalid,
        string.Format(Resources.WarningTriggerInvalid, StopTrigger),
        isInvalid);

      #endregion

      return currentState;
    }

    /// <summary>
    /// Doing triggerconfigcheck 
    /// </summary> 
    /// <returns>Configuration State value</returns>
    public virtual ConfigurationState CheckTriggerConfiguration()
    {
      // Runs the check enabled; the protected overload lets subclasses skip the trigger tests
      // while still reporting every warning as false.
      return CheckTriggerConfiguration(true);
    }

    /// <summary>
    /// Occurs if a reference changed.
    /// </summary>
    /// <param name="referenceChangedEventArgs">The <see cref="ReferenceChangedEventArgs" /> instance containing the event data.</param>
    public virtual void TriggerOnReferenceChanged(ReferenceChangedEventArgs referenceChangedEventArgs)
    {
      // Ordinal, case-sensitive match; if start and stop both refer to the old name, both are
      // renamed and written back through MalNode.
      if (string.CompareOrdinal(StartTrigger, referenceChangedEventArgs.OldName) == 0)
      {
        StartTrigger = referenceChangedEventArgs.NewName;
      }
      if (string.CompareOrdinal(StopTrigger, referenceChangedEventArgs.OldName) == 0)
      {
        StopTrigger = referenceChangedEventArgs.NewName;
      }
    }

    /// <summary>
    /// Determines the referenced trigger names.
    /// </summary>
    /// <returns>List of trigger names</returns>
    public List<string> ReferencedTriggerNames()
    {
      // Collects up to two names, skipping null (no parameter name configured) and empty (no
      // trigger set); a name used for both start and stop appears twice.
      var triggerNames = new List<string>();

      var startTriggerName = StartTrigger;
      if (!string.IsNullOrEmpty(startTriggerName))
      {
        triggerNames.Add(startTriggerName);
      }

      var stopTriggerName = StopTrigger;
      if (!string.IsNullOrEmpty(stopTriggerName))
      {
        triggerNames.Add(stopTriggerName);
      }

      return triggerNames;
    }

    /// <summary>
    /// <see cref="TriggerConfigMode"/>-this
    /// </summary>
    public TriggerConfigMode Mode
    {
      get
      {
        // No mode parameter means the station reads as continuous acquisition, which the check and
        // export treat as having no triggers.
        if (_paramTriggerMode == null)
        {
          return TriggerConfigMode.ContinuousAcquisition;
        }
        // Stored as an int with default 0 when absent, then cast to TriggerConfigMode.
        return (TriggerConfigMode)MalNode.ReadParameterValue(_paramTriggerMode, 0);
      }
      set
      {
        if (_paramTriggerMode == null)
        {
          return;
        }
        MalNode.SetParameter(_paramTriggerMode, (int)value);
      }
    }

    /// <summary>
    /// Starttrigger name
    /// </summary>
    public string StartTrigger
    {
      get
      {
        if (_paramStartTrigger == null)
        {
          return null;
        }
        // An absent parameter reads as an empty string, which ReferencedTriggerNames skips.
        return MalNode.ReadParameterValue(_paramStartTrigger, string.Empty).ToString();
      }
      set
      {
        if (_paramStartTrigger == null)
        {
          return;
        }
        MalNode.SetParameter(_paramStartTrigger, value);
      }
    }

    /// <summary>
    /// Stoptrigger name
    /// </summary>
    public string StopTrigger
    {
      get
      {
        if (_paramStopTrigger == null)
        {
          return null;
        }
        return MalNode.ReadParameterValue(_paramStopTrigger, string.Empty).ToString();
      }
      set
      {
        if (_paramStopTrigger == null)
        {
          return;
        }
        MalNode.SetParameter(_paramStopTrigger, value);
      }
    }

    /// <summary>
    /// Exports the trigger config.
    /// </summary>
    /// <param name="iw">The <see cref="DatalogConfigurationWriter"/>.</param>
    /// <returns>Empty string</returns>
    public virtual string DoExportTriggerConfig(DatalogConfigurationWriter iw)
    {
      // Writes only the triggers the mode uses, keyed by the configured parameter names;
      // continuous acquisition and any unlisted mode write nothing. The return value is empty in
      // every case.
      switch (Mode)
      {
        case TriggerConfigMode.ContinuousAcquisition:
          break;
        case TriggerConfigMode.StartAndStopTrigger:
          iw.WriteParameter(_paramStartTrigger, StartTrigger, DatalogParameterType.String);
          iw.WriteParameter(_paramStopTrigger, StopTrigger, DatalogParameterType.String);
          break;
        case TriggerConfigMode.StartIsInvertedStop:
          iw.WriteParameter(_paramStartTrigger, StartTrigger, DatalogParameterType.String);
          break;
      }
      return string.Empty;
    }

    /// <summary>
    /// Gets the trigger selection name.
    /// </summary>
    /// <param name="nodes">List ofIMalNode objects</param>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void ShowStartTriggerSelection(IMalNode[] nodes)
    {
      // Uses Selectable regardless of the SelectionOptions given to the constructor.
      ShowTriggerSelection(nodes, _paramStartTrigger, TriggerSelectionOptions.Selectable, null);
    }

    /// <summary>
    /// Gets the trigger selection name.
    /// </summary>
    /// <param name="nodes">List ofIMalNode objects</param>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void ShowStopTriggerSelection(IMalNode[] nodes)
    {
      ShowTriggerSelection(nodes, _paramStopTrigger, TriggerSelectionOptions.Selectable, null);
    }
  }
}
