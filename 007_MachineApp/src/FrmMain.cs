using BLL.Machine.MachineApp;
using MachineApp.Helper;
using MachineApp.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MachineApp
{
    /// <summary>
    /// The main window: the time clocks of the configured groups, each pulled on a timer (today's
    /// logs, or all logs inside the WorkOnDay/WorkAtHour window) and written to the attendance
    /// table, with the pulled logs below. The menu opens the fingerprint and database transfers.
    /// </summary>
    public partial class FrmMain : Form
    {
        private delegate void SetDataGridViewDataSourceCallback(DataGridView dgv, object data);

        public List<MachineDataModel> MachineDataList { get; set; }
        public DataGridViewRow SyncNowMachineRow { get; set; }

        public int MinutesCountToSync
        {
            get
            {
                int minutesCountToSync;
                if (!int.TryParse(ConfigurationManager.AppSettings["MinutesCountToSync"], out minutesCountToSync))
                    minutesCountToSync = 1;
                return minutesCountToSync;
            }
        }

        public int TimeoutInMinutes
        {
            get
            {
                int timeoutInMinutes;
                if (!int.TryParse(ConfigurationManager.AppSettings["TimeoutInMinutes"], out timeoutInMinutes))
                    timeoutInMinutes = 10;
                return timeoutInMinutes;
            }
        }

        public FrmMain()
        {
            InitializeComponent();

            MachineGridView.AutoGenerateColumns = false;
            GridViewMachineTransfer.AutoGenerateColumns = false;
            MachineDataList = new List<MachineDataModel>();
            tmr_sync.Enabled = true;
        }

        private void FrmMain_Load(object sender, EventArgs e)
        {
            try
            {
                MachineDataList = MachinesBll.GetMachineDataByGroupCode(AppConfiguration.GroupCode);
                MachineGridView.DataSource = MachineDataList;
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, " FrmMain_Load:  ");
            }
        }

        private void tmr_sync_Tick(object sender, EventArgs e)
        {
            try
            {
                if (MachineGridView.Rows.Count > 0 && !bgw_sync.IsBusy)
                    bgw_sync.RunWorkerAsync(MachineDataList);
                tmr_sync.Interval = MinutesCountToSync * 60 * 1000;
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, " tmr_sync_Tick:  ");
            }
        }

        private void bgw_sync_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                bool syncAll = FrmDataBaseTransfer.WorkOnDay.Contains(DateTime.Now.Day) && FrmDataBaseTransfer.WorkAtHour.Contains(DateTime.Now.Hour);
                if (SyncNowMachineRow != null)
                {
                    SyncMachine(SyncNowMachineRow, syncAll);
                    SyncNowMachineRow = null;
                    return;
                }
                foreach (DataGridViewRow machineDataRow in MachineGridView.Rows)
                {
                    SyncMachine(machineDataRow, syncAll);
                    e.Result = machineDataRow;
                }
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, " bgw_sync_DoWork:  ");
            }
        }

        private void bgw_sync_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                MachineGridView.Refresh();
                tmr_sync.Enabled = true;
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, " bgw_sync_RunWorkerCompleted:  ");
            }
        }

        /// <summary>
        /// Connects to the machine of the row, pulls its logs and writes them; the row shows each
        /// step by its colour and status text.
        /// </summary>
        private void SyncMachine(DataGridViewRow machineDataRow, bool syncAll)
        {
            var machineDataModel = machineDataRow.DataBoundItem as MachineDataModel;
            if (machineDataModel == null)
                return;
            try
            {
                SetRowStatus(machineDataRow, machineDataModel, Color.Aqua);
                if (!DeviceHelper.ConnectMachinesLocalAsync(machineDataModel).Result)
                {
                    SetRowStatus(machineDataRow, machineDataModel, Color.Red);
                    return;
                }

                SetRowStatus(machineDataRow, machineDataModel, syncAll ? Color.YellowGreen : Color.Yellow);
                MachineDataResult machineDataResult = syncAll
                    ? DeviceHelper.GetLogDataAsync(machineDataModel, TimeoutInMinutes).Result
                    : DeviceHelper.GetLogDataTodayAsync(machineDataModel, TimeoutInMinutes).Result;
                if (machineDataResult == null || !machineDataResult.IsDone)
                {
                    SetRowStatus(machineDataRow, machineDataModel, machineDataResult != null && machineDataResult.IsCanceled ? Color.Azure : Color.Red);
                    return;
                }

                int newAddRow;
                if (syncAll)
                    DeviceHelper.ProcessTransferMachineTransaction(machineDataModel, machineDataResult.MachineInfos, out newAddRow);
                else
                    DeviceHelper.ProcessTransferMachineTransactionToday(machineDataModel, machineDataResult.MachineInfos, out newAddRow);

                machineDataModel.TotalTransaction = machineDataResult.TotalTransactionCount;
                machineDataModel.RowsCount = machineDataResult.MachineInfos.Count;
                machineDataModel.NewAddRow = newAddRow;
                machineDataModel.LastSync = DateTime.Now;
                SetRowStatus(machineDataRow, machineDataModel, Color.GreenYellow);
                SetDataGridViewDataSource(GridViewMachineTransfer, machineDataResult.MachineInfos.OrderByDescending(info => info.DateTimeRecord).ToList());
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, " SyncMachine:  ");
                SetRowStatus(machineDataRow, machineDataModel, Color.Red);
            }
        }

        private void MachineGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || MachineGridView.Columns[e.ColumnIndex].Name != "SyncNowText")
                return;
            SyncNowMachineRow = MachineGridView.Rows[e.RowIndex];
            if (!bgw_sync.IsBusy)
            {
                tmr_sync.Enabled = false;
                bgw_sync.RunWorkerAsync(MachineDataList);
            }
        }

        private void menuTransferFingerprint_Click(object sender, EventArgs e)
        {
            new TransferFingerprint().Show();
        }

        private void menuDataBaseTransfer_Click(object sender, EventArgs e)
        {
            new FrmDataBaseTransfer().Show();
        }

        #region helper methods

        private static string SetStatusLabelText(Color color, MachineDataModel machineDataModel)
        {
            string status = string.Empty;

            if (color == Color.Aqua)
                status = "Connecting .....";
            else if (color == Color.Yellow)
                status = "Syncing today .....";
            else if (color == Color.YellowGreen)
                status = "Syncing all .....";
            else if (color == Color.GreenYellow)
                status = "Synced";
            else if (color == Color.Azure)
                status = "IsCanceled";
            else
                status = machineDataModel.Status;

            return status;
        }

        private void SetRowStatus(DataGridViewRow machineDataRow, MachineDataModel machineDataModel, Color color)
        {
            machineDataModel.StatusText = SetStatusLabelText(color, machineDataModel);
            machineDataRow.DefaultCellStyle.BackColor = color;
            if (MachineGridView.InvokeRequired)
                MachineGridView.BeginInvoke(new Action(MachineGridView.Refresh));
            else
                MachineGridView.Refresh();
        }

        private void SetDataGridViewDataSource(DataGridView dgv, object data)
        {
            if (dgv.InvokeRequired)
            {
                var d = new SetDataGridViewDataSourceCallback(SetDataGridViewDataSource);
                this.Invoke(d, new object[] { dgv, data });
            }
            else
            {
                dgv.DataSource = null;
                dgv.DataSource = data;
            }
        }

        #endregion
    }
}
