namespace EldeLio
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using EldeLio.Configuration.HelperClasses;
    using EldeLio.Configuration.Properties;
    using CALVETIX.IPEmotion.Acquisition.MalApi;

    /// <summary>
    /// Notification base class.
    /// </summary>
    public class NotificationBase : TriggerConfigWithSingleTrigger, ITriggerConfiguration, IPatchAfterLoad, ISupportSubConfig
    {
        /// <summary>
        /// The notification title parameter.
        /// </summary>
        protected const string ParamNotificationTitle = "title";

        /// <summary>
        /// The notification text parameter.
        /// </summary>
        protected const string ParamNotificationText = "text";

        /// <summary>
        /// The notification text type parameter.
        /// </summary>
        protected const string ParamNotificationTextType = "textType";

        /// <summary>
        /// The text type.
        /// </summary>
        public enum TextType
        {
            /// <summary>
            /// Automatic detection of text type.
            /// </summary>
            automatic,

            /// <summary>
            /// Plain text.
            /// </summary>
            plain,

            /// <summary>
            /// HTML text.
            /// </summary>
            html
        }

        /// <summary>
        /// Gets the script expression handler for title.
        /// </summary>
        protected ScriptExpressionHandler ScriptExpressionHandlerTitle { get; private set; }

        /// <summary>
        /// Gets the script expression handler for message.
        /// </summary>
        protected ScriptExpressionHandler ScriptExpressionHandlerText { get; private set; }

        /// <summary>
        /// Gets a value indicating whether or not the trigger is cyclic.
        /// While exporting the subconfig, this getter will be invoked to determine whether the trigger needs to be exported or not.
        /// </summary>
        public bool IsTriggerCyclic
        {
            get
            {
                // This stored value is recalculated during export from the referenced trigger. If
                // that trigger cannot be found, the value from the previous export or load stays
                // in effect.
                return (bool)MalNode.ReadParameterValue("isTriggerCyclic", false);
            }

            private set
            {
                MalNode.WriteParameterValue("isTriggerCyclic", value);
            }
        }

        /// <summary>
        /// Gets the cycle time for the triggering of the notification.
        /// </summary>
        public double TriggerCyclicTime
        {
            get
            {
                return (double)MalNode.ReadParameterValue("triggerCyclicTime", 0.0);
            }

            private set
            {
                MalNode.WriteParameterValue("triggerCyclicTime", value);
            }
        }

        /// <summary>
        /// Gets the notification's trigger name.
        /// </summary>
        public string NotificationTriggerName
        {
            get
            {
                // Mail nodes keep their trigger under "MailTrigger", the parameter name carried
                // over by the Mails load patch. All other notification types use
                // "NotificationTrigger".
                return MalNode.ReadParameterValue(MalNode.TypeName == "Mail" ? "MailTrigger" : "NotificationTrigger", string.Empty).ToString();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationBase"/> class.
        /// </summary>
        /// <param name="paramTriggerName">The name of the trigger parameter.</param>
        /// <param name="triggerDescription">The description of the trigger.</param>
        /// <param name="selectionOptions">The selection options for the trigger.</param>
        protected NotificationBase(string paramTriggerName, string triggerDescription, TriggerSelectionOptions selectionOptions)
            : base(paramTriggerName, triggerDescription, selectionOptions)
        {
        }

        /// <summary>
        /// Gets the default title.
        /// </summary>
        public virtual string DefaultTitle
        {
            get
            {
                return this.GetMalNodeNameAsScriptExpression(this.MalNode.Name);
            }
        }

        /// <summary>
        /// Sets the MAL node.
        /// </summary>
        /// <param name="node">The node.</param>
        protected override void SetMalNode(IMalNode node)
        {
            base.SetMalNode(node);

            ScriptExpressionHandlerTitle = new ScriptExpressionHandler(node, ParamNotificationTitle, false);
            ScriptExpressionHandlerText = new ScriptExpressionHandler(node, ParamNotificationText, true);
        }

        /// <summary>
        /// Gets the MAL node name as script expression.
        /// </summary>
        /// <param name="oldName">The old name.</param>
        /// <returns>The MAL node name as script expression.</returns>
        protected string GetMalNodeNameAsScriptExpression(string oldName)
        {
            // This converts a name with <key> placeholders into a script expression. For example,
            // with an allowed key "A", the name "Log <A> x" becomes TEXT("Log ") +
            // PARAMETER_VALUE("A") + TEXT(" x"). An empty name gives an empty string, and text in
            // brackets that is not an allowed key stays literal text.
            var validDatasetKeys = DatasetProjectSettings.GetAllowedParameterKeys(this.MalNode);
            var scriptExpression = string.Empty;
            var startIndex = 0;

            while (startIndex < oldName.Length)
            {
                string stringToBeReplaced = null;
                int indexOfString = -1;

                foreach (var validDatasetKey in validDatasetKeys)
                {
                    string candidate = string.Format("{0}{1}{2}", "<", validDatasetKey.Key, ">");
                    int candidateIndex = oldName.IndexOf(candidate, startIndex, StringComparison.Ordinal);
                    // The earliest placeholder from startIndex wins. When two keys match at the
                    // same index, the one met first in the key enumeration is kept.
                    if (candidateIndex >= 0 && (indexOfString < 0 || candidateIndex < indexOfString))
                    {
                        indexOfString = candidateIndex;
                        stringToBeReplaced = candidate;
                    }
                }

                if (indexOfString < 0)
                {
                    // No further placeholder was found. The remaining tail is appended as plain
                    // text after the loop.
                    break;
                }

                if (indexOfString > startIndex)
                {
                    if (string.IsNullOrEmpty(scriptExpression))
                    {
                        scriptExpression = string.Format("TEXT(\"{0}\")", oldName.Substring(startIndex, indexOfString - startIndex));
                    }
                    else
                    {
                        scriptExpression += string.Format(" + TEXT(\"{0}\")", oldName.Substring(startIndex, indexOfString - startIndex));
                    }
                }

                // This strips the surrounding '<' and '>' to get the bare key.
                var keyText = stringToBeReplaced.Substring(1, stringToBeReplaced.Length - 2);
                if (string.IsNullOrEmpty(scriptExpression))
                {
                    scriptExpression = string.Format("PARAMETER_VALUE(\"{0}\")", keyText);
                }
                else
                {
                    scriptExpression += string.Format(" + PARAMETER_VALUE(\"{0}\")", keyText);
                }

                // Scanning resumes after the placeholder just consumed, so each placeholder is
                // converted once and the loop always advances.
                startIndex = indexOfString + stringToBeReplaced.Length;
            }

            if (startIndex < oldName.Length)
            {
                if (string.IsNullOrEmpty(scriptExpression))
                {
                    scriptExpression = string.Format("TEXT(\"{0}\")", oldName.Substring(startIndex));
                }
                else
                {
                    scriptExpression += string.Format(" + TEXT(\"{0}\")", oldName.Substring(startIndex));
                }
            }

            return scriptExpression;
        }

        /// <summary>
        /// Gets a value indicating whether patching has been done.
        /// </summary>
        public bool PatchingDone { get; private set; }

        /// <summary>
        /// Patches the after load.
        /// </summary>
        /// <param name="major">The major version number.</param>
        /// <param name="minor">The minor version number.</param>
        /// <param name="revision">The revision number.</param>
        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // This runs for any major version below 16 and for exactly 16.10.0. The title is
            // overwritten with the default, and the text is converted to the current notation.
            // Other versions are left unchanged.
            if (major < 16 || (major == 16 && minor == 10 && revision == 0))
            {
                MalNode.SetParameter(ParamNotificationTitle, DefaultTitle);

                string newText;
                var notificationConverter = new NotificationConverter(NotificationText);
                var notificationText = notificationConverter.GetPatchedNotificationString(out newText);

                if (!string.IsNullOrEmpty(notificationText))
                {
                    // A non-empty converter message is kept as status information on the node.
                    MalNode.AddStatusInformation(notificationText);
                }

                NotificationText = newText;
            }

            PatchingDone = true;
        }

        /// <summary>
        /// Gets or sets the notification title.
        /// </summary>
        public string NotificationTitle
        {
            get
            {
                return (string)MalNode.ReadParameterValue(ParamNotificationTitle, string.Empty);
            }

            protected set
            {
                MalNode.SetParameter(ParamNotificationTitle, value);
            }
        }

        /// <summary>
        /// Gets or sets the notification text.
        /// </summary>
        public string NotificationText
        {
            get
            {
                return (string)MalNode.ReadParameterValue(ParamNotificationText, string.Empty);
            }

            protected set
            {
                MalNode.SetParameter(ParamNotificationText, value);
            }
        }

        /// <summary>
        /// Gets the notification text type.
        /// </summary>
        public TextType NotificationTextType
        {
            get
            {
                // The text type is stored as a byte and defaults to automatic.
                return (TextType)(byte)MalNode.ReadParameterValue(ParamNotificationTextType, (byte)TextType.automatic);
            }
        }

        /// <summary>
        /// Notification check title.
        /// </summary>
        /// <param name="newName">The new name of the Mal node.</param>
        public void NotificationPropertyName(string newName)
        {
            var notificationTitle = NotificationTitle;
            var oldExpression = GetMalNodeNameAsScriptExpression(this.PreviousName);
            // The title follows a node rename only while it still contains the expression built
            // from the previous name. A title edited away from that expression is left as the user
            // wrote it.
            if (notificationTitle.Contains(oldExpression))
            {
                notificationTitle = notificationTitle.Replace(oldExpression, this.GetMalNodeNameAsScriptExpression(newName));
                NotificationTitle = notificationTitle;
            }
        }

        /// <summary>
        /// Show notification title editor.
        /// </summary>
        /// <param name="nodes">MAL nodes.</param>
        [ExcludeFromCodeCoverage]
        public void ShowNotificationTitleEditor(IMalNode[] nodes)
        {
            ScriptExpressionHandlerTitle.ShowScriptExpressionEditor(nodes);
        }

        /// <summary>
        /// Show notification text editor.
        /// </summary>
        /// <param name="nodes">MAL nodes.</param>
        [ExcludeFromCodeCoverage]
        public void ShowNotificationTextEditor(IMalNode[] nodes)
        {
            ScriptExpressionHandlerText.ShowScriptExpressionEditor(nodes);
        }

        /// <summary>
        /// Check the notification title.
        /// </summary>
        /// <returns>The configuration state of the title.</returns>
        public ConfigurationState CheckNotificationTitle()
        {
            var returnValue = ConfigurationState.Ok;

            // An empty title and an invalid title are separate warnings, and both are evaluated on
            // every check.
            var isEmptyTitle = string.IsNullOrEmpty(ScriptExpressionHandlerTitle.ScriptExpression);
            returnValue |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningNotificationTitleEmpty, Resources.WarningNotificationTitleEmpty, isEmptyTitle);

            var message = ScriptExpressionHandlerTitle.ValidateScriptExpression();
            var isInvalidTitle = !string.IsNullOrEmpty(message);
            returnValue |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningNotificationTitleInvalid, message, isInvalidTitle);

            return returnValue;
        }

        /// <summary>
        /// Check the notification text.
        /// </summary>
        /// <returns>The configuration state of the text.</returns>
        public ConfigurationState CheckNotificationText()
        {
            var returnValue = ConfigurationState.Ok;

            var isEmptyText = string.IsNullOrEmpty(ScriptExpressionHandlerText.ScriptExpression);
            returnValue |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningNotificationTextEmpty, Resources.WarningNotificationTextEmpty, isEmptyText);

            var message = ScriptExpressionHandlerText.ValidateScriptExpression();
            var isInvalidText = !string.IsNullOrEmpty(message);
            returnValue |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningNotificationTextInvalid, message, isInvalidText);

            return returnValue;
        }

        /// <summary>
        /// Gets the notification title.
        /// </summary>
        /// <returns>The notification title.</returns>
        public string GetNotificationTitle()
        {
            return ScriptExpressionHandlerTitle.GetConvertedExpression();
        }

        /// <summary>
        /// Gets the notification text.
        /// </summary>
        /// <returns>The notification text.</returns>
        public string GetNotificationText()
        {
            return ScriptExpressionHandlerText.GetConvertedExpression();
        }

        /// <summary>
        /// Gets the notification text type.
        /// </summary>
        /// <returns>A string representing the type of the text.</returns>
        public string GetNotificationTextType()
        {
            var expression = ScriptExpressionHandlerText.GetExpressionConverter();
            var textType = NotificationTextType;
            if (textType == TextType.automatic)
            {
                // Automatic is resolved when the text is exported, from whether the converted text
                // contains HTML. The enum member name ("plain" or "html") is what gets written, so
                // renaming members changes the output.
                textType = expression.ContainsHTML ? TextType.html : TextType.plain;
            }

            return textType.ToString();
        }

        /// <summary>
        /// The do export sub config notification.
        /// </summary>
        /// <param name="iw">The datalog writer.</param>
        public void DoExportSubConfigNotification(DatalogConfigurationWriter iw)
        {
            if (!this.CanExport())
            {
                return;
            }

            // The current operation is set before the trigger-name check, so it is updated even
            // when nothing gets exported.
            this.MalNode.SetCurrentOperation(Resources.CurrentOperationExportingTriggerEvent);

            var triggerName = this.NotificationTriggerName;
            if (string.IsNullOrEmpty(triggerName))
            {
                // A notification without a trigger name writes nothing at all.
                return;
            }

            var triggerNode = GetTriggerList().Find(x => x.Name.Equals(triggerName));
            if (triggerNode != null)
            {
                var triggerCyclic = triggerNode.Extension as TriggerCyclic;
                if (triggerCyclic != null)
                {
                    this.IsTriggerCyclic = true;
                    // A cyclic trigger without a "cycle" parameter is exported with 1.0.
                    this.TriggerCyclicTime = (double)triggerNode.ReadParameterValue("cycle", 1.0);
                }
                else
                {
                    this.IsTriggerCyclic = false;
                }
            }

            // The element depends on the trigger kind. A cyclic trigger is wrapped in a cycle
            // element carrying its time. Any other trigger is referenced by name in a trigger
            // element.
            if (!this.IsTriggerCyclic)
            {
                iw.WriteOpenTag("trigger");
                iw.WriteParameter("name", triggerName, DatalogParameterType.String);
                iw.WriteOpenTag("actions");

                this.DoExport(iw);

                iw.WriteCloseTag("actions");
                iw.WriteCloseTag("trigger");
            }
            else
            {
                iw.WriteOpenTag("cycle");
                iw.WriteParameter("cycle", this.TriggerCyclicTime, DatalogParameterType.Milliseconds);
                iw.WriteOpenTag("actions");

                this.DoExport(iw);

                iw.WriteCloseTag("actions");
                iw.WriteCloseTag("cycle");
            }
        }

        /// <summary>
        /// Export of the main configuration.
        /// Exports the given notifications which are not assigned to a triggercyclic or triggerconditional main cycle.
        /// </summary>
        /// <param name="iw">The datalog writer.</param>
        /// <param name="nodes">The notifications of the main cycle to export.</param>
        public static void DoExportMainConfigMissingNotifications(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // This early return also protects the nodes[0] access below.
            if (nodes.Count == 0)
            {
                return;
            }

            // Notifications are grouped by trigger name, so all notifications sharing a trigger
            // are exported inside one trigger or cycle element instead of one element each.
            var dictionary = new Dictionary<string, List<IMalNode>>();
            foreach (var node in nodes)
            {
                var triggerCondition = (NotificationBase)node.Extension;
                if (!dictionary.ContainsKey(triggerCondition.NotificationTriggerName))
                {
                    dictionary.Add(triggerCondition.NotificationTriggerName, new List<IMalNode>() { node });
                }
                else
                {
                    dictionary[triggerCondition.NotificationTriggerName].Add(node);
                }
            }

            // The trigger list is taken from the first node and used for every group.
            var triggerList = ((LoggerObject)nodes[0].Extension).GetTriggerList();

            foreach (var dictEntry in dictionary)
            {
                var triggerNode = triggerList.Find(x => x.Name.Equals(dictEntry.Key));
                var isFirstElement = true;
                var isCycleTrigger = false;
                var isTrigger = false;

                foreach (var node in dictEntry.Value)
                {
                    var notificationNode = node.Extension as NotificationBase;
                    if (notificationNode != null)
                    {
                        if (triggerNode != null)
                        {
                            var triggerCyclic = triggerNode.Extension as TriggerCyclic;
                            if (triggerCyclic != null)
                            {
                                notificationNode.IsTriggerCyclic = true;
                                notificationNode.TriggerCyclicTime = (double)triggerNode.ReadParameterValue("cycle", 1.0);
                            }
                            else
                            {
                                notificationNode.IsTriggerCyclic = false;
                            }
                        }

                        // The first notification of a group decides whether the group is written
                        // as a cycle or as a trigger element. The remaining notifications of the
                        // group are written into that same element.
                        if (isFirstElement)
                        {
                            if (!notificationNode.IsTriggerCyclic)
                            {
                                iw.WriteOpenTag("trigger");
                                iw.WriteParameter("name", dictEntry.Key, DatalogParameterType.String);
                                iw.WriteOpenTag("actions");
                                isTrigger = true;
                            }
                            else
                            {
                                iw.WriteOpenTag("cycle");
                                iw.WriteParameter("cycle", notificationNode.TriggerCyclicTime, DatalogParameterType.Milliseconds);
                                iw.WriteOpenTag("actions");
                                isCycleTrigger = true;
                            }

                            isFirstElement = false;
                        }

                        notificationNode.DoExport(iw);
                    }
                }

                // Closing tags mirror what was opened for this group. A group in which no
                // notification was exported opens and closes nothing.
                if (isCycleTrigger)
                {
                    iw.WriteCloseTag("actions");
                    iw.WriteCloseTag("cycle");
                }
                else if (isTrigger)
                {
                    iw.WriteCloseTag("actions");
                    iw.WriteCloseTag("trigger");
                }
            }
        }

        /// <summary>
        /// Operand reference changed.
        /// </summary>
        /// <param name="malSystem">The MAL system.</param>
        /// <param name="e">Reference changed event arguments.</param>
        public static void OperandReferenceChanged(IMalSystem malSystem, ReferenceChangedEventArgs e)
        {
            // All Mails and LogfileMessages containers are searched. From the displays, only the
            // DisplayMessages of the first DisplayBase display are added.
            var notificationContainers = ((IMalNode)malSystem).ChildMalNodeList.Where(x => x.TypeName == "Mails" || x.TypeName == "LogfileMessages").ToList();

            var displaysNode = ((IMalNode)malSystem).GetFirstChildOfType("Displays", false);
            if (displaysNode != null)
            {
                var displayNode = displaysNode.ChildMalNodeList.Find(x => x.Extension is DisplayBase);
                if (displayNode != null)
                {
                    var displayMessagesNode = displayNode.GetFirstChildOfType("DisplayMessages", false);
                    if (displayMessagesNode != null)
                    {
                        notificationContainers.Add(displayMessagesNode);
                    }
                }
            }

            foreach (var containerNode in notificationContainers)
            {
                var lsNotifications = containerNode.ChildMalNodeList.Where(x => x.Extension is NotificationBase).ToList();
                foreach (var notification in lsNotifications)
                {
                    var notificationNode = (NotificationBase)notification.Extension;
                    notificationNode.ReplaceName(e);
                }
            }
        }

        /// <summary>
        /// Triggers the on reference changed.
        /// </summary>
        /// <param name="e">The <see cref="ReferenceChangedEventArgs"/> instance containing the event data.</param>
        public override void TriggerOnReferenceChanged(ReferenceChangedEventArgs e)
        {
            // The base handling runs first. The title and text expressions are then updated for
            // the same change.
            base.TriggerOnReferenceChanged(e);

            this.ReplaceName(e);
        }

        /// <summary>
        /// Replaces the name.
        /// </summary>
        /// <param name="args">The <see cref="ReferenceChangedEventArgs"/> instance containing the event data.</param>
        public void ReplaceName(ReferenceChangedEventArgs args)
        {
            this.ScriptExpressionHandlerTitle.ReplaceName(args);
            this.ScriptExpressionHandlerText.ReplaceName(args);
        }
    }
}
