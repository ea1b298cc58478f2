namespace MachineApp
{
    partial class FrmDataBaseTransfer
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
            this.GridViewDataBaseTransfer = new System.Windows.Forms.DataGridView();
            this.DataBaseGridViewRow = new System.Windows.Forms.DataGridView();
            this.bakWorker_DataBaseTransfer = new System.ComponentModel.BackgroundWorker();
            this.tmrDataBaseTransfer_sync = new System.Windows.Forms.Timer(this.components);
            this.ServerName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DatabaseName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StatusText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ServerNameSource = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DatabaseNameSource = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StatusTextSource = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LastSync = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NewAddRow = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EmployeeCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CHECKTIMEText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MachineNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MyDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MyTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.InOut = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MDT = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.GridViewDataBaseTransfer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DataBaseGridViewRow)).BeginInit();
            this.SuspendLayout();
            // 
            // GridViewDataBaseTransfer
            // 
            this.GridViewDataBaseTransfer.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.GridViewDataBaseTransfer.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.EmployeeCode,
            this.CHECKTIMEText,
            this.MachineNumber,
            this.MyDate,
            this.MyTime,
            this.InOut,
            this.MDT});
            this.GridViewDataBaseTransfer.Location = new System.Drawing.Point(7, 78);
            this.GridViewDataBaseTransfer.Name = "GridViewDataBaseTransfer";
            this.GridViewDataBaseTransfer.Size = new System.Drawing.Size(1068, 663);
            this.GridViewDataBaseTransfer.TabIndex = 0;
            // 
            // DataBaseGridViewRow
            // 
            this.DataBaseGridViewRow.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DataBaseGridViewRow.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ServerName,
            this.DatabaseName,
            this.StatusText,
            this.ServerNameSource,
            this.DatabaseNameSource,
            this.StatusTextSource,
            this.LastSync,
            this.NewAddRow});
            this.DataBaseGridViewRow.Location = new System.Drawing.Point(7, 12);
            this.DataBaseGridViewRow.Name = "DataBaseGridViewRow";
            this.DataBaseGridViewRow.Size = new System.Drawing.Size(1068, 60);
            this.DataBaseGridViewRow.TabIndex = 1;
            // 
            // bakWorker_DataBaseTransfer
            // 
            this.bakWorker_DataBaseTransfer.WorkerReportsProgress = true;
            this.bakWorker_DataBaseTransfer.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bakWorker_DataBaseTransfer_DoWork);
            this.bakWorker_DataBaseTransfer.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bakWorker_DataBaseTransfer_ProgressChanged);
            this.bakWorker_DataBaseTransfer.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bakWorker_DataBaseTransfer_RunWorkerCompleted);
            // 
            // tmrDataBaseTransfer_sync
            // 
            this.tmrDataBaseTransfer_sync.Interval = 10000;
            this.tmrDataBaseTransfer_sync.Tick += new System.EventHandler(this.tmrDataBaseTransfer_sync_Tick);
            // 
            // ServerName
            // 
            this.ServerName.DataPropertyName = "ServerName";
            this.ServerName.HeaderText = "ServerName";
            this.ServerName.Name = "ServerName";
            this.ServerName.Width = 170;
            // 
            // DatabaseName
            // 
            this.DatabaseName.DataPropertyName = "DatabaseName";
            this.DatabaseName.HeaderText = "DatabaseName";
            this.DatabaseName.Name = "DatabaseName";
            this.DatabaseName.Width = 150;
            // 
            // StatusText
            // 
            this.StatusText.DataPropertyName = "StatusText";
            this.StatusText.HeaderText = "StatusText";
            this.StatusText.Name = "StatusText";
            this.StatusText.ReadOnly = true;
            this.StatusText.Width = 90;
            // 
            // ServerNameSource
            // 
            this.ServerNameSource.DataPropertyName = "ServerNameSource";
            this.ServerNameSource.HeaderText = "ServerNameSource";
            this.ServerNameSource.Name = "ServerNameSource";
            this.ServerNameSource.ReadOnly = true;
            this.ServerNameSource.Width = 170;
            // 
            // DatabaseNameSource
            // 
            this.DatabaseNameSource.DataPropertyName = "DatabaseNameSource";
            this.DatabaseNameSource.HeaderText = "DatabaseNameSource";
            this.DatabaseNameSource.Name = "DatabaseNameSource";
            this.DatabaseNameSource.ReadOnly = true;
            this.DatabaseNameSource.Width = 150;
            // 
            // StatusTextSource
            // 
            this.StatusTextSource.DataPropertyName = "StatusTextSource";
            this.StatusTextSource.HeaderText = "StatusTextSource";
            this.StatusTextSource.Name = "StatusTextSource";
            this.StatusTextSource.ReadOnly = true;
            // 
            // LastSync
            // 
            this.LastSync.DataPropertyName = "LastSync";
            this.LastSync.HeaderText = "LastSync";
            this.LastSync.Name = "LastSync";
            this.LastSync.ReadOnly = true;
            // 
            // NewAddRow
            // 
            this.NewAddRow.DataPropertyName = "NewAddRow";
            this.NewAddRow.HeaderText = "NewAddRow";
            this.NewAddRow.Name = "NewAddRow";
            this.NewAddRow.ReadOnly = true;
            this.NewAddRow.Width = 90;
            // 
            // EmployeeCode
            // 
            this.EmployeeCode.DataPropertyName = "EmployeeCode";
            this.EmployeeCode.HeaderText = "EmployeeCode";
            this.EmployeeCode.Name = "EmployeeCode";
            this.EmployeeCode.ReadOnly = true;
            this.EmployeeCode.Width = 160;
            // 
            // CHECKTIMEText
            // 
            this.CHECKTIMEText.DataPropertyName = "CHECKTIMEText";
            this.CHECKTIMEText.HeaderText = "CHECKTIMEText";
            this.CHECKTIMEText.Name = "CHECKTIMEText";
            this.CHECKTIMEText.ReadOnly = true;
            this.CHECKTIMEText.Width = 160;
            // 
            // MachineNumber
            // 
            this.MachineNumber.DataPropertyName = "MachineNumber";
            this.MachineNumber.HeaderText = "MachineNumber";
            this.MachineNumber.Name = "MachineNumber";
            this.MachineNumber.ReadOnly = true;
            // 
            // MyDate
            // 
            this.MyDate.DataPropertyName = "MyDate";
            this.MyDate.HeaderText = "MyDate";
            this.MyDate.Name = "MyDate";
            this.MyDate.ReadOnly = true;
            this.MyDate.Width = 150;
            // 
            // MyTime
            // 
            this.MyTime.DataPropertyName = "MyTime";
            this.MyTime.HeaderText = "MyTime";
            this.MyTime.Name = "MyTime";
            this.MyTime.ReadOnly = true;
            this.MyTime.Width = 150;
            // 
            // InOut
            // 
            this.InOut.DataPropertyName = "InOut";
            this.InOut.HeaderText = "InOut";
            this.InOut.Name = "InOut";
            this.InOut.ReadOnly = true;
            this.InOut.Width = 120;
            // 
            // MDT
            // 
            this.MDT.DataPropertyName = "MDT";
            this.MDT.HeaderText = "MDT";
            this.MDT.Name = "MDT";
            this.MDT.ReadOnly = true;
            this.MDT.Width = 160;
            // 
            // FrmDataBaseTransfer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1486, 753);
            this.Controls.Add(this.DataBaseGridViewRow);
            this.Controls.Add(this.GridViewDataBaseTransfer);
            this.Name = "FrmDataBaseTransfer";
            this.Text = "DataBaseTransfer";
            this.Load += new System.EventHandler(this.FrmDataBaseTransfer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.GridViewDataBaseTransfer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DataBaseGridViewRow)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView GridViewDataBaseTransfer;
        private System.Windows.Forms.DataGridView DataBaseGridViewRow;
        private System.ComponentModel.BackgroundWorker bakWorker_DataBaseTransfer;
        private System.Windows.Forms.Timer tmrDataBaseTransfer_sync;
        private System.Windows.Forms.DataGridViewTextBoxColumn EmployeeCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn CHECKTIMEText;
        private System.Windows.Forms.DataGridViewTextBoxColumn MachineNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn MyDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn MyTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn InOut;
        private System.Windows.Forms.DataGridViewTextBoxColumn MDT;
        private System.Windows.Forms.DataGridViewTextBoxColumn ServerName;
        private System.Windows.Forms.DataGridViewTextBoxColumn DatabaseName;
        private System.Windows.Forms.DataGridViewTextBoxColumn StatusText;
        private System.Windows.Forms.DataGridViewTextBoxColumn ServerNameSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn DatabaseNameSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn StatusTextSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn LastSync;
        private System.Windows.Forms.DataGridViewTextBoxColumn NewAddRow;
    }
}
