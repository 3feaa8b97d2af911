/*
 * Turns a bus trace channel into the "bus" block of the datalog export. Its handler on the system
 * Logger's PreSaveEvent copies the linked connector's bus type into _BusType. It subscribes on
 * create or load and unsubscribes before deletion, and DoExport also calls the handler before
 * writing. The export names the channel by alias or by number, adds the mapped number only when it
 * differs, and adds an idfilter block only when some child filter node is active.
 */
using System;
using System.Linq;
using EldeLio.Configuration;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using System.Diagnostics.CodeAnalysis;

namespace EldeLio
{
    public class BusTraceChannel : TraceChannelBase
    {
        /// <summary>
        /// Subscribes so that _BusType is refreshed before every save. InitAfterLoad does the same
        /// for loaded nodes, and CleanupBeforeUserDelete removes the handler again.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            ((Logger) ((IMalNode) MalNode.MalSystem).Extension).PreSaveEvent += OnPreSaveEvent;

            base.InitAfterUserCreate();
        }

        public override void InitAfterLoad()
        {
            ((Logger) ((IMalNode) MalNode.MalSystem).Extension).PreSaveEvent += OnPreSaveEvent;

            base.InitAfterLoad();
        }

        public override void CleanupBeforeUserDelete()
        {
            ((Logger) ((IMalNode) MalNode.MalSystem).Extension).PreSaveEvent -= OnPreSaveEvent;

            base.CleanupBeforeUserDelete();
        }

        #region Can Trace Channel Parameters
        public bool EnableDefaultAction
        {
            // True once at least one child id-filter node is active; DoExport writes the idfilter
            // block only in that case.
            get { return MalNode.ChildMalNodeList.Count(x => x.Active) > 0; }
        }

        /// <summary>
        /// The defaultaction parameter holds an integer: 0 exports as include and 1 as exclude,
        /// written as the enum name.
        /// </summary>
        public enum DefaultAction { include, exclude }

        protected override string[] ConnectorTypeNames
        {
            get
            {
                return new[]
                    {
                        "ConnectorCan", "ConnectorCanVirtual",
                        "ConnectorCanFd", "ConnectorLin",
                        "ConnectorFlexRay"
                    };
            }
        }
        #endregion

        #region CDCONFIG EXPORT
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            iw.WriteOpenTag("bus");

            // Refreshes _BusType from the current link first, so the bustype written next matches
            // the link even when no save has run.
            OnPreSaveEvent(this,new EventArgs());

            iw.WriteParameter("bustype", MalNode.ReadParameterValue("_BusType", "can").ToString(), DatalogParameterType.StringWithoutInvComma);

            // With alias referencing, the channel is identified by its node name; otherwise it is
            // identified by chnum.
            if (GetSystem().ReferenceViaAlias)
                iw.WriteParameter("chalias", MalNode.Name, DatalogParameterType.String);
            else
                iw.WriteParameter("chnum", ChannelNumber, DatalogParameterType.Integer);

            // Written only when the numbers differ. For example, chnum 2 with mapped 5 adds it,
            // while chnum 2 with mapped 2 omits it.
            if (ChannelNumber != ChannelNumberMapped)
                iw.WriteParameter("chnum_mapped", ChannelNumberMapped, DatalogParameterType.Integer);

            if (EnableDefaultAction)
            {
                iw.WriteOpenTag("idfilter");

                iw.WriteParameter("defaultaction", ((DefaultAction)(int)MalNode.GetParameter("defaultaction")).ToString(), DatalogParameterType.StringWithoutInvComma);

                // Visits every child node, active or not, and casts each extension to
                // BusTraceChannelIdFilter so the filter writes itself.
                foreach (var idFilter in MalNode.ChildMalNodeList)
                    ((BusTraceChannelIdFilter)idFilter.Extension).DoExport(iw);

                iw.WriteCloseTag("idfilter");
            }
            iw.WriteCloseTag("bus");

            return string.Empty;
        }

        public void OnPreSaveEvent(object sender, EventArgs e)
        {
            // Without a link target the stored _BusType stays unchanged. With a target, that
            // target's extension must implement IBusType.
            if(LinkTargetNode != null)
                MalNode.SetParameter("_BusType", ((IBusType)LinkTargetNode.Extension).BusType);
        }
        #endregion
    }
}
