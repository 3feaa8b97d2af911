// Stand-in for the host's form that sets properties of several nodes at once (CALVETIX.Visual.Dialogs.IPEPropertySetForm):
// a property grid on the given nodes.
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.XtraEditors;

namespace CALVETIX.Visual.Dialogs
{
    public class IPEPropertySetForm : XtraForm
    {
        private readonly System.Windows.Forms.PropertyGrid grid = new System.Windows.Forms.PropertyGrid { Dock = DockStyle.Fill };

        /// <param name="settingsFileName">Where the host keeps the form's settings; the stand-in keeps none.</param>
        public IPEPropertySetForm(string settingsFileName)
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 35 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });

            Controls.AddRange(new Control[] { grid, buttons });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public void InitFromPropertySet(IList nodeList, NodePropertySet propertySet)
        {
            grid.SelectedObjects = nodeList.Cast<object>().ToArray();
        }

        public void AdaptToSkin(Skin skin)
        {
            LookAndFeel.SkinName = skin.Name;
        }
    }

    /// <summary>Which node properties the property set form offers; the stand-in shows all of them.</summary>
    public class NodePropertySet
    {
    }
}
