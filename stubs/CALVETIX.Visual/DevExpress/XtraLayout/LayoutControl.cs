// Stand-in for DevExpress' layout control (DevExpress.XtraLayout.LayoutControl): a panel whose controls keep the places
// the designer gives them; it adds each layout item's caption left of the item's control.
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.XtraLayout
{
    public class LayoutControl : Panel, ISupportInitialize, IStyleController
    {
        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();

        public LayoutControlGroup Root { get; set; }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
            foreach (var item in Root.Items.OfType<LayoutControlItem>().Where(x => x.TextVisible && x.Control != null))
            {
                item.Caption.Location = new Point(item.Location.X + 2, item.Control.Top + 3);
                item.Caption.Size = item.TextSize;
                Controls.Add(item.Caption);
            }
        }
    }

    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }
}
