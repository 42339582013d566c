/*
 * Draws a Windows Forms progress bar and keeps its range, value and colours in private fields.
 * Every property setter and value-changing method calls Invalidate, so OnPaint redraws the whole
 * control on the next paint. OnPaint draws in layers: first the rounded background, then the
 * gradient bar, the dashes, the centred overlay text and finally the border. The order matters
 * because each layer paints over the ones before it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GalriLix
{
    /// <summary>
    /// ParentControlDesigner lets the Windows Forms designer treat the control as a container, so
    /// child controls can be dropped onto it at design time.
    /// </summary>
    [Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(System.ComponentModel.Design.IDesigner)), Description("Dans Progress Bar"), ToolboxBitmap(typeof(DProgressBar))]
    public class DProgressBar : UserControl
    {
        /// <summary>
        /// Stays null until set, and DrawOverlayText draws nothing for null or empty text.
        /// </summary>
        private string m_OverlayText;
        private int m_Value;
        private int m_Minimum;
        private int m_Maximum = 100;
        private int m_Step = 10;
        private System.ComponentModel.IContainer components;
        private DBarFillStyle m_FillStyle = DBarFillStyle.Dashed;
        private Color m_BarColor = Color.Green;
        private Color m_BarBackgroundColor = Color.Transparent;
        private Color m_BorderColor = Color.Black;
        private Color m_TextColorBarLeft = Color.Black;
        private Color m_TextColorBarRight = Color.Black;
        /// <summary>
        /// Seven blend factors paired by index with BlendPositions. Each factor is the share of
        /// BarColor at that position, with White making up the rest. For example, at position 0.4
        /// the colour is 80% BarColor, and the middle band from 0.5 to 0.6 is pure BarColor.
        /// </summary>
        private static readonly float[] BlendFactors = new float[] { 0.1F, 0.25F, 0.8F, 1F, 1F, 0.75F, 0.1F };
        private static readonly float[] BlendPositions = new float[] { 0.0F, 0.2F, 0.4F, 0.5F, 0.6F, 0.8F, 1.0F };

        /// <summary>
        /// ResizeRedraw forces a repaint on every resize, which is needed because the bar width is
        /// computed from Width. Double buffering stops the layered drawing in OnPaint from
        /// flickering.
        /// </summary>
        public DProgressBar()
        {
            this.InitializeComponent();
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw |
        ControlStyles.DoubleBuffer, true);
        }

        [Description("Color of the progress bar"), Category("Appearance")]
        public Color BarColor
        {
            get
            {
                return this.m_BarColor;
            }
            set
            {
                // This setter, like every other one here, calls Invalidate so the change shows on
                // the next paint.
                this.m_BarColor = value;
                this.Invalidate();
            }
        }

        [Description("Color of the progress bar background"), Category("Appearance")]
        public Color BarBackgroundColor
        {
            get
            {
                return this.m_BarBackgroundColor;
            }
            set
            {
                this.m_BarBackgroundColor = value;
                this.Invalidate();
            }
        }

        [Description("Color of the border"), Category("Appearance")]
        public Color BorderColor
        {
            get
            {
                return this.m_BorderColor;
            }
            set
            {
                this.m_BorderColor = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Chosen by DrawOverlayText whenever the bar has not passed 47% of the control width.
        /// </summary>
        [Description("Color of the text up to 50% (background color = bar background color)"), Category("Appearance")]
        public Color TextColorBarLeft
        {
            get
            {
                return this.m_TextColorBarLeft;
            }
            set
            {
                this.m_TextColorBarLeft = value;
                this.Invalidate();
            }
        }

        [Description("Color of the text above 50% (background color = bar color)"), Category("Appearance")]
        public Color TextColorBarRight
        {
            get
            {
                return this.m_TextColorBarRight;
            }
            set
            {
                this.m_TextColorBarRight = value;
                this.Invalidate();
            }
        }

        [Description("Progress bar fill style"), Category("Appearance")]
        public DBarFillStyle FillStyle
        {
            get
            {
                return this.m_FillStyle;
            }
            set
            {
                this.m_FillStyle = value;
                this.Invalidate();
            }
        }

        [Description("Text that overlays the progress bar"), Category("Appearance")]
        public string OverlayText
        {
            get
            {
                return this.m_OverlayText;
            }
            set
            {
                this.m_OverlayText = value;
                this.Invalidate();
            }
        }

        [RefreshProperties(RefreshProperties.All), Description("The lower bound of the Value property"), Category("Behavior")]
        public int Minimum
        {
            get
            {
                return this.m_Minimum;
            }
            set
            {
                // Negative minimums are raised to 0. Maximum and Value are then pushed up to keep
                // Minimum <= Value <= Maximum. For example, with Max 100 and Value 50, setting 150
                // makes all three 150, and the empty range then paints no bar.
                this.m_Minimum = Math.Max(0, value);
                if (this.m_Minimum > this.m_Maximum)
                {
                    this.m_Maximum = this.m_Minimum;
                }
                if (this.m_Minimum > this.m_Value)
                {
                    this.m_Value = this.m_Minimum;
                }
                this.Invalidate();
            }
        }

        [RefreshProperties(RefreshProperties.All), Description("The uppper bound of the Value property"), Category("Behavior")]
        public int Maximum
        {
            get
            {
                return this.m_Maximum;
            }
            set
            {
                // Clamped to at least 1. Value and then Minimum are pulled down so they stay
                // within the new upper bound.
                this.m_Maximum = Math.Max(1, value);
                if (this.m_Maximum < this.m_Value)
                {
                    this.m_Value = this.m_Maximum;
                }
                if (this.m_Maximum < this.m_Minimum)
                {
                    this.m_Minimum = this.m_Maximum;
                }
                this.Invalidate();
            }
        }

        [Description("The amount to bump the current value of the control when the Step() method is called"), Category("Behavior")]
        public int Step
        {
            get
            {
                return this.m_Step;
            }
            set
            {
                // Not range-checked. A negative Step makes Advance move the value downward, still
                // clamped by SetInternalValue.
                this.m_Step = value;
                this.Invalidate();
            }
        }

        [RefreshProperties(RefreshProperties.All), Description("The current bar extent in the range Minimum to Maximum"), Category("Behavior")]
        public int Value
        {
            get
            {
                return this.m_Value;
            }
            set
            {
                // Out-of-range values throw here. The internal Advance, Increase and Decrease
                // methods clamp instead.
                if (value < this.m_Minimum)
                {
                    throw new ArgumentException("'" + value.ToString() + "' is not a valid value because it is lower than the minimum of " + this.m_Minimum.ToString());
                }
                if (value > this.m_Maximum)
                {
                    throw new ArgumentException("'" + value.ToString() + "' is not a valid value because it is greater than the maximum of " + this.m_Maximum.ToString());
                }
                this.m_Value = value;
                this.Invalidate();
            }
        }

        internal void Advance()
        {
            this.SetInternalValue(this.m_Value + this.m_Step);
        }

        /// <summary>
        /// Clamps to the range rather than throwing. For example, with Max 100 and Value 95, adding
        /// a Step of 10 gives 105, which is stored as 100.
        /// </summary>
        private void SetInternalValue(int newValue)
        {
            if (newValue > this.m_Maximum)
            {
                this.m_Value = this.m_Maximum;
            }
            else if (newValue < this.m_Minimum)
            {
                this.m_Value = this.m_Minimum;
            }
            else
            {
                this.m_Value = newValue;
            }
            this.Invalidate();
        }

        internal void Increase(int stepValue)
        {
            this.SetInternalValue(this.m_Value + stepValue);
        }

        /// <summary>
        /// A negative argument moves the value up, again clamped to the range.
        /// </summary>
        internal void Decrease(int decrementValue)
        {
            this.SetInternalValue(this.m_Value - decrementValue);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
                SolidBrush backBrush = new SolidBrush(this.m_BarBackgroundColor);
                GraphicsPath backgroundPath = new GraphicsPath();
                // The background outline is inset by 1 pixel and cuts each corner diagonally
                // across 2 pixels. Filling it with BarBackgroundColor gives a rounded rectangle,
                // which is invisible by default because that colour is Transparent.
                int top = 1;
                int left = 1;
                int backWidth = this.Width - 1;
                int backHeight = this.Height - 1;
                Point[] backPoints = new Point[] { new Point(left + 2, top), new Point(backWidth - 2, top), new Point(backWidth - 1, top + 1), new Point(backWidth, top + 2), new Point(backWidth, backHeight - 3), new Point(backWidth - 1, backHeight - 2), new Point(backWidth - 2, backHeight - 1), new Point(left + 2, backHeight), new Point(left + 1, backHeight - 2), new Point(left, backHeight - 3), new Point(left, top + 2), new Point(left + 1, top + 1) };
                backgroundPath.AddLines(backPoints);
                Region regionBack = new Region(backgroundPath);
                g.FillRegion(backBrush, regionBack);
                backBrush.Dispose();
                regionBack.Dispose();
                backgroundPath.Dispose();
                // Bar width is Width * (Value - Minimum) / (Maximum - Minimum). With Width 400,
                // Min 0, Max 100, Value 25 this gives 100 pixels.
                // Integer math, so the multiply happens first to keep precision; the Maximum ==
                // Minimum test guards the division by zero.
                int barWidth = (this.m_Maximum != this.m_Minimum) ? (this.Width * (this.m_Value - this.m_Minimum)) / (this.m_Maximum - this.m_Minimum) : 0;
                // With no visible bar, only the text and border are drawn. Minimum is never below
                // 0, so Value 0 means Value equals Minimum and the width is already 0. In this
                // branch the text therefore always gets TextColorBarLeft.
                if ((barWidth == 0) || (this.m_Maximum == this.m_Minimum) || (this.m_Value == 0))
                {
                    // The threshold is 47 percent of the width: the text switches to
                    // TextColorBarRight once the bar passes that point, which is near the centre
                    // where the text sits.
                    DrawOverlayText(new Rectangle(1, 1, this.Width - 2, this.Height - 2), g, barWidth > ((this.Width * 47) / 100));
                    DrawBorder(g);
            return;
                }
                if (this.m_FillStyle == DBarFillStyle.Dashed)
                {
                        // The dashed style rounds the width up to the next multiple of 8 so the
                        // bar ends on a dash boundary. For example, 100 gives a remainder of 4 and
                        // becomes 104.
                        if ((barWidth % 8) != 0)
                        {
                        int remainder = barWidth % 8;
                        barWidth += 8 - remainder;
                        }
                }
                if (barWidth > 0)
                {
                    // Keeps any nonzero progress at least 5 pixels wide. The dashed style is
                    // already at least 8 after rounding, so this only affects other fill styles.
                    barWidth = Math.Max(barWidth, 5);
                    }
                    // Starts at (1,1) and is Height-2 tall, so the bar sits inside the 1-pixel
                    // border.
                    Rectangle barRectangle = new Rectangle(1, 1, barWidth, this.Height - 2);
                    this.FillBar(g, barRectangle);
                    // Drawn after the fill so the separators lie on top of the gradient.
                    this.DrawDashes(g, barWidth);
                    DrawOverlayText(new Rectangle(1, 1, this.Width - 2, this.Height - 2), g, barWidth > ((this.Width * 47) / 100));
                    // Drawn last so the outline covers the bar edges.
                    DrawBorder(g);
        }

        /// <summary>
        /// Draws 2-pixel vertical lines in the background colour every 8 pixels, offset by 3,
        /// across the full height. The loop bound is inclusive. For a width of 104, maxDashes is 13
        /// and lines are drawn at x = 3, 11, and so on up to 107.
        /// </summary>
        private void DrawDashes(Graphics g, int barWidth)
        {
            if (this.m_FillStyle == DBarFillStyle.Dashed)
            {
                int dashSize = 8;
                int maxDashes = barWidth / dashSize;
                int i = 0;
                Pen dashPen = new Pen(this.m_BarBackgroundColor, 2f);
                while (i <= maxDashes)
                {
                    g.DrawLine(dashPen, (dashSize * i) + 3, 0, (dashSize * i) + 3, this.Height);
                    i++;
                }
                dashPen.Dispose();
            }
        }

        private void FillBar(Graphics g, Rectangle barRectangle)
        {
    // The 90-degree angle runs the gradient vertically, from White at the top edge of the
    // rectangle to BarColor at the bottom, reshaped by the blend arrays.
    LinearGradientBrush brush = new LinearGradientBrush(barRectangle, Color.White, this.m_BarColor, 90f);

                Blend blend = new Blend();
                blend.Factors = BlendFactors;
                blend.Positions = BlendPositions;
                brush.Blend = blend;
                g.FillRectangle(brush, barRectangle);
            brush.Dispose();
        }

        /// <summary>
        /// The text is centred in the given rectangle using its measured size. For example, a
        /// rectangle 398 wide starting at x 1 with text 100 wide puts the text at x = 1 + (398 -
        /// 100) / 2 = 150.
        /// </summary>
        protected void DrawOverlayText(Rectangle barRectangle, Graphics graphics, bool beyondCenter)
        {
            if (!string.IsNullOrEmpty(this.m_OverlayText))
            {
                SizeF size = graphics.MeasureString(this.m_OverlayText, this.Font);
                PointF point = new PointF(
                    barRectangle.Left + ((float)(((float)(barRectangle.Width - size.Width)) / ((float)2))),
                    barRectangle.Top + ((float)(((float)(barRectangle.Height - size.Height)) / ((float)2)))
                );
                SolidBrush brush = new SolidBrush(beyondCenter ? this.m_TextColorBarRight : this.m_TextColorBarLeft);
                graphics.DrawString(this.m_OverlayText, this.Font, brush, point);
                brush.Dispose();
            }
        }

        protected void DrawBorder(Graphics graphics)
        {
        int width = this.ClientRectangle.Width;
        int height = this.ClientRectangle.Height;
            // There are 13 points, with the last one repeating the first to close the outline. The
            // corners are clipped to match the background shape.
            Point[] pts = new Point[] { new Point(1, 2), new Point(2, 1), new Point(3, 0), new Point(width - 4, 0), new Point(width - 3, 1), new Point(width - 2, 2), new Point(width - 2, height - 3), new Point(width - 3, height - 2), new Point(width - 4, height - 1), new Point(3, height - 1), new Point(2, height - 2), new Point(1, height - 3), new Point(1, 2) };
            // A tension of 0 makes DrawCurve join the points with straight segments, so the
            // outline keeps its sharp cut corners.
            graphics.DrawCurve(Pens.Gray, pts, 0f);
            // A light gray line along the top edge and the vertical line below it along the left
            // edge form an inner highlight just inside the gray outline.
            Point[] innerPts = new Point[] { new Point(2, 2), new Point(3, 1), new Point(4, 1), new Point(width - 5, 1), new Point(width - 4, 1), new Point(width - 3, 2) };
            graphics.DrawCurve(Pens.LightGray, innerPts, 0f);
            graphics.DrawLine(Pens.LightGray, 2, 2, 2, height - 3);
        }

        protected override void Dispose(bool disposing)
        {
            // This is the usual pattern: the container's components are released only on an
            // explicit dispose, and the base class is always disposed.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets a 400 by 24 default size, a transparent back colour and DPI scaling based on 96
        /// DPI. The layout is suspended while these are applied.
        /// </summary>
        private void InitializeComponent()
        {
            base.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.Transparent;
            this.Name = "DProgressBar";
            this.Size = new Size(400, 24);
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            base.ResumeLayout(false);
        }
    }
}
