// Stand-in for the host's message box (CALVETIX.Visual.Controls.IPEMessageBox): the Windows Forms message box.
using System.Windows.Forms;

namespace CALVETIX.Visual.Controls
{
    public static class IPEMessageBox
    {
        public static DialogResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, caption, buttons);
        }
    }
}
