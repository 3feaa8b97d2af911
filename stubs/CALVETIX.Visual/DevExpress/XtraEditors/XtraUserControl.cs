// Stand-in for DevExpress' user control (DevExpress.XtraEditors.XtraUserControl): a plain Windows Forms user control.
namespace DevExpress.XtraEditors
{
    public class XtraUserControl : System.Windows.Forms.UserControl
    {
    }
}
