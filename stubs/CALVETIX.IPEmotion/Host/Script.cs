// Host stand-in: the script node kind (the script text is the node parameter "ScriptText"; the editor's settings and callbacks are plain properties).
using System;
using System.Collections.Generic;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace CALVETIX.IPEmotion.Host
{
    public class MalScript : MalNode, IMalScript
    {
        public string ScriptText { get => Get(nameof(ScriptText), string.Empty); set => Set(nameof(ScriptText), value); }
        public string CommentPrefixSingleLine { get; set; } = string.Empty;
        public string CommentPrefixMultiLine { get; set; } = string.Empty;
        public string CommentPostfixMultiLine { get; set; } = string.Empty;

        public Func<List<string>> GetAutoCompletionList { get; set; }
        public Func<IMalScriptMenuConfiguration> GetMenuConfiguration { get; set; }
        public Func<Dictionary<int, IMalScriptStyleSettings>> GetStyleSettings { get; set; }
        public Func<Dictionary<string, int>> GetRegexStyling { get; set; }
        public Func<string, List<IMalScriptSyntaxCheckResult>> PerformSyntaxCheck { get; set; }
    }
}
