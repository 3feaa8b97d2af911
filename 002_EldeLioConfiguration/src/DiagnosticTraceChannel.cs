/*
 * Links a diagnostic trace to a job node: it names "traceJob" as its link-active parameter, reads
 * that flag with default true, and copies the target's name onto its own node when a target
 * exists.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class DiagnosticTraceChannel : CustomLink
    {
        protected override string ParameterNameLinkActive => "traceJob";

        public override void SyncParameters()
        {
            if (LinkTargetNode == null)
            {
                return;
            }

            MalNode.Name = LinkTargetNode.Name;
        }

        public bool TraceJob => (bool)MalNode.ReadParameterValue("traceJob", true);
    }
}
