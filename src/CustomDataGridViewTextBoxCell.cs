/*
 * Hosts a borderless TextBox inside the grid's own TextBox editing control, so values are typed
 * into this inner box. InitializeEditingControl builds the inner box once, sizes it to the cell,
 * wires its handlers and focuses it. DetachEditingControl copies its text back to the editing
 * control and the current cell. The cell's Tag must hold a CheatItem, and only its first
 * CheatCodes entry decides behaviour: Text codes are range-checked on Leave, while List codes open
 * a ChooseCheatName dialog on Enter and block typing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DSSaveEditor
{
	public class CustomDataGridViewTextBoxCell : DataGridViewTextBoxCell
	{
		System.Drawing.Brush lightRed = new SolidBrush(Color.FromArgb(255, 128, 128));

		#region Locals
		/// <summary>
		/// Inner box the user types into; it is set only when this cell adds it to the editing
		/// control, so it stays null otherwise.
		/// </summary>
		private System.Windows.Forms.TextBox textBox;
		#endregion

		#region Initialisation / Disposal
		public CustomDataGridViewTextBoxCell()
		{
			// This call is required by the GUI Designer.
			InitializeComponent();
		}

		public virtual new void Dispose()
		{
			base.Dispose();
			// Dispose(bool) releases the brush too, for disposal through the base type; a second
			// release does nothing.
			this.lightRed.Dispose();
		}
		#endregion

		protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds,
			System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
			object value, object formattedValue, string errorText,
			DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
			DataGridViewPaintParts paintParts)
		{
			base.Paint
			(graphics, clipBounds, cellBounds, rowIndex, cellState,
			value, formattedValue, errorText, cellStyle,
			advancedBorderStyle, paintParts);
		}

		public override void DetachEditingControl()
		{
			// InitializeEditingControl adds this handler for each edit, so it is removed as the edit
			// ends.
			this.DataGridView.EditingControlShowing -= DataGridView_EditingControlShowing;
			// Nothing to copy back when this cell never built an inner box.
			if (textBox == null) return;
			Control editingControl = this.DataGridView.EditingControl;

			// The inner box text goes to the editing control before the base detach and to the
			// current cell after it, so both end with the typed value.
			editingControl.Text = textBox.Text;

			base.DetachEditingControl();
			this.DataGridView.CurrentCell.Value = textBox.Text;

			editingControl.Controls.Clear();
		}

		public override void InitializeEditingControl(int rowIndex, object
			initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

			// The handler repaints the editing control when the grid shows it; DetachEditingControl
			// removes it again.
			this.DataGridView.EditingControlShowing += DataGridView_EditingControlShowing;

			this.DataGridView.EditingControl.Height = 28;
			((DataGridViewTextBoxEditingControl)this.DataGridView.EditingControl).BorderStyle = BorderStyle.None;
			// The grid reuses one editing control across cells, so the container and inner box are
			// added only while it has no child controls yet.
			if (this.DataGridView.EditingControl.Controls.Count == 0)
			{
				textBox = new TextBox();
				textBox.BorderStyle = BorderStyle.None;
				// The one-pixel offset lets the host control's back colour show as a thin border
				// around the box.
				textBox.Location = new Point(1, 1);
				textBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				ContainerControl innerContainer = new ContainerControl();
				innerContainer.Dock = DockStyle.Fill;
				innerContainer.Controls.Add(textBox);
				this.DataGridView.EditingControl.Controls.Add(innerContainer);
				// string.Concat turns a null cell value into an empty string instead of throwing.
				textBox.Text = string.Concat(this.DataGridView.CurrentCell.Value);

				textBox.Enter += CustomDataGridViewTextBoxCell_Enter;
				textBox.Leave += CustomDataGridViewTextBoxCell_Leave;
				textBox.KeyDown += textBox_KeyDown;
				textBox.KeyPress += textBox_KeyPress;
			}

			DefaultBorderColor = SystemColors.ControlDark;
			FocusedBorderColor = Color.Red;

			// The host's background shows around the inner box as its border colour.
			this.DataGridView.EditingControl.BackColor = DefaultBorderColor;
			// For example, a 110-pixel-wide cell gives a 100 by 20 editor.
			this.DataGridView.EditingControl.MinimumSize = new System.Drawing.Size(this.DataGridView.CurrentCell.Size.Width - 10,
				20);
			this.DataGridView.EditingControl.Width = this.DataGridView.CurrentCell.Size.Width - 10;
			this.DataGridView.EditingControl.Height = 20;
			if (textBox != null)
			{
				// Minimum, maximum and size are all pinned to cell width minus 10 and host height
				// minus 2, so a 110-wide cell gives a 100 by 18 box.
				textBox.MaximumSize = new System.Drawing.Size(this.DataGridView.CurrentCell.Size.Width - 10, this.DataGridView.EditingControl.Size.Height - 2);
				textBox.MinimumSize = new System.Drawing.Size(this.DataGridView.CurrentCell.Size.Width - 10, this.DataGridView.EditingControl.Size.Height - 2);
				textBox.Size = new System.Drawing.Size(this.DataGridView.CurrentCell.Size.Width - 10, this.DataGridView.EditingControl.Size.Height - 2);
				this.DataGridView.InvalidateRow(this.DataGridView.CurrentRow.Index);

				// Focusing raises the Enter handler, which for List codes opens the picker at
				// once.
				textBox.Focus();
			}
		}

		void textBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Only ASCII digits 0 to 9 and control characters such as Backspace pass, so minus
			// signs and separators can't be typed.
			if (e.KeyChar >= '0' && e.KeyChar <= '9' || char.IsControl(e.KeyChar))
			{
				//not handled, event is fired
			}
			else e.Handled = true;//handled, no event fire
		}

		void textBox_KeyDown(object sender, KeyEventArgs e)
		{
			// For List codes every key is suppressed, so the value changes only through the picker
			// dialog.
			if ((this.DataGridView.CurrentCell.Tag as CheatItem).CheatCodes[0].CodeType == CodeType.List)
			{
				e.SuppressKeyPress = true;
			}
		}

		/// <summary>
		/// Writes the typed text to the cell, then for Text codes replaces an empty, unparsable or
		/// out-of-range value with DefaultValue. Other code types keep the text as typed.
		/// </summary>
		void CustomDataGridViewTextBoxCell_Leave(object sender, EventArgs e)
		{
			this.DataGridView.CurrentCell.Value = textBox.Text;
			CheatItem item = (CheatItem)this.DataGridView.CurrentCell.Tag;
			if (item.CheatCodes[0].CodeType == CodeType.Text)
			{
				if (string.IsNullOrEmpty(textBox.Text))
				{
					this.DataGridView.CurrentCell.Value = textBox.Text = item.CheatCodes[0].DefaultValue.ToString();
				}
				else
				{
					long intValue;
					try
					{
						// Digits-only input can still overflow a long, for example twenty digits,
						// and that lands in the catch with the same message and fallback.
						intValue = long.Parse(textBox.Text);
						// With MinValue 1 and MaxValue 99, entering 150 shows the message and
						// resets the value to DefaultValue.
						if (intValue < item.CheatCodes[0].MinValue || intValue > item.CheatCodes[0].MaxValue)
						{
							MessageBox.Show(
								String.Format(DSSaveEditor.ResourceContainer.Resources.msgIncorrectNumber,
								item.CheatCodes[0].MinValue, item.CheatCodes[0].MaxValue));
							this.DataGridView.CurrentCell.Value =
								textBox.Text = item.CheatCodes[0].DefaultValue.ToString();
						}
					}
					catch (Exception)
					{
						MessageBox.Show(
								String.Format(DSSaveEditor.ResourceContainer.Resources.msgIncorrectNumber,
								item.CheatCodes[0].MinValue, item.CheatCodes[0].MaxValue));
						this.DataGridView.CurrentCell.Value = textBox.Text = item.CheatCodes[0].DefaultValue.ToString();
					}
				}
			}
		}

		void CustomDataGridViewTextBoxCell_Enter(object sender, EventArgs e)
		{
			//hack so colors get shown properly
			if (textBox != null)
			{
				// Parent.Parent is the editing control that hosts the container, so this colours
				// the inner box's border.
				textBox.Parent.Parent.BackColor = Color.Red;
				this.DataGridView.EditingControl.Parent.BackColor = Color.FromArgb(255, 127, 127);
			}

			CheatItem item = (CheatItem)this.DataGridView.CurrentCell.Tag;
			if (item.CheatCodes[0].CodeType == CodeType.List)
			{
				this.DataGridView.EditingControl.Parent.BackColor = Color.FromArgb(255, 128, 128);
				Dictionary<string, string> listValue = item.CheatCodes[0].ListValues;
				ChooseCheatName selChtnm = new ChooseCheatName(item.Description,
					listValue, item.CheatCodes[0].ListCols,
					item.CheatCodes[0].ListWidth, item.CheatCodes[0].ListHeight);
				// The dialog is modal, and its owner is the grid's grandparent when that is a
				// Form.
				DialogResult result = selChtnm.ShowDialog(this.DataGridView.Parent.Parent as Form);
				if (result == System.Windows.Forms.DialogResult.OK)
				{
					(sender as TextBox).Text = selChtnm.SelectedCheat;
					this.DataGridView.EditingControl.Text = selChtnm.SelectedCheat;
					textBox.Text = selChtnm.SelectedCheat;

					// Column 0 of the row is set true to mark the entry as chosen, and only when
					// the dialog returns OK.
					this.DataGridView.Rows[this.DataGridView.CurrentCell.RowIndex].Cells[0].Value = true;
				}
				this.DataGridView.Rows[this.DataGridView.CurrentCell.RowIndex].Selected = true;
				selChtnm.Dispose();

				// The Shift+Tab is sent whether or not the dialog was cancelled.
				SendKeys.Send("+{TAB}");//to avoid the cell to get focus again
			}
		}

		void DataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			e.Control.Invalidate();
		}

		void EditingControl_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.DrawRectangle(Pens.Gray, ((TextBox)sender).Bounds);
		}
		/// <summary>
		/// Releases the designer container created in InitializeComponent and the brush before the
		/// base disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
				this.lightRed.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Property Defined Variables
		/// <summary>
		/// These backing fields are reassigned each time InitializeEditingControl runs.
		/// </summary>
		Color defaultBorderColor, focusedBorderColor;

		public Color DefaultBorderColor
		{
			get { return this.defaultBorderColor; }
			set
			{
				this.defaultBorderColor = value;
			}
		}
		public Color FocusedBorderColor
		{
			get { return this.focusedBorderColor; }
			set
			{
				this.focusedBorderColor = value;
			}
		}
		#endregion

		#region Component Designer generated code
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
