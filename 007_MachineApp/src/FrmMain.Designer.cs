namespace MachineApp
{
    partial class FrmMain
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
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.menuTransferFingerprint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDataBaseTransfer = new System.Windows.Forms.ToolStripMenuItem();
            this.MachineGridView = new System.Windows.Forms.DataGridView();
            this.GridViewMachineTransfer = new System.Windows.Forms.DataGridView();
            this.bgw_sync = new System.ComponentModel.BackgroundWorker();
            this.tmr_sync = new System.Windows.Forms.Timer(this.components);
            this.MachineNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MachineName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IPAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PortNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Status = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StatusText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FunctionStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LastSync = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TotalTransaction = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RowsCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NewAddRow = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IndRegID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DateTimeRecord = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.InOut = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LogMachineNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SyncNowText = new System.Windows.Forms.DataGridViewButtonColumn();
            this.menuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MachineGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridViewMachineTransfer)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuTransferFingerprint,
            this.menuDataBaseTransfer});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(1100, 24);
            this.menuStrip.TabIndex = 0;
            // 
            // menuTransferFingerprint
            // 
            this.menuTransferFingerprint.Name = "menuTransferFingerprint";
            this.menuTransferFingerprint.Text = "Transfer fingerprint";
            this.menuTransferFingerprint.Click += new System.EventHandler(this.menuTransferFingerprint_Click);
            // 
            // menuDataBaseTransfer
            // 
            this.menuDataBaseTransfer.Name = "menuDataBaseTransfer";
            this.menuDataBaseTransfer.Text = "Database transfer";
            this.menuDataBaseTransfer.Click += new System.EventHandler(this.menuDataBaseTransfer_Click);
            // 
            // MachineGridView
            // 
            this.MachineGridView.AllowUserToAddRows = false;
            this.MachineGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.MachineGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.MachineNo,
            this.MachineName,
            this.IPAddress,
            this.PortNo,
            this.Status,
            this.StatusText,
            this.FunctionStatus,
            this.LastSync,
            this.TotalTransaction,
            this.RowsCount,
            this.NewAddRow,
            this.SyncNowText});
            this.MachineGridView.Location = new System.Drawing.Point(7, 30);
            this.MachineGridView.Name = "MachineGridView";
            this.MachineGridView.ReadOnly = true;
            this.MachineGridView.Size = new System.Drawing.Size(1086, 220);
            this.MachineGridView.TabIndex = 1;
            this.MachineGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.MachineGridView_CellContentClick);
            // 
            // GridViewMachineTransfer
            // 
            this.GridViewMachineTransfer.AllowUserToAddRows = false;
            this.GridViewMachineTransfer.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.GridViewMachineTransfer.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.IndRegID,
            this.DateTimeRecord,
            this.InOut,
            this.LogMachineNumber});
            this.GridViewMachineTransfer.Location = new System.Drawing.Point(7, 256);
            this.GridViewMachineTransfer.Name = "GridViewMachineTransfer";
            this.GridViewMachineTransfer.ReadOnly = true;
            this.GridViewMachineTransfer.Size = new System.Drawing.Size(1086, 400);
            this.GridViewMachineTransfer.TabIndex = 2;
            // 
            // bgw_sync
            // 
            this.bgw_sync.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgw_sync_DoWork);
            this.bgw_sync.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgw_sync_RunWorkerCompleted);
            // 
            // tmr_sync
            // 
            this.tmr_sync.Interval = 10000;
            this.tmr_sync.Tick += new System.EventHandler(this.tmr_sync_Tick);
            // 
            // MachineNo
            // 
            this.MachineNo.DataPropertyName = "MachineNo";
            this.MachineNo.HeaderText = "MachineNo";
            this.MachineNo.Name = "MachineNo";
            this.MachineNo.ReadOnly = true;
            this.MachineNo.Width = 70;
            // 
            // MachineName
            // 
            this.MachineName.DataPropertyName = "MachineName";
            this.MachineName.HeaderText = "MachineName";
            this.MachineName.Name = "MachineName";
            this.MachineName.ReadOnly = true;
            this.MachineName.Width = 140;
            // 
            // IPAddress
            // 
            this.IPAddress.DataPropertyName = "IPAddress";
            this.IPAddress.HeaderText = "IPAddress";
            this.IPAddress.Name = "IPAddress";
            this.IPAddress.ReadOnly = true;
            this.IPAddress.Width = 120;
            // 
            // PortNo
            // 
            this.PortNo.DataPropertyName = "PortNo";
            this.PortNo.HeaderText = "PortNo";
            this.PortNo.Name = "PortNo";
            this.PortNo.ReadOnly = true;
            this.PortNo.Width = 60;
            // 
            // Status
            // 
            this.Status.DataPropertyName = "Status";
            this.Status.HeaderText = "Status";
            this.Status.Name = "Status";
            this.Status.ReadOnly = true;
            this.Status.Width = 100;
            // 
            // StatusText
            // 
            this.StatusText.DataPropertyName = "StatusText";
            this.StatusText.HeaderText = "StatusText";
            this.StatusText.Name = "StatusText";
            this.StatusText.ReadOnly = true;
            this.StatusText.Width = 140;
            // 
            // FunctionStatus
            // 
            this.FunctionStatus.DataPropertyName = "FunctionStatus";
            this.FunctionStatus.HeaderText = "FunctionStatus";
            this.FunctionStatus.Name = "FunctionStatus";
            this.FunctionStatus.ReadOnly = true;
            this.FunctionStatus.Width = 110;
            // 
            // LastSync
            // 
            this.LastSync.DataPropertyName = "LastSync";
            this.LastSync.HeaderText = "LastSync";
            this.LastSync.Name = "LastSync";
            this.LastSync.ReadOnly = true;
            this.LastSync.Width = 140;
            // 
            // TotalTransaction
            // 
            this.TotalTransaction.DataPropertyName = "TotalTransaction";
            this.TotalTransaction.HeaderText = "TotalTransaction";
            this.TotalTransaction.Name = "TotalTransaction";
            this.TotalTransaction.ReadOnly = true;
            this.TotalTransaction.Width = 100;
            // 
            // RowsCount
            // 
            this.RowsCount.DataPropertyName = "RowsCount";
            this.RowsCount.HeaderText = "RowsCount";
            this.RowsCount.Name = "RowsCount";
            this.RowsCount.ReadOnly = true;
            this.RowsCount.Width = 80;
            // 
            // NewAddRow
            // 
            this.NewAddRow.DataPropertyName = "NewAddRow";
            this.NewAddRow.HeaderText = "NewAddRow";
            this.NewAddRow.Name = "NewAddRow";
            this.NewAddRow.ReadOnly = true;
            this.NewAddRow.Width = 80;
            // 
            // IndRegID
            // 
            this.IndRegID.DataPropertyName = "IndRegID";
            this.IndRegID.HeaderText = "IndRegID";
            this.IndRegID.Name = "IndRegID";
            this.IndRegID.ReadOnly = true;
            this.IndRegID.Width = 120;
            // 
            // DateTimeRecord
            // 
            this.DateTimeRecord.DataPropertyName = "DateTimeRecord";
            this.DateTimeRecord.HeaderText = "DateTimeRecord";
            this.DateTimeRecord.Name = "DateTimeRecord";
            this.DateTimeRecord.ReadOnly = true;
            this.DateTimeRecord.Width = 180;
            // 
            // InOut
            // 
            this.InOut.DataPropertyName = "InOut";
            this.InOut.HeaderText = "InOut";
            this.InOut.Name = "InOut";
            this.InOut.ReadOnly = true;
            this.InOut.Width = 80;
            // 
            // LogMachineNumber
            // 
            this.LogMachineNumber.DataPropertyName = "MachineNumber";
            this.LogMachineNumber.HeaderText = "MachineNumber";
            this.LogMachineNumber.Name = "LogMachineNumber";
            this.LogMachineNumber.ReadOnly = true;
            this.LogMachineNumber.Width = 100;
            // 
            // SyncNowText
            // 
            this.SyncNowText.CellTemplate = new MachineApp.Helper.DataGridViewDisableButtonCell();
            this.SyncNowText.DataPropertyName = "SyncNowText";
            this.SyncNowText.HeaderText = "";
            this.SyncNowText.Name = "SyncNowText";
            this.SyncNowText.Width = 80;
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1100, 663);
            this.Controls.Add(this.GridViewMachineTransfer);
            this.Controls.Add(this.MachineGridView);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "FrmMain";
            this.Text = "Attendance machines";
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MachineGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridViewMachineTransfer)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem menuTransferFingerprint;
        private System.Windows.Forms.ToolStripMenuItem menuDataBaseTransfer;
        private System.Windows.Forms.DataGridView MachineGridView;
        private System.Windows.Forms.DataGridView GridViewMachineTransfer;
        private System.ComponentModel.BackgroundWorker bgw_sync;
        private System.Windows.Forms.Timer tmr_sync;
        private System.Windows.Forms.DataGridViewTextBoxColumn MachineNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn MachineName;
        private System.Windows.Forms.DataGridViewTextBoxColumn IPAddress;
        private System.Windows.Forms.DataGridViewTextBoxColumn PortNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn Status;
        private System.Windows.Forms.DataGridViewTextBoxColumn StatusText;
        private System.Windows.Forms.DataGridViewTextBoxColumn FunctionStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn LastSync;
        private System.Windows.Forms.DataGridViewTextBoxColumn TotalTransaction;
        private System.Windows.Forms.DataGridViewTextBoxColumn RowsCount;
        private System.Windows.Forms.DataGridViewTextBoxColumn NewAddRow;
        private System.Windows.Forms.DataGridViewTextBoxColumn IndRegID;
        private System.Windows.Forms.DataGridViewTextBoxColumn DateTimeRecord;
        private System.Windows.Forms.DataGridViewTextBoxColumn InOut;
        private System.Windows.Forms.DataGridViewTextBoxColumn LogMachineNumber;
        private System.Windows.Forms.DataGridViewButtonColumn SyncNowText;
    }
}
