/*
 * Holds the trigger settings of a signal namespace plus a second, independent set of signal check
 * trigger settings, all stored as named parameters on MalNode. Two validation methods test the
 * triggers chosen by Mode and by SignalCheckMode and report each warning id through
 * ManageWarningStatus, OR-ing the results into one ConfigurationState. The signal check settings
 * also interact with the system's global signal check: CheckSignalCheckTriggerConfiguration warns
 * when Global mode is used while the system has it off, and PatchAfterLoad switches old
 * configurations to Global when their local copy matches the system values. Rename handling,
 * reference listing and two export methods cover both trigger sets.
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
  public class TriggerConfigForSignal : SignalNamespace, IPatchAfterLoad
  {
    /// <summary>
    /// Parameter names passed to the constructor; a null name for mode or a trigger makes that
    /// property return a default and drop writes.
    /// </summary>
    private readonly string _paramTriggerMode;
    private readonly string _paramStartTrigger;
    private readonly string _paramStopTrigger;
    private readonly string _paramPostTime;

    /// <summary>
    /// Signal check parameter names are fixed here and cannot be changed through the constructor,
    /// unlike the four names above.
    /// </summary>
    private readonly string _paramSignalCheckActive = "signalCheckActive";
    private readonly string _paramSignalCheckMode = "signalCheckMode";
    private readonly string _paramSignalCheckStarttrigger = "signalCheckStarttrigger";
    private readonly string _paramSignalCheckStoptrigger = "signalCheckStoptrigger";
    private readonly string _paramSignalCheckTimeout = "signalCheckTimeout";

    /// <summary>
    /// Initializes a new instance of the <see cref="TriggerConfigForSignal"/> class.
    /// </summary>
    /// <param name="paramTriggerMode">Name for trigger mode</param>
    /// <param name="paramStartTrigger">Name for starttrigger</param>
    /// <param name="paramStopTrigger">Name for stoptrigger</param>
    /// <param name="paramPostTime">Name for postime</param>
    /// <param name="selectionOptions">Type of trigger selection used in dialog</param>
    protected TriggerConfigForSignal(string paramTriggerMode = "triggerMode", string paramStartTrigger = "start",
                                      string paramStopTrigger = "stop", string paramPostTime = "posttime", TriggerSelectionOptions selectionOptions = TriggerSelectionOptions.Selectable)
    {
      _paramTriggerMode = paramTriggerMode;
      _paramStartTrigger = paramStartTrigger;
      _paramStopTrigger = paramStopTrigger;
      _paramPostTime = paramPostTime;

      // Passed to the dialog by all four Show*TriggerSelection methods of this class.
      SelectionOptions = selectionOptions;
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
      // Every ManageWarningStatus result is OR-ed in, so the returned state combines all eight
      // warning outcomes.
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
        // Ordered, short-circuit chain: at most one flag becomes true, e.g. an empty name sets
        // only isEmpty and the remaining tests are not called.
        isEmpty = IsTriggerEmpty(StartTrigger);
        isMissing = !isEmpty && IsTriggerMissing(StartTrigger);
        isInactive = !isEmpty && !isMissing && IsTriggerInactive(StartTrigger);
        isInvalid = !isEmpty && !isMissing && !isInactive && IsTriggerInvalid(StartTrigger);
      }

      // The empty warning always names Resources.StartTrigger, as this class has no replaceable
      // description; the other warnings show the trigger name itself.
      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningStartTriggerEmpty,
        string.Format(Resources.WarningTriggerEmpty, Resources.StartTrigger),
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
        isEmpty = IsTriggerEmpty(StopTrigger);
        isMissing = !isEmpty && IsTriggerMissing(StopTrigger);
        isInactive = !isEmpty && !isMissing && IsTriggerInactive(StopTrigger);
        isInvalid = !isEmpty && !isMissing && !isInactive && IsTriggerInvalid(StopTrigger);
      }

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningStopTriggerEmpty,
        string.Format(Resources.WarningTriggerEmpty, Resources.StopTrigger),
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
      // Runs the check enabled; the protected overload lets subclasses skip the tests while still
      // reporting every warning as false.
      return CheckTriggerConfiguration(true);
    }

    /// <summary>
    /// Does the signal check trigger configuration check.
    /// </summary>
    /// <returns>Configuration state arginstance</returns>
    public ConfigurationState CheckSignalCheckTriggerConfiguration()
    {
      // Independent of Mode and of CheckTriggerConfiguration; this covers only the signal check
      // settings and its own status ids.
      var currentState = ConfigurationState.Ok;

      // True only when signal check is active, its mode is Global and the system has global signal
      // check off: active=true, mode=Global, UseGlobalSignalCheck=false gives true, and changing
      // any one of the three gives false. Reported on every call.
      var isWarningGlobalSignalCheckDisabledSet = SignalCheckActive && (SignalCheckMode == TriggerConfigMode.Global) && !GetSystem().UseGlobalSignalCheck;
      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningGlobalSignalCheckDisabled,
        Resources.WarningGlobalSignalCheckDisabled,
        isWarningGlobalSignalCheckDisabledSet);

      var checkForStartTrigger = false;
      var checkForStopTrigger = false;

      // Global leaves the triggers to the system, so nothing is tested locally;
      // ContinuousAcquisition, any unlisted mode or an inactive signal check also leaves both
      // flags false.
      if (SignalCheckActive)
      {
        switch (SignalCheckMode)
        {
          case TriggerConfigMode.Global:
            break;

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
        // Same ordered short-circuit chain, applied to the signal check start trigger.
        isEmpty = IsTriggerEmpty(SignalCheckStarttrigger);
        isMissing = !isEmpty && IsTriggerMissing(SignalCheckStarttrigger);
        isInactive = !isEmpty && !isMissing && IsTriggerInactive(SignalCheckStarttrigger);
        isInvalid = !isEmpty && !isMissing && !isInactive && IsTriggerInvalid(SignalCheckStarttrigger);
      }

      // Each of the eight signal check warnings is reported on every call, with false where the
      // test was skipped, under status ids separate from the main trigger warnings.
      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningSignalCheckStartTriggerEmpty,
        string.Format(Resources.WarningTriggerEmpty, Resources.StartTrigger),
        isEmpty);

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningSignalCheckStartTriggerMissing,
        string.Format(Resources.WarningTriggerMissing, SignalCheckStarttrigger),
        isMissing);

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningSignalCheckStartTriggerInactive,
        string.Format(Resources.WarningTriggerInactive, SignalCheckStarttrigger),
        isInactive);

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningSignalCheckStartTriggerInvalid,
        string.Format(Resources.WarningTriggerInvalid, SignalCheckStarttrigger),
        isInvalid);

      #endregion

      #region check stop trigger

      // Reset so start trigger results do not leak into the stop trigger warnings.
      isEmpty = false;
      isMissing = false;
      isInactive = false;
      isInvalid = false;

      if (checkForStopTrigger)
      {
        isEmpty = IsTriggerEmpty(SignalCheckStoptrigger);
        isMissing = !isEmpty && IsTriggerMissing(SignalCheckStoptrigger);
        isInactive = !isEmpty && !isMissing && IsTriggerInactive(SignalCheckStoptrigger);
        isInvalid = !isEmpty && !isMissing && !isInactive && IsTriggerInvalid(SignalCheckStoptrigger);
      }

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningSignalCheckStopTriggerEmpty,
        string.Format(Resources.WarningTriggerEmpty, Resources.StopTrigger),
        isEmpty);

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningSignalCheckStopTriggerMissing,
        string.Format(Resources.WarningTriggerMissing, SignalCheckStoptrigger),
        isMissing);

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningSignalCheckStopTriggerInactive,
        string.Format(Resources.WarningTriggerInactive, SignalCheckStoptrigger),
        isInactive);

      currentState |= ManageWarningStatus(
        LoggerObject.UniqueStatusId.WarningSignalCheckStopTriggerInvalid,
        string.Format(Resources.WarningTriggerInvalid, SignalCheckStoptrigger),
        isInvalid);

      #endregion

      return currentState;
    }

    /// <summary>
    /// Occurs if a reference changed.
    /// </summary>
    /// <param name="referenceChangedEventArgs">The <see cref="CALVETIX.IPEmotion.Acquisition.MalApi.ReferenceChangedEventArgs" /> instance containing the event data.</param>
    public virtual void TriggerOnReferenceChanged(CALVETIX.IPEmotion.Acquisition.MalApi.ReferenceChangedEventArgs referenceChangedEventArgs)
    {
      // Each of the four trigger references is compared separately with an ordinal match, so one
      // rename can update several properties, e.g. a trigger used as both StartTrigger and
      // SignalCheckStarttrigger.
      if (string.CompareOrdinal(StartTrigger, referenceChangedEventArgs.OldName) == 0)
      {
        StartTrigger = referenceChangedEventArgs.NewName;
      }
      if (string.CompareOrdinal(StopTrigger, referenceChangedEventArgs.OldName) == 0)
      {
        StopTrigger = referenceChangedEventArgs.NewName;
      }

      if (string.CompareOrdinal(SignalCheckStarttrigger, referenceChangedEventArgs.OldName) == 0)
      {
        SignalCheckStarttrigger = referenceChangedEventArgs.NewName;
      }
      if (string.CompareOrdinal(SignalCheckStoptrigger, referenceChangedEventArgs.OldName) == 0)
      {
        SignalCheckStoptrigger = referenceChangedEventArgs.NewName;
      }
    }

    /// <summary>
    /// Determines the referenced trigger names.
    /// </summary>
    /// <returns>List of trigger names</returns>
    public List<string> ReferencedTriggerNames()
    {
      // Up to four names in the order start, stop, signal check start, signal check stop; null and
      // empty names are skipped and duplicates are kept.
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

      var sigCheckStartTriggerName = SignalCheckStarttrigger;
      if (!string.IsNullOrEmpty(sigCheckStartTriggerName))
      {
        triggerNames.Add(sigCheckStartTriggerName);
      }

      var sigCheckStopTriggerName = SignalCheckStoptrigger;
      if (!string.IsNullOrEmpty(sigCheckStopTriggerName))
      {
        triggerNames.Add(sigCheckStopTriggerName);
      }

      return triggerNames;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is patching done.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is patching done; otherwise, <c>false</c>.
    /// </value>
    public bool PatchingDone
    {
      // Set true at the end of each PatchAfterLoad call, whether or not the mode was changed.
      get;
      set;
    }

    /// <summary>
    /// Patches after load.
    /// </summary>
    /// <param name="major">The major version.</param>
    /// <param name="minor">The minor version.</param>
    /// <param name="revision">The revision.</param>
    public void PatchAfterLoad(int major, int minor, int revision)
    {
      // Only instances that also implement ISignalCheckConfiguration are patched; all others just
      // get PatchingDone set.
      if (this is ISignalCheckConfiguration)
      {
        // Configurations saved with versions before 15.10.3, 15.14.1, 16.10.2, 17.10.1 and with 18.2.0
        // hold a copy of the global signal check settings locally. If they match the global settings,
        // the local signal check mode is switched to global.
        if ((major == 15 && minor == 10 && revision < 3) || (major == 15 && minor == 14 && revision < 1)
          || (major == 16 && minor == 10 && revision < 2) || (major == 17 && minor == 10 && revision < 1)
          || (major == 18 && minor == 2 && revision == 0))
        {
          // Reached for the listed save versions, e.g. 15.10.2 or 18.2.0, but not 15.10.3 or
          // 18.2.1.
          var system = GetSystem();
          // All four local settings must equal the system's global ones; the timeout is a double
          // and is compared with a 0.001 tolerance, so 30.0 and 30.0004 count as equal while 30.0
          // and 30.01 do not.
          if ((SignalCheckMode == system.GlobalSignalCheckMode)
            && (SignalCheckStarttrigger == system.GlobalSignalCheckStartTrigger)
            && (SignalCheckStoptrigger == system.GlobalSignalCheckStopTrigger)
            && (System.Math.Abs(SignalCheckTimeout - system.GlobalSignalCheckTimeout) < 0.001))
          {
            // Only the mode changes; the local triggers and timeout keep their values.
            SignalCheckMode = TriggerConfigMode.Global;
          }
        }
      }

      PatchingDone = true;
    }

    /// <summary>
    /// <see cref="TriggerConfigMode"/>-this
    /// </summary>
    public TriggerConfigMode Mode
    {
      get
      {
        if (_paramTriggerMode == null)
        {
          // No mode parameter means continuous acquisition, which the check and export treat as
          // having no triggers.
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
    /// <see cref="PostTime"/>
    /// </summary>
    public double PostTime
    {
      get
      {
        // Read-only; read with default 0.0 and exported as milliseconds in both triggered modes.
        return (double)MalNode.ReadParameterValue(_paramPostTime, 0.0);

      }
    }


    /// <summary>
    /// Gets or sets a value indicating whether signal check is active or not. 
    /// </summary>
    public bool SignalCheckActive
    {
      get
      {
        if (_paramSignalCheckActive == null)
        {
          return false;
        }
        // Stored as a bool with default false, so a node without the parameter has signal check
        // off and skips both the signal check tests and its export.
        return (bool)MalNode.ReadParameterValue(_paramSignalCheckActive, false);
      }
      set
      {
        if (_paramSignalCheckActive == null)
        {
          return;
        }
        MalNode.SetParameter(_paramSignalCheckActive, value);
      }
    }

    /// <summary>
    /// Gets or sets the trigger mode used for the signal check.
    /// </summary>
    public TriggerConfigMode SignalCheckMode
    {
      get
      {
        if (_paramSignalCheckMode == null)
        {
          return TriggerConfigMode.ContinuousAcquisition;
        }
        // Stored as an int with default 0 when absent, then cast to TriggerConfigMode; compared
        // with the system's mode in PatchAfterLoad.
        return (TriggerConfigMode)MalNode.ReadParameterValue(_paramSignalCheckMode, 0);
      }
      set
      {
        if (_paramSignalCheckMode == null)
        {
          return;
        }
        MalNode.SetParameter(_paramSignalCheckMode, (int)value);
      }
    }

    /// <summary>
    /// Gets or sets the signal check start trigger name.
    /// </summary>
    public string SignalCheckStarttrigger
    {
      get
      {
        if (_paramSignalCheckStarttrigger == null)
        {
          return null;
        }
        // An absent parameter reads as an empty string.
        return MalNode.ReadParameterValue(_paramSignalCheckStarttrigger, string.Empty).ToString();
      }
      set
      {
        if (_paramSignalCheckStarttrigger == null)
        {
          return;
        }
        MalNode.SetParameter(_paramSignalCheckStarttrigger, value);
      }
    }

    /// <summary>
    /// Gets or sets the signal check stop trigger name.
    /// </summary>
    public string SignalCheckStoptrigger
    {
      get
      {
        if (_paramSignalCheckStoptrigger == null)
        {
          return null;
        }
        return MalNode.ReadParameterValue(_paramSignalCheckStoptrigger, string.Empty).ToString();
      }
      set
      {
        if (_paramSignalCheckStoptrigger == null)
        {
          return;
        }
        MalNode.SetParameter(_paramSignalCheckStoptrigger, value);
      }
    }

    /// <summary>
    /// Gets or sets signal check timeout. 
    /// </summary>
    public double SignalCheckTimeout
    {
      get
      {
        if (_paramSignalCheckTimeout == null)
        {
          return 30.0;
        }
        // Defaults to 30.0 when the parameter is absent; exported with
        // DatalogParameterType.Milliseconds.
        return (double)MalNode.ReadParameterValue(_paramSignalCheckTimeout, 30.0);

      }
      set
      {
        if (_paramSignalCheckTimeout == null)
        {
          return;
        }
        MalNode.SetParameter(_paramSignalCheckTimeout, value);
      }
    }

    /// <summary>
    /// Performs the export trigger config.
    /// </summary>
    /// <param name="iw">Configcontext</param>
    /// <returns>empty string</returns>
    public string DoExportTriggerConfig(DatalogConfigurationWriter iw)
    {
      // Writes only what the mode uses, keyed by the configured parameter names; both triggered
      // modes also write PostTime, and continuous acquisition or any unlisted mode writes nothing.
      // The return value is empty in every case.
      switch (Mode)
      {
        case TriggerConfigMode.ContinuousAcquisition:
          break;
        case TriggerConfigMode.StartAndStopTrigger:
          iw.WriteParameter(_paramStartTrigger, StartTrigger, DatalogParameterType.String);
          iw.WriteParameter(_paramStopTrigger, StopTrigger, DatalogParameterType.String);
          iw.WriteParameter(_paramPostTime, PostTime, DatalogParameterType.Milliseconds);
          break;
        case TriggerConfigMode.StartIsInvertedStop:
          iw.WriteParameter(_paramStartTrigger, StartTrigger, DatalogParameterType.String);
          iw.WriteParameter(_paramPostTime, PostTime, DatalogParameterType.Milliseconds);
          break;
      }
      return string.Empty;
    }

    /// <summary>
    /// Performs export of signal check specific settings.
    /// </summary>
    /// <param name="iw">The <see cref="DatalogConfigurationWriter"/>.</param>
    /// <returns>An empty string.</returns>
    public string DoExportSignalCheckSettings(DatalogConfigurationWriter iw)
    {
      // Nothing, not even the enclosing tag, is written when signal check is inactive.
      if (!SignalCheckActive)
      {
        return string.Empty;
      }

      // Values go inside a signalcheck element under the fixed keys start, stop and timeout, not
      // the parameter names; Global or any unlisted mode writes an empty element.
      iw.WriteOpenTag("signalcheck");
      switch (SignalCheckMode)
      {
        case TriggerConfigMode.ContinuousAcquisition:
          // Continuous mode has no triggers, so only the timeout is written.
          iw.WriteParameter("timeout", SignalCheckTimeout, DatalogParameterType.Milliseconds);
          break;

        case TriggerConfigMode.StartAndStopTrigger:
          iw.WriteParameter("start", SignalCheckStarttrigger, DatalogParameterType.String);
          iw.WriteParameter("stop", SignalCheckStoptrigger, DatalogParameterType.String);
          iw.WriteParameter("timeout", SignalCheckTimeout, DatalogParameterType.Milliseconds);
          break;

        case TriggerConfigMode.StartIsInvertedStop:
          iw.WriteParameter("start", SignalCheckStarttrigger, DatalogParameterType.String);
          iw.WriteParameter("timeout", SignalCheckTimeout, DatalogParameterType.Milliseconds);
          break;

        case TriggerConfigMode.Global:
          break;
      }
      iw.WriteCloseTag("signalcheck");

      return string.Empty;
    }

    /// <summary>
    /// Gets the trigger selection name.
    /// </summary>
    /// <param name="nodes">List ofIMalNode objects</param>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void ShowStartTriggerSelection(IMalNode[] nodes)
    {
      // Opens the dialog with the constructor's SelectionOptions and the parameter name of the
      // main start trigger.
      ShowTriggerSelection(nodes, _paramStartTrigger, SelectionOptions, null);
    }

    /// <summary>
    /// Gets the trigger selection name.
    /// </summary>
    /// <param name="nodes">List ofIMalNode objects</param>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void ShowStopTriggerSelection(IMalNode[] nodes)
    {
      ShowTriggerSelection(nodes, _paramStopTrigger, SelectionOptions, null);
    }

    /// <summary>
    /// Opens the signalcheck starttrigger selection dialog.
    /// </summary>
    /// <param name="nodes">The nodes.</param>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void ShowSignalCheckStartTriggerSelection(IMalNode[] nodes)
    {
      // Signal check triggers use the same SelectionOptions as the main triggers, with their own
      // fixed parameter names.
      ShowTriggerSelection(nodes, _paramSignalCheckStarttrigger, SelectionOptions, null);
    }

    /// <summary>
    /// Opens the signalcheck stoptrigger selection dialog.
    /// </summary>
    /// <param name="nodes">The nodes.</param>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void ShowSignalCheckStopTriggerSelection(IMalNode[] nodes)
    {
      ShowTriggerSelection(nodes, _paramSignalCheckStoptrigger, SelectionOptions, null);
    }
  }
}
