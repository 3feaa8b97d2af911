/*
 * Links a node to a Connector by channel number and picks its link target from candidate nodes. A
 * candidate must be a Connector with the same chnum and a matching link type name and target type
 * name. It must also not already be targeted by a sibling CustomLink. After filtering, a unique
 * GUID match wins, then a unique remaining candidate, and otherwise the base rule decides.
 * SyncParameters pushes the connector's number back into chnum through SyncChannelNumber, which
 * subclasses extend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldeLio.Configuration;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;

namespace EldeLio
{
    public abstract class ConnectorLink : CustomLink
    {
        public ushort ChannelNumber
        {
            // A missing "chnum" parameter reads as 0, and 0 makes IdentifyLinkTargetNode fall back
            // to the base matching.
            get { return (ushort)MalNode.ReadParameterValue("chnum", (UInt16)0); }
            set { MalNode.SetParameter("chnum", value); }
        }

        #region ILinkNode
        public override IMalNode IdentifyLinkTargetNode(List<IMalNode> possibleTargetNodes)
        {
            // Number matching is skipped for an unset number and for sub-configurations that
            // reference via alias.
            if (ChannelNumber == 0 || IsLinkedToSubConfig && GetSubConfigOption_ReferenceViaAlias(LinkedSubConfigPath, true))
                return base.IdentifyLinkTargetNode(possibleTargetNodes);

            if (Container == null) 
                return null;

            var filteredNodes = new List<IMalNode>();

            foreach (var possibleTargetNode in possibleTargetNodes)
            {
                var connector = possibleTargetNode.Extension as Connector;
                if (connector == null) continue;

                if (ChannelNumber != connector.ChannelNumber) continue;
                if (!Container.GetLinkTypeName(possibleTargetNode).Equals(MalNode.TypeName)) continue;

                var targetProperty = Container.GetCustomLinkTargetTypeNameParameter(MalNode);

                if (!MalNode.ReadParameterValue(targetProperty, string.Empty).ToString().Equals(possibleTargetNode.TypeName)) continue;

                // Skips connectors already targeted by any CustomLink among the siblings, this
                // node included.
                if (MalNode.ParentMalNode.ChildMalNodeList.Any(x => x.Extension is CustomLink && ((CustomLink)x.Extension).LinkTargetNode == possibleTargetNode)) continue;

                filteredNodes.Add(possibleTargetNode);
            }

            // A stored LinkTargetGuid decides only when exactly one filtered node carries it. For
            // example, two connectors on chnum 3 with one matching GUID yield that one.
            var targetByGuid = filteredNodes.Where(x => ((LoggerObject)x.Extension).Guid == LinkTargetGuid).ToList();

            if (targetByGuid.Count == 1)
                return targetByGuid[0];

            if(filteredNodes.Count == 1)
                return filteredNodes[0]; // If it is only possible to link to one node regarding the rest of the line

            // Reached when there is no GUID match and zero or several candidates remain, for
            // example two unlinked connectors on chnum 3.
            return base.IdentifyLinkTargetNode(possibleTargetNodes);
        }

        public override void SyncParameters()
        {
            if (LinkTargetNode == null) return;

            var connector = LinkTargetNode.Extension as Connector;
            if (connector == null) return;

            // The previous number is passed along so that overrides can tell whether dependent
            // values still followed the old one.
            SyncChannelNumber(connector.PreviousChannelNumber, connector.ChannelNumber);
        }

        protected virtual void SyncChannelNumber(UInt16 oldNum, UInt16 newNum)
        {
            ChannelNumber = newNum;
        }

        public override void GetDefaultNodeState(IMalNode defaultNode)
        {
            // Copies chnum and the target type-name parameter, whose name comes from the
            // Container, into the default node.
            defaultNode.SetParameter("chnum", ChannelNumber);

            var targetProperty = Container.GetCustomLinkTargetTypeNameParameter(MalNode);
            var typeName = MalNode.ReadParameterValue(targetProperty, string.Empty).ToString();

            defaultNode.SetParameter(targetProperty, typeName);
        }
        #endregion
    }
}
