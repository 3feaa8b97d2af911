/*
 * Describes a named configuration node whose parameters map names to lists of strings, with an
 * untyped list of child nodes.
 */
using System.Collections;
using System.Collections.Generic;

namespace EldeLio
{
    public interface ICfgNode
    {
        string Name { get; set; }
        Dictionary<string, IList<string>> ParameterList { get; set; }
        ArrayList CfgNodeChildList { get; set; }
    }
}
