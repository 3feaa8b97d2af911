/*
 * Turns a notification node and its child nodes into a validated, exportable block of a datalog
 * configuration. `Mail` checks the recipient string and writes a notification block. That block
 * holds a header, a mail target with one entry per recipient, the linked signals and the
 * attachment links. `MailSignalLink` copies its linked channel's state into node parameters
 * whenever the logger raises its pre-save event. `MailSignals` runs the same copy just before
 * export, then filters and orders the links by those parameters. The two attachment containers
 * find their link targets in the system's datasets tree and warn when a link is attached to an
 * inactive node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVETIX.Acquisition.Model.Ipe;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
  // Notifications
  public class Mail : NotificationBase
  {
    /// <summary>
    /// The base receives a node type name, a resource label and two selection flags combined with a
    /// bitwise OR.
    /// </summary>
    public Mail()
      : base("MailTrigger", Configuration.Properties.Resources.Trigger, TriggerSelectionOptions.Selectable | TriggerSelectionOptions.SelectableForNotification)
    {
    }

    public override string DefaultTitle
    {
      get
      {
        // The returned value is a script expression, not plain text. Literal parts are wrapped in
        // TEXT(...) and joined with + to the node-name expression, MEAS_TIME and FRONTNUMBER.
        return "TEXT(\"Notification \") + " + GetMalNodeNameAsScriptExpression(MalNode.Name) + " + TEXT(\" @ \") + MEAS_TIME + TEXT(\" (dataLog FN \") + FRONTNUMBER + TEXT(\")\")";
      }
    }

    public override void InitAfterUserCreate()
    {
      // The name must be settled before the title is stored, because DefaultTitle reads
      // MalNode.Name and would otherwise embed the name from before ModifyName.
      ModifyName(NodeSearchMode.Local);
      InitAfterUserCreateForChildren();
      MalNode.SetParameter(ParamNotificationTitle, DefaultTitle);
    }

    public override void CleanupBeforeUserDelete()
    {
      CleanupBeforeUserDeleteForChildren();
    }

    static string[] GetRecipientList(string recipientsList)
    {
      // A null string would throw here, so callers pass the ToString() of the parameter value.
      if (recipientsList.Length == 0)
      {
        return new string[] { };
      }

      char[] delimiterChars = {',', ';' ,' '};
      return recipientsList.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
    }

    public ConfigurationState CheckRecipientListEmpty()
    {
      ConfigurationState state = ConfigurationState.Ok;

      // A value made only of delimiters, such as " ; , ", splits to zero entries and counts as
      // empty.
      bool bRecipientEmpty = GetRecipientList((MalNode.GetParameter("RecipientList")).ToString()).Length == 0;

      state |= ManageWarningStatus(UniqueStatusId.ErrorMissingMailRecipient, Configuration.Properties.Resources.ErrorMissingMailRecipient, bRecipientEmpty);

      return state;
    }

    public ConfigurationState CheckRecipientsValid()
    {
      ConfigurationState state = ConfigurationState.Ok;

      string[] recVector = GetRecipientList(MalNode.GetParameter("RecipientList").ToString());

      bool bMailAddressFormatInvalid = false;

      // The loop checks every address instead of stopping at the first bad one. The sticky OR
      // yields a single warning however many addresses fail, and an empty list raises nothing
      // here.
      foreach (string mailAddress in recVector)
      {
        string strMsg = Configuration.HelperClasses.Helper.CheckEmailAddress(mailAddress);
        bMailAddressFormatInvalid |= !string.IsNullOrEmpty(strMsg);
      }

      state |= ManageWarningStatus(UniqueStatusId.WarningInvalidEmailAddress, Configuration.Properties.Resources.WarningFormatFailureEmailAddress, bMailAddressFormatInvalid);

      return state;
    }

    public override ConfigurationState CheckConfiguration()
    {
      ConfigurationState state = ConfigurationState.Ok;

      // Trigger settings are validated only when this node is not linked to a sub-configuration.
      if (!IsLinkedToSubConfig)
      {
        state |= CheckTriggerConfiguration();
      }

      // Every check runs and the states are ORed, so each check updates its own status even when
      // an earlier one already failed.
      state |= CheckRecipientListEmpty();
      state |= CheckRecipientsValid();
      state |= CheckNotificationTitle();
      state |= CheckNotificationText();

      return state;
    }

    public override string DoExport(DatalogConfigurationWriter iw)
    {
      // When export is not allowed, nothing at all is written, not even empty tags.
      if (!CanExport())
      {
        return string.Empty;
      }

      iw.WriteOpenTag("notification");
      // The notification title is written under the key "name".
      iw.WriteParameter("name", GetNotificationTitle(), DatalogParameterType.StringWithoutInvComma);
      iw.WriteParameter(ParamNotificationText, GetNotificationText(), DatalogParameterType.StringWithoutInvComma);
      iw.WriteParameter(ParamNotificationTextType, GetNotificationTextType(), DatalogParameterType.StringWithoutInvComma);

      iw.WriteOpenTag("target");
      // The target type goes out as a raw line rather than through WriteParameter.
      iw.WriteLine("name=mail");
      // The same splitting as in the checks is used, so exactly the validated entries are
      // exported, each as its own mailrecipient parameter.
      var recVector = GetRecipientList(MalNode.GetParameter("RecipientList").ToString());
      foreach (string mailAddress in recVector)
      {
        iw.WriteParameter("mailrecipient", mailAddress, DatalogParameterType.StringWithoutInvComma);
      }

      iw.WriteCloseTag("target");

      iw.WriteOpenTag("signals");
      // Only the first MailSignals child is exported. Without one, the signals tag is still
      // written, but empty.
      var signals = MalNode.GetFirstChildOfType("MailSignals", false);
      if (signals != null)
      {
        ((LoggerObject)signals.Extension).DoExport(iw);
      }
      iw.WriteCloseTag("signals");

      iw.WriteOpenTag("attachments");
      // Attachments are written in a fixed group order: dataset links, then datafile links, then
      // logfiles. Within each group they follow child-list order.
      foreach (IMalNode attachmentDatasetLinkNode in MalNode.ChildMalNodeList.Where(x => x.Extension is MailAttachmentDatasets).SelectMany(datasets => datasets.ChildMalNodeList).Where(x => x.Extension is MailAttachmentDatasetLink).ToList())
      {
        ((MailAttachmentDatasetLink)attachmentDatasetLinkNode.Extension).DoExport(iw);
      }
      foreach (IMalNode attachmentDatafileLinkNode in MalNode.ChildMalNodeList.Where(x => x.Extension is MailAttachmentDatafiles).SelectMany(datafiles => datafiles.ChildMalNodeList).Where(x => x.Extension is MailAttachmentDatafileLink).ToList())
      {
        ((MailAttachmentDatafileLink)attachmentDatafileLinkNode.Extension).DoExport(iw);
      }
      // Unlike the other two groups, the logfile container is matched by its TypeName, not by its
      // extension type.
      foreach (IMalNode attachmentLogfileNode in MalNode.ChildMalNodeList.Where(x => x.TypeName == "MailAttachmentLogfiles").SelectMany(logfiles => logfiles.ChildMalNodeList).Where(x => x.Extension is MailAttachmentLogfile).ToList())
      {
        ((MailAttachmentLogfile)attachmentLogfileNode.Extension).DoExport(iw);
      }
      iw.WriteCloseTag("attachments");
      iw.WriteCloseTag("notification");

      return string.Empty;
    }
  }

  public class MailSignals : LoggerObject
  {
    /// <summary>
    /// The filter is attached both here and in InitAfterLoad, so it applies to new and loaded nodes
    /// alike. CleanupBeforeUserDelete detaches it.
    /// </summary>
    public override void InitAfterUserCreate()
    {
      ((IMalChannelLinkContainer)MalNode).ChannelLinkSelection += MailSignalLinkSelection;
    }

    public override void InitAfterLoad()
    {
      ((IMalChannelLinkContainer)MalNode).ChannelLinkSelection += MailSignalLinkSelection;
    }

    public override void CleanupBeforeUserDelete()
    {
      ((IMalChannelLinkContainer)MalNode).ChannelLinkSelection -= MailSignalLinkSelection;
    }

    static void MailSignalLinkSelection(Object sender, ChannelLinkSelectionEventArgs e)
    {
      // Audio and video input channels are refused as link sources, and every other source is
      // allowed.
      e.Allowed = !(e.SourceChannel.Extension is AudioInSignal) && !(e.SourceChannel.Extension is VideoInSignal);
    }

    public override string DoExport(DatalogConfigurationWriter iw)
    {
      // The cached _Active, _Name and _ExportOrder parameters are refreshed first, because they
      // may have changed since the last save.
      foreach (var link in MalNode.ChildExtensionList.OfType<MailSignalLink>())
      {
        link.OnPreSaveEvent(link, new EventArgs());
      }

      // A link without an _Active value defaults to false and is left out.
      var activeSignalLinks = MalNode.ChildMalNodeList.Where(x => (bool)x.ReadParameterValue("_Active", false)).ToList();

      // Ordered links come first and unordered ones follow in child-list order. For example, A(2),
      // B(none), C(0) exports as C, A, B.
      var ordered = activeSignalLinks.Where(x => x.HasParameterValue("_ExportOrder")).OrderBy(x => (uint)x.GetParameter("_ExportOrder")).ToList();
      ordered.AddRange(activeSignalLinks.Where(x => !x.HasParameterValue("_ExportOrder")));

      // The cast throws if an active child's extension is not a LoggerObject.
      foreach (var childNode in ordered.Select(x => x.Extension).Cast<LoggerObject>())
      {
        childNode.DoExport(iw);
      }

      return string.Empty;
    }
  }

  public class MailSignalLink : ChannelLink
  {
    /// <summary>
    /// Subscribing to the system logger's pre-save event keeps the cached parameters current at
    /// every save. The base initialisation runs afterwards.
    /// </summary>
    public override void InitAfterUserCreate()
    {
      ((Logger)MalNode.MalSystem.Extension).PreSaveEvent += OnPreSaveEvent;
      base.InitAfterUserCreate();
    }

    public override void InitAfterLoad()
    {
      ((Logger)MalNode.MalSystem.Extension).PreSaveEvent += OnPreSaveEvent;
      base.InitAfterLoad();
    }

    public override void CleanupBeforeUserDelete()
    {
      ((Logger)MalNode.MalSystem.Extension).PreSaveEvent -= OnPreSaveEvent;
      base.CleanupBeforeUserDelete();
    }

    public override string DoExport(DatalogConfigurationWriter iw)
    {
      if (!CanExport())
      {
        return string.Empty;
      }

      iw.WriteOpenTag("signal");
      // The cached _Name is written, so a link never refreshed exports an empty name.
      iw.WriteParameter("name", MalNode.ReadParameterValue("_Name", string.Empty).ToString(), DatalogParameterType.String);
      iw.WriteCloseTag("signal");
      return string.Empty;
    }

    public void OnPreSaveEvent(Object sender, EventArgs e)
    {
      IMalChannelLink channelLink = (IMalChannelLink)MalNode;
      // With no linked channel, the cached parameters keep their previous values.
      if (channelLink.LinkedChannel != null)
      {
        MalNode.WriteParameterValue("_Active", MalNode.Active);
        MalNode.WriteParameterValue("_Name", channelLink.LinkedChannel.Name);

        // Only SignalCanManual channels set _ExportOrder, and other channels leave any stored
        // value unchanged.
        if (channelLink.LinkedChannel.Extension is SignalCanManual canManual)
        {
          MalNode.SetParameter("_ExportOrder", canManual.ExportOrder);
        }
      }
    }
  }

  public class MailAttachmentDatasets : LoggerObjectWithDeleteProtection, IDatasetLinkContainer, ICustomLinkContainer
  {
    public override void InitAfterUserCreate()
    {
      base.InitAfterUserCreate();

      // A newly created container calls AddCustomLinks, while a loaded one calls SyncCustomLinks
      // in InitAfterLoad.
      AddCustomLinks();
    }

    public override void InitAfterLoad()
    {
      base.InitAfterLoad();

      SyncCustomLinks();
    }

    #region IDatasetLinkContainer

    public string GetLinkTypeName(IMalNode linkTargetNode)
    {
      // Plain datasets and ring-buffer datasets can be linked. An empty string marks a node as not
      // linkable, and GetLinkTargetNodes uses that as its filter.
      if (linkTargetNode.Extension is Dataset ||
          linkTargetNode.Extension is DatasetRingbuffer)
      {
        return "MailAttachmentDatasetLink";
      }

      return string.Empty;
    }

    public List<IMalNode> GetLinkTargetNodes()
    {
      // Candidates are the direct children of every Datasets container under the system root.
      return MalNode.MalSystem.ChildMalNodeList
        .Where(x => x.Extension is Datasets)
        .SelectMany(datasets => datasets.ChildMalNodeList)
        .Where(x => !string.IsNullOrEmpty(GetLinkTypeName(x)))
        .ToList();
    }

    #endregion

    #region ICustomLinkContainer

    public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
    {
      // A new link takes the container's current visibility.
      linkNode.Visible = MalNode.Visible;
    }

    public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
    {
      return -1;
    }

    public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
    {
      return string.Empty;
    }

    public ConfigurationState CheckStateOfCustomLinks()
    {
      ConfigurationState state = ConfigurationState.Ok;

      // The warning fires when a link is still attached (LinkActive) but its node is inactive. The
      // cast throws for a child whose extension is not a CustomLink.
      bool bHasInactiveDatasetLinked = MalNode.ChildMalNodeList.Any(link => !link.Active && ((CustomLink)link.Extension).LinkActive);

      state |= ManageWarningStatus(UniqueStatusId.WarningAttachedDatasetInactive, Configuration.Properties.Resources.WarningAttachedDatasetInactive, bHasInactiveDatasetLinked);

      return state;
    }

    #endregion

    public override ConfigurationState CheckConfiguration()
    {
      return ConfigurationState.Ok | CheckStateOfCustomLinks();
    }
  }

  public class MailAttachmentDatasetLink : CustomLink
  {
    protected override string ParameterNameLinkActive
    {
      // Whether the link is attached is stored in the node parameter "attach".
      get { return "attach"; }
    }

    public override void SyncParameters()
    {
      // no parameters of dataset which have to be synchronized
    }

    public override string DoExport(DatalogConfigurationWriter iw)
    {
      if (!CanExport())
      {
        return string.Empty;
      }

      iw.WriteOpenTag("dataset");
      iw.WriteParameter("dataset_name", MalNode.Name, DatalogParameterType.String);
      // These three values are read from the link node's own parameters under the same names, and
      // max_size goes through the MegabyteToByte conversion.
      iw.WriteParameter("include_running", MalNode, DatalogParameterType.Bool);
      iw.WriteParameter("num_datasets", MalNode, DatalogParameterType.Integer);
      iw.WriteParameter("max_size", MalNode, DatalogParameterType.MegabyteToByte);
      iw.WriteCloseTag("dataset");
      return string.Empty;
    }
  }

  public class MailAttachmentDatafiles : LoggerObjectWithDeleteProtection, IDatasetFileFormatLinkContainer, ICustomLinkContainer
  {
    public override void InitAfterUserCreate()
    {
      base.InitAfterUserCreate();

      AddCustomLinks();
    }

    public override void InitAfterLoad()
    {
      base.InitAfterLoad();

      SyncCustomLinks();
    }

    #region IDatasetFileFormatLinkContainer

    public string GetLinkTypeName(IMalNode linkTargetNode)
    {
      // Any node whose extension derives from DatasetFileFormatBase is linkable.
      if (linkTargetNode.Extension is DatasetFileFormatBase)
      {
        return "MailAttachmentDatafileLink";
      }

      return string.Empty;
    }

    public List<IMalNode> GetLinkTargetNodes()
    {
      // The search goes one level deeper than for datasets, taking the children of each dataset
      // under every Datasets container.
      return MalNode.MalSystem.ChildMalNodeList
        .Where(x => x.Extension is Datasets)
        .SelectMany(datasets => datasets.ChildMalNodeList)
        .SelectMany(dataset => dataset.ChildMalNodeList)
        .Where(x => !string.IsNullOrEmpty(GetLinkTypeName(x)))
        .ToList();
    }

    #endregion

    #region ICustomLinkContainer

    public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
    {
      linkNode.Visible = MalNode.Visible;
    }

    public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
    {
      return -1;
    }

    public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
    {
      return string.Empty;
    }

    public ConfigurationState CheckStateOfCustomLinks()
    {
      ConfigurationState state = ConfigurationState.Ok;

      // The rule matches the dataset container: an attached link on an inactive node raises the
      // warning.
      bool bHasInactiveDatasetLinked = MalNode.ChildMalNodeList.Any(link => !link.Active && ((CustomLink)link.Extension).LinkActive);

      state |= ManageWarningStatus(UniqueStatusId.WarningAttachedDatafileInactive, Configuration.Properties.Resources.WarningAttachedDatasetInactive, bHasInactiveDatasetLinked);

      return state;
    }

    #endregion

    public override ConfigurationState CheckConfiguration()
    {
      return ConfigurationState.Ok | CheckStateOfCustomLinks();
    }
  }

  public class MailAttachmentDatafileLink : CustomLink
  {
    protected override string ParameterNameLinkActive
    {
      get { return "attach"; }
    }

    public override void SyncParameters()
    {
      // no parameters of datafile which have to be synchronized
    }

    public override string DoExport(DatalogConfigurationWriter iw)
    {
      if (!CanExport())
      {
        return string.Empty;
      }

      iw.WriteOpenTag("datafile");
      // The link node's name is exported as method_name, followed by a count and a megabyte size
      // limit.
      iw.WriteParameter("method_name", MalNode.Name, DatalogParameterType.String);
      iw.WriteParameter("num_datafiles", MalNode, DatalogParameterType.Integer);
      iw.WriteParameter("max_size", MalNode, DatalogParameterType.MegabyteToByte);
      iw.WriteCloseTag("datafile");
      return string.Empty;
    }
  }
}
