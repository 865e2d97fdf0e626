/*
 * Tests of the cheat-value cell and the progress bar, hosted in the example's form under the test's
 * X display. Clicks and keys are real X input from xdotool, and a timer answers the message box or
 * the picker that the cell opens, as a user would.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CheatGrid;
using Xunit;

// The tests share one display, so no window of another test may cover the form that a test clicks.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DSSaveEditor.Tests
{
    public class CheatGridTests : IDisposable
    {
        private CheatGridForm m_form = new CheatGridForm();
        private DataGridView m_grid;

        public CheatGridTests()
        {
            m_form.Show();
            m_grid = m_form.Controls.OfType<DataGridView>().Single();
            Application.DoEvents();
        }

        public void Dispose()
        {
            m_form.Dispose();
        }

        /// <summary>
        /// Runs xdotool, which sends real X input to the window under the pointer (the test's
        /// display has no window manager to give the form the focus), then lets the form handle it.
        /// </summary>
        private static void Xdotool(string args)
        {
            using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
                xdotool.WaitForExit();
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private void Click(int column, int row, int clicks = 1)
        {
            Rectangle cell = m_grid.GetCellDisplayRectangle(column, row, false);
            Point at = m_grid.PointToScreen(new Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2));
            Xdotool(string.Format("mousemove {0} {1} click --repeat {2} --delay 80 1", at.X, at.Y, clicks));
        }

        /// <summary>
        /// Double-clicks the row's value cell and clicks into the box that opens, which is where the
        /// cell's Enter handler runs.
        /// </summary>
        private TextBox EditValue(int row)
        {
            Click(2, row, 2);
            TextBox box = (TextBox)m_grid.EditingControl.Controls[0].Controls[0];
            Point at = box.PointToScreen(new Point(box.Width / 2, box.Height / 2));
            Xdotool(string.Format("mousemove {0} {1} click 1", at.X, at.Y));
            return box;
        }

        /// <summary>
        /// Clicks the other row's description to leave the value cell. Under Mono the first click
        /// after the picker has closed is lost (seen), so it takes two.
        /// </summary>
        private void LeaveAfterPicker(int row)
        {
            Click(1, row);
            Click(1, row);
        }

        /// <summary>
        /// Hands the first open form that matches to answer, from a timer, once it is shown.
        /// </summary>
        private static void WhenOpen(Func<Form, bool> match, Action<Form> answer)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(match);
                if (form == null)
                    return;
                timer.Dispose();
                answer(form);
            };
            timer.Start();
        }

        [Fact]
        public void TextCodeTakesDigitsOnlyAndAnEmptyBoxGetsTheDefault()
        {
            TextBox box = EditValue(0);
            Xdotool("key End BackSpace BackSpace BackSpace BackSpace type 12a-3");
            Assert.Equal("123", box.Text);
            Click(1, 1);
            Assert.Equal("123", m_grid[2, 0].Value);

            box = EditValue(0);
            Xdotool("key End BackSpace BackSpace BackSpace BackSpace");
            Click(1, 1);
            Assert.Equal("1000", m_grid[2, 0].Value);
        }

        [Fact]
        public void TextCodeOutOfRangeShowsTheRangeAndGetsTheDefault()
        {
            string message = null;
            // Mono's message box keeps its text in this field and shows no label for it.
            WhenOpen(form => form.GetType().Name == "MessageBoxForm", form =>
            {
                message = (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                form.Close();
            });
            EditValue(0);
            Xdotool("key End BackSpace BackSpace BackSpace BackSpace type 5");
            Click(1, 1);
            Assert.Equal(string.Format(ResourceContainer.Resources.msgIncorrectNumber, 100, 9999999), message);
            Assert.Equal("1000", m_grid[2, 0].Value);
        }

        [Fact]
        public void ListCodePicksFromItsTextsAndSuppressesKeys()
        {
            ListBox list = null;
            WhenOpen(form => form is ChooseCheatName, form =>
            {
                list = form.Controls.OfType<ListBox>().Single();
                list.SelectedIndex = 2;
                form.Controls.OfType<Button>().Single(button => button.DialogResult == DialogResult.OK).PerformClick();
            });
            TextBox box = EditValue(1);
            Assert.Equal(new[] { "Partner 1", "Partner 2", "Partner 3", "Partner 1" }, list.Items.Cast<string>());
            Assert.True(list.MultiColumn);
            Assert.Equal(175, list.ColumnWidth);
            Assert.Equal(new Size(350, 300), list.Size);
            Xdotool("type zz9");
            Assert.Equal("Partner 3", box.Text);
            LeaveAfterPicker(0);
            Assert.Equal("Partner 3", m_grid[2, 1].Value);
            Assert.Equal(true, m_grid[0, 1].Value);

            m_grid[0, 1].Value = false;
            WhenOpen(form => form is ChooseCheatName, form =>
            {
                form.Controls.OfType<ListBox>().Single().SelectedIndex = 0;
                form.Controls.OfType<Button>().Single(button => button.DialogResult == DialogResult.Cancel).PerformClick();
            });
            EditValue(1);
            LeaveAfterPicker(0);
            Assert.Equal("Partner 3", m_grid[2, 1].Value);
            Assert.Equal(false, m_grid[0, 1].Value);
        }

        [Fact]
        public void ProgressBarDrawsTheBodyUpToValuePercentOfItsWidth()
        {
            CustomProgressBar bar = m_form.Controls.OfType<CustomProgressBar>().Single();
            // Windows calls a progress bar's OnPaint only with UserPaint set; Mono calls it anyway.
            Assert.True((bool)typeof(Control).GetMethod("GetStyle", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { ControlStyles.UserPaint }));
            m_form.ClientSize = new Size(300, m_form.ClientSize.Height);
            Application.DoEvents();
            using (Bitmap drawn = new Bitmap(bar.Width, bar.Height))
            {
                bar.DrawToBitmap(drawn, new Rectangle(Point.Empty, drawn.Size));
                Assert.Equal(300, bar.Width);
                Assert.Equal(Properties.Resources.sbprogress_body.GetPixel(0, 0), drawn.GetPixel(119, 12));
                Assert.Equal(Properties.Resources.sbprogress_bg.GetPixel(0, 0), drawn.GetPixel(120, 12));
            }
        }
    }
}
