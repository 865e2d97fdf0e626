/*
 * Draws a progress bar from two resource images and carries a download's outcome to event
 * handlers. Painting lays the background image, then the body image clipped to a width
 * proportional to Value.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DSSaveEditor {
	public class CustomProgressBar : ProgressBar {
		private static int BORDER_WIDTH = 6;

		private SolidBrush brFill;

		private Pen border;
		private Pen border2;
		private Pen arcPen;

		public CustomProgressBar() : base() {
			border = new Pen(Color.FromArgb(132, 198, 238), BORDER_WIDTH);
			border2 = new Pen(Color.FromArgb(132, 198, 238), BORDER_WIDTH - 2);
			brFill = new SolidBrush(Color.FromArgb(255, 0, 0));
			arcPen = new Pen(Color.FromArgb(132, 198, 238), BORDER_WIDTH - 2);
			// Without UserPaint the native bar paints itself and OnPaint is never called.
			SetStyle(ControlStyles.UserPaint, true);

			Disposed += CustomProgressBar_Disposed;
		}

		/// <summary>
		/// Releases the pens and brush the constructor creates once the control is disposed.
		/// </summary>
		void CustomProgressBar_Disposed(object sender, EventArgs e) {
			border.Dispose();
			border2.Dispose();
			arcPen.Dispose();
			brFill.Dispose();
		}

		protected override void OnPaint(PaintEventArgs e) {
			// background
			// Each resource access gives a new bitmap, so each is disposed after drawing.
			using (Bitmap bg = Properties.Resources.sbprogress_bg)
				e.Graphics.DrawImageUnscaled(bg, 0, 0);
			// Treats Value as a percentage of Width: Value 40 on a 200-pixel bar clips the body to
			// 80 pixels.
			using (Bitmap body = Properties.Resources.sbprogress_body)
				e.Graphics.DrawImageUnscaledAndClipped(body,
					new Rectangle(0, 0, (int)((this.Value / 100.0) * this.Width), this.Height));
		}
	}

	public class DownloadFinishEventArgs : EventArgs {
		bool m_status;
		string m_error;

		public bool Status { get { return m_status; } }
		public string Error { get { return m_error; } }

		/// <summary>
		/// Status and Error are set only here, so handlers read fixed values.
		/// </summary>
		public DownloadFinishEventArgs(bool status, string error) {
			m_status = status;
			m_error = error;
		}
	}
}
