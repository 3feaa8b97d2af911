/*
 * Holds a list of project parameters as child nodes and exports them as "comment" elements through
 * a DatalogConfigurationWriter. The shape of the export depends on a child parameter keyed
 * "Template": "Feger" gives nested sections, "EDR" gives one fixed-key element, and no template
 * gives one element named after the node plus matching external parameters. Configuration checks
 * cover where a template may be placed and whether the node name collides with other settings,
 * EDR, or Feger section keys. Create, load and delete hooks keep custom links to special comment
 * group nodes in step. Static helpers gather placeholder values and substitute them into strings.
 * CurrentDataset holds a value only while DoExportForDataset runs.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base.Log;
using CALVETIX.Shared.Types;

#endregion

namespace EldeLio
{
    public class DatasetProjectSettings : LoggerObject, ISingleCustomLinkSource
    {
        /// <summary>
        /// Turns a flat parameter list into ordered sections, pulling each group's children out of
        /// the list so they are exported nested under that group.
        /// </summary>
        private class FegerTemplate
        {
            /// <summary>
            /// Passed to every section export, where it picks the parameter type used to write a
            /// group key.
            /// </summary>
            private readonly bool _commentsWithoutApostrophe;

            /// <summary>
            /// Consumes the list it is given: the "Template" parameter is removed first, so it is
            /// never exported, and then every other entry is removed, leaving the caller's list
            /// empty. If no Template parameter exists, Find yields null and that Remove does
            /// nothing.
            /// </summary>
            public FegerTemplate(List<DatasetProjectParameter> parameters, bool commentsWithoutApostrophe)
            {
                _commentsWithoutApostrophe = commentsWithoutApostrophe;
                var sections = new List<FegerTemplateSection>();
                var templateParam = parameters.Find(p => p.Key.Equals("Template"));
                parameters.Remove(templateParam);

                // Each pass takes the first remaining parameter. For [A (group of B, C), B, C, D],
                // A is taken and CreateSubSection removes B and C, so the next pass takes D and
                // the sections are A{B, C} and D. A child placed before its group has already
                // become a top-level section and is not found when the group looks for it.
                while (parameters.Count > 0)
                {
                    var param = parameters[0];
                    parameters.Remove(param);
                    var section = param.IsParameterGroup ? FegerTemplateSection.CreateSubSection(param, ref parameters)
                        : new FegerTemplateSection(param);
                    // CreateSubSection returns null for a group without child keys, or for a group
                    // that was the last remaining parameter. Such groups are left out.
                    if (section != null)
                    {
                        sections.Add(section);
                    }
                }

                Sections = sections;
            }

            /// <summary>
            /// Sections keep the order in which the parameters were consumed.
            /// </summary>
            public IReadOnlyList<FegerTemplateSection> Sections { get; private set; }

            public void DoExport(DatalogConfigurationWriter iw)
            {
                foreach (var section in Sections)
                {
                    section.DoExport(iw, _commentsWithoutApostrophe);
                }
            }
        }

        /// <summary>
        /// Either a leaf that wraps one parameter, or a group that has a key and nested sections
        /// and no parameter. The presence of _parameter decides which kind export treats it as.
        /// </summary>
        private class FegerTemplateSection
        {
            private readonly string _key;
            private readonly DatasetProjectParameter _parameter;
            private readonly List<FegerTemplateSection> _subSections;

            /// <summary>
            /// Leaf sections report their parameter key and group sections report the group key.
            /// ValidationPropertyName reserves these keys as names.
            /// </summary>
            public string Key
            {
                get { return _parameter == null ? _key : _parameter.Key; }
            }

            public FegerTemplateSection(DatasetProjectParameter parameter = null, string sectionKey = null,
                List<FegerTemplateSection> subSections = null)
            {
                _key = sectionKey;
                _parameter = parameter;
                _subSections = subSections;
            }

            /// <summary>
            /// A leaf delegates to its parameter. A group writes a nested comment element only when
            /// it has a non-empty key and at least one subsection; otherwise it writes nothing.
            /// </summary>
            public void DoExport(DatalogConfigurationWriter iw, bool commentsWithoutApostrophe)
            {
                if (_parameter != null)
                {
                    _parameter.DoExport(iw);
                }
                else if (!string.IsNullOrEmpty(_key) && _subSections != null && _subSections.Count > 0)
                {
                    iw.WriteOpenTag("comment");
                    iw.WriteParameter("key", _key,
                        commentsWithoutApostrophe ? DatalogParameterType.AnythingWithoutApostrophe : DatalogParameterType.Any);
                    foreach (var subSection in _subSections)
                    {
                        // Subsections may be null, because a nested group with no child keys comes
                        // back from CreateSubSection as null and is still added to the list.
                        subSection?.DoExport(iw, commentsWithoutApostrophe);
                    }

                    iw.WriteCloseTag("comment");
                }
            }

            /*
             * This is a recursive function.
             * 
             * The FegerTemplate uses the loop to search for every parameter.
             * For every parameter which represents a key value pair, a FegerTemplateSection is created.
             * For every parameter which is a group, this function is called.
             * 
             * The group parameter has child key references
             *  -> use these references to find the child parameter in the parameter list
             *      -> for each child create a FegerTemplateSection and add it to a list
             * 
             * This list is added to a new FegerTemplateSection created with the group key as subsection key.
             * 
             * This new FegerTemplateSection is added to the FegerTemplate sections list in the loop calling this function.
             */


            public static FegerTemplateSection CreateSubSection(DatasetProjectParameter groupParameter,
                ref List<DatasetProjectParameter> parameters)
            {
                // Returns null for a missing or empty list, a missing group, or a group without
                // child keys.
                if (parameters == null || parameters.Count == 0 || groupParameter == null ||
                    groupParameter.ChildParameterKeys.Count == 0)
                {
                    return null;
                }

                var foundSubSections = new List<FegerTemplateSection>();

                // Children are looked up in the order of the group's key list. A key is skipped
                // when no remaining parameter has it, for example because an earlier section
                // already consumed that parameter.
                foreach (var childKey in groupParameter.ChildParameterKeys)
                {
                    var childParam = parameters.Find(p => p.Key.Equals(childKey));
                    if (childParam == null) continue;

                    // The child is removed before recursion, so a nested group cannot consume it
                    // again and the top-level loop does not revisit it.
                    parameters.Remove(childParam);
                    var section = childParam.IsParameterGroup ? CreateSubSection(childParam, ref parameters)
                        : new FegerTemplateSection(childParam);

                    foundSubSections.Add(section);
                }

                // Returned even when no child was found. With an empty subsection list, export
                // writes nothing for it.
                return new FegerTemplateSection(null, groupParameter.Key, foundSubSections);
            }
        }

        /// <summary>
        /// Returns the value of the first child keyed "Template", or a resource text when there is
        /// none. Every child extension is cast to DatasetProjectParameter, so a child of another
        /// type would throw InvalidCastException.
        /// </summary>
        public string TemplateInfo
        {
            get
            {
                foreach (var item in MalNode.ChildExtensionList)
                {
                    if (((DatasetProjectParameter) item).Key == "Template")
                    {
                        return ((DatasetProjectParameter) item).Value;
                    }
                }

                return Configuration.Properties.Resources.ProjectSettingsTypeNotSet;
            }
        }

        /// <summary>
        /// Non-null only during DoExportForDataset. A plain DoExport call therefore skips the
        /// external parameters.
        /// </summary>
        public IMalNode CurrentDataset { get; private set; }

        /// <summary>
        /// Links this node to each target that FindTargetLinks picks from the special comment group
        /// nodes of its dataset, then adjusts the node name for project settings.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            var allSpecialCommentsProjectsSettings =
                Datasets.GetAllSpecialDatasetCommentGroupNodesOfSystem(MalNode.MalSystem,
                    DatasetOfProjectSettings(MalNode));

            var linkTargets = CustomLinkSingle.FindTargetLinks(MalNode, allSpecialCommentsProjectsSettings);

            if (linkTargets.Count != 0)
            {
                linkTargets.ForEach(x => { CustomLinkSingle.CreateLink(MalNode, x); });
            }

            ModifyName(NodeSearchMode.ProjectSettings);
        }

        /// <summary>
        /// Re-creates links after loading. Null targets are skipped, and so are targets that
        /// already have a link, so a target is not linked twice.
        /// </summary>
        public override void InitAfterLoad()
        {
            var allSpecialCommentsProjectsSettings =
                Datasets.GetAllSpecialDatasetCommentGroupNodesOfSystem(MalNode.MalSystem,
                    DatasetOfProjectSettings(MalNode));

            var possibleTargetList = CustomLinkSingle.FindTargetLinks(MalNode, allSpecialCommentsProjectsSettings);

            foreach (var target in possibleTargetList)
            {
                if (target != null && !CustomLinkSingle.LinkEstablished(target))
                {
                    CustomLinkSingle.CreateLink(MalNode, target);
                }
            }

            base.InitAfterLoad();
        }

        /// <summary>
        /// Links are disconnected before the base cleanup runs.
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            CustomLinkSingle.DisconnectLinks(MalNode);
            base.CleanupBeforeUserDelete();
        }

        /// <summary>
        ///     Gets a list of IMalNodes which might be CustomLink targets for the current DatasetProjectSettings instance
        /// </summary>
        /// <param name="node">The current IMalNode</param>
        /// <returns>A list of IMalNodes with special DatasetCommentGroup devices</returns>
        public List<IMalNode> GetPossibleTargetNodesForSource(IMalNode node)
        {
            // Uses the same lookup as InitAfterUserCreate and InitAfterLoad, so the candidate list
            // matches the one used when linking.
            var dataset = DatasetOfProjectSettings(node);
            return Datasets.GetAllSpecialDatasetCommentGroupNodesOfSystem(node.MalSystem, dataset);
        }

        /// <summary>
        /// Returns the parent only when its type name is "Dataset" or "DatasetRingbuffer". Settings
        /// placed elsewhere, or without a parent, give null.
        /// </summary>
        public static IMalNode DatasetOfProjectSettings(IMalNode projectSettings)
        {
            IMalNode datasetNode = null;

            if (projectSettings.ParentMalNode != null)
            {
                if (projectSettings.ParentMalNode.TypeName == "Dataset" ||
                    projectSettings.ParentMalNode.TypeName == "DatasetRingbuffer")
                {
                    datasetNode = projectSettings.ParentMalNode;
                }
            }


            return datasetNode;
        }


        public override ConfigurationState CheckConfiguration()
        {
            // The results are combined with bitwise OR, so a status raised by either check is kept
            // in the result.
            return ConfigurationState.Ok |
                   CheckTemplate() |
                   CheckNameUnique();
        }

        /// <summary>
        /// Runs three independent checks. Each check's flag is passed to ManageWarningStatus, even
        /// when the flag is false.
        /// </summary>
        public ConfigurationState CheckTemplate()
        {
            var state = ConfigurationState.Ok;

            var scopeNotOk = false;
            var uniqueTemplateNotOk = false;
            var fegerTemplateNotOk = false;

            var isTemplateEdr = IsTemplateEdr();
            /* WarningEdrTemplateNotAllowedHere */
            if (isTemplateEdr)
            {
                // An EDR template is flagged when this node sits directly under the logger.
                scopeNotOk = MalNode.ParentExtension is Logger;
            }

            state |= ManageWarningStatus(UniqueStatusId.WarningEdrTemplateNotAllowedHere,
                Configuration.Properties.Resources.WarningEdrTemplateIsNotAllowed, scopeNotOk);


            /* WarningUniqueTemplateEdr */
            if (isTemplateEdr)
            {
                // Only applies under a Dataset, not a ring buffer. Among sibling settings with an
                // EDR template, every one after the first gets the warning. For siblings [S1 EDR,
                // X, S2 EDR, S3 EDR] the list is [S1, S2, S3], and the loop from index 1 flags S2
                // and S3.
                if (MalNode.ParentExtension is Dataset)
                {
                    IList<IMalNode> allEdrTemplatesList =
                        MalNode.ParentMalNode.ChildMalNodeList.Where(
                                x => x.Extension is DatasetProjectSettings
                                     && ((DatasetProjectSettings) x.Extension).IsTemplateEdr())
                            .ToList();
                    for (var i = 1; i < allEdrTemplatesList.Count; i++)
                    {
                        if (allEdrTemplatesList[i] == MalNode)
                        {
                            uniqueTemplateNotOk = true;
                        }
                    }
                }
            }

            state |= ManageWarningStatus(UniqueStatusId.WarningUniqueTemplateEdr,
                Configuration.Properties.Resources.WarningUniqueTemplateEdr, uniqueTemplateNotOk);

            /* WarningFegerTemplateNotAllowedHere */
            var isTemplateFegerType = IsTemplateFeger();
            if (isTemplateFegerType)
            {
                // A Feger template is flagged when placed inside a Dataset. This check allows it
                // anywhere else.
                fegerTemplateNotOk = MalNode.ParentExtension is Dataset;
            }

            state |= ManageWarningStatus(UniqueStatusId.WarningFegerTemplateNotAllowedHere,
                Configuration.Properties.Resources.WarningFegerTemplateIsNotAllowed,
                fegerTemplateNotOk);

            return state;
        }

        private ConfigurationState CheckNameUnique()
        {
            // Any non-empty message from ValidationPropertyName counts as a naming error for the
            // current name.
            var isNamingRuleViolated = !string.IsNullOrEmpty(ValidationPropertyName(MalNode.Name));
            return ManageErrorStatus(UniqueStatusId.ErrorNotAllowedEqualNames,
                Configuration.Properties.Resources.ErrorProjectSettingsNameNotValid, isNamingRuleViolated);
        }

        /// <summary>
        /// Reserves the names of all other settings nodes, both at system level and inside every
        /// dataset of every Datasets node. It also reserves "EDR" when any of them uses the EDR
        /// template, and the top-level section keys of every Feger-template one. A reserved name
        /// returns the resource error; otherwise the base validation decides. HashSet uses its
        /// default string comparer, so matching is case-sensitive.
        /// </summary>
        public override string ValidationPropertyName(string newName)
        {
            var namesOfSpecialContentResults = new HashSet<string>();

            var otherSpecialDatasetComments = ((IMalNode) MalNode.MalSystem).ChildMalNodeList
                .Where(x => x != MalNode && x.Extension is DatasetProjectSettings).ToList();

            otherSpecialDatasetComments.AddRange(((IMalNode) MalNode.MalSystem).ChildMalNodeList
                .Where(x => x.Extension is Datasets)
                .SelectMany(datasets => datasets.ChildMalNodeList)
                .SelectMany(dataset => dataset.ChildMalNodeList)
                .Where(x => x != MalNode && x.Extension is DatasetProjectSettings).ToList());

            // check handled template types
            if (otherSpecialDatasetComments.Where(x => ((DatasetProjectSettings) x.Extension).IsTemplateEdr()).ToList()
                .Count > 0)
            {
                namesOfSpecialContentResults.Add("EDR");
            }

            var fegerDevices = otherSpecialDatasetComments
                .Where(x => ((DatasetProjectSettings) x.Extension).IsTemplateFeger()).ToList();

            if (fegerDevices.Count > 0)
            {
                foreach (var device in fegerDevices)
                {
                    // Built from a copy made by ToList, so the consuming constructor leaves the
                    // node's children untouched. Only top-level section keys, including group
                    // keys, are reserved; keys nested inside groups are not.
                    var template = new FegerTemplate(device.ChildExtensionList.OfType<DatasetProjectParameter>().ToList(),
                        HiddenOption_CommentsWithoutApostrophe);

                    foreach (var section in template.Sections)
                    {
                        namesOfSpecialContentResults.Add(section.Key);
                    }
                }
            }

            foreach (var item in otherSpecialDatasetComments)
            {
                namesOfSpecialContentResults.Add(item.Name);
            }

            if (!namesOfSpecialContentResults.Contains(newName))
            {
                return base.ValidationPropertyName(newName);
            }

            return Configuration.Properties.Resources.ErrorProjectSettingsNameNotValid;
        }

        /// <summary>
        /// Passes a rename on: MDF 4.1 comment references move from PreviousName to the new name,
        /// and special group nodes that name this comment parent are updated.
        /// DoExportExternalParameters matches on that name.
        /// </summary>
        public void NotificationPropertyName(string newName)
        {
            DatasetFileFormatMdf41.CommentsReferenceChanged(MalNode.MalSystem, PreviousName, newName);
            DatasetSpecialProjectSettingsGroup.CommentParentChanged(MalNode);
        }

        /// <summary>
        /// Returns the settings nodes that use no template and sit either at system level or
        /// directly in the dataset that contains malNode. The result is empty when malNode is null
        /// or has no Dataset or DatasetRingbuffer ancestor. A Dataset ancestor is looked for first.
        /// </summary>
        public static List<IMalNode> GetCommentReferenceNodes(IMalNode malNode)
        {
            var result = new List<IMalNode>();
            if (malNode == null)
            {
                return result;
            }

            var datasetNode = malNode.GetAncestorOfType("Dataset") ??
                              malNode.GetAncestorOfType("DatasetRingbuffer");

            if (datasetNode == null)
            {
                return result;
            }

            // Settings inside every dataset are gathered here. The parent test below keeps only
            // those at system level or in this node's dataset.
            var allDatasetSpecialSettings =
                ((IMalNode) malNode.MalSystem).GetChildListOfType("DatasetProjectSettings", false).ToList();

            allDatasetSpecialSettings.AddRange(((IMalNode) malNode.MalSystem).GetChildListOfType("Datasets", false)
                .SelectMany(datasets => datasets.ChildMalNodeList)
                .SelectMany(dataset => dataset.ChildMalNodeList)
                .Where(x => x.Extension is DatasetProjectSettings).ToList());

            var allSpecialProjectSettings = allDatasetSpecialSettings
                .Select(x => x.Extension as DatasetProjectSettings).ToList();

            foreach (var settings in allSpecialProjectSettings)
            {
                if (settings == null || settings.IsTemplateEdr() || settings.IsTemplateFeger()) continue;

                if (settings.MalNode.ParentMalNode == malNode.MalSystem ||
                    settings.MalNode.ParentMalNode == datasetNode)
                {
                    result.Add(settings.MalNode);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a placeholder-to-value dictionary. The system date and time keys go in first,
        /// then the parameters of the first system-level settings node, then those of the settings
        /// in the current dataset. When keys repeat, the first entry wins, so a dataset parameter
        /// with the same key as a system-level one is ignored.
        /// </summary>
        public static Dictionary<string, string> GetAllowedParameterKeys(IMalNode malNode)
        {
            var resultList = new Dictionary<string, string>();

            // Nodes whose extension is not a LoggerObject get an empty dictionary, without the
            // date keys.
            if (!(malNode.Extension is LoggerObject currentObject))
            {
                return resultList;
            }

            var datasetProjectSettings = new List<IMalNode>();

            // check ProjectSettings with DatasetScope
            var oldSchoolDatasetScopeContainer = ((IMalNode) malNode.MalSystem).GetFirstChildOfType(
                "DatasetProjectSettings", false);


            if (oldSchoolDatasetScopeContainer != null)
            {
                datasetProjectSettings.Add(oldSchoolDatasetScopeContainer);
            }

            // check ProjectSettings within current Dataset
            // if current node is a dataset, look for settings in there
            // else look for the current dataset
            var currentDataset = malNode.TypeName == "Dataset" || malNode.TypeName == "DatasetRingbuffer" ? malNode : currentObject.GetAncestorWithExtensionType(typeof(Dataset), typeof(DatasetRingbuffer));


            if (currentDataset != null)
            {
                var settingsInDataset = currentDataset.GetChildListOfType("DatasetProjectSettings", false);
                if (settingsInDataset.Count > 0)
                {
                    datasetProjectSettings.AddRange(settingsInDataset);
                }
            }

            if (((IMalNode) malNode.MalSystem).Extension is Logger logger)
            {
                // All three keys come from the same ExportDateTime. For example, "yyyyMMdd_HHmmss"
                // gives eight date digits, an underscore and six time digits.
                resultList.Add("[SystemDateTime]", logger.ExportDateTime.ToString("yyyyMMdd_HHmmss"));
                resultList.Add("[SystemDate]", logger.ExportDateTime.ToString("yyyyMMdd"));
                resultList.Add("[SystemTime]", logger.ExportDateTime.ToString("HHmmss"));
            }

            // With no settings nodes found, only the date keys, if any, are returned.
            if (datasetProjectSettings.Count <= 0) return resultList;

            // Leaves out the parameter whose key equals the key of malNode itself, so a
            // parameter's value cannot be filled from its own entry. Groups are not project
            // parameters and keep every key.
            foreach (var projectParameter in datasetProjectSettings.SelectMany(node =>
                    node.ChildMalNodeList.OfType<IMalProjectParameter>())
                        .Where(x =>
                            !(malNode is IMalProjectParameter) || // happens when current object is a group.
                            string.IsNullOrEmpty(((IMalProjectParameter) malNode).ParameterKey) ||
                            ((IMalProjectParameter) malNode).ParameterKey != x.ParameterKey)
                .Select(x => new Tuple<string, string>(x.ParameterKey, x.ParameterValue)).ToList())
            {
                // Keeps the first value for a key, so that earlier sources take precedence.
                if (!resultList.ContainsKey(projectParameter.Item1))
                {
                    resultList.Add(projectParameter.Item1, projectParameter.Item2);
                }
            }

            return resultList;
        }

        public static string ReplaceParameterPlaceholders(IMalNode malNode, string stringToCheck)
        {
            // Null and empty input both give an empty string. When no keys are available, the
            // input comes back unchanged.
            if (string.IsNullOrEmpty(stringToCheck))
            {
                return string.Empty;
            }

            var allowedKeys = GetAllowedParameterKeys(malNode);

            if (allowedKeys.Count == 0)
            {
                return stringToCheck;
            }

            return ReplaceParameterPlaceholders(allowedKeys, stringToCheck);
        }

        /// <summary>
        ///     Replaces &lt;TestParameter&gt; with the value from a dictionary.
        ///     If prepostfix is given, it surrounds the pattern instead of prefix and postfix.
        /// </summary>
        /// <param name="parameters">Parameter replaceable</param>
        /// <param name="stringToCheck">string to check</param>
        /// <param name="prepostfix">The symbol which surrounds the pattern</param>
        /// <param name="prefix">The symbol in front of the pattern</param>
        /// <param name="postfix">The symbol after the pattern</param>
        /// <returns></returns>
        public static string ReplaceParameterPlaceholders(Dictionary<string, string> parameters,
            string stringToCheck, string prepostfix = "", string prefix = "<", string postfix = ">")
        {
            // Null input also comes back as an empty string, never as null.
            if (string.IsNullOrEmpty(stringToCheck))
            {
                return string.Empty;
            }

            var stringToExport = stringToCheck;
            if (parameters == null || parameters.Count == 0)
            {
                return stringToExport;
            }

            if (!string.IsNullOrEmpty(prepostfix))
            {
                // A non-empty prepostfix replaces both delimiters. For example, "%" turns the
                // pattern into "%Key%".
                prefix = prepostfix;
                postfix = prepostfix;
            }

            // Values may themselves contain placeholders, so replacement repeats while any
            // placeholder remains, for at most as many passes as there are parameters. With {A:
            // "x<B>", B: "y"}, "<A>" becomes "x<B>" and then "xy", in the same pass if B is
            // visited after A, otherwise in the next one. Values that refer to each other in a
            // cycle stop after that pass limit. With the default delimiters a date key is written
            // "<[SystemDate]>".
            var passes = 0;
            while (passes++ < parameters.Count &&
                   parameters.Any(param => stringToExport.Contains($"{prefix}{param.Key}{postfix}")))
            {
                foreach (var param in parameters)
                {
                    stringToExport =
                        stringToExport.Replace($"{prefix}{param.Key}{postfix}", param.Value);
                }
            }

            return stringToExport;
        }

        /** ****************
         *              Export
         *  ****************/

        private void DoExportFeger(DatalogConfigurationWriter iw)
        {
            // Only DatasetProjectParameter children are collected. FegerTemplate empties this list
            // and drops the Template parameter.
            var datasetProjectParameters = new List<DatasetProjectParameter>();
            foreach (var item in MalNode.ChildExtensionList)
            {
                if (item is DatasetProjectParameter)
                {
                    datasetProjectParameters.Add(item as DatasetProjectParameter);
                }
            }

            var template = new FegerTemplate(datasetProjectParameters, HiddenOption_CommentsWithoutApostrophe);
            template.DoExport(iw);
        }

        private void DoExportEdr(DatalogConfigurationWriter iw)
        {
            // Writes one element with the fixed key "EDR". All child parameters go inside it,
            // including the Template parameter itself.
            iw.WriteOpenTag("comment");
            iw.WriteParameter("key", "EDR",
                HiddenOption_CommentsWithoutApostrophe
                    ? DatalogParameterType.AnythingWithoutApostrophe
                    : DatalogParameterType.Any);

            DoExportChildParameters(iw);
            iw.WriteCloseTag("comment");
        }

        private void DoExportChildParameters(DatalogConfigurationWriter iw)
        {
            // Every child extension is cast, so a child of any other type throws
            // InvalidCastException.
            foreach (var child in MalNode.ChildExtensionList)
            {
                ((DatasetProjectParameter) child).DoExport(iw);
            }
        }

        private void DoExportExternalParameters(DatalogConfigurationWriter iw, IMalNode currentDataset)
        {
            // Without a dataset, which is the case whenever CurrentDataset is null, no external
            // parameters are written.
            if (currentDataset == null)
            {
                return;
            }

            // Matches special group nodes to this node by name through CommentParent. Their
            // DatasetSpecialProjectSettings children are then written inside this node's comment
            // element.
            var allSpecialSettings = Datasets.GetAllSpecialDatasetCommentGroupNodesOfDataset(currentDataset).Where(x =>
                    ((DatasetSpecialProjectSettingsGroup) x.Extension).CommentParent == MalNode.Name)
                .ToList();

            foreach (var specialSetting in allSpecialSettings)
            {
                var allSpecialChildSettings = specialSetting.ChildMalNodeList.Where(x => x.Extension is DatasetSpecialProjectSettings);

                foreach (var specialChildSetting in allSpecialChildSettings)
                {
                    ((DatasetSpecialProjectSettings) specialChildSetting.Extension).DoExport(iw);
                }
            }
        }

        public string DoExportForDataset(DatalogConfigurationWriter iw, IMalNode dataset)
        {
            // CurrentDataset is set so that the untemplated branch of DoExport includes the
            // external parameters from this dataset. It is cleared again afterwards.
            CurrentDataset = dataset;
            var result = DoExport(iw);
            CurrentDataset = null;
            return result;
        }

        /// <summary>
        ///     If there are no child parameters then there is no point in exporting the comment-element.
        /// </summary>
        public override bool CanExport()
        {
            // Counts child nodes of any type, not only parameters.
            return MalNode.ChildMalNodeList.Count > 0;
        }

        /// <summary>
        /// Output goes only to the writer; the return value is always an empty string. Feger is
        /// tested first, so it takes precedence when Template parameters for both Feger and EDR are
        /// present.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            if (IsTemplateFeger())
            {
                DoExportFeger(iw);
            }
            else if (IsTemplateEdr())
            {
                DoExportEdr(iw);
            }
            else
            {
                // Without a template, the element key is the node name. Child parameters come
                // first, then external parameters of the current dataset, all inside this element.
                iw.WriteOpenTag("comment");
                iw.WriteParameter("key", MalNode.Name,
                    HiddenOption_CommentsWithoutApostrophe
                        ? DatalogParameterType.AnythingWithoutApostrophe
                        : DatalogParameterType.Any);
                DoExportChildParameters(iw);
                DoExportExternalParameters(iw, CurrentDataset);
                iw.WriteCloseTag("comment");
            }

            return string.Empty;
        }

        /// <summary>
        /// Further DatasetProjectParameter children are refused once an EDR or Feger template is
        /// set. Other child types are always allowed.
        /// </summary>
        public bool IsChildAddable(string childTypeName)
        {
            return string.CompareOrdinal(childTypeName, "DatasetProjectParameter") != 0 ||
                   !(IsTemplateEdr() || IsTemplateFeger());
        }

        public bool IsTemplateEdr()
        {
            // True when any child parameter has the key "Template" and the value exactly "EDR".
            // The comparison is case-sensitive.
            return MalNode.ChildMalNodeList.OfType<IMalProjectParameter>().Any(x => x.ParameterKey != null && x.ParameterKey == "Template" && x.ParameterValue == "EDR");
        }

        public bool IsTemplateFeger()
        {
            // Same test as IsTemplateEdr, with the value "Feger".
            return MalNode.ChildMalNodeList.OfType<IMalProjectParameter>().Any(x => x.ParameterKey != null && x.ParameterKey == "Template" && x.ParameterValue == "Feger");
        }
    }
}
