// Stand-in for the host's CAN acceptance filter dialog (CALVETIX.Visual.Dialogs.IPEAcceptanceFilterDialog):
// a table of filters (used, extended, value and mask in hex, connector) that OK hands back per connector.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using CALVETIX.Acquisition.Model;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using DevExpress.Skins;
using DevExpress.XtraEditors;

namespace CALVETIX.Visual.Dialogs
{
    public class IPEAcceptanceFilterDialog : XtraForm
    {
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill };
        private readonly DataGridViewTextBoxColumn connectorColumn = new DataGridViewTextBoxColumn { HeaderText = "Connector" };

        /// <summary>
        /// This stub reads neither configFileName nor busConnector, so the table always opens
        /// empty.
        /// </summary>
        public IPEAcceptanceFilterDialog(Form owner, IPEDefaultLookAndFeel lookAndFeel, string configFileName, IBusConnectorImporter busConnector)
        {
            Owner = owner;
            LookAndFeel.SkinName = lookAndFeel.LookAndFeel.SkinName;
            Width = 600;
            Height = 400;

            grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Used" });
            grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Extended" });
            grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Value (hex)" });
            grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Mask (hex)" });
            grid.Columns.Add(connectorColumn);

            var ok = new Button { Text = "OK" };
            ok.Click += (sender, e) =>
            {
                ReadFilters();
                DialogResult = DialogResult.OK;
            };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 35 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });

            Controls.AddRange(new Control[] { grid, buttons });
            CancelButton = cancel;
            // Keyboard input goes to the table's first cell from the start
            Shown += (sender, e) => grid.CurrentCell = grid[0, 0];
        }

        /// <summary>The filters of the table by connector index (an empty connector cell is connector 0).</summary>
        public Dictionary<int, List<ICanIdFilter>> ConnectorFilterLists { get; } = new Dictionary<int, List<ICanIdFilter>>();

        public bool ShowConnectorColumn
        {
            get { return connectorColumn.Visible; }
            set { connectorColumn.Visible = value; }
        }

        public void AdaptToSkin(Skin skin)
        {
            LookAndFeel.SkinName = skin.Name;
        }

        private void ReadFilters()
        {
            // Clearing first means each OK press rebuilds the lists from the table alone.
            ConnectorFilterLists.Clear();
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.IsNewRow)
                {
                    continue;
                }

                var filter = new CanIdFilter
                {
                    FilterUsed = Equals(row.Cells[0].Value, true),
                    FilterType = Equals(row.Cells[1].Value, true) ? CanIdFilterType.ExtendedFilter : CanIdFilterType.StandardFilter,
                    Value = Hex(row.Cells[2].Value),
                    Mask = Hex(row.Cells[3].Value),
                };
                var connector = Convert.ToInt32(row.Cells[4].Value ?? 0, CultureInfo.InvariantCulture);
                if (!ConnectorFilterLists.ContainsKey(connector))
                {
                    ConnectorFilterLists[connector] = new List<ICanIdFilter>();
                }

                ConnectorFilterLists[connector].Add(filter);
            }
        }

        /// <summary>
        /// A cell that holds no string reads as 0 here; text "1FF", for example, gives 511.
        /// </summary>
        private static uint Hex(object cell)
        {
            return uint.Parse(cell as string ?? "0", NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        private class CanIdFilter : ICanIdFilter
        {
            public CanIdFilterType FilterType { get; set; }
            public bool FilterUsed { get; set; }
            public uint Mask { get; set; }
            public uint Value { get; set; }
        }
    }
}
