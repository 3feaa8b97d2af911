// Stand-in for DevExpress' combo box editor (DevExpress.XtraEditors.ComboBoxEdit): a Windows Forms combo box
// whose text can be any value; DisableTextEditor only stops typing.
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox(this);
            KeyPress += (sender, e) => e.Handled = Properties.TextEditStyle == TextEditStyles.DisableTextEditor;
        }

        public RepositoryItemComboBox Properties { get; }

        public IStyleController StyleController { get; set; }
    }
}
