namespace PritaVan
{
    partial class ProgressPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressPanel));
            this.m_ImageListProgressStates = new System.Windows.Forms.ImageList(this.components);
            this.m_LabelFormulateState = new System.Windows.Forms.Label();
            this.m_LabelCurrentProcess = new System.Windows.Forms.Label();
            this.m_RadioBlink = new System.Windows.Forms.RadioButton();
            this.m_TimerBlink = new System.Windows.Forms.Timer(this.components);
            this.cancelButton = new System.Windows.Forms.Button();
            this.m_ProgressBarFormulateProgress = new GalriLix.DProgressBar();
            this.SuspendLayout();
            // 
            // m_ImageListProgressStates
            // 
            this.m_ImageListProgressStates.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_ImageListProgressStates.ImageStream")));
            this.m_ImageListProgressStates.TransparentColor = System.Drawing.Color.Fuchsia;
            this.m_ImageListProgressStates.Images.SetKeyName(0, "On_Close.bmp");
            this.m_ImageListProgressStates.Images.SetKeyName(1, "");
            this.m_ImageListProgressStates.Images.SetKeyName(2, "");
            this.m_ImageListProgressStates.Images.SetKeyName(3, "");
            this.m_ImageListProgressStates.Images.SetKeyName(4, "");
            // 
            // m_LabelFormulateState
            // 
            this.m_LabelFormulateState.AutoSize = true;
            this.m_LabelFormulateState.Location = new System.Drawing.Point(33, 36);
            this.m_LabelFormulateState.Name = "m_LabelFormulateState";
            this.m_LabelFormulateState.Size = new System.Drawing.Size(74, 14);
            this.m_LabelFormulateState.TabIndex = 2;
            this.m_LabelFormulateState.Text = "Formulating...";
            this.m_LabelFormulateState.MouseEnter += new System.EventHandler(this.OnLabelMouseEnter);
            this.m_LabelFormulateState.MouseLeave += new System.EventHandler(this.OnLabelMouseLeave);
            // 
            // m_LabelCurrentProcess
            // 
            this.m_LabelCurrentProcess.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_LabelCurrentProcess.BackColor = System.Drawing.Color.AliceBlue;
            this.m_LabelCurrentProcess.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_LabelCurrentProcess.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_LabelCurrentProcess.ForeColor = System.Drawing.Color.Black;
            this.m_LabelCurrentProcess.Location = new System.Drawing.Point(0, 0);
            this.m_LabelCurrentProcess.Name = "m_LabelCurrentProcess";
            this.m_LabelCurrentProcess.Padding = new System.Windows.Forms.Padding(4, 3, 0, 4);
            this.m_LabelCurrentProcess.Size = new System.Drawing.Size(518, 28);
            this.m_LabelCurrentProcess.TabIndex = 0;
            this.m_LabelCurrentProcess.Text = "Tree";
            this.m_LabelCurrentProcess.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_LabelCurrentProcess.MouseEnter += new System.EventHandler(this.OnLabelMouseEnter);
            this.m_LabelCurrentProcess.MouseLeave += new System.EventHandler(this.OnLabelMouseLeave);
            // 
            // m_RadioBlink
            // 
            this.m_RadioBlink.AutoSize = true;
            this.m_RadioBlink.Location = new System.Drawing.Point(13, 36);
            this.m_RadioBlink.Name = ResourceStrings.LookupString(9374);
            this.m_RadioBlink.Size = new System.Drawing.Size(14, 13);
            this.m_RadioBlink.TabIndex = 1;
            this.m_RadioBlink.UseVisualStyleBackColor = true;
            this.m_RadioBlink.MouseEnter += new System.EventHandler(this.OnLabelMouseEnter);
            this.m_RadioBlink.MouseLeave += new System.EventHandler(this.OnLabelMouseLeave);
            // 
            // m_TimerBlink
            // 
            this.m_TimerBlink.Tick += new System.EventHandler(this.OnBlinkTimerTick);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.AutoSize = true;
            this.cancelButton.BackColor = System.Drawing.SystemColors.ControlLight;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.ImageKey = "On_Close.bmp";
            this.cancelButton.ImageList = this.m_ImageListProgressStates;
            this.cancelButton.Location = new System.Drawing.Point(428, 92);
            this.cancelButton.Name = "m_ButtonCancel";
            this.cancelButton.Size = new System.Drawing.Size(75, 30);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.cancelButton.UseVisualStyleBackColor = false;
            // 
            // m_ProgressBarFormulateProgress
            // 
            this.m_ProgressBarFormulateProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ProgressBarFormulateProgress.BackColor = System.Drawing.Color.Transparent;
            this.m_ProgressBarFormulateProgress.BarBackgroundColor = System.Drawing.Color.LightGreen;
            this.m_ProgressBarFormulateProgress.BarColor = System.Drawing.Color.Green;
            this.m_ProgressBarFormulateProgress.BorderColor = System.Drawing.Color.Black;
            this.m_ProgressBarFormulateProgress.FillStyle = GalriLix.DBarFillStyle.Solid;
            this.m_ProgressBarFormulateProgress.Location = new System.Drawing.Point(12, 55);
            this.m_ProgressBarFormulateProgress.Maximum = 1000;
            this.m_ProgressBarFormulateProgress.Minimum = 0;
            this.m_ProgressBarFormulateProgress.Name = "m_ProgressBarFormulateProgress";
            this.m_ProgressBarFormulateProgress.OverlayText = null;
            this.m_ProgressBarFormulateProgress.Size = new System.Drawing.Size(493, 28);
            this.m_ProgressBarFormulateProgress.Step = 1;
            this.m_ProgressBarFormulateProgress.TabIndex = 3;
            this.m_ProgressBarFormulateProgress.TextColorBarLeft = System.Drawing.Color.Black;
            this.m_ProgressBarFormulateProgress.TextColorBarRight = System.Drawing.Color.LemonChiffon;
            this.m_ProgressBarFormulateProgress.Value = 0;
            this.m_ProgressBarFormulateProgress.MouseEnter += new System.EventHandler(this.OnLabelMouseEnter);
            this.m_ProgressBarFormulateProgress.MouseLeave += new System.EventHandler(this.OnLabelMouseLeave);
            // 
            // ProgressPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.m_RadioBlink);
            this.Controls.Add(this.m_LabelCurrentProcess);
            this.Controls.Add(this.m_LabelFormulateState);
            this.Controls.Add(this.m_ProgressBarFormulateProgress);
            this.Controls.Add(this.cancelButton);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaximumSize = new System.Drawing.Size(680, 131);
            this.MinimumSize = new System.Drawing.Size(400, 131);
            this.Name = "DAlbumFormulator";
            this.Size = new System.Drawing.Size(517, 129);
            this.Load += new System.EventHandler(this.OnPanelLoad);
            this.MouseEnter += new System.EventHandler(this.OnLabelMouseEnter);
            this.MouseLeave += new System.EventHandler(this.OnLabelMouseLeave);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ImageList m_ImageListProgressStates;
        private System.Windows.Forms.Label m_LabelCurrentProcess;
        internal System.Windows.Forms.Button cancelButton;
        private GalriLix.DProgressBar m_ProgressBarFormulateProgress;
        private System.Windows.Forms.Label m_LabelFormulateState;
        private System.Windows.Forms.RadioButton m_RadioBlink;
        private System.Windows.Forms.Timer m_TimerBlink;
    }
}
