// Stand-in for DevExpress' check box editor (DevExpress.XtraEditors.CheckEdit): a Windows Forms check box.
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class CheckEdit : System.Windows.Forms.CheckBox
    {
        public CheckEdit()
        {
            Properties = new RepositoryItemCheckEdit(this);
        }

        public RepositoryItemCheckEdit Properties { get; }

        public IStyleController StyleController { get; set; }
    }
}
