/*
 * Models one project parameter node whose key, name and value are read from the node's
 * IMalProjectParameter. The configuration check warns on an empty key and raises an error when the
 * key is reused within the relevant project settings. Export writes the key and the
 * placeholder-replaced value as a comment block, except for the "Template" key. The previous key
 * is tracked from initialization onward so that a key change can be announced to the notification
 * and formula handlers.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    // id:324
    // name:Dataset_Projectparameter
    public class DatasetProjectParameter : LoggerObject
	{
        /// <summary>
        /// Seeded from MalNode.Name in both initialization paths, then replaced by each key passed
        /// to NotificationPropertyKey.
        /// </summary>
        private string _previousKey;

        public string Key => ((IMalProjectParameter) MalNode).ParameterKey;
        public string Name => ((IMalProjectParameter) MalNode).ParameterName;
        public string Value => ((IMalProjectParameter) MalNode).ParameterValue;

        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            _previousKey = MalNode.Name;
        }

        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            _previousKey = MalNode.Name;
        }

        public ConfigurationState CheckKeyEmpty()
        {
            bool condition = String.IsNullOrEmpty(Key);

            return ManageWarningStatus(UniqueStatusId.WarningParameterKeyEmpty,
                                       Configuration.Properties.Resources.WarningParameterKeyEmpty,
                                       condition);
        }

        public ConfigurationState CheckKeyUnique()
        {
            var  projectSettingsNodes = MalNode.MalSystem.ChildMalNodeList.Where(x => x.Extension as DatasetProjectSettings != null).ToList();
            // The scope depends on the extension above the parent node. Under a Logger, the check
            // covers project settings directly under the system plus those inside every Dataset of
            // every Datasets node. Otherwise it covers the system-level settings plus the settings
            // among the parent's own siblings.
            if ( MalNode.ParentMalNode.ParentExtension is Logger)
            {
                var loggerProjectSettingsNodes = MalNode.MalSystem.ChildMalNodeList
                    .Where(x => x.Extension as Datasets != null).SelectMany(datasets => datasets.ChildMalNodeList)
                    .Where(x => x.Extension as Dataset != null).SelectMany(dataset => dataset.ChildMalNodeList)
                    .Where(x => x.Extension as DatasetProjectSettings != null);
                projectSettingsNodes.AddRange(loggerProjectSettingsNodes);
            }
            else
            {
                var projectSettingsNodesPerDataset = MalNode.ParentMalNode.ParentMalNode.ChildMalNodeList.Where(x => x.Extension as DatasetProjectSettings != null);
                projectSettingsNodes.AddRange(projectSettingsNodesPerDataset);
            }
            var  condition = false;

            // "Template" is never treated as a duplicate. Only other parameter nodes with a
            // non-empty key are compared, so two parameters both keyed "speed" flag an error on
            // each of them.
            if (Key != "Template")
                condition = projectSettingsNodes.Any(projectSettingsNode => projectSettingsNode.ChildMalNodeList
                                                                                                .OfType<IMalProjectParameter>()
                                                                                                .Any(projectParameterNode => projectParameterNode != MalNode && !String.IsNullOrEmpty(projectParameterNode.ParameterKey) && projectParameterNode.ParameterKey == Key));

            return ManageErrorStatus(UniqueStatusId.ErrorParameterKeyNotUnique, 
                                     Configuration.Properties.Resources.ErrorParameterKeyNotUnique, 
                                     condition);
        }

        public override ConfigurationState CheckConfiguration()
		{
			return
				ConfigurationState.Ok |
				CheckKeyEmpty() |
				CheckKeyUnique();
		}

        /// <summary>
        /// Reports the change from the stored previous key to newKey to both handlers, then stores
        /// newKey so that the next change starts from it.
        /// </summary>
        public void NotificationPropertyKey(string newKey)
        {
            var args = new ReferenceChangedEventArgs(newKey, _previousKey, newKey, _previousKey);
            NotificationBase.OperandReferenceChanged(MalNode.MalSystem, args);
            FormulaScriptExpression.OperandReferenceChanged(MalNode.MalSystem, args);
            _previousKey = newKey;
        }

        public override bool CanExport()
        {
            if (!base.CanExport())
                return false;

            return Key != "Template";
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            // The hidden option switches key and value to the unquoted string type.
            var paramType = this.HiddenOption_CommentsWithoutApostrophe ? DatalogParameterType.StringWithoutInvComma : DatalogParameterType.String;
            iw.WriteOpenTag("comment");
            iw.WriteParameter("key", Key, paramType);
            iw.WriteParameter("value", DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, Value), paramType);
            iw.WriteCloseTag("comment");

            return string.Empty;
        }

        public bool IsParameterGroup => Name.Equals("FegerParameterGroup");
        /// <summary>
        /// A group's value is split on ';', so "a;b;c" gives three keys; a non-group yields an
        /// empty list.
        /// </summary>
        public List<string> ChildParameterKeys => IsParameterGroup ? Value.Split(';').ToList() : new List<string>();
    }
}
