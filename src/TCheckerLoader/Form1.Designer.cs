namespace TCheckerLoader
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLblTTPStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusBlockLbl = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripActStatuslbl = new System.Windows.Forms.ToolStripStatusLabel();
            this.backgroundWorker_Messages = new System.ComponentModel.BackgroundWorker();
            this.lblSwUpdate = new System.Windows.Forms.Label();
            this.grpBxUpdates = new System.Windows.Forms.GroupBox();
            this.textBox_Firmwaredatei = new System.Windows.Forms.TextBox();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_openFile = new System.Windows.Forms.Button();
            this.button_Download = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.openFileDialog_Firmwaredatei = new System.Windows.Forms.OpenFileDialog();
            this.backgroundWorker_upload = new System.ComponentModel.BackgroundWorker();
            this.statusStrip1.SuspendLayout();
            this.grpBxUpdates.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLblTTPStatus,
            this.toolStripStatusBlockLbl,
            this.toolStripActStatuslbl});
            this.statusStrip1.Location = new System.Drawing.Point(0, 195);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(446, 22);
            this.statusStrip1.TabIndex = 0;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLblTTPStatus
            // 
            this.toolStripStatusLblTTPStatus.Name = "toolStripStatusLblTTPStatus";
            this.toolStripStatusLblTTPStatus.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripStatusBlockLbl
            // 
            this.toolStripStatusBlockLbl.Name = "toolStripStatusBlockLbl";
            this.toolStripStatusBlockLbl.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripActStatuslbl
            // 
            this.toolStripActStatuslbl.Name = "toolStripActStatuslbl";
            this.toolStripActStatuslbl.Size = new System.Drawing.Size(0, 17);
            // 
            // backgroundWorker_Messages
            // 
            this.backgroundWorker_Messages.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_Messages_DoWork);
            // 
            // lblSwUpdate
            // 
            this.lblSwUpdate.AutoSize = true;
            this.lblSwUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSwUpdate.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSwUpdate.Location = new System.Drawing.Point(13, 23);
            this.lblSwUpdate.Name = "lblSwUpdate";
            this.lblSwUpdate.Size = new System.Drawing.Size(208, 24);
            this.lblSwUpdate.TabIndex = 2;
            this.lblSwUpdate.Text = "Software Update (*.hex)";
            // 
            // grpBxUpdates
            // 
            this.grpBxUpdates.Controls.Add(this.textBox_Firmwaredatei);
            this.grpBxUpdates.Controls.Add(this.button_Cancel);
            this.grpBxUpdates.Controls.Add(this.button_openFile);
            this.grpBxUpdates.Controls.Add(this.lblSwUpdate);
            this.grpBxUpdates.Controls.Add(this.button_Download);
            this.grpBxUpdates.Location = new System.Drawing.Point(27, 21);
            this.grpBxUpdates.Name = "grpBxUpdates";
            this.grpBxUpdates.Size = new System.Drawing.Size(401, 160);
            this.grpBxUpdates.TabIndex = 11;
            this.grpBxUpdates.TabStop = false;
            this.grpBxUpdates.Text = "Device Updates";
            // 
            // textBox_Firmwaredatei
            // 
            this.textBox_Firmwaredatei.Location = new System.Drawing.Point(17, 55);
            this.textBox_Firmwaredatei.Name = "textBox_Firmwaredatei";
            this.textBox_Firmwaredatei.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.textBox_Firmwaredatei.Size = new System.Drawing.Size(256, 20);
            this.textBox_Firmwaredatei.TabIndex = 16;
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Enabled = false;
            this.button_Cancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_Cancel.Location = new System.Drawing.Point(266, 105);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(112, 25);
            this.button_Cancel.TabIndex = 15;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_openFile
            // 
            this.button_openFile.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_openFile.Location = new System.Drawing.Point(299, 52);
            this.button_openFile.Name = "button_openFile";
            this.button_openFile.Size = new System.Drawing.Size(79, 25);
            this.button_openFile.TabIndex = 14;
            this.button_openFile.Text = "Browse";
            this.button_openFile.UseVisualStyleBackColor = true;
            this.button_openFile.Click += new System.EventHandler(this.button_openFile_Click);
            // 
            // button_Download
            // 
            this.button_Download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_Download.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_Download.Location = new System.Drawing.Point(17, 105);
            this.button_Download.Name = "button_Download";
            this.button_Download.Size = new System.Drawing.Size(112, 25);
            this.button_Download.TabIndex = 13;
            this.button_Download.Text = "Download";
            this.button_Download.UseVisualStyleBackColor = true;
            this.button_Download.Click += new System.EventHandler(this.button_Download_Click);
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.progressBar.Location = new System.Drawing.Point(166, 200);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(262, 17);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 12;
            // 
            // openFileDialog_Firmwaredatei
            // 
            this.openFileDialog_Firmwaredatei.DefaultExt = "ttr";
            this.openFileDialog_Firmwaredatei.Filter = "TTP-Firmware|*.hex";
            // 
            // backgroundWorker_upload
            // 
            this.backgroundWorker_upload.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_upload_DoWork);
            this.backgroundWorker_upload.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_upload_ProgressChanged);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(446, 217);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.grpBxUpdates);
            this.Controls.Add(this.statusStrip1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = " ";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.grpBxUpdates.ResumeLayout(false);
            this.grpBxUpdates.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLblTTPStatus;
        private System.ComponentModel.BackgroundWorker backgroundWorker_Messages;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusBlockLbl;
        private System.Windows.Forms.Label lblSwUpdate;
        private System.Windows.Forms.ToolStripStatusLabel toolStripActStatuslbl;
        private System.Windows.Forms.GroupBox grpBxUpdates;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_openFile;
        private System.Windows.Forms.Button button_Download;
        private System.Windows.Forms.TextBox textBox_Firmwaredatei;
        private System.Windows.Forms.OpenFileDialog openFileDialog_Firmwaredatei;
        private System.ComponentModel.BackgroundWorker backgroundWorker_upload;
    }
}
