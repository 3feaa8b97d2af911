// Stand-in for the host's multiple selection dialog (CALVETIX.Visual.Dialogs.FormSelection): a checked list of the given objects.
using System.Collections;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;

namespace CALVETIX.Visual.Dialogs
{
    public class FormSelection : XtraForm
    {
        private readonly CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        public FormSelection()
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 35 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });

            Controls.AddRange(new Control[] { list, buttons });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Shows the first <paramref name="count"/> objects, checked as <paramref name="selection"/> says, the one at
        /// <paramref name="focusedIndex"/> selected. The host's grid columns and layout file are not used by the stand-in.
        /// </summary>
        public void Init(IList objects, int count, GridColumnCollection columns, string layoutFileName, bool[] selection, int focusedIndex)
        {
            for (var i = 0; i < count; i++)
            {
                list.Items.Add(objects[i], i < selection.Length && selection[i]);
            }

            list.SelectedIndex = focusedIndex < count ? focusedIndex : -1;
        }

        public void AdaptToSkin(Skin skin)
        {
            LookAndFeel.SkinName = skin.Name;
        }
    }
}
