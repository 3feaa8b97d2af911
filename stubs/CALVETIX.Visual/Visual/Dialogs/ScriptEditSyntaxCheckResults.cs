// Stand-ins for the host's script syntax check results window (CALVETIX.Visual.Dialogs): the results, a view listing
// them, and the form holding the view.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace CALVETIX.Visual.Dialogs
{
    public interface IScriptEditSyntaxCheckResult
    {
        int Line { get; }
        string Message { get; }
    }

    public class IPEScriptEditSyntaxCheckResult : IScriptEditSyntaxCheckResult
    {
        public int Line { get; set; }
        public string Message { get; set; }
    }

    public class IPEScriptEditSyntaxCheckResultsView : XtraUserControl
    {
        private readonly TextBox text = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };

        public IPEScriptEditSyntaxCheckResultsView()
        {
            Controls.Add(text);
        }

        /// <summary>Shows the results, each as "line: message" (a line below 0 shows the message only).</summary>
        public void UpdateResultsView(List<IScriptEditSyntaxCheckResult> results)
        {
            text.Text = string.Join(Environment.NewLine, results.Select(x => x.Line < 0 ? x.Message : x.Line + ": " + x.Message));
        }
    }

    public class IPEScriptEditSyntaxCheckResultsForm : XtraForm
    {
        public IPEScriptEditSyntaxCheckResultsForm()
        {
            Width = 700;
            Height = 400;
            Controls.Add(ResultsView);
        }

        public IPEScriptEditSyntaxCheckResultsView ResultsView { get; } = new IPEScriptEditSyntaxCheckResultsView { Dock = DockStyle.Fill };
    }
}
