// Stand-in for the host's pool object selection dialog (CALVETIX.Visual.Dialogs.IPESelectPoolObject):
// a list of the given pool objects by name and description.
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.XtraEditors;

namespace CALVETIX.Visual.Dialogs
{
    public interface IPoolObject
    {
        string Name { get; }
        string Description { get; }
    }

    public class IPESelectPoolObject : XtraForm
    {
        private readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };
        private List<IPoolObject> pool = new List<IPoolObject>();

        public IPESelectPoolObject()
        {
            Width = 600;
            list.Columns.Add("Name", 200);
            list.Columns.Add("Description", 350);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 35 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });

            Controls.AddRange(new Control[] { list, buttons });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The pool object the user chose, null if none.</summary>
        public IPoolObject SelectedPoolObject => list.SelectedIndices.Count == 1 ? pool[list.SelectedIndices[0]] : null;

        public void Init(List<IPoolObject> poolObjects)
        {
            pool = poolObjects;
            foreach (var poolObject in poolObjects)
            {
                list.Items.Add(new ListViewItem(new[] { poolObject.Name, poolObject.Description }));
            }
        }

        public void AdaptToSkin(Skin skin)
        {
            LookAndFeel.SkinName = skin.Name;
        }
    }
}
