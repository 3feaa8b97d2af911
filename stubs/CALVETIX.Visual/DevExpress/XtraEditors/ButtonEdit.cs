// Stand-in for DevExpress' text editor with buttons (DevExpress.XtraEditors.ButtonEdit): a text box with a button per editor button.
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ButtonEdit : UserControl
    {
        private readonly TextBox textBox = new TextBox { Dock = DockStyle.Fill };

        public ButtonEdit()
        {
            Properties = new RepositoryItemButtonEdit(this);
            Controls.Add(textBox);
        }

        public event ButtonPressedEventHandler ButtonClick;

        public RepositoryItemButtonEdit Properties { get; }

        public IStyleController StyleController { get; set; }

        public override string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        /// <summary>Shows the editor buttons (called when the properties' initialisation ends).</summary>
        internal void CreateButtons()
        {
            foreach (var editorButton in Properties.Buttons)
            {
                var button = new Button { Dock = DockStyle.Right, Width = 24, Text = editorButton.Caption };
                button.Click += (sender, e) => ButtonClick?.Invoke(this, new ButtonPressedEventArgs(editorButton));
                Controls.Add(button);
            }
        }
    }
}
