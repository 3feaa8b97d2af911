// Stand-ins for DevExpress' layout items (DevExpress.XtraLayout): the members the plug-in uses.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraLayout
{
    public abstract class BaseLayoutItem : ISupportInitialize
    {
        public string Name { get; set; }

        /// <summary>
        /// Only stored here and never read by this stub's layout control, unlike DevExpress, where
        /// setting Size resizes the item.
        /// </summary>
        public Size Size { get; set; }

        public bool TextVisible { get; set; } = true;

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }

    public class LayoutControlGroup : BaseLayoutItem
    {
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }

        public bool GroupBordersVisible { get; set; }

        public List<BaseLayoutItem> Items { get; } = new List<BaseLayoutItem>();

        public Utils.Padding Padding { get; set; }
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        /// <summary>The caption shown by the layout control.</summary>
        internal Label Caption { get; } = new Label();

        public Control Control { get; set; }

        public Point Location { get; set; }

        public string Text
        {
            get { return Caption.Text; }
            set { Caption.Text = value; }
        }

        public Size TextSize { get; set; }
    }
}
