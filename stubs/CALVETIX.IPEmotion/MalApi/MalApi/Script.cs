// Stand-in for the IPEmotion host's MAL API (CALVETIX.IPEmotion.Acquisition.MalApi): the members the plug-in uses.
using System;
using System.Collections.Generic;

namespace CALVETIX.IPEmotion.Acquisition.MalApi
{
    /// <summary>A script node; the host's script editor calls back into the plug-in through the delegates.</summary>
    public interface IMalScript : IMalNode
    {
        string ScriptText { get; set; }
        string CommentPrefixSingleLine { get; set; }
        string CommentPrefixMultiLine { get; set; }
        string CommentPostfixMultiLine { get; set; }

        Func<List<string>> GetAutoCompletionList { get; set; }
        Func<IMalScriptMenuConfiguration> GetMenuConfiguration { get; set; }
        /// <summary>Style number to style, as used in the regex styling.</summary>
        Func<Dictionary<int, IMalScriptStyleSettings>> GetStyleSettings { get; set; }
        /// <summary>Regular expression to style number.</summary>
        Func<Dictionary<string, int>> GetRegexStyling { get; set; }
        /// <summary>Checks a script text and returns the errors found.</summary>
        Func<string, List<IMalScriptSyntaxCheckResult>> PerformSyntaxCheck { get; set; }
    }

    /// <summary>The script editor's menu.</summary>
    public interface IMalScriptMenuConfiguration
    {
        string MenuType { get; set; }
        List<IMalScriptMenuItem> MenuItems { get; set; }
    }

    public interface IMalScriptMenuItem
    {
        string Name { get; set; }
        byte[] Icon { get; set; }
    }

    public interface IMalScriptSubMenuItem : IMalScriptMenuItem
    {
        List<IMalScriptMenuItem> MenuItems { get; set; }
    }

    public interface IMalScriptMenuButton : IMalScriptMenuItem
    {
        MalScriptMenuButtonClickDelegate Click { get; set; }
    }

    /// <summary>A menu button that inserts the text its Click returns.</summary>
    public interface IMalScriptMenuSnippet : IMalScriptMenuButton
    {
    }

    /// <summary>Returns the text to insert into the script.</summary>
    public delegate string MalScriptMenuButtonClickDelegate();

    public interface IMalScriptStyleSettings
    {
        int ForeColor { get; set; }
        bool Bold { get; set; }
        bool Italic { get; set; }
    }

    public interface IMalScriptSyntaxCheckResult
    {
        int Line { get; set; }
        string Message { get; set; }
    }
}
