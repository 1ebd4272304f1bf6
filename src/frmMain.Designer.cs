namespace BravaNia
{
    partial class frmMain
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
            this.components = new System.ComponentModel.Container();
            this.lblSerial = new System.Windows.Forms.Label();
            this.txtSerial = new System.Windows.Forms.TextBox();
            this.lblVID = new System.Windows.Forms.Label();
            this.numVID = new System.Windows.Forms.NumericUpDown();
            this.lblPID = new System.Windows.Forms.Label();
            this.numPID = new System.Windows.Forms.NumericUpDown();
            this.chkFileUpdate = new System.Windows.Forms.CheckBox();
            this.btnCheckFirmware = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnUpdateApplication = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.tmrStatus = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numVID)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPID)).BeginInit();
            this.SuspendLayout();
            // 
            // lblSerial
            // 
            this.lblSerial.AutoSize = true;
            this.lblSerial.Location = new System.Drawing.Point(12, 15);
            this.lblSerial.Name = "lblSerial";
            this.lblSerial.Text = "Serial:";
            // 
            // txtSerial
            // 
            this.txtSerial.Location = new System.Drawing.Point(60, 12);
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.Size = new System.Drawing.Size(120, 20);
            this.txtSerial.TabIndex = 0;
            // 
            // lblVID
            // 
            this.lblVID.AutoSize = true;
            this.lblVID.Location = new System.Drawing.Point(190, 15);
            this.lblVID.Name = "lblVID";
            this.lblVID.Text = "VID:";
            // 
            // numVID
            // 
            this.numVID.Hexadecimal = true;
            this.numVID.Location = new System.Drawing.Point(225, 12);
            this.numVID.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numVID.Name = "numVID";
            this.numVID.Size = new System.Drawing.Size(60, 20);
            this.numVID.TabIndex = 1;
            // 
            // lblPID
            // 
            this.lblPID.AutoSize = true;
            this.lblPID.Location = new System.Drawing.Point(295, 15);
            this.lblPID.Name = "lblPID";
            this.lblPID.Text = "PID:";
            // 
            // numPID
            // 
            this.numPID.Hexadecimal = true;
            this.numPID.Location = new System.Drawing.Point(330, 12);
            this.numPID.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numPID.Name = "numPID";
            this.numPID.Size = new System.Drawing.Size(60, 20);
            this.numPID.TabIndex = 2;
            // 
            // chkFileUpdate
            // 
            this.chkFileUpdate.AutoSize = true;
            this.chkFileUpdate.Location = new System.Drawing.Point(12, 40);
            this.chkFileUpdate.Name = "chkFileUpdate";
            this.chkFileUpdate.TabIndex = 3;
            this.chkFileUpdate.Text = "Update from file";
            this.chkFileUpdate.CheckedChanged += new System.EventHandler(this.chkFileUpdate_CheckedChanged);
            // 
            // btnCheckFirmware
            // 
            this.btnCheckFirmware.Location = new System.Drawing.Point(12, 65);
            this.btnCheckFirmware.Name = "btnCheckFirmware";
            this.btnCheckFirmware.Size = new System.Drawing.Size(120, 23);
            this.btnCheckFirmware.TabIndex = 4;
            this.btnCheckFirmware.Text = "Check firmware";
            this.btnCheckFirmware.Click += new System.EventHandler(this.btnCheckFirmware_Click);
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(138, 65);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(120, 23);
            this.btnClear.TabIndex = 5;
            this.btnClear.Text = "Clear";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnUpdateApplication
            // 
            this.btnUpdateApplication.Location = new System.Drawing.Point(264, 65);
            this.btnUpdateApplication.Name = "btnUpdateApplication";
            this.btnUpdateApplication.Size = new System.Drawing.Size(126, 23);
            this.btnUpdateApplication.TabIndex = 6;
            this.btnUpdateApplication.Text = "Update application";
            this.btnUpdateApplication.Click += new System.EventHandler(this.btnUpdateApplication_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(12, 100);
            this.lblStatus.Name = "lblStatus";
            // 
            // tmrStatus
            // 
            this.tmrStatus.Enabled = true;
            this.tmrStatus.Interval = 500;
            this.tmrStatus.Tick += new System.EventHandler(this.tmrStatus_Tick);
            // 
            // frmMain
            // 
            this.ClientSize = new System.Drawing.Size(402, 140);
            this.Controls.Add(this.lblSerial);
            this.Controls.Add(this.txtSerial);
            this.Controls.Add(this.lblVID);
            this.Controls.Add(this.numVID);
            this.Controls.Add(this.lblPID);
            this.Controls.Add(this.numPID);
            this.Controls.Add(this.chkFileUpdate);
            this.Controls.Add(this.btnCheckFirmware);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnUpdateApplication);
            this.Controls.Add(this.lblStatus);
            this.Name = "frmMain";
            this.Text = "Updates";
            this.Load += new System.EventHandler(this.frmMain_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numVID)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPID)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblSerial;
        private System.Windows.Forms.TextBox txtSerial;
        private System.Windows.Forms.Label lblVID;
        private System.Windows.Forms.NumericUpDown numVID;
        private System.Windows.Forms.Label lblPID;
        private System.Windows.Forms.NumericUpDown numPID;
        private System.Windows.Forms.CheckBox chkFileUpdate;
        private System.Windows.Forms.Button btnCheckFirmware;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Button btnUpdateApplication;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Timer tmrStatus;
    }
}
