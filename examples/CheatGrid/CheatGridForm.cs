/*
 * Example host for the cheat-value cell and the progress bar. It builds a small GameItem tree with
 * one Text code and one List code, shows one grid row per cheat (a check box, the description and
 * a CustomDataGridViewTextBoxCell whose Tag is the cheat and whose value is the code's
 * DefaultValue), and a CustomProgressBar at 40 under the grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DSSaveEditor;

namespace CheatGrid
{
    public class CheatGridForm : Form
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new CheatGridForm());
        }

        public CheatGridForm()
        {
            GameFile file = new GameFile() { Name = "sav01", FileId = "100" };
            file.Cheats.Add(new CheatItem("101", "Money", null)
            {
                CheatCodes = { new CheatCode() { Id = "102", CodeType = CodeType.Text, MinValue = 100, MaxValue = 9999999, DefaultValue = 1000 } }
            });
            file.Cheats.Add(new CheatItem("102", "Partner", null)
            {
                CheatCodes =
                {
                    new CheatCode()
                    {
                        Id = "103", CodeType = CodeType.List, ListCols = 2, ListWidth = 350, ListHeight = 300,
                        ListValues = new Dictionary<string, string>() { { "01", "Partner 1" }, { "02", "Partner 2" }, { "03", "Partner 3" }, { "04", "Partner 1" } },
                        DefaultValue = "Partner 1"
                    }
                }
            });
            GameItem game = new GameItem() { Name = "Example Game" };
            game.GameFolders.Add(new GameFolder() { Suffix = "*", GameFiles = { file } });

            DataGridView grid = new DataGridView() { Dock = DockStyle.Fill, AllowUserToAddRows = false, RowHeadersVisible = false };
            grid.Columns.Add(new DataGridViewCheckBoxColumn() { HeaderText = "On", Width = 40 });
            grid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Cheat", Width = 200, ReadOnly = true });
            grid.Columns.Add(new DataGridViewColumn(new CustomDataGridViewTextBoxCell()) { HeaderText = "Value", Width = 200 });
            foreach (GameFolder folder in game.GameFolders)
                foreach (GameFile gameFile in folder.GameFiles)
                    foreach (CheatItem cheat in gameFile.Cheats)
                    {
                        int row = grid.Rows.Add(false, cheat.Description, cheat.CheatCodes[0].DefaultValue);
                        grid.Rows[row].Cells[2].Tag = cheat;
                    }

            Text = game.Name;
            ClientSize = new Size(460, 240);
            Controls.Add(grid);
            Controls.Add(new CustomProgressBar() { Dock = DockStyle.Bottom, Height = 24, Value = 40 });
        }
    }
}
