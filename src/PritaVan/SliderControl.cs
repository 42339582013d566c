using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PritaVan.Properties;

namespace PritaVan
{
	/// <summary>UserControl derived class that displays a slider with a draggable marker.</summary>
	class SliderControl : UserControl
	{
		private const int EdgeMargin = 6;
		private static int markerTop;
		private int minimum = ThumbnailPanel.MinimumSize, maxLeft, travel, range, maximum = PhotoFile.PreviewSizeLimit;
		private int halfMarkerWidth, markerLeft = 60;
		private bool dragging, suppressEvent;
		private IContainer components;
		private Button markerButton;

		/// <summary>Clients can event-subscribe to know about scrolling.</summary>
		internal event MouseEventHandler ValueChanged;

		/// <summary>Setting slider's initial values and formatting.</summary>
		internal SliderControl()
		{
			InitializeComponent();
			// Painting is double buffered so the Refresh calls while dragging do not flicker.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			UpdateStyles();
			// Width is pinned to 142 by MinimumSize and MaximumSize and the marker is 14 wide, so
			// maxLeft is 142 - 14 - 6 = 122 and travel is 116.
			maxLeft = Width - markerButton.Width - EdgeMargin; travel = maxLeft - EdgeMargin; range = maximum - minimum;
			// Starts the marker at (122 - 6) / 4 = 29 px from the left, not at the minimum value.
			markerLeft = (maxLeft - EdgeMargin) / 4;
			// markerTop is static, so every slider instance shares the vertical position taken
			// from the last one constructed.
			markerTop = markerButton.Location.Y;
			markerButton.Location = new Point(markerLeft, markerTop);
			halfMarkerWidth = markerButton.Width / 2;
		}

		/// <summary>Sets item's background to transparent.</summary>
		internal void MakeBackgroundTransparent()
		{
			Bitmap bmp;
			bmp = new Bitmap(BackgroundImage); bmp.MakeTransparent(Color.White); BackgroundImage = bmp;
		}

		/// <summary>Returns whether the marker is being dragged by the user with the mouse.</summary>
		internal bool IsDragging { get { return dragging; } }

		/// <summary>This property sets or returns the current slider value.</summary>
		internal int Value
		{
			// Integer division truncates, so the value maps back from the marker's left edge in
			// whole steps only.
			get { return (markerLeft - EdgeMargin) * range / travel + minimum; }
			// halfMarkerWidth is added because MoveMarker treats its argument as the marker centre
			// and subtracts it again. A zero range would divide by zero here.
			set { suppressEvent = true; MoveMarker((value - minimum) * travel / range + EdgeMargin + halfMarkerWidth); suppressEvent = false; }
		}

		/// <summary>Moves the marker to the mouse position and notifies subscribers.</summary>
		private void OnMarkerMoved(MouseEventArgs e) { MoveMarker(e.X); if (this.ValueChanged != null) if (!suppressEvent) this.ValueChanged(this, e); }

		/// <summary>Sets slider's marker to a custom position.</summary>
		private void MoveMarker(int x)
		{
			// Converts the centre position to a left edge and clamps it to 6..122 so the marker
			// never leaves the track.
			x -= halfMarkerWidth; x = Math.Min(x, maxLeft); x = Math.Max(x, EdgeMargin);
			// Redraws only on an actual move, which keeps repeated mouse-move events cheap.
			if (x != markerLeft) { markerLeft = x; markerButton.Location = new Point(x, markerTop); Refresh(); }
		}

		/// <summary>Mouse down event handler for object.</summary>
		private void OnSliderMouseDown(object sender, MouseEventArgs e) { if (!dragging) if (e.Button == MouseButtons.Left) { OnMarkerMoved(e); dragging = false; } }

		/// <summary>Mouse button down event handler for object's marker.</summary>
		private void OnMarkerMouseDown(object sender, MouseEventArgs e) { if (e.Button == MouseButtons.Left) { Capture = true; dragging = true; } }

		/// <summary>Mouse move event handler for object.</summary>
		private void OnSliderMouseMove(object sender, MouseEventArgs e) { if (dragging) if (e.Button == MouseButtons.Left) OnMarkerMoved(e); }

		/// <summary>Mouse button up event handler for object.</summary>
		private void OnSliderMouseUp(object sender, MouseEventArgs e) { if (dragging) if (e.Button == MouseButtons.Left) { Capture = false; dragging = false; OnMarkerMoved(e); } }

		/// <summary>Disposes this UserControl.</summary>
		protected override void Dispose(bool disposing) { if (disposing) if (components != null) components.Dispose(); base.Dispose(disposing); }

		/// <summary>Initializes its controls.</summary>
		private void InitializeComponent()
		{
			markerButton = new Button();
			SuspendLayout(); markerButton.Anchor = AnchorStyles.None;
			markerButton.BackColor = SystemColors.Control;
			markerButton.Font = new Font(ResourceStrings.LookupString(13117), 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			markerButton.Location = new Point(64, 0); markerButton.Margin = new Padding(2, 3, 2, 3);
			markerButton.Name = ResourceStrings.LookupString(13137); markerButton.Size = new Size(14, 22);
			markerButton.TabIndex = 0; markerButton.Text = ResourceStrings.LookupString(13119);
			markerButton.UseVisualStyleBackColor = false; markerButton.MouseDown += new MouseEventHandler(OnMarkerMouseDown);
			AutoScaleDimensions = new SizeF(96F, 96F); AutoScaleMode = AutoScaleMode.Dpi; AutoSize = true; AutoSizeMode = AutoSizeMode.GrowAndShrink;
			BackColor = Color.Transparent; BackgroundImage = Resources.SliderBackground;
			BackgroundImageLayout = ImageLayout.Stretch; Controls.Add(markerButton);
			Font = new Font(ResourceStrings.LookupString(7775), 6F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			Margin = new Padding(0);
			MaximumSize = new Size(142, 22); MinimumSize = new Size(142, 22);
			Name = ResourceStrings.LookupString(13094); Size = new Size(142, 22);
			MouseMove += new MouseEventHandler(OnSliderMouseMove); MouseDown += new MouseEventHandler(OnSliderMouseDown);
			MouseUp += new MouseEventHandler(OnSliderMouseUp); ResumeLayout(false);
		}
	}
}
