// Stand-in for the host's formula editor (CALVETIX.Visual.Dialogs.IPEForumlaEditor, spelled as the host spells it):
// lists the operands and operators, inserts them on double click, and closes with OK only on a formula the validator accepts.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.XtraEditors;

namespace CALVETIX.Visual.Dialogs
{
    public class IPEForumlaEditor : XtraForm
    {
        private readonly TextBox formulaBox = new TextBox { Dock = DockStyle.Fill, Multiline = true };
        private readonly TextBox infoBox = new TextBox { Dock = DockStyle.Bottom, Multiline = true, ReadOnly = true, Height = 80 };

        /// <summary>
        /// This stub does not use poolElements, so no stored formulas are offered.
        /// </summary>
        public IPEForumlaEditor(IList<FormulaElement> operators, IList<FormulaOperand> operands, FormulaPoolElement[] poolElements,
                                FormulaValidateEventHandler validationHandler)
        {
            Width = 800;
            Height = 500;

            var operandList = new ListBox { Dock = DockStyle.Left, Width = 250 };
            operandList.Items.AddRange(operands.Select(x => (object)x.Name).ToArray());
            operandList.SelectedIndexChanged += (sender, e) => ShowOperand(operands[operandList.SelectedIndex]);
            operandList.DoubleClick += (sender, e) =>
            {
                if (operandList.SelectedIndex >= 0)
                {
                    // With prefix "[" and postfix "]", operand Speed goes in as [Speed] and
                    // replaces any selected text.
                    Insert(VariablePrefix + operands[operandList.SelectedIndex].Name + VariablePostfix);
                }
            };

            var operatorList = new ListBox { Dock = DockStyle.Right, Width = 200 };
            operatorList.Items.AddRange(operators.Select(x => (object)x.Name).ToArray());
            operatorList.SelectedIndexChanged += (sender, e) => infoBox.Text = operators[operatorList.SelectedIndex].Description;
            operatorList.DoubleClick += (sender, e) =>
            {
                if (operatorList.SelectedIndex >= 0)
                {
                    Insert(operators[operatorList.SelectedIndex].Name);
                }
            };

            var ok = new Button { Text = "OK" };
            ok.Click += (sender, e) =>
            {
                // With no validator, error stays null and OK closes on any formula.
                var error = validationHandler?.Invoke(Formula);
                if (string.IsNullOrEmpty(error))
                {
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    infoBox.Text = error;
                }
            };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 35 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });

            Controls.AddRange(new Control[] { formulaBox, operandList, operatorList, infoBox, buttons });
            CancelButton = cancel;
        }

        /// <summary>
        /// ApplicationName and HelpFilesPath are only stored by this stub; nothing here reads them.
        /// </summary>
        public string ApplicationName { get; set; }

        public string HelpFilesPath { get; set; }

        public string VariablePrefix { get; set; }

        public string VariablePostfix { get; set; }

        public string Formula
        {
            get { return formulaBox.Text; }
            set { formulaBox.Text = value; }
        }

        public void AdaptToSkin(Skin skin)
        {
            LookAndFeel.SkinName = skin.Name;
        }

        private void Insert(string text)
        {
            formulaBox.SelectedText = text;
            formulaBox.Focus();
        }

        private void ShowOperand(FormulaOperand operand)
        {
            infoBox.Lines = new[] { operand.Description, operand.IsSpecial ? "(special variable)" : string.Empty }
                .Concat(operand.AdditionalProperties.Select(x => x.Key + ": " + x.Value))
                .ToArray();
        }
    }
}
