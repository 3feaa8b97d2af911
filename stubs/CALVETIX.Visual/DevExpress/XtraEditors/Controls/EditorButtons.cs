// Stand-ins for DevExpress' editor buttons and editor settings (DevExpress.XtraEditors.Controls): the members the plug-in uses.
using System;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines
    {
        Close
    }

    public enum TextEditStyles
    {
        Standard,
        DisableTextEditor
    }

    public class EditorButton
    {
        /// <summary>An ellipsis button.</summary>
        public EditorButton()
        {
            Caption = "...";
        }

        /// <summary>A predefined button (the plug-in only uses Close, shown as an "x").</summary>
        public EditorButton(ButtonPredefines kind)
        {
            Caption = "x";
        }

        internal string Caption { get; }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}
