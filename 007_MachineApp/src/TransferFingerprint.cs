/*
 * Runs a Windows form that copies selected users and their stored templates from one networked
 * device to another, and keeps a local XML history of copies and a text error log. Both IP combos
 * are filled from MachinesBll for the configured group. Connecting a side opens a ZkemClient for
 * it and then runs that side's search, which disconnects the ZkemClient and opens the side's CZKEM
 * object to read the users. The transfer reads the checked users through the source CZKEM object
 * and writes them through the target one, so both sides must be connected and searched first.
 * Errors go to LogException, which appends to LogFile.txt, re-enables the tab control and shows
 * the log tab.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BioMetrixCore;
using System.Collections;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using BLL.Machine.MachineApp;
using BLL.Machine.Utilities;
using MachineApp.Helper;
using MachineApp.Models;
using Newtonsoft.Json;
using zkemkeeper;
using UserInfo = MachineApp.Models.UserInfo;


namespace MachineApp
{
    public partial class TransferFingerprint : Form
    {
        private static string savePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\TransferFingerprint";
        public static string errorLog = savePath + "\\LogFile.log";
        public ZkemClient objZkeeper;
        public ZkemClient objZkeeperFrom;
        public ZkemClient objZkeeperTo;
        public static string SetValueForIPFrom = "";
        public static int SetValueForPortFrom = 0;
        /// <summary>
        /// Static list of the last machines fetched for the group; LoadMachineFrom and
        /// LoadMachineTo each replace it, so after Load it refers to the list bound to the target
        /// combo.
        /// </summary>
        public static List<MachineDataModel> MachinesList { get; set; }
        /// <summary>
        /// Backing fields for the connection flags. RaiseDeviceEventFrom and RaiseDeviceEventTo
        /// write these fields directly and so skip the property setters' side effects.
        /// </summary>
        private bool isDeviceConnectedFrom = false;
        private bool isDeviceConnectedTo = false;
        /// <summary>
        /// Set at connect time from MachinesBll.GetMachineDataById for the chosen IP. A value of 1
        /// selects the Old reading routines; null (before any connect) or any other value selects
        /// the newer ones. The target value is also passed to SetUserInfo during a transfer.
        /// </summary>
        public static int? MachineFuncationFrom;
        public static int? MachineFuncationTO;
        /// <summary>
        /// These CZKEM objects are created once per form and reused for every read and transfer.
        /// The search methods connect them with Connect_Net, and the transfer relies on those open
        /// connections.
        /// </summary>
        public CZKEM objZkeeperFromInfo = new CZKEM();
        public CZKEM objZkeeperToInfo = new CZKEM();
        /// <summary>
        /// The setter drives the source side's UI. Assigning true shows a connected status,
        /// relabels the button to Disconnect and enables the search controls. Assigning false also
        /// calls Disconnect on objZkeeperFrom, so that client must already exist.
        /// btnConnectFrom_Click assigns the raw Connect_Net result here, so a failed connect takes
        /// the false branch and disconnects the client it just created.
        /// </summary>
        public bool IsDeviceConnectedFrom
        {
            get { return isDeviceConnectedFrom; }
            set
            {
                isDeviceConnectedFrom = value;
                if (isDeviceConnectedFrom)
                {
                    ShowStatusBar("The device is connected !!" + cBoxMachineFrom.SelectedText, true);
                    btnConnectFrom.Text = "Disconnect";
                    ToggleControlsFrom(true);
                    btnConnectFrom.BackColor = Color.FromArgb(255, 0, 0);
                }
                else
                {
                    ShowStatusBar("The device is diconnected !!" + cBoxMachineFrom.SelectedText, true);
                    objZkeeperFrom.Disconnect();
                    btnConnectFrom.Text = "Connect";
                    ToggleControlsFrom(false);
                    btnConnectFrom.BackColor = Control.DefaultBackColor;
                }
            }

        }
        /// <summary>
        /// Target-side mirror of IsDeviceConnectedFrom, acting on objZkeeperTo, btnConnectsTo and
        /// ToggleControlsTo; assigning false calls objZkeeperTo.Disconnect, so the client must
        /// exist.
        /// </summary>
        public bool IsDeviceConnectedTo
        {
            get { return isDeviceConnectedTo; }
            set
            {
                isDeviceConnectedTo = value;
                if (isDeviceConnectedTo)
                {
                    ShowStatusBar("The device is connected !!" + cBoxMachineTO.SelectedText, true);
                    btnConnectsTo.Text = "Disconnect";
                    ToggleControlsTo(true);
                    btnConnectsTo.BackColor = Color.FromArgb(255, 0, 0);
                }
                else
                {
                    ShowStatusBar("The device is diconnected !!" + cBoxMachineTO.SelectedText, true);
                    objZkeeperTo.Disconnect();
                    btnConnectsTo.Text = "Connect";
                    ToggleControlsTo(false);
                    btnConnectsTo.BackColor = Control.DefaultBackColor;
                }
            }
        }
        /// <summary>
        /// Source users from the last device read. The From reading methods clear this list and
        /// then replace it, and the source search iterates over it.
        /// </summary>
        private ICollection<UserInfo> lstFPTemplates = new List<UserInfo>();
        /// <summary>
        /// Target users from the last device read; the To reading methods clear it and then replace
        /// it.
        /// </summary>
        private ICollection<UserInfo> lstFPTemplatesTO = new List<UserInfo>();
        /// <summary>
        /// Used after a connect to fill the device-info label, and for the source side also the
        /// firmware label.
        /// </summary>
        private DeviceManipulator manipulator = new DeviceManipulator();

        /// <summary>
        /// Order matters here: the log file is created before LogFile reads it. Both toggles run
        /// with false, so the grids and search controls start hidden or disabled until a device is
        /// connected.
        /// </summary>
        public TransferFingerprint()
        {
            InitializeComponent();
            CreateFilelogAndSettings();

            ToggleControlsFrom(false);
            ToggleControlsTo(false);
            LogFile();
            LoadHistory();
        }
        /// <summary>
        /// Each call below fetches its own list from MachinesBll, so the two combos are bound to
        /// different list instances and do not share one binding position; choosing an IP in one
        /// combo leaves the other unchanged.
        /// </summary>
        private void TransferFingerprint_Load(object sender, EventArgs e)
        {
            LoadMachineFrom();
            LoadMachineTo();
        }

        /// <summary>
        /// Both DisplayMember and ValueMember are IPAddress, so SelectedValue is the IP string that
        /// the connect, search, restart and transfer code read.
        /// </summary>
        public void LoadMachineFrom()
        {
            MachinesList = MachinesBll.GetMachineDataByGroupCode(AppConfiguration.GroupCode);

            this.cBoxMachineFrom.DataSource = MachinesList;

            this.cBoxMachineFrom.DisplayMember = "IPAddress";
            this.cBoxMachineFrom.ValueMember = "IPAddress";
        }

        /// <summary>
        /// Same as LoadMachineFrom but for the target combo. It overwrites the static MachinesList
        /// again.
        /// </summary>
        public void LoadMachineTo()
        {
            MachinesList = MachinesBll.GetMachineDataByGroupCode(AppConfiguration.GroupCode);

            this.cBoxMachineTO.DataSource = MachinesList;

            this.cBoxMachineTO.DisplayMember = "IPAddress";
            this.cBoxMachineTO.ValueMember = "IPAddress";
        }

        /// <summary>
        /// Reads all users from the source device. It drops the ZkemClient connection and then
        /// opens objZkeeperFromInfo on the selected IP and port. If that connect succeeds, the
        /// helper's result replaces the cached list.
        /// </summary>
        public ICollection<UserInfo> GetAllUserInfoFrom(int machineNumber)
        {
            try
            {
                lstFPTemplates.Clear();
                // The connected flag and button text stay as they were, so the UI still shows
                // Disconnect while reads go through the CZKEM object.
                objZkeeperFrom.Disconnect();

                // The port text is parsed again here. Non-numeric text throws, the exception is
                // logged, and the method returns null.
                var IsMachineConnected = objZkeeperFromInfo.Connect_Net(this.cBoxMachineFrom.SelectedValue.ToString(), int.Parse(this.TxtPort.Text));
                if (IsMachineConnected)
                {
                    // The Finger Card checkbox state is passed on to the reading routine.
                    lstFPTemplates = TransferFingerprintFuncation.GetAllUserInfoFrom(machineNumber, checkBoxFIngerCardFrom.Checked, objZkeeperFromInfo);

                }

                // If Connect_Net returned false, this is the list cleared above, so the caller
                // gets an empty collection rather than null.
                return lstFPTemplates;
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
            return null;

        }

        /// <summary>
        /// Same flow as GetAllUserInfoFrom, calling the Old routine. The source search picks this
        /// variant when MachineFuncationFrom equals 1.
        /// </summary>
        public ICollection<UserInfo> GetAllUserInfoFromOld(int machineNumber)
        {
            try
            {
                objZkeeperFrom.Disconnect();
                lstFPTemplates.Clear();

                var IsMachineConnected = objZkeeperFromInfo.Connect_Net(this.cBoxMachineFrom.SelectedValue.ToString(), int.Parse(this.TxtPort.Text));
                if (IsMachineConnected)
                {
                    lstFPTemplates = TransferFingerprintFuncation.GetAllUserInfoFromOld(machineNumber, checkBoxFIngerCardFrom.Checked, objZkeeperFromInfo);

                }

                return lstFPTemplates;
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
            return null;

        }

        /// <summary>
        /// Target-side read: it disconnects objZkeeperTo, opens objZkeeperToInfo on the target IP
        /// and port, and returns the users. On a failed connect it returns an empty list, and on an
        /// exception it returns null.
        /// </summary>
        public ICollection<UserInfo> GetAllUserInfoTO(int machineNumber)
        {
            try
            {
                objZkeeperTo.Disconnect();
                lstFPTemplatesTO.Clear();

                var IsMachineConnected = objZkeeperToInfo.Connect_Net(this.cBoxMachineTO.SelectedValue.ToString(), int.Parse(this.TxtPortTo.Text));
                if (IsMachineConnected)
                {
                    lstFPTemplatesTO = TransferFingerprintFuncation.GetAllUserInfoTO(machineNumber, objZkeeperToInfo);

                }

                return lstFPTemplatesTO;
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
            return null;

        }

        /// <summary>
        /// Old-routine variant of GetAllUserInfoTO, chosen by the target search when
        /// MachineFuncationTO equals 1.
        /// </summary>
        public ICollection<UserInfo> GetAllUserInfTOOld(int machineNumber)
        {
            try
            {
                lstFPTemplatesTO.Clear();
                objZkeeperTo.Disconnect();
                var IsMachineConnected = objZkeeperToInfo.Connect_Net(this.cBoxMachineTO.SelectedValue.ToString(), int.Parse(this.TxtPortTo.Text));
                if (IsMachineConnected)
                {
                    lstFPTemplatesTO = TransferFingerprintFuncation.GetAllUserInfTOOld(machineNumber, objZkeeperToInfo);

                }

                return lstFPTemplatesTO;
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Resets a grid before rebinding. A child control added by DisplayEmptyFrom or
        /// DisplayEmptyTO sits after the grid's own child controls, hence the index check. Columns
        /// are then cleared so that BindToGridView never stacks a second checkbox column.
        /// </summary>
        private void ClearGrid(DataGridView dataGridView)
        {
            if (dataGridView.Controls.Count > 2)
            {
                dataGridView.Controls.RemoveAt(2);
            }

            dataGridView.DataSource = null;
            dataGridView.Controls.Clear();
            dataGridView.Rows.Clear();
            dataGridView.Columns.Clear();
        }

        /// <summary>
        /// Clears the grid, then binds the list so that columns are generated from the item
        /// properties, and applies the shared styling. On failure it only logs.
        /// </summary>
        private void BindToGridView(object list, DataGridView dataGridView)
        {
            try
            {
                ClearGrid(dataGridView);
                dataGridView.DataSource = list;
                dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                UniversalStatic.ChangeGridProperties(dataGridView);

                // Only the source grid gets a selection column, inserted at index 0.
                // btnTransferEmployeeFingerprint_Click reads it by index 0 when counting and by
                // the name checkBoxColumn when collecting.
                if (dataGridView == dataGridInformation)
                {
                    DataGridViewCheckBoxColumn chkColumn = new DataGridViewCheckBoxColumn();
                    chkColumn.HeaderText = "";
                    chkColumn.Width = 30;
                    chkColumn.Name = "checkBoxColumn";
                    dataGridView.Columns.Insert(0, chkColumn);
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }

        /// <summary>
        /// Connects to the source device, or disconnects if already connected. On success it fills
        /// the info labels and immediately runs the source search.
        /// </summary>
        private void btnConnectFrom_Click(object sender, EventArgs e)
        {
            try
            {
                CZKEM objzkeem = new CZKEM();

                this.Cursor = Cursors.WaitCursor;
                ShowStatusBar(string.Empty, true);

                // A second click acts as Disconnect: the setter disconnects the client and resets
                // the UI.
                if (IsDeviceConnectedFrom)
                {
                    IsDeviceConnectedFrom = false;
                    this.Cursor = Cursors.Default;
                    return;
                }

                // SelectedValue is the IP because of the combo's ValueMember. With no item
                // selected it is null and ToString throws, which ends in the catch below.
                string _ipAddressText = this.cBoxMachineFrom.SelectedValue.ToString().Trim();
                string _portText = this.TxtPort.Text.Trim();
                if (_ipAddressText == string.Empty || _portText == string.Empty)
                    throw new Exception("The Device IP Address and Port is mandotory !!");

                // Non-numeric port text throws from int.Parse. Its message then goes to the log
                // and to the status bar in the catch.
                int _portNumber = int.Parse(_portText);
                if (!int.TryParse(_portText, out _portNumber))
                    throw new Exception("Not a valid port number" + _portNumber);

                var _isValidIpA = UniversalStatic.ValidateIP(_ipAddressText);
                if (!_isValidIpA)
                    throw new Exception("The Device IP is invalid !!" + _ipAddressText);

                // A new ZkemClient is created on each connect, with RaiseDeviceEventFrom as its
                // callback, so device events reach this form.
                objZkeeperFrom = new ZkemClient(RaiseDeviceEventFrom);
                IsDeviceConnectedFrom = objZkeeperFrom.Connect_Net(_ipAddressText, _portNumber);

                if (IsDeviceConnectedFrom)
                {
                    // Stores the value that later decides which reading routine the source search
                    // uses.
                    MachineFuncationFrom = MachinesBll.GetMachineDataById(_ipAddressText);
                    // The source side passes machine number 1 to the device helpers, and the
                    // target side passes 2.
                    int iMachineNumber = 1;
                    string Info = manipulator.FetchDeviceInfo(objZkeeperFrom, int.Parse(iMachineNumber.ToString()));
                    lblDeviceInfo.Text = Info;

                    string Firmware = manipulator.FirmwareVersion(objZkeeperFrom, int.Parse(iMachineNumber.ToString()));
                    lblFirmware.Text = Firmware;

                    // Loads the source users right away. This also opens objZkeeperFromInfo, which
                    // the transfer reads from later.
                    btnSearchUserInfo_Click(new object(), new EventArgs());
                }

            }
            catch (Exception ex)
            {
                this.LogException(ex);
                ShowStatusBar(ex.Message, false);
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// An empty or whitespace message hides the label. Otherwise type picks one of two
        /// background colours; callers pass true for normal notices and false for errors.
        /// </summary>
        public void ShowStatusBar(string message, bool type)
        {
            if (message.Trim() == string.Empty)
            {
                lblStatus.Visible = false;
            }
            else
            {
                lblStatus.Visible = true;
                lblStatus.Text = message;
                lblStatus.ForeColor = Color.White;
                if (type)
                    lblStatus.BackColor = Color.FromArgb(79, 208, 154);
                else
                    lblStatus.BackColor = Color.FromArgb(230, 112, 134);
            }
        }

        /// <summary>
        /// Called with true after connecting and false after disconnecting. The grid is cleared
        /// first in both cases. Connecting locks the IP and port inputs, shows the grid, enables
        /// the search inputs and hides the logo picture.
        /// </summary>
        private void ToggleControlsFrom(bool value)
        {
            ClearGrid(dataGridInformation);

            TxtPort.Enabled = !value;
            cBoxMachineFrom.Enabled = !value;
            dataGridInformation.Visible = value;
            txtSrchEnrollNumber.Enabled = value;
            txtSrchName.Enabled = value;
            txtSrchName.Enabled = value;
            btnSearchUserInfo.Enabled = value;
            btnSearchUserInfo.Enabled = value;
            pictureBoxFrom.Visible = !value;


        }

        /// <summary>
        /// Target counterpart of ToggleControlsFrom. It also enables or disables
        /// btnRestartDeviceTo, and it does not clear the grid.
        /// </summary>
        private void ToggleControlsTo(bool value)
        {
            TxtPortTo.Enabled = !value;
            cBoxMachineTO.Enabled = !value;
            dataGridInformationTO.Visible = value;
            txtSrchEnrollNumberTo.Enabled = value;
            txtSrchNameTo.Enabled = value;
            txtSrchNameTo.Enabled = value;
            btnSearchUserInfoTo.Enabled = value;
            btnRestartDeviceTo.Enabled = value;
            btnSearchUserInfoTo.Enabled = value;
            pictureBoxTo.Visible = !value;

        }

        /// <summary>
        /// Callback given to the source ZkemClient. Only "Disconnected" is handled; other actions
        /// are ignored. It writes the backing field rather than the property, so the setter's
        /// Disconnect call and status message do not run, and the UI reset is done here instead.
        /// </summary>
        private void RaiseDeviceEventFrom(object sender, string actionType)
        {
            try
            {
                switch (actionType)
                {
                    case "Disconnected":
                        ShowStatusBar("The device is switched off", true);
                        DisplayEmptyFrom();
                        btnConnectFrom.Text = "Connect";
                        isDeviceConnectedFrom = false;
                        ToggleControlsFrom(false);

                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }

        }

        /// <summary>
        /// Target counterpart of RaiseDeviceEventFrom, resetting the target grid, button and
        /// controls.
        /// </summary>
        private void RaiseDeviceEventTo(object sender, string actionType)
        {
            try
            {
                switch (actionType)
                {
                    case "Disconnected":
                        ShowStatusBar("The device is switched off", true);
                        DisplayEmptyTO();
                        btnConnectsTo.Text = "Connect";
                        isDeviceConnectedTo = false;
                        ToggleControlsTo(false);

                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }

        }

        /// <summary>
        /// Clears the source grid and shows the DataEmpty control inside it. ClearGrid removes this
        /// control again on the next bind.
        /// </summary>
        private void DisplayEmptyFrom()
        {
            this.ClearGrid(dataGridInformation);
            dataGridInformation.Controls.Add(new DataEmpty());
        }

        /// <summary>
        /// Target counterpart of DisplayEmptyFrom.
        /// </summary>
        private void DisplayEmptyTO()
        {
            this.ClearGrid(dataGridInformationTO);
            dataGridInformationTO.Controls.Add(new DataEmpty());
        }

        /// <summary>
        /// Target-side connect or disconnect, the same as btnConnectFrom_Click, except that only
        /// the device-info label is filled. It then runs the target search, which opens
        /// objZkeeperToInfo for the transfer.
        /// </summary>
        private void btnConnectsTo_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                ShowStatusBar(string.Empty, true);

                if (IsDeviceConnectedTo)
                {
                    IsDeviceConnectedTo = false;
                    this.Cursor = Cursors.Default;
                    return;
                }

                string _ipAddressText = this.cBoxMachineTO.SelectedValue.ToString().Trim();
                string _portText = this.TxtPortTo.Text.Trim();
                if (_ipAddressText == string.Empty || _portText == string.Empty)
                    throw new Exception("The Device IP Address and Port is mandotory !!");

                int _portNumber = int.Parse(_portText);
                if (!int.TryParse(_portText, out _portNumber))
                    throw new Exception("Not a valid port number");

                var _isValidIpA = UniversalStatic.ValidateIP(_ipAddressText);
                if (!_isValidIpA)
                    throw new Exception("The Device IP is invalid !!");

                objZkeeperTo = new ZkemClient(RaiseDeviceEventTo);
                IsDeviceConnectedTo = objZkeeperTo.Connect_Net(_ipAddressText, _portNumber);

                if (IsDeviceConnectedTo)
                {
                    MachineFuncationTO = MachinesBll.GetMachineDataById(_ipAddressText);
                    int iMachineNumber = 2;
                    string Info = manipulator.FetchDeviceInfo(objZkeeperTo, int.Parse(iMachineNumber.ToString()));

                    lblDeviceInfoTo.Text = Info;
                    btnSearchUserInfoTo_Click(new object(), new EventArgs());
                }

            }
            catch (Exception ex)
            {
                ShowStatusBar(ex.Message, false);
                this.LogException(ex);
            }
            this.Cursor = Cursors.Default;
        }

        private void LoadDataTO_Click(object sender, EventArgs e)
        {
            try
            {
                var lstFPTemplatesTO = GetAllUserInfoTO(2);
                if (lstFPTemplatesTO != null && lstFPTemplatesTO.Count > 0)
                {
                    BindToGridView(lstFPTemplatesTO, dataGridInformationTO);

                    ShowStatusBar(lstFPTemplatesTO.Count.ToString() + " Records Found !! " + cBoxMachineTO.Text, true);
                    RemoveDataGridViewColumn(dataGridInformationTO);
                    tabControlDevice.SelectTab("tabDeviceTo");

                }
                else
                    ShowStatusBar(lstFPTemplatesTO.Count.ToString() + " Not Found Records Found !!" + cBoxMachineTO.Text, false);
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }

        /// <summary>
        /// Checks that the combo text parses as an IP before pinging. This reads Text rather than
        /// SelectedValue, so a typed address can be pinged too.
        /// </summary>
        private void btnPingDeviceFrom_Click(object sender, EventArgs e)
        {
            try
            {
                ShowStatusBar(string.Empty, true);

                string _ipAddress = cBoxMachineFrom.Text.Trim();
                var _isValidIpA = UniversalStatic.ValidateIP(_ipAddress);
                if (!_isValidIpA)
                    throw new Exception("The Device IP Is Invalid !!");

                _isValidIpA = UniversalStatic.PingTheDevice(_ipAddress);
                if (_isValidIpA)
                    ShowStatusBar("The Device Is Active" + cBoxMachineFrom.Text, true);
                else
                    ShowStatusBar("Could Not Read Any Response" + cBoxMachineFrom.Text, false);
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }

        /// <summary>
        /// Target counterpart of btnPingDeviceFrom_Click.
        /// </summary>
        private void btnPingDeviceTO_Click(object sender, EventArgs e)
        {
            try
            {
                ShowStatusBar(string.Empty, true);

                string _ipAddress = cBoxMachineTO.Text.Trim();
                var _isValidIpA = UniversalStatic.ValidateIP(_ipAddress);
                if (!_isValidIpA)
                    throw new Exception("The Device IP Is Invalid !!");

                _isValidIpA = UniversalStatic.PingTheDevice(_ipAddress);
                if (_isValidIpA)
                    ShowStatusBar("The Device Is Active" + cBoxMachineTO.Text, true);
                else
                    ShowStatusBar("Could not read any response" + cBoxMachineTO.Text, false);
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }
        /// <summary>
        /// Passing false disables the whole home tab control, all tabs included, while a transfer
        /// runs; true re-enables it. The progress text is written in both cases, so callers that
        /// re-enable and want another message set it afterwards.
        /// </summary>
        private void DisableButtons(bool Enabled)
        {
            this.lblStatus.Text = "Employee Fingerprint Synchronization Is In Progress .....";
            this.tabControlHome.Enabled = Enabled;
            

        }
        /// <summary>
        /// Copies every checked source row to the target device. Both connection flags must be true
        /// and the two selected IPs must differ; otherwise a warning box is shown.
        /// </summary>
        private void btnTransferEmployeeFingerprint_Click(object sender, EventArgs e)
        {
            try
            {
                // Counts rows whose first cell, the checkbox column, is true. Unchecked cells hold
                // null, which Convert.ToBoolean turns into false.
                var count = dataGridInformation.Rows.Cast<DataGridViewRow>().Where(c => Convert.ToBoolean(c.Cells[0].Value).Equals(true)).Count();

                if (isDeviceConnectedFrom && isDeviceConnectedTo)
                {
                    // Compares the IP strings, so picking the same device on both sides is
                    // refused.
                    if (cBoxMachineFrom.SelectedValue.ToString() != cBoxMachineTO.SelectedValue.ToString())
                    {
                        string strAutno = string.Empty;

                        List<string> lstchkAutonos = new List<string>();
                        string strAuton = string.Empty;
                        bool isAutoenable = false;
                        if (count > 0)
                        {
                            // Locks the UI before the loop. UploadFTPTemplate, or LogException on
                            // failure, re-enables it.
                            DisableButtons(false);
                            foreach (System.Windows.Forms.DataGridViewRow row in dataGridInformation.Rows)
                            {

                                // Example: with rows for enroll numbers 5, 7 and 9 and only the
                                // first and last checked, the list becomes ["5", "9"].
                                isAutoenable = Convert.ToBoolean(row.Cells["checkBoxColumn"].Value);
                                if (isAutoenable)
                                {

                                    strAuton = row.Cells["EnrollNumber"].Value.ToString();
                                    lstchkAutonos.Add(strAuton);
                                }

                            }


                            // The returned list is not used here; the upload and history writing
                            // happen inside GetAllUserInfo.
                            GetAllUserInfo(lstchkAutonos);
                            
                           

                        }
                        else
                        {
                            DisableButtons(true);
                            MessageBox.Show("Selected Transfer Employee", "Warning");
                        }
                       

                    }

                    else
                    {
                        DisableButtons(true);
                        MessageBox.Show("Selected Onther Device IP-To", "Warning");
                    }
                }
                else
                {
                    DisableButtons(true);
                    MessageBox.Show("Device Not Connected", "Warning");
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }
        /// <summary>
        /// Fetches each listed user from the source through objZkeeperFromInfo, one call per enroll
        /// number, and then uploads the whole list to the target. It returns null if any step
        /// throws.
        /// </summary>
        public ICollection<UserInfo> GetAllUserInfo(List<string> enrollNumberList)
        {
            try
            {
                List<UserInfo> lst = new List<UserInfo>();
                foreach (var enrollNumber in enrollNumberList)
                {
                    UserInfo objUserInfo = new UserInfo();

                    objUserInfo = TransferFingerprintFuncation.GetUserInfo(objZkeeperFromInfo, enrollNumber);
                    lst.Add(objUserInfo);


                }
                UploadFTPTemplate(2, lst);
                return lst;
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Writes each user to the target through objZkeeperToInfo. A history entry is added only
        /// when SetUserInfo returns true, so failed users are skipped silently. Afterwards both
        /// searches rerun, the UI is re-enabled and the target device is refreshed and enabled.
        /// </summary>
        public bool UploadFTPTemplate(int machineNumber, List<UserInfo> lstUserInfo)
        {
            try
            {
                if (lstUserInfo.Count > 0)
                {

                    foreach (var objUserInfo in lstUserInfo)
                    {

                         // The machine number passed here is the literal 2, not the machineNumber
                         // parameter, which is used only for the RefreshData and EnableDevice
                         // calls below.
                         if( TransferFingerprintFuncation.SetUserInfo(2, objZkeeperToInfo, objUserInfo,MachineFuncationTO))
                        {
                             DataTransferFingerprintHistory(objUserInfo.EnrollNumber, objUserInfo.Name, objUserInfo.CardNumber);

                        }
                       


                    }
                   
                }
                else
                {
                    // An empty list unlocks the UI and returns before the grids are refreshed or
                    // the device is touched.
                    DisableButtons(true);
                    return false;
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex);
               return false;
            }
            // Rereads both devices so the grids show the state after the copy. These calls also
            // reconnect the CZKEM objects.
            btnSearchUserInfo_Click(new object(), new EventArgs());
            btnSearchUserInfoTo_Click(new object(), new EventArgs());
            DisableButtons(true);
            // Set after DisableButtons, because that call overwrites lblStatus with the progress
            // text.
            this.lblStatus.Text = "Successfully Sync Transfer Employee Fingerprint";
            objZkeeperTo.RefreshData(machineNumber);
            objZkeeperTo.EnableDevice(machineNumber, true);

            return true;
        }

        /// <summary>
        /// After confirmation it creates a new source ZkemClient and connects it, whatever the
        /// current state. Assigning through the property updates the UI, and on failure disconnects
        /// the client. It then asks for a restart using machine number 1.
        /// </summary>
        private void btnRestartDeviceFrom_Click(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("Do you wish to restart the device now ??", "Restart Device", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dialogResult == DialogResult.Yes)
            {
                

                string _ipAddressText = this.cBoxMachineFrom.SelectedValue.ToString().Trim();
                int _portNumber = int.Parse(this.TxtPort.Text.Trim());
                objZkeeperFrom = new ZkemClient(RaiseDeviceEventFrom);
                IsDeviceConnectedFrom = objZkeeperFrom.Connect_Net(_ipAddressText, _portNumber);


                // This runs even when the connect above returned false; the result picks the
                // status message.
                if (objZkeeperFrom.RestartDevice(1))
                    ShowStatusBar("The device is being restarted, Please wait...", true);
                else
                    ShowStatusBar("Operation failed,please try again", false);
            }
        }

        private void btnRestartDeviceTo_Click(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("Do you wish to restart the device now ??", "Restart Device", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dialogResult == DialogResult.Yes)
            {
                // The restart goes through the CZKEM connection the target's user search opened
                // after the connect (the search disconnects objZkeeperTo). The button is enabled
                // by ToggleControlsTo(true), which runs after a successful connect, and disabled
                // again on disconnect.
                if (objZkeeperToInfo.RestartDevice(2))
                    ShowStatusBar("The device is being restarted, Please wait...", true);
                else
                    ShowStatusBar("Operation failed,please try again", false);
            }
        }

        /// <summary>
        /// The designer's timer ticks every 1000 ms, so the label shows the local time in
        /// year-month-day 24-hour form, refreshed each second.
        /// </summary>
        private void TimeNow_Tick(object sender, EventArgs e)
        {
            this.lblTime.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Hides template and byte columns generated from UserInfo and keeps iFlag visible. Every
        /// named column must exist on the bound grid, because the string indexer gives null for an
        /// unknown name and setting Visible on it then throws.
        /// </summary>
        public void RemoveDataGridViewColumn(DataGridView dataGridView)
        {
            dataGridView.Columns["FingerIndex"].Visible = false;
            dataGridView.Columns["TmpData"].Visible = false;
            dataGridView.Columns["Privelage"].Visible = false;
            dataGridView.Columns["iFlag"].Visible = true;
            dataGridView.Columns["FaceIndex"].Visible = false;
            dataGridView.Columns["FaceTmpData"].Visible = false;
            dataGridView.Columns["LengthFace"].Visible = false;
            dataGridView.Columns["FaceTmpDatabyte"].Visible = false;
            dataGridView.Columns["TmpDatabyte"].Visible = false;
        }

        /// <summary>
        /// Central error sink. It unlocks the UI, appends a block with a separator, time, message
        /// and stack trace (plus the inner exception if present) to the log, shows a message box,
        /// switches to the log tab and reloads it. Any failure while logging is swallowed.
        /// </summary>
        private void LogException(Exception ex)
        {
            try
            {
               
                DisableButtons(true);
                TransferFingerprint frmMain = new TransferFingerprint();
                frmMain.Enabled = true;
                // The path is relative, so it resolves against the process's current directory.
                File.AppendAllText("LogFile.txt", Environment.NewLine + "*********************************************" + System.DateTime.Now.ToString() + "*********************************************");
                File.AppendAllText("LogFile.txt", Environment.NewLine + System.DateTime.Now.ToString() + ":- Main Exception:");
                File.AppendAllText("LogFile.txt", Environment.NewLine + ex.Message);
                File.AppendAllText("LogFile.txt", Environment.NewLine + ex.StackTrace);

                if (ex.InnerException != null)
                {
                    File.AppendAllText("LogFile.txt", Environment.NewLine + Environment.NewLine + "Inner Exception:");
                    File.AppendAllText("LogFile.txt", Environment.NewLine + ex.InnerException.Message);
                    File.AppendAllText("LogFile.txt", Environment.NewLine + ex.InnerException.StackTrace);
                }
                MessageBox.Show("Please Read The Error In The File 'LogFile.txt' To Find Out The Problem", "Message Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                // Index 1 is the Log Error tab, the second page added to tabControlHome in the
                // designer.
                tabControlHome.SelectedIndex = 1;
                LogFile();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Loads the whole LogFile.txt next to the entry assembly into the read-only log box. A
        /// missing file throws here; the constructor creates it first.
        /// </summary>
        public void LogFile()
        {
            string ExePath = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + "/LogFile.txt";
            StreamReader reader = new StreamReader(ExePath);
            txtLogError.Text = "";
            txtLogError.Text = reader.ReadToEnd();
            reader.Close();
        }
        /// <summary>
        /// Creates an empty LogFile.txt beside the executing assembly if there is none, so that
        /// LogFile can read it at startup.
        /// </summary>
        private void CreateFilelogAndSettings()
        {
            string exe_path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            exe_path = "";
            exe_path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            exe_path += "/LogFile.txt";
            if (!File.Exists(exe_path))
            {
                // File.Create returns an open stream; closing it releases the handle so that later
                // reads and appends can open the file.
                File.Create(exe_path).Close();
            }

        }
        /// <summary>
        /// Appends one Person record to TransferFingerprintHistory.xml beside the assembly: source
        /// and target IP text, enroll number, name, card number and the current time in the current
        /// culture's format. The first call creates the file with a declaration, a comment and the
        /// TransferFingerprint root.
        /// </summary>
        private void DataTransferFingerprintHistory(string sdwEnrollNumber, string sName, string acardNumber)
        {

            string exe_path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);


            string historyFilePath = exe_path + "/TransferFingerprintHistory.xml";
            XmlDocument doc = new XmlDocument();
            string PathEntFile = historyFilePath;
            if (!File.Exists(historyFilePath))
            {
                XmlTextWriter writer = new XmlTextWriter(historyFilePath, System.Text.Encoding.UTF8);
                XmlDeclaration xdecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                XmlComment xcmt = doc.CreateComment("This is an XML Generated File");
                XmlElement XETransferFingerprint = doc.CreateElement("TransferFingerprint");
                XmlElement XEPerson = doc.CreateElement("Person");
                XmlElement XEDeviceIPFrom = doc.CreateElement("DeviceIPFrom");
                XmlElement XEDeviceIPTo = doc.CreateElement("DeviceIPTo");
                XmlElement XEEnrollNumber = doc.CreateElement("EnrollNumber");
                XmlElement XEName = doc.CreateElement("Name");
                XmlElement XECardNumber = doc.CreateElement("CardNumber");
                XmlElement XEDateTransferFingerprint = doc.CreateElement("DateTransferFingerprint");
                XEDeviceIPFrom.InnerText = this.cBoxMachineFrom.Text;
                XEDeviceIPTo.InnerText = this.cBoxMachineTO.Text;
                XEEnrollNumber.InnerText = sdwEnrollNumber;
                XEName.InnerText = sName;
                XECardNumber.InnerText = acardNumber;
                XEDateTransferFingerprint.InnerText = DateTime.Now.ToString();

                doc.AppendChild(xdecl);
                doc.AppendChild(xcmt);
                doc.AppendChild(XETransferFingerprint);
                XETransferFingerprint.AppendChild(XEPerson);
                XEPerson.AppendChild(XEDeviceIPFrom);
                XEPerson.AppendChild(XEDeviceIPTo);
                XEPerson.AppendChild(XEEnrollNumber);
                XEPerson.AppendChild(XEName);
                XEPerson.AppendChild(XECardNumber);
                XEPerson.AppendChild(XEDateTransferFingerprint);

                doc.Save(writer);
                writer.Close();
            }

            else
            {
                // For an existing file, the new Person is appended under the current root element
                // and the file is rewritten in full.
                doc.Load(PathEntFile);
                XmlElement root = doc.DocumentElement;
                XmlElement XEPerson = doc.CreateElement("Person");
                XmlElement XEDeviceIPFrom = doc.CreateElement("DeviceIPFrom");
                XmlElement XEDeviceIPTo = doc.CreateElement("DeviceIPTo");
                XmlElement XEEnrollNumber = doc.CreateElement("EnrollNumber");
                XmlElement XEName = doc.CreateElement("Name");
                XmlElement XECardNumber = doc.CreateElement("CardNumber");
                XmlElement XEDateTransferFingerprint = doc.CreateElement("DateTransferFingerprint");

                XEDeviceIPFrom.InnerText = this.cBoxMachineFrom.Text;
                XEDeviceIPTo.InnerText = this.cBoxMachineTO.Text;
                XEEnrollNumber.InnerText = sdwEnrollNumber;
                XEName.InnerText = sName;
                XECardNumber.InnerText = acardNumber;
                XEDateTransferFingerprint.InnerText = DateTime.Now.ToString();

                XEPerson.AppendChild(XEDeviceIPFrom);
                XEPerson.AppendChild(XEDeviceIPTo);
                XEPerson.AppendChild(XEEnrollNumber);
                XEPerson.AppendChild(XEName);
                XEPerson.AppendChild(XECardNumber);
                XEPerson.AppendChild(XEDateTransferFingerprint);
                root.AppendChild(XEPerson);

                doc.Save(PathEntFile);
            }
            // Rebinds the history grid so the new entry appears without pressing Reload.
            LoadHistory();
            // The column comes from XML text, so this sort compares the date strings as text.
            GridViewTransferFingerprintHistory.Sort(GridViewTransferFingerprintHistory.Columns["DateTransferFingerprint"], ListSortDirection.Ascending);
        }

        /// <summary>
        /// Shows the history file in its grid if the file exists. Before the first transfer there
        /// is no file, and the grid stays empty.
        /// </summary>
        private void LoadHistory()
        {
            string exe_path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);



            exe_path += "/TransferFingerprintHistory.xml";
            if (File.Exists(exe_path))
            {

                string xmlData = File.ReadAllText(exe_path);
                DataTable objDataTable = ConvertXmlStringToDatatable(xmlData);
                GridViewTransferFingerprintHistory.DataSource = objDataTable;
                // Widths are set by position in the table built from the Person elements: 0 and 1
                // are the IPs, 3 is the name, 4 the card and 5 the date. Index 2, the enroll
                // number, keeps its default width.
                GridViewTransferFingerprintHistory.Columns[0].Width = 120;
                GridViewTransferFingerprintHistory.Columns[1].Width = 120;
                GridViewTransferFingerprintHistory.Columns[3].Width = 200;
                GridViewTransferFingerprintHistory.Columns[4].Width = 150;
                GridViewTransferFingerprintHistory.Columns[5].Width = 150;

            }

        }

        /// <summary>
        /// Reads the XML into a DataSet and returns the first table, which is the one holding the
        /// Person rows. XML without any table throws at Tables[0].
        /// </summary>
        public static DataTable ConvertXmlStringToDatatable(string xmlData)
        {
            StringReader stringReader = new StringReader(xmlData);
            DataSet ds = new DataSet();
            ds.ReadXml(stringReader);
            return ds.Tables[0];
        }

        /// <summary>
        /// Rereads the history file on demand.
        /// </summary>
        private void btnReloadHistory_Click(object sender, EventArgs e)
        {

            LoadHistory();
        }

        /// <summary>
        /// Opens the help tab's link with the system's default handler.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://www.vendor.example/");
        }

        /// <summary>
        /// Opens a new form of type T as a maximized child window with this form as its MDI parent.
        /// </summary>
        private void ShowForm<T>()
        where T : Form, new()
        {
            var form = new T();
            form.MdiParent = this;
            form.WindowState = FormWindowState.Maximized;

            form.Show();
        }
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            this.ShowForm<TransferFingerprint>();
        }

        /// <summary>
        /// Closes this form.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Empties LogFile.txt beside the entry assembly and reloads the now empty log box.
        /// </summary>
        private void btnDeleteLog_Click(object sender, EventArgs e)
        {
            string ExePath = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + "/LogFile.txt";
            File.WriteAllText(ExePath, string.Empty);
            LogFile();
        }

        /// <summary>
        /// Reads the source users and binds them to the source grid with its checkbox column. It
        /// runs on a button click, after a connect and after a transfer. The button stays disabled
        /// while it runs and is re-enabled on every path.
        /// </summary>
        private void btnSearchUserInfo_Click(object sender, EventArgs e)
        {
            try
            {
                string _ipAddress = cBoxMachineFrom.SelectedValue.ToString().Trim();


                btnSearchUserInfo.Enabled = false;

                List<UserInfo> SearchlstFPTemplates = new List<UserInfo>();
                List<UserInfo> lstFPTemplates = SearchlstFPTemplates;


                // The device is read again when either search box is empty; when both hold text,
                // no read happens here.
                if (string.IsNullOrEmpty(txtSrchEnrollNumber.Text) || string.IsNullOrEmpty(txtSrchName.Text))
                {


                    int iMachineNumber = 1;
                    // MachineFuncationFrom was set at connect time; 1 selects the Old routine and
                    // anything else, including null, the newer one. Machine number 1 is passed in
                    // both cases.
                    if (MachineFuncationFrom == 1)
                    {
                        lstFPTemplates = (List<UserInfo>)GetAllUserInfoFromOld(iMachineNumber);
                        ClearGrid(dataGridInformation);
                        foreach (var obj in this.lstFPTemplates)
                        {

                            bool result;
                            int number;

                            // Use int.TryParse to convert the string  
                            result = int.TryParse(txtSrchEnrollNumber.Text, out number);

                            if (obj.EnrollNumberInt == number && obj.Name.Contains(txtSrchName.Text))
                            { SearchlstFPTemplates.Add(obj); }
                            else
                            {
                                SearchlstFPTemplates.Remove(obj);
                            }

                        }


                    }
                    else
                    {

                        lstFPTemplates = (List<UserInfo>)GetAllUserInfoFrom(iMachineNumber);
                        ClearGrid(dataGridInformation);

                        foreach (var obj in this.lstFPTemplates)
                        {
                            if (obj.EnrollNumber.Contains(txtSrchEnrollNumber.Text) && obj.Name.Contains(txtSrchName.Text))
                            { SearchlstFPTemplates.Add(obj); }
                            else
                            {
                                SearchlstFPTemplates.Remove(obj);
                            }

                        }
                    }
                }

                // The list bound is the one returned by the read above. After a successful bind
                // the template columns are hidden and the source tab is brought to the front.
                if (lstFPTemplates != null && lstFPTemplates.Count > 0)
                {
                    BindToGridView(lstFPTemplates, dataGridInformation);

                    ShowStatusBar(lstFPTemplates.Count.ToString() + " records found !!" + cBoxMachineFrom.Text, true);
                    RemoveDataGridViewColumn(dataGridInformation);
                    tabControlDevice.SelectTab("tabDeviceFrom");
                    btnSearchUserInfo.Enabled = true;
                }
                else
                {
                    BindToGridView(lstFPTemplates, dataGridInformation);
                    ShowStatusBar(lstFPTemplates.Count.ToString() + "not found records found !!" + cBoxMachineFrom.Text, false);
                    btnSearchUserInfo.Enabled = true;
                }


            }
            catch (Exception ex)
            {
                btnSearchUserInfo.Enabled = true;
                this.LogException(ex);
            }

        }

        /// <summary>
        /// Target-side search, run by its button, after a target connect and after a transfer.
        /// Reading it is what opens objZkeeperToInfo for the transfer.
        /// </summary>
        private void btnSearchUserInfoTo_Click(object sender, EventArgs e)
        {
            try
            {
                string _ipAddress = cBoxMachineTO.SelectedValue.ToString().Trim();
                btnSearchUserInfoTo.Enabled = false;
                List<UserInfo> SearchlstFPTemplatesTO = new List<UserInfo>();
                List<UserInfo> lstFPTemplatesTO = SearchlstFPTemplatesTO;




                // Unlike the source search, the device is read again only when both boxes are
                // empty.
                if (string.IsNullOrEmpty(txtSrchEnrollNumberTo.Text) && string.IsNullOrEmpty(txtSrchNameTo.Text))
                {
                    this.lstFPTemplatesTO.Clear();
                    lstFPTemplatesTO.Clear();
                    // A MachineFuncationTO of 1 selects the Old routine. Machine number 2 is
                    // passed in both cases.
                    if (MachineFuncationTO == 1)
                    {
                        lstFPTemplatesTO = (List<UserInfo>)GetAllUserInfTOOld(2);
                    }
                    else
                    {
                        lstFPTemplatesTO = (List<UserInfo>)GetAllUserInfoTO(2);
                    }

                }


                foreach (var obj in this.lstFPTemplatesTO)
                {
                    if (obj.EnrollNumber.Contains(txtSrchEnrollNumberTo.Text) || obj.Name.Contains(txtSrchNameTo.Text))
                    { SearchlstFPTemplatesTO.Add(obj); }
                }

                // On a non-empty result the grid is bound, the template columns are hidden and the
                // target tab is selected; otherwise the grid is bound to the empty list and an
                // error-coloured status is shown.
                if (lstFPTemplatesTO != null && lstFPTemplatesTO.Count > 0)
                {
                    BindToGridView(lstFPTemplatesTO, dataGridInformationTO);

                    ShowStatusBar(lstFPTemplatesTO.Count.ToString() + " records found !!" + cBoxMachineTO.Text, true);
                    RemoveDataGridViewColumn(dataGridInformationTO);
                    tabControlDevice.SelectTab("tabDeviceTo");
                    btnSearchUserInfoTo.Enabled = true;
                }
                else
                {
                    BindToGridView(lstFPTemplatesTO, dataGridInformationTO);
                    ShowStatusBar(lstFPTemplatesTO.Count.ToString() + "not found records found !!" + cBoxMachineTO.Text, false);
                    btnSearchUserInfoTo.Enabled = true;
                }


            }
            catch (Exception ex)
            {
                btnSearchUserInfoTo.Enabled = true;
                this.LogException(ex);
            }

        }


    }
}
