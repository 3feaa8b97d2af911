// Stand-ins for the DevExpress editors' settings (DevExpress.XtraEditors.Repository): the members the plug-in uses.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemCheckEdit : ISupportInitialize
    {
        private readonly CheckEdit owner;

        /// <summary>
        /// Unlike DevExpress, a repository item here cannot exist without the editor that owns it.
        /// </summary>
        internal RepositoryItemCheckEdit(CheckEdit owner)
        {
            this.owner = owner;
        }

        public string Caption
        {
            get { return owner.Text; }
            set { owner.Text = value; }
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }

    public class RepositoryItemButtonEdit : ISupportInitialize
    {
        private readonly ButtonEdit owner;

        internal RepositoryItemButtonEdit(ButtonEdit owner)
        {
            this.owner = owner;
        }

        public List<EditorButton> Buttons { get; } = new List<EditorButton>();

        void ISupportInitialize.BeginInit()
        {
        }

        /// <summary>
        /// Buttons appear only here, when initialisation ends; DevExpress shows changes to Buttons
        /// at any time.
        /// </summary>
        void ISupportInitialize.EndInit()
        {
            owner.CreateButtons();
        }
    }

    public class RepositoryItemComboBox : ISupportInitialize
    {
        private readonly ComboBoxEdit owner;

        internal RepositoryItemComboBox(ComboBoxEdit owner)
        {
            this.owner = owner;
        }

        /// <summary>The combo box opens its list itself; further buttons are not shown.</summary>
        public List<EditorButton> Buttons { get; } = new List<EditorButton>();

        public ComboBox.ObjectCollection Items
        {
            get { return owner.Items; }
        }

        public TextEditStyles TextEditStyle { get; set; }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
