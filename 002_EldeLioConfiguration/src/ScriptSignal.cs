/*
 * Signal namespace whose path is a MAL parameter; assigning FullName sets both the node name and
 * the path from one '::'-separated string.
 */
using System.Linq;

namespace EldeLio
{
    public class ScriptSignal : SignalNamespace
    {
        public override string NamespacePath
        {
            get { return MalNode.ReadParameterValue("NamespacePath", string.Empty).ToString(); }
        }

        public new string FullName
        {
            set
            {
                var splitted = value.Split(new[]{"::"}, System.StringSplitOptions.RemoveEmptyEntries); 
                // For A::B::'sig' the name becomes sig and the path becomes A::B; a value without
                // '::' gives an empty path, and an unquoted last segment changes nothing.
                if (!splitted.Last().StartsWith("'") ||
                    !splitted.Last().EndsWith("'")) return;

                MalNode.Name = splitted.Last().Substring(1, splitted.Last().Length - 2);
                var end = value.LastIndexOf("::", System.StringComparison.Ordinal);
                MalNode.WriteParameterValue("NamespacePath", end >= 0 ? value.Substring(0, end) : string.Empty);
            }
        }

    }
}
