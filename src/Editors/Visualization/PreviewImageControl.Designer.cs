namespace ELDENIA.Arena.UI.Editors.Visualization
{
    partial class PreviewImageControl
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
            this.panelL = new System.Windows.Forms.Panel();
            this.navLeft = new ELDENIA.Arena.UI.Editors.Visualization.PreviewNavigationControl();
            this.panelR = new System.Windows.Forms.Panel();
            this.navRight = new ELDENIA.Arena.UI.Editors.Visualization.PreviewNavigationControl();
            this.panelM = new System.Windows.Forms.Panel();
            this.pbPreview = new System.Windows.Forms.PictureBox();
            this.panelMB = new System.Windows.Forms.Panel();
            this.panelMBL = new System.Windows.Forms.Panel();
            this.panelMBLR = new System.Windows.Forms.Panel();
            this.cbState1L = new System.Windows.Forms.ComboBox();
            this.cbState2L = new System.Windows.Forms.ComboBox();
            this.txtFile = new System.Windows.Forms.TextBox();
            this.labName = new System.Windows.Forms.Label();
            this.labFile = new System.Windows.Forms.Label();
            this.buttonDropAll = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.trackBar1 = new ComCtrlsNet.TrackbarEx();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.splitterL = new System.Windows.Forms.Splitter();
            this.splitterR = new System.Windows.Forms.Splitter();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panelL.SuspendLayout();
            this.panelR.SuspendLayout();
            this.panelM.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPreview)).BeginInit();
            this.panelMB.SuspendLayout();
            this.panelMBL.SuspendLayout();
            this.panelMBLR.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelL
            // 
            this.panelL.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.panelL.Controls.Add(this.navLeft);
            this.panelL.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelL.Location = new System.Drawing.Point(0, 0);
            this.panelL.MinimumSize = new System.Drawing.Size(100, 0);
            this.panelL.Name = "panelL";
            this.panelL.Size = new System.Drawing.Size(100, 392);
            this.panelL.TabIndex = 0;
            // 
            // navLeft
            // 
            this.navLeft.BackColor = System.Drawing.Color.LightGray;
            this.navLeft.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.navLeft.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.navLeft.DefaultNavigationImage = null;
            this.navLeft.Direction = ELDENIA.Arena.UI.Editors.Visualization.PNC_NavivationDirection.Left;
            this.navLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.navLeft.EnabledNavigation = true;
            this.navLeft.Location = new System.Drawing.Point(0, 0);
            this.navLeft.MinimumSize = new System.Drawing.Size(100, 250);
            this.navLeft.Name = "navLeft";
            this.navLeft.NavigationImage = null;
            this.navLeft.NavigationTitle = "";
            this.navLeft.Size = new System.Drawing.Size(100, 392);
            this.navLeft.TabIndex = 0;
            this.navLeft.Navigate += new System.EventHandler(this.navLeft_Navigate);
            // 
            // panelR
            // 
            this.panelR.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.panelR.Controls.Add(this.navRight);
            this.panelR.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelR.Location = new System.Drawing.Point(665, 0);
            this.panelR.MinimumSize = new System.Drawing.Size(100, 0);
            this.panelR.Name = "panelR";
            this.panelR.Size = new System.Drawing.Size(100, 392);
            this.panelR.TabIndex = 1;
            // 
            // navRight
            // 
            this.navRight.BackColor = System.Drawing.Color.LightGray;
            this.navRight.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.navRight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.navRight.DefaultNavigationImage = null;
            this.navRight.Direction = ELDENIA.Arena.UI.Editors.Visualization.PNC_NavivationDirection.Right;
            this.navRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.navRight.EnabledNavigation = true;
            this.navRight.Location = new System.Drawing.Point(0, 0);
            this.navRight.MinimumSize = new System.Drawing.Size(100, 250);
            this.navRight.Name = "navRight";
            this.navRight.NavigationImage = null;
            this.navRight.NavigationTitle = "";
            this.navRight.Size = new System.Drawing.Size(100, 392);
            this.navRight.TabIndex = 0;
            this.navRight.Navigate += new System.EventHandler(this.navRight_Navigate);
            // 
            // panelM
            // 
            this.panelM.BackColor = System.Drawing.Color.DarkGray;
            this.panelM.Controls.Add(this.pbPreview);
            this.panelM.Controls.Add(this.panelMB);
            this.panelM.Controls.Add(this.panel1);
            this.panelM.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelM.Location = new System.Drawing.Point(100, 0);
            this.panelM.Margin = new System.Windows.Forms.Padding(0);
            this.panelM.MinimumSize = new System.Drawing.Size(380, 0);
            this.panelM.Name = "panelM";
            this.panelM.Padding = new System.Windows.Forms.Padding(10);
            this.panelM.Size = new System.Drawing.Size(565, 392);
            this.panelM.TabIndex = 2;
            // 
            // pbPreview
            // 
            this.pbPreview.BackColor = System.Drawing.Color.DimGray;
            this.pbPreview.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pbPreview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pbPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbPreview.Location = new System.Drawing.Point(10, 10);
            this.pbPreview.Margin = new System.Windows.Forms.Padding(5);
            this.pbPreview.Name = "pbPreview";
            this.pbPreview.Size = new System.Drawing.Size(545, 276);
            this.pbPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbPreview.TabIndex = 0;
            this.pbPreview.TabStop = false;
            this.pbPreview.Click += new System.EventHandler(this.pbPreview_Click);
            this.pbPreview.DragDrop += new System.Windows.Forms.DragEventHandler(this.pbPreview_DragDrop);
            this.pbPreview.DragOver += new System.Windows.Forms.DragEventHandler(this.pbPreview_DragOver);
            // 
            // panelMB
            // 
            this.panelMB.BackColor = System.Drawing.Color.Transparent;
            this.panelMB.Controls.Add(this.panelMBL);
            this.panelMB.Controls.Add(this.buttonDropAll);
            this.panelMB.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelMB.Location = new System.Drawing.Point(10, 286);
            this.panelMB.Name = "panelMB";
            this.panelMB.Padding = new System.Windows.Forms.Padding(5);
            this.panelMB.Size = new System.Drawing.Size(545, 63);
            this.panelMB.TabIndex = 1;
            // 
            // panelMBL
            // 
            this.panelMBL.Controls.Add(this.panelMBLR);
            this.panelMBL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMBL.Location = new System.Drawing.Point(86, 5);
            this.panelMBL.Name = "panelMBL";
            this.panelMBL.Size = new System.Drawing.Size(454, 53);
            this.panelMBL.TabIndex = 7;
            // 
            // panelMBLR
            // 
            this.panelMBLR.Controls.Add(this.cbState1L);
            this.panelMBLR.Controls.Add(this.cbState2L);
            this.panelMBLR.Controls.Add(this.txtFile);
            this.panelMBLR.Controls.Add(this.labName);
            this.panelMBLR.Controls.Add(this.labFile);
            this.panelMBLR.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMBLR.Location = new System.Drawing.Point(0, 0);
            this.panelMBLR.Name = "panelMBLR";
            this.panelMBLR.Size = new System.Drawing.Size(454, 53);
            this.panelMBLR.TabIndex = 0;
            // 
            // cbState1L
            // 
            this.cbState1L.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cbState1L.BackColor = System.Drawing.Color.Gainsboro;
            this.cbState1L.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbState1L.FormattingEnabled = true;
            this.cbState1L.Location = new System.Drawing.Point(154, 3);
            this.cbState1L.Name = "cbState1L";
            this.cbState1L.Size = new System.Drawing.Size(206, 21);
            this.cbState1L.TabIndex = 5;
            this.cbState1L.SelectedIndexChanged += new System.EventHandler(this.cbState1L_SelectedIndexChanged);
            // 
            // cbState2L
            // 
            this.cbState2L.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cbState2L.BackColor = System.Drawing.Color.Gainsboro;
            this.cbState2L.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbState2L.FormattingEnabled = true;
            this.cbState2L.Location = new System.Drawing.Point(271, 3);
            this.cbState2L.Name = "cbState2L";
            this.cbState2L.Size = new System.Drawing.Size(89, 21);
            this.cbState2L.TabIndex = 4;
            this.cbState2L.Visible = false;
            this.cbState2L.SelectedIndexChanged += new System.EventHandler(this.cbState2L_SelectedIndexChanged);
            // 
            // txtFile
            // 
            this.txtFile.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.txtFile.BackColor = System.Drawing.Color.Gainsboro;
            this.txtFile.Location = new System.Drawing.Point(154, 28);
            this.txtFile.Name = "txtFile";
            this.txtFile.Size = new System.Drawing.Size(206, 20);
            this.txtFile.TabIndex = 3;
            // 
            // labName
            // 
            this.labName.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.labName.Location = new System.Drawing.Point(74, 3);
            this.labName.Name = "labName";
            this.labName.Size = new System.Drawing.Size(74, 19);
            this.labName.TabIndex = 0;
            this.labName.Text = "State:";
            this.labName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labFile
            // 
            this.labFile.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.labFile.AutoSize = true;
            this.labFile.Location = new System.Drawing.Point(92, 31);
            this.labFile.Name = "labFile";
            this.labFile.Size = new System.Drawing.Size(56, 13);
            this.labFile.TabIndex = 1;
            this.labFile.Text = "3D Image:";
            // 
            // buttonDropAll
            // 
            this.buttonDropAll.AllowDrop = true;
            this.buttonDropAll.BackColor = System.Drawing.Color.AliceBlue;
            this.buttonDropAll.Dock = System.Windows.Forms.DockStyle.Left;
            this.buttonDropAll.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonDropAll.FlatAppearance.BorderSize = 2;
            this.buttonDropAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonDropAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonDropAll.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.buttonDropAll.Location = new System.Drawing.Point(5, 5);
            this.buttonDropAll.Name = "buttonDropAll";
            this.buttonDropAll.Size = new System.Drawing.Size(81, 53);
            this.buttonDropAll.TabIndex = 6;
            this.buttonDropAll.Text = "Drop here to assign to all images";
            this.toolTip1.SetToolTip(this.buttonDropAll, "Drop here to assign the same image to all states at once");
            this.buttonDropAll.UseVisualStyleBackColor = false;
            this.buttonDropAll.DragDrop += new System.Windows.Forms.DragEventHandler(this.buttonDropAll_DragDrop);
            this.buttonDropAll.DragOver += new System.Windows.Forms.DragEventHandler(this.buttonDropAll_DragOver);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.trackBar1);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(10, 349);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(545, 33);
            this.panel1.TabIndex = 2;
            // 
            // trackBar1
            // 
            this.trackBar1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trackBar1.LargeChange = 2;
            this.trackBar1.Location = new System.Drawing.Point(37, 0);
            this.trackBar1.Maximum = 100;
            this.trackBar1.Minimum = 0;
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.trackBar1.RangeBarColor = System.Drawing.Color.RoyalBlue;
            this.trackBar1.Selection = ComCtrlsNet.TrackbarSelection.None;
            this.trackBar1.ShowValueTooltip = true;
            this.trackBar1.Size = new System.Drawing.Size(471, 33);
            this.trackBar1.SmallChange = 1;
            this.trackBar1.Style = ComCtrlsNet.TrackbarStyle.RangeBar;
            this.trackBar1.TabIndex = 0;
            this.trackBar1.TickColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.trackBar1.TickFrequency = 1;
            this.trackBar1.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBar1.TrackLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.trackBar1.TrackLineWidth = 4;
            this.trackBar1.Value1 = 10;
            this.trackBar1.Value2 = 20;
            this.trackBar1.SelectionChanged += new System.EventHandler(this.trackBar1_SelectionChanged);
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Right;
            this.label2.Location = new System.Drawing.Point(508, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(37, 33);
            this.label2.TabIndex = 2;
            this.label2.Text = "12345";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 33);
            this.label1.TabIndex = 1;
            this.label1.Text = "0";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // splitterL
            // 
            this.splitterL.BackColor = System.Drawing.Color.DimGray;
            this.splitterL.Location = new System.Drawing.Point(100, 0);
            this.splitterL.Name = "splitterL";
            this.splitterL.Size = new System.Drawing.Size(5, 392);
            this.splitterL.TabIndex = 3;
            this.splitterL.TabStop = false;
            this.splitterL.SplitterMoving += new System.Windows.Forms.SplitterEventHandler(this.splitterL_SplitterMoving);
            this.splitterL.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitterL_SplitterMoved);
            // 
            // splitterR
            // 
            this.splitterR.BackColor = System.Drawing.Color.DimGray;
            this.splitterR.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitterR.Location = new System.Drawing.Point(660, 0);
            this.splitterR.Name = "splitterR";
            this.splitterR.Size = new System.Drawing.Size(5, 392);
            this.splitterR.TabIndex = 4;
            this.splitterR.TabStop = false;
            this.splitterR.SplitterMoving += new System.Windows.Forms.SplitterEventHandler(this.splitterR_SplitterMoving);
            this.splitterR.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitterR_SplitterMoved);
            // 
            // PreviewImageControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.Controls.Add(this.splitterL);
            this.Controls.Add(this.splitterR);
            this.Controls.Add(this.panelM);
            this.Controls.Add(this.panelL);
            this.Controls.Add(this.panelR);
            this.MinimumSize = new System.Drawing.Size(0, 250);
            this.Name = "PreviewImageControl";
            this.Size = new System.Drawing.Size(765, 392);
            this.Resize += new System.EventHandler(this.PreviewImageControl_Resize);
            this.panelL.ResumeLayout(false);
            this.panelR.ResumeLayout(false);
            this.panelM.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbPreview)).EndInit();
            this.panelMB.ResumeLayout(false);
            this.panelMBL.ResumeLayout(false);
            this.panelMBLR.ResumeLayout(false);
            this.panelMBLR.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelL;
        private System.Windows.Forms.Panel panelR;
        private System.Windows.Forms.Panel panelM;
        private System.Windows.Forms.PictureBox pbPreview;
        private System.Windows.Forms.Panel panelMB;
        private System.Windows.Forms.Label labName;
        private System.Windows.Forms.TextBox txtFile;
        private System.Windows.Forms.Label labFile;
        private PreviewNavigationControl navLeft;
        private PreviewNavigationControl navRight;
        private System.Windows.Forms.Splitter splitterL;
        private System.Windows.Forms.Splitter splitterR;
        private System.Windows.Forms.ComboBox cbState2L;
        private System.Windows.Forms.ComboBox cbState1L;
        private System.Windows.Forms.Panel panelMBL;
        private System.Windows.Forms.Button buttonDropAll;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private ComCtrlsNet.TrackbarEx trackBar1;
        private System.Windows.Forms.Panel panelMBLR;
    }
}
