/*
 * A modal progress window that a worker reports to while it counts through items, with redraws
 * throttled and a cancel request the worker must poll for. UpdateDisplay resets the counters, sets
 * the captions and picks bar colours for a run. The worker then calls ProcessUpdates once per item
 * or AddProgress for a batch, and both redraw through RefreshDisplay. The Cancel button or the
 * window's close box only sets the cancelled flag and the static StatusText, and ProcessUpdates
 * then returns false. Only ForceClose really closes the window.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
namespace GalriLix
{
	internal class ProgressDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// The color of progress bars. </summary>
		private static readonly Dictionary<ColorKey, Color> GreenColors;
		private static readonly Dictionary<ColorKey, Color> BlueColors;
		/// <summary>
		/// Keyed by bar colour. UpdateDisplay indexes it with its barColor argument, so only
		/// Color.Green and Color.Blue find a scheme; any other colour throws KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<Color, Dictionary<ColorKey, Color>> ColorSchemes;
		private static readonly int MinimizedPollInterval;
		private static string statusText;
		private static int normalPollInterval;
		/// <summary>
		/// Static, so every instance shares it. It is the number of milliseconds ProcessUpdates
		/// sleeps after each redraw.
		/// </summary>
		private static int pollInterval;
		private System.Windows.Forms.Form ownerForm;
		private object syncLock = new object();
		private string captionFormat = ResourceStrings.LookupString(738);
		private int maximum = 100;
		private int percent;
		private int stepSize = 1;
		private int processed;
		private int displayedCount;
		private bool cancelled;
		private bool closeRequested;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label totalLabel;
		private System.Windows.Forms.Label rightCaptionLabel;
		private System.Windows.Forms.Label countLabel;
		private System.Windows.Forms.Label leftCaptionLabel;
		private DProgressBar progressBar;
		internal System.Windows.Forms.Button cancelButton;
		internal ProgressDialog(System.Windows.Forms.Form owner)
		{
			this.InitializeComponent();
			ownerForm = owner;
			Icon = owner.Icon;
		}
		internal void UpdateDisplay(int total, string rightCaption, string leftCaption, System.Drawing.Color barColor)
		{
			Point totalLocation = this.totalLabel.Location;
			int totalRight = totalLocation.X + this.totalLabel.Width;
			Dictionary<ColorKey, Color> colors = ColorSchemes[barColor];
			this.processed = 0;
			// Clamped to at least 1 so the percent division in RefreshDisplay never divides by
			// zero. A total of 0 still shows "0" in totalLabel.
			maximum = System.Math.Max(1, total);
			this.cancelled = false;
			statusText = "";
			this.progressBar.Minimum = 0;
			this.progressBar.Maximum = maximum;
			this.progressBar.Value = 0;
			// Sets the redraw spacing to about one redraw per percent: a total of 2500 gives 25,
			// and any total under 200 gives 1.
			this.stepSize = System.Math.Max(1, maximum / 100);
			this.displayedCount = this.stepSize;
			this.rightCaptionLabel.Text = ResourceStrings.LookupString(534) + rightCaption + ResourceStrings.LookupString(528);
			this.leftCaptionLabel.Text = ResourceStrings.LookupString(536) + leftCaption + ResourceStrings.LookupString(528);
			captionFormat = ResourceStrings.LookupString(512) + leftCaption;
			// Places the count right after the caption, using the caption's new auto-sized width.
			this.countLabel.Location = new System.Drawing.Point(this.leftCaptionLabel.Location.X + this.leftCaptionLabel.Size.Width, this.countLabel.Location.Y);
			this.totalLabel.Text = total.ToString(ResourceStrings.LookupString(525));
			this.totalLabel.Location = new System.Drawing.Point(totalRight - this.totalLabel.Width, this.totalLabel.Location.Y);
			this.rightCaptionLabel.Location = new System.Drawing.Point(this.totalLabel.Location.X - this.rightCaptionLabel.Size.Width, this.rightCaptionLabel.Location.Y);
			this.progressBar.BarColor = barColor;
			this.progressBar.BarBackgroundColor = colors[ColorKey.BarBackground];
			this.progressBar.TextColorBarLeft = colors[ColorKey.LeftText];
			this.progressBar.TextColorBarRight = colors[ColorKey.RightText];
			this.Refresh();
		}
		private void OnFormLoad(object sender, System.EventArgs e)
		{
			pollInterval = normalPollInterval;
		}
		internal static int NormalPollInterval
		{
			get
			{
				return normalPollInterval;
			}
		}
		internal static string StatusText
		{
			get
			{
				return statusText;
			}
		}
		internal int ProcessedCount
		{
			get
			{
				lock (syncLock) {
					return this.processed;
				}
			}
		}
		internal bool IsCancelled
		{
			get
			{
				return this.cancelled;
			}
		}
		internal void SetCaption(string format)
		{
			// When called from a worker thread, the call is re-run on the UI thread that owns the
			// form.
			if (this.InvokeRequired) {
				SetCaptionDelegate handler = new SetCaptionDelegate(this.SetCaption);
				this.Invoke(handler, new object[] { format });
				return;
			}
			captionFormat = format;
			// captionFormat takes the percent as {0}; the title starts at 0.
			this.Text = string.Format(captionFormat, 0);
		}
		internal void AddProgress(int amount)
		{
			lock (syncLock) {
				// Unlike ProcessUpdates, this redraws on every call, whatever the step size.
				this.processed += amount;
				this.RefreshDisplay();
			}
		}
		internal bool ProcessUpdates()
		{
			// The cancel state is read before any cross-thread Invoke, so the caller gets the
			// state as it was on entry.
			bool result = !this.cancelled;
			if (this.IsDisposed) {
				return false;
			}
			if (this.InvokeRequired) {
				this.Invoke(new ProcessUpdatesDelegate(this.ProcessUpdates));
			} else if (this.cancelled) {
				// After a cancel, calls no longer count items; they only sleep.
				System.Threading.Thread.Sleep(pollInterval);
			} else {
				lock (syncLock) {
					this.processed++;
					// Redraws for each of the first stepSize items, then at each multiple of
					// stepSize, and at the end. With stepSize 25 and maximum 2500, that is items 1
					// to 24, then 25, 50 and so on up to 2500.
					if (this.processed < this.stepSize || this.processed % this.stepSize == 0 || this.processed >= maximum) {
						this.RefreshDisplay();
						System.Threading.Thread.Sleep(pollInterval);
					}
				}
			}
			return result;
		}
		private void RefreshDisplay()
		{
			// Clamps overshoot: processed 120 with maximum 100 draws as 100%.
			int current = System.Math.Min(this.processed, maximum);
			this.SuspendLayout();
			// Once cancelled, the bar, title and count stay at their last values.
			if (!this.cancelled) {
				// Integer math truncates: 37 of 150 gives 3700 / 150 = 24%.
				percent = System.Math.Min(100, current * 100 / maximum);
				this.progressBar.OverlayText = percent.ToString() + ResourceStrings.LookupString(3683);
				this.Text = string.Format(captionFormat, percent);
				this.progressBar.Value = System.Math.Min(maximum, current);
				this.displayedCount = current;
				this.countLabel.Text = this.displayedCount.ToString();
			}
			this.ResumeLayout(true);
			this.Refresh();
		}
		private void MarkCancelled(string message)
		{
			this.cancelled = true;
			// An empty or null message is replaced by a default resource string.
			if (!string.IsNullOrEmpty(message)) {
				statusText = message;
			} else {
				statusText = ResourceStrings.LookupString(570);
			}
		}
		internal void ForceClose()
		{
			this.closeRequested = true;
			this.Close();
		}
		private void OnCancelClick(object sender, System.EventArgs e)
		{
			// Disabling the button blocks repeat clicks. Closing is left to the worker, which sees
			// the cancel and calls ForceClose.
			cancelButton.Enabled = false;
			cancelButton.Text = ResourceStrings.LookupString(555);
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			this.MarkCancelled("");
		}
		private void OnFormResize(object sender, System.EventArgs e)
		{
			// While the dialog is minimized, the owner is hidden and the sleep goes from 150 to
			// 300 ms; restoring the window undoes both.
			if (WindowState == System.Windows.Forms.FormWindowState.Minimized) {
				pollInterval = MinimizedPollInterval;
				ownerForm.Hide();
				return;
			}
			pollInterval = normalPollInterval;
			ownerForm.Show();
		}
		private void OnFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Closing the window from the user side is turned into a cancel request; only
			// ForceClose sets closeRequested and lets the close go through.
			if (!this.closeRequested) {
				this.MarkCancelled("");
				e.Cancel = true;
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.totalLabel = new System.Windows.Forms.Label();
			this.rightCaptionLabel = new System.Windows.Forms.Label();
			this.countLabel = new System.Windows.Forms.Label();
			this.leftCaptionLabel = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.progressBar = new DProgressBar();
			this.SuspendLayout();
			this.totalLabel.AutoSize = true;
			this.totalLabel.Font = new System.Drawing.Font(ResourceStrings.LookupString(7775), 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.totalLabel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.totalLabel.Location = new System.Drawing.Point(373, 12);
			this.totalLabel.Name = ResourceStrings.LookupString(591);
			this.totalLabel.Size = new System.Drawing.Size(14, 14);
			this.totalLabel.TabIndex = 3;
			this.totalLabel.Text = ResourceStrings.LookupString(6216);
			this.rightCaptionLabel.AutoSize = true;
			this.rightCaptionLabel.Font = new System.Drawing.Font(ResourceStrings.LookupString(7775), 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.rightCaptionLabel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rightCaptionLabel.Location = new System.Drawing.Point(268, 12);
			this.rightCaptionLabel.Name = ResourceStrings.LookupString(619);
			this.rightCaptionLabel.Size = new System.Drawing.Size(103, 14);
			this.rightCaptionLabel.TabIndex = 2;
			this.rightCaptionLabel.Text = ResourceStrings.LookupString(907);
			this.rightCaptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.countLabel.AutoSize = true;
			this.countLabel.Font = new System.Drawing.Font(ResourceStrings.LookupString(7775), 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.countLabel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.countLabel.Location = new System.Drawing.Point(116, 12);
			this.countLabel.Name = ResourceStrings.LookupString(920);
			this.countLabel.Size = new System.Drawing.Size(14, 14);
			this.countLabel.TabIndex = 1;
			this.countLabel.Text = ResourceStrings.LookupString(6216);
			this.leftCaptionLabel.AutoSize = true;
			this.leftCaptionLabel.Font = new System.Drawing.Font(ResourceStrings.LookupString(7775), 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.leftCaptionLabel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.leftCaptionLabel.Location = new System.Drawing.Point(9, 12);
			this.leftCaptionLabel.Name = ResourceStrings.LookupString(989);
			this.leftCaptionLabel.Size = new System.Drawing.Size(105, 14);
			this.leftCaptionLabel.TabIndex = 0;
			this.leftCaptionLabel.Text = ResourceStrings.LookupString(940);
			this.leftCaptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.cancelButton.AutoSize = true;
			this.cancelButton.BackColor = System.Drawing.SystemColors.Control;
			this.cancelButton.ImageKey = ResourceStrings.LookupString(609);
			this.cancelButton.Location = new System.Drawing.Point(162, 64);
			this.cancelButton.Name = ResourceStrings.LookupString(638);
			this.cancelButton.Size = new System.Drawing.Size(93, 27);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = ResourceStrings.LookupString(599);
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += this.OnCancelClick;
			this.progressBar.BackColor = System.Drawing.Color.Transparent;
			this.progressBar.BarBackgroundColor = System.Drawing.Color.LightGreen;
			this.progressBar.BarColor = System.Drawing.Color.Green;
			this.progressBar.BorderColor = System.Drawing.Color.Black;
			this.progressBar.FillStyle = DBarFillStyle.Solid;
			this.progressBar.Font = new System.Drawing.Font(ResourceStrings.LookupString(7775), 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.progressBar.Location = new System.Drawing.Point(12, 32);
			this.progressBar.Maximum = 100;
			this.progressBar.Minimum = 0;
			this.progressBar.Name = ResourceStrings.LookupString(952);
			this.progressBar.OverlayText = ResourceStrings.LookupString(936);
			this.progressBar.Size = new System.Drawing.Size(392, 24);
			this.progressBar.Step = 10;
			this.progressBar.TabIndex = 4;
			this.progressBar.TextColorBarLeft = System.Drawing.Color.Black;
			this.progressBar.TextColorBarRight = System.Drawing.Color.LemonChiffon;
			this.progressBar.Value = 0;
			this.ClientSize = new System.Drawing.Size(416, 102);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.countLabel);
			this.Controls.Add(this.leftCaptionLabel);
			this.Controls.Add(this.totalLabel);
			this.Controls.Add(this.rightCaptionLabel);
			this.Font = new System.Drawing.Font(ResourceStrings.LookupString(7775), 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MaximizeBox = false;
			this.Name = ResourceStrings.LookupString(602);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.FormClosing += this.OnFormClosing;
			this.Load += this.OnFormLoad;
			this.Resize += this.OnFormResize;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		/// <summary>
		/// Builds the two colour schemes and sets both poll intervals to 150 ms.
		/// </summary>
		static ProgressDialog()
		{
			Dictionary<ColorKey, Color> green = new Dictionary<ColorKey, Color>();
			green.Add(ColorKey.BarBackground, Color.LightGreen);
			green.Add(ColorKey.LeftText, Color.Black);
			green.Add(ColorKey.RightText, Color.LemonChiffon);
			GreenColors = green;
			Dictionary<ColorKey, Color> blue = new Dictionary<ColorKey, Color>();
			blue.Add(ColorKey.BarBackground, Color.LightSkyBlue);
			blue.Add(ColorKey.LeftText, Color.Black);
			blue.Add(ColorKey.RightText, Color.AliceBlue);
			BlueColors = blue;
			Dictionary<Color, Dictionary<ColorKey, Color>> schemes = new Dictionary<Color, Dictionary<ColorKey, Color>>();
			schemes.Add(Color.Green, GreenColors);
			schemes.Add(Color.Blue, BlueColors);
			ColorSchemes = schemes;
			MinimizedPollInterval = 300;
			statusText = "";
			normalPollInterval = 150;
			pollInterval = 150;
		}
		private delegate bool ProcessUpdatesDelegate();
		private delegate void SetCaptionDelegate(string captionFormat);
		private enum ColorKey
		{
			Base,
			BarBackground,
			LeftText,
			RightText
		}
	}
}
