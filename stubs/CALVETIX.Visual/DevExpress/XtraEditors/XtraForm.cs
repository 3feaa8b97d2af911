// Stand-in for DevExpress' form (DevExpress.XtraEditors.XtraForm): a plain Windows Forms form with a look-and-feel.
using DevExpress.LookAndFeel;

namespace DevExpress.XtraEditors
{
    public class XtraForm : System.Windows.Forms.Form
    {
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }
}
