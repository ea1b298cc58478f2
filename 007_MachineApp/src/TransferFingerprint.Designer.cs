namespace MachineApp
{
    partial class TransferFingerprint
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransferFingerprint));
            this.tabControlHome = new System.Windows.Forms.TabControl();
            this.tabPage7 = new System.Windows.Forms.TabPage();
            this.button1 = new System.Windows.Forms.Button();
            this.lblTime = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lblDeviceInfoTo = new System.Windows.Forms.Label();
            this.btnRestartDeviceTo = new System.Windows.Forms.Button();
            this.cBoxMachineTO = new System.Windows.Forms.ComboBox();
            this.btnPingDeviceTO = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnConnectsTo = new System.Windows.Forms.Button();
            this.TxtPortTo = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxFIngerCardFrom = new System.Windows.Forms.CheckBox();
            this.checkBoxFaceFingerFrom = new System.Windows.Forms.CheckBox();
            this.checkBoxFingerPrintFrom = new System.Windows.Forms.CheckBox();
            this.lblFirmware = new System.Windows.Forms.Label();
            this.lblDeviceInfo = new System.Windows.Forms.Label();
            this.btnRestartDeviceFrom = new System.Windows.Forms.Button();
            this.TxtPort = new System.Windows.Forms.TextBox();
            this.cBoxMachineFrom = new System.Windows.Forms.ComboBox();
            this.btnPingDeviceFrom = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.btnConnectFrom = new System.Windows.Forms.Button();
            this.btnTransferEmployeeFingerprint = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.tabControlDevice = new System.Windows.Forms.TabControl();
            this.tabDeviceFrom = new System.Windows.Forms.TabPage();
            this.pictureBoxFrom = new System.Windows.Forms.PictureBox();
            this.btnSearchUserInfo = new System.Windows.Forms.Button();
            this.txtSrchName = new System.Windows.Forms.TextBox();
            this.txtSrchEnrollNumber = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.dataGridInformation = new System.Windows.Forms.DataGridView();
            this.label12 = new System.Windows.Forms.Label();
            this.tabDeviceTo = new System.Windows.Forms.TabPage();
            this.pictureBoxTo = new System.Windows.Forms.PictureBox();
            this.btnSearchUserInfoTo = new System.Windows.Forms.Button();
            this.txtSrchNameTo = new System.Windows.Forms.TextBox();
            this.txtSrchEnrollNumberTo = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.dataGridInformationTO = new System.Windows.Forms.DataGridView();
            this.tabPageError = new System.Windows.Forms.TabPage();
            this.btnDeleteLog = new System.Windows.Forms.Button();
            this.txtLogError = new System.Windows.Forms.TextBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.btnReloadHistory = new System.Windows.Forms.Button();
            this.GridViewTransferFingerprintHistory = new System.Windows.Forms.DataGridView();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.TimeNow = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.tabControlHome.SuspendLayout();
            this.tabPage7.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabControlDevice.SuspendLayout();
            this.tabDeviceFrom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFrom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridInformation)).BeginInit();
            this.tabDeviceTo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridInformationTO)).BeginInit();
            this.tabPageError.SuspendLayout();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridViewTransferFingerprintHistory)).BeginInit();
            this.tabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControlHome
            // 
            this.tabControlHome.Controls.Add(this.tabPage7);
            this.tabControlHome.Controls.Add(this.tabPageError);
            this.tabControlHome.Controls.Add(this.tabPage3);
            this.tabControlHome.Controls.Add(this.tabPage4);
            this.tabControlHome.Location = new System.Drawing.Point(5, 5);
            this.tabControlHome.Name = "tabControlHome";
            this.tabControlHome.SelectedIndex = 0;
            this.tabControlHome.Size = new System.Drawing.Size(935, 593);
            this.tabControlHome.TabIndex = 896;
            // 
            // tabPage7
            // 
            this.tabPage7.BackColor = System.Drawing.Color.White;
            this.tabPage7.Controls.Add(this.button1);
            this.tabPage7.Controls.Add(this.lblTime);
            this.tabPage7.Controls.Add(this.label1);
            this.tabPage7.Controls.Add(this.groupBox2);
            this.tabPage7.Controls.Add(this.groupBox1);
            this.tabPage7.Controls.Add(this.btnTransferEmployeeFingerprint);
            this.tabPage7.Controls.Add(this.lblStatus);
            this.tabPage7.Controls.Add(this.tabControlDevice);
            this.tabPage7.Location = new System.Drawing.Point(4, 22);
            this.tabPage7.Name = "tabPage7";
            this.tabPage7.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage7.Size = new System.Drawing.Size(927, 567);
            this.tabPage7.TabIndex = 0;
            this.tabPage7.Text = "Sync Transfer Employee Fingerprint";
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.Red;
            this.button1.FlatAppearance.BorderSize = 0;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.ForeColor = System.Drawing.Color.White;
            this.button1.Location = new System.Drawing.Point(687, 113);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 927;
            this.button1.Text = "Close";
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // lblTime
            // 
            this.lblTime.AutoSize = true;
            this.lblTime.Location = new System.Drawing.Point(74, 113);
            this.lblTime.Name = "lblTime";
            this.lblTime.Size = new System.Drawing.Size(0, 13);
            this.lblTime.TabIndex = 926;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.FromArgb(71, 75, 79);
            this.label1.Location = new System.Drawing.Point(10, 112);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 925;
            this.label1.Text = "Date Now :";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.lblDeviceInfoTo);
            this.groupBox2.Controls.Add(this.btnRestartDeviceTo);
            this.groupBox2.Controls.Add(this.cBoxMachineTO);
            this.groupBox2.Controls.Add(this.btnPingDeviceTO);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.btnConnectsTo);
            this.groupBox2.Controls.Add(this.TxtPortTo);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Location = new System.Drawing.Point(485, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(438, 100);
            this.groupBox2.TabIndex = 924;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Device To";
            // 
            // lblDeviceInfoTo
            // 
            this.lblDeviceInfoTo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDeviceInfoTo.ForeColor = System.Drawing.Color.Black;
            this.lblDeviceInfoTo.Location = new System.Drawing.Point(72, 14);
            this.lblDeviceInfoTo.Name = "lblDeviceInfoTo";
            this.lblDeviceInfoTo.Size = new System.Drawing.Size(261, 20);
            this.lblDeviceInfoTo.TabIndex = 916;
            this.lblDeviceInfoTo.Text = "Device Info : --";
            // 
            // btnRestartDeviceTo
            // 
            this.btnRestartDeviceTo.BackColor = System.Drawing.Color.FromArgb(76, 76, 76);
            this.btnRestartDeviceTo.FlatAppearance.BorderSize = 0;
            this.btnRestartDeviceTo.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(120, 188, 39);
            this.btnRestartDeviceTo.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(120, 188, 39);
            this.btnRestartDeviceTo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRestartDeviceTo.ForeColor = System.Drawing.Color.White;
            this.btnRestartDeviceTo.Location = new System.Drawing.Point(337, 71);
            this.btnRestartDeviceTo.Name = "btnRestartDeviceTo";
            this.btnRestartDeviceTo.Size = new System.Drawing.Size(91, 23);
            this.btnRestartDeviceTo.TabIndex = 922;
            this.btnRestartDeviceTo.Text = "Restart Device";
            this.btnRestartDeviceTo.UseVisualStyleBackColor = false;
            this.btnRestartDeviceTo.Click += new System.EventHandler(this.btnRestartDeviceTo_Click);
            // 
            // cBoxMachineTO
            // 
            this.cBoxMachineTO.BackColor = System.Drawing.Color.White;
            this.cBoxMachineTO.ForeColor = System.Drawing.Color.Black;
            this.cBoxMachineTO.FormattingEnabled = true;
            this.cBoxMachineTO.Location = new System.Drawing.Point(73, 41);
            this.cBoxMachineTO.Name = "cBoxMachineTO";
            this.cBoxMachineTO.Size = new System.Drawing.Size(175, 21);
            this.cBoxMachineTO.TabIndex = 898;
            // 
            // btnPingDeviceTO
            // 
            this.btnPingDeviceTO.BackColor = System.Drawing.Color.FromArgb(76, 76, 76);
            this.btnPingDeviceTO.FlatAppearance.BorderSize = 0;
            this.btnPingDeviceTO.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(120, 188, 39);
            this.btnPingDeviceTO.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(120, 188, 39);
            this.btnPingDeviceTO.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPingDeviceTO.ForeColor = System.Drawing.Color.White;
            this.btnPingDeviceTO.Location = new System.Drawing.Point(337, 11);
            this.btnPingDeviceTO.Name = "btnPingDeviceTO";
            this.btnPingDeviceTO.Size = new System.Drawing.Size(91, 23);
            this.btnPingDeviceTO.TabIndex = 921;
            this.btnPingDeviceTO.Text = "Ping Device";
            this.btnPingDeviceTO.UseVisualStyleBackColor = false;
            this.btnPingDeviceTO.Click += new System.EventHandler(this.btnPingDeviceTO_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.ForeColor = System.Drawing.Color.FromArgb(71, 75, 79);
            this.label6.Location = new System.Drawing.Point(3, 41);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(68, 13);
            this.label6.TabIndex = 902;
            this.label6.Text = "Device IP-To";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.Color.FromArgb(71, 75, 79);
            this.label4.Location = new System.Drawing.Point(251, 45);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(27, 13);
            this.label4.TabIndex = 905;
            this.label4.Text = "Port";
            // 
            // btnConnectsTo
            // 
            this.btnConnectsTo.BackColor = System.Drawing.Color.FromArgb(76, 76, 76);
            this.btnConnectsTo.FlatAppearance.BorderSize = 0;
            this.btnConnectsTo.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(120, 188, 39);
            this.btnConnectsTo.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(120, 188, 39);
            this.btnConnectsTo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConnectsTo.ForeColor = System.Drawing.Color.White;
            this.btnConnectsTo.Location = new System.Drawing.Point(337, 40);
            this.btnConnectsTo.Name = "btnConnectsTo";
            this.btnConnectsTo.Size = new System.Drawing.Size(91, 23);
            this.btnConnectsTo.TabIndex = 920;
            this.btnConnectsTo.Text = "Connect";
            this.btnConnectsTo.UseVisualStyleBackColor = false;
            this.btnConnectsTo.Click += new System.EventHandler(this.btnConnectsTo_Click);
            // 
            // TxtPortTo
            // 
            this.TxtPortTo.Location = new System.Drawing.Point(279, 41);
            this.TxtPortTo.Name = "TxtPortTo";
            this.TxtPortTo.Size = new System.Drawing.Size(54, 20);
            this.TxtPortTo.TabIndex = 908;
            this.TxtPortTo.Text = "4370";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(255, 45);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(27, 13);
            this.label8.TabIndex = 906;
            this.label8.Text = "Port";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBoxFIngerCardFrom);
            this.groupBox1.Controls.Add(this.checkBoxFaceFingerFrom);
            this.groupBox1.Controls.Add(this.checkBoxFingerPrintFrom);
            this.groupBox1.Controls.Add(this.lblFirmware);
            this.groupBox1.Controls.Add(this.lblDeviceInfo);
            this.groupBox1.Controls.Add(this.btnRestartDeviceFrom);
            this.groupBox1.Controls.Add(this.TxtPort);
            this.groupBox1.Controls.Add(this.cBoxMachineFrom);
            this.groupBox1.Controls.Add(this.btnPingDeviceFrom);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.btnConnectFrom);
            this.groupBox1.Location = new System.Drawing.Point(6, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(473, 100);
            this.groupBox1.TabIndex = 923;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Device From";
            // 
            // checkBoxFIngerCardFrom
            // 
            this.checkBoxFIngerCardFrom.AutoSize = true;
            this.checkBoxFIngerCardFrom.Location = new System.Drawing.Point(294, 73);
            this.checkBoxFIngerCardFrom.Name = "checkBoxFIngerCardFrom";
            this.checkBoxFIngerCardFrom.Size = new System.Drawing.Size(84, 17);
            this.checkBoxFIngerCardFrom.TabIndex = 924;
            this.checkBoxFIngerCardFrom.Text = "FInger Card";
            this.checkBoxFIngerCardFrom.UseVisualStyleBackColor = true;
            // 
            // checkBoxFaceFingerFrom
            // 
            this.checkBoxFaceFingerFrom.AutoSize = true;
            this.checkBoxFaceFingerFrom.Location = new System.Drawing.Point(183, 73);
            this.checkBoxFaceFingerFrom.Name = "checkBoxFaceFingerFrom";
            this.checkBoxFaceFingerFrom.Size = new System.Drawing.Size(85, 17);
            this.checkBoxFaceFingerFrom.TabIndex = 924;
            this.checkBoxFaceFingerFrom.Text = "Finger Face ";
            this.checkBoxFaceFingerFrom.UseVisualStyleBackColor = true;
            // 
            // checkBoxFingerPrintFrom
            // 
            this.checkBoxFingerPrintFrom.AutoSize = true;
            this.checkBoxFingerPrintFrom.Checked = true;
            this.checkBoxFingerPrintFrom.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFingerPrintFrom.Enabled = false;
            this.checkBoxFingerPrintFrom.Location = new System.Drawing.Point(84, 73);
            this.checkBoxFingerPrintFrom.Name = "checkBoxFingerPrintFrom";
            this.checkBoxFingerPrintFrom.Size = new System.Drawing.Size(81, 17);
            this.checkBoxFingerPrintFrom.TabIndex = 923;
            this.checkBoxFingerPrintFrom.Text = "Finger Print";
            this.checkBoxFingerPrintFrom.UseVisualStyleBackColor = true;
            // 
            // lblFirmware
            // 
            this.lblFirmware.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFirmware.Location = new System.Drawing.Point(199, 16);
            this.lblFirmware.Name = "lblFirmware";
            this.lblFirmware.Size = new System.Drawing.Size(177, 21);
            this.lblFirmware.TabIndex = 915;
            this.lblFirmware.Text = "Firmware : --";
            // 
            // lblDeviceInfo
            // 
            this.lblDeviceInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDeviceInfo.Location = new System.Drawing.Point(1, 16);
            this.lblDeviceInfo.Name = "lblDeviceInfo";
            this.lblDeviceInfo.Size = new System.Drawing.Size(200, 21);
            this.lblDeviceInfo.TabIndex = 915;
            this.lblDeviceInfo.Text = "Device Info : --";
            // 
            // btnRestartDeviceFrom
            // 
            this.btnRestartDeviceFrom.AccessibleRole = System.Windows.Forms.AccessibleRole.IpAddress;
            this.btnRestartDeviceFrom.BackColor = System.Drawing.Color.FromArgb(120, 188, 39);
            this.btnRestartDeviceFrom.FlatAppearance.BorderSize = 0;
            this.btnRestartDeviceFrom.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(76, 76, 76);
            this.btnRestartDeviceFrom.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRestartDeviceFrom.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.btnRestartDeviceFrom.Location = new System.Drawing.Point(380, 67);
            this.btnRestartDeviceFrom.Name = "btnRestartDeviceFrom";
            this.btnRestartDeviceFrom.Size = new System.Drawing.Size(87, 23);
            this.btnRestartDeviceFrom.TabIndex = 922;
            this.btnRestartDeviceFrom.Text = "Restart Device";
            this.btnRestartDeviceFrom.UseVisualStyleBackColor = false;
            this.btnRestartDeviceFrom.Click += new System.EventHandler(this.btnRestartDeviceFrom_Click);
            // 
            // TxtPort
            // 
            this.TxtPort.Location = new System.Drawing.Point(312, 39);
            this.TxtPort.Name = "TxtPort";
            this.TxtPort.Size = new System.Drawing.Size(54, 20);
            this.TxtPort.TabIndex = 907;
            this.TxtPort.Text = "4370";
            // 
            // cBoxMachineFrom
            // 
            this.cBoxMachineFrom.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cBoxMachineFrom.FormattingEnabled = true;
            this.cBoxMachineFrom.Location = new System.Drawing.Point(87, 40);
            this.cBoxMachineFrom.Name = "cBoxMachineFrom";
            this.cBoxMachineFrom.Size = new System.Drawing.Size(189, 21);
            this.cBoxMachineFrom.TabIndex = 895;
            // 
            // btnPingDeviceFrom
            // 
            this.btnPingDeviceFrom.BackColor = System.Drawing.Color.FromArgb(120, 188, 39);
            this.btnPingDeviceFrom.FlatAppearance.BorderSize = 0;
            this.btnPingDeviceFrom.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(76, 76, 76);
            this.btnPingDeviceFrom.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPingDeviceFrom.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.btnPingDeviceFrom.Location = new System.Drawing.Point(380, 9);
            this.btnPingDeviceFrom.Name = "btnPingDeviceFrom";
            this.btnPingDeviceFrom.Size = new System.Drawing.Size(87, 23);
            this.btnPingDeviceFrom.TabIndex = 921;
            this.btnPingDeviceFrom.Text = "Ping Device";
            this.btnPingDeviceFrom.UseVisualStyleBackColor = false;
            this.btnPingDeviceFrom.Click += new System.EventHandler(this.btnPingDeviceFrom_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.Color.FromArgb(71, 75, 79);
            this.label5.Location = new System.Drawing.Point(4, 42);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(80, 13);
            this.label5.TabIndex = 901;
            this.label5.Text = "Device IP-From";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(284, 43);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(27, 13);
            this.label7.TabIndex = 904;
            this.label7.Text = "Port";
            // 
            // btnConnectFrom
            // 
            this.btnConnectFrom.BackColor = System.Drawing.Color.FromArgb(120, 188, 39);
            this.btnConnectFrom.FlatAppearance.BorderSize = 0;
            this.btnConnectFrom.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(76, 76, 76);
            this.btnConnectFrom.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConnectFrom.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.btnConnectFrom.Location = new System.Drawing.Point(380, 37);
            this.btnConnectFrom.Name = "btnConnectFrom";
            this.btnConnectFrom.Size = new System.Drawing.Size(87, 23);
            this.btnConnectFrom.TabIndex = 914;
            this.btnConnectFrom.Text = "Connect";
            this.btnConnectFrom.UseVisualStyleBackColor = true;
            this.btnConnectFrom.Click += new System.EventHandler(this.btnConnectFrom_Click);
            // 
            // btnTransferEmployeeFingerprint
            // 
            this.btnTransferEmployeeFingerprint.BackColor = System.Drawing.Color.FromArgb(120, 188, 39);
            this.btnTransferEmployeeFingerprint.FlatAppearance.BorderSize = 0;
            this.btnTransferEmployeeFingerprint.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(76, 76, 76);
            this.btnTransferEmployeeFingerprint.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnTransferEmployeeFingerprint.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnTransferEmployeeFingerprint.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.btnTransferEmployeeFingerprint.Location = new System.Drawing.Point(329, 109);
            this.btnTransferEmployeeFingerprint.Name = "btnTransferEmployeeFingerprint";
            this.btnTransferEmployeeFingerprint.Size = new System.Drawing.Size(304, 26);
            this.btnTransferEmployeeFingerprint.TabIndex = 6;
            this.btnTransferEmployeeFingerprint.Text = "Sync Transfer Employee Fingerprint";
            this.btnTransferEmployeeFingerprint.UseVisualStyleBackColor = false;
            this.btnTransferEmployeeFingerprint.Click += new System.EventHandler(this.btnTransferEmployeeFingerprint_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(6, 533);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Padding = new System.Windows.Forms.Padding(0, 4, 0, 5);
            this.lblStatus.Size = new System.Drawing.Size(0, 27);
            this.lblStatus.TabIndex = 7;
            // 
            // tabControlDevice
            // 
            this.tabControlDevice.Controls.Add(this.tabDeviceFrom);
            this.tabControlDevice.Controls.Add(this.tabDeviceTo);
            this.tabControlDevice.Location = new System.Drawing.Point(6, 139);
            this.tabControlDevice.Name = "tabControlDevice";
            this.tabControlDevice.SelectedIndex = 0;
            this.tabControlDevice.Size = new System.Drawing.Size(917, 391);
            this.tabControlDevice.TabIndex = 0;
            // 
            // tabDeviceFrom
            // 
            this.tabDeviceFrom.Controls.Add(this.pictureBoxFrom);
            this.tabDeviceFrom.Controls.Add(this.btnSearchUserInfo);
            this.tabDeviceFrom.Controls.Add(this.txtSrchName);
            this.tabDeviceFrom.Controls.Add(this.txtSrchEnrollNumber);
            this.tabDeviceFrom.Controls.Add(this.label13);
            this.tabDeviceFrom.Controls.Add(this.dataGridInformation);
            this.tabDeviceFrom.Controls.Add(this.label12);
            this.tabDeviceFrom.Location = new System.Drawing.Point(4, 22);
            this.tabDeviceFrom.Name = "tabDeviceFrom";
            this.tabDeviceFrom.Padding = new System.Windows.Forms.Padding(3);
            this.tabDeviceFrom.Size = new System.Drawing.Size(909, 365);
            this.tabDeviceFrom.TabIndex = 0;
            this.tabDeviceFrom.Text = "Device From";
            this.tabDeviceFrom.UseVisualStyleBackColor = true;
            // 
            // pictureBoxFrom
            // 
            this.pictureBoxFrom.Image = global::MachineApp.Properties.Resources.logosized;
            this.pictureBoxFrom.Location = new System.Drawing.Point(393, 140);
            this.pictureBoxFrom.Name = "pictureBoxFrom";
            this.pictureBoxFrom.Size = new System.Drawing.Size(144, 134);
            this.pictureBoxFrom.TabIndex = 929;
            this.pictureBoxFrom.TabStop = false;
            // 
            // btnSearchUserInfo
            // 
            this.btnSearchUserInfo.BackColor = System.Drawing.Color.FromArgb(120, 188, 39);
            this.btnSearchUserInfo.FlatAppearance.BorderSize = 0;
            this.btnSearchUserInfo.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(76, 76, 76);
            this.btnSearchUserInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSearchUserInfo.ForeColor = System.Drawing.Color.White;
            this.btnSearchUserInfo.Location = new System.Drawing.Point(580, 10);
            this.btnSearchUserInfo.Name = "btnSearchUserInfo";
            this.btnSearchUserInfo.Size = new System.Drawing.Size(103, 23);
            this.btnSearchUserInfo.TabIndex = 928;
            this.btnSearchUserInfo.Text = "Search User Info";
            this.btnSearchUserInfo.UseVisualStyleBackColor = false;
            this.btnSearchUserInfo.Click += new System.EventHandler(this.btnSearchUserInfo_Click);
            // 
            // txtSrchName
            // 
            this.txtSrchName.Location = new System.Drawing.Point(370, 10);
            this.txtSrchName.Name = "txtSrchName";
            this.txtSrchName.Size = new System.Drawing.Size(189, 20);
            this.txtSrchName.TabIndex = 927;
            // 
            // txtSrchEnrollNumber
            // 
            this.txtSrchEnrollNumber.Location = new System.Drawing.Point(91, 10);
            this.txtSrchEnrollNumber.Name = "txtSrchEnrollNumber";
            this.txtSrchEnrollNumber.Size = new System.Drawing.Size(189, 20);
            this.txtSrchEnrollNumber.TabIndex = 927;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(314, 13);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(34, 13);
            this.label13.TabIndex = 901;
            this.label13.Text = "Name";
            // 
            // dataGridInformation
            // 
            this.dataGridInformation.BackgroundColor = System.Drawing.Color.Gainsboro;
            this.dataGridInformation.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridInformation.Location = new System.Drawing.Point(6, 45);
            this.dataGridInformation.Name = "dataGridInformation";
            this.dataGridInformation.Size = new System.Drawing.Size(900, 311);
            this.dataGridInformation.TabIndex = 5;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(11, 13);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(73, 13);
            this.label12.TabIndex = 901;
            this.label12.Text = "Enroll Number";
            // 
            // tabDeviceTo
            // 
            this.tabDeviceTo.Controls.Add(this.pictureBoxTo);
            this.tabDeviceTo.Controls.Add(this.btnSearchUserInfoTo);
            this.tabDeviceTo.Controls.Add(this.txtSrchNameTo);
            this.tabDeviceTo.Controls.Add(this.txtSrchEnrollNumberTo);
            this.tabDeviceTo.Controls.Add(this.label2);
            this.tabDeviceTo.Controls.Add(this.label14);
            this.tabDeviceTo.Controls.Add(this.dataGridInformationTO);
            this.tabDeviceTo.Location = new System.Drawing.Point(4, 22);
            this.tabDeviceTo.Name = "tabDeviceTo";
            this.tabDeviceTo.Padding = new System.Windows.Forms.Padding(3);
            this.tabDeviceTo.Size = new System.Drawing.Size(909, 365);
            this.tabDeviceTo.TabIndex = 1;
            this.tabDeviceTo.Text = "Device To";
            this.tabDeviceTo.UseVisualStyleBackColor = true;
            // 
            // pictureBoxTo
            // 
            this.pictureBoxTo.Image = global::MachineApp.Properties.Resources.logosized;
            this.pictureBoxTo.Location = new System.Drawing.Point(376, 142);
            this.pictureBoxTo.Name = "pictureBoxTo";
            this.pictureBoxTo.Size = new System.Drawing.Size(143, 132);
            this.pictureBoxTo.TabIndex = 934;
            this.pictureBoxTo.TabStop = false;
            // 
            // btnSearchUserInfoTo
            // 
            this.btnSearchUserInfoTo.BackColor = System.Drawing.Color.FromArgb(76, 76, 76);
            this.btnSearchUserInfoTo.FlatAppearance.BorderSize = 0;
            this.btnSearchUserInfoTo.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(120, 188, 39);
            this.btnSearchUserInfoTo.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(120, 188, 39);
            this.btnSearchUserInfoTo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSearchUserInfoTo.ForeColor = System.Drawing.Color.White;
            this.btnSearchUserInfoTo.Location = new System.Drawing.Point(586, 8);
            this.btnSearchUserInfoTo.Name = "btnSearchUserInfoTo";
            this.btnSearchUserInfoTo.Size = new System.Drawing.Size(103, 23);
            this.btnSearchUserInfoTo.TabIndex = 933;
            this.btnSearchUserInfoTo.Text = "Search User Info";
            this.btnSearchUserInfoTo.UseVisualStyleBackColor = false;
            this.btnSearchUserInfoTo.Click += new System.EventHandler(this.btnSearchUserInfoTo_Click);
            // 
            // txtSrchNameTo
            // 
            this.txtSrchNameTo.Location = new System.Drawing.Point(376, 11);
            this.txtSrchNameTo.Name = "txtSrchNameTo";
            this.txtSrchNameTo.Size = new System.Drawing.Size(189, 20);
            this.txtSrchNameTo.TabIndex = 931;
            // 
            // txtSrchEnrollNumberTo
            // 
            this.txtSrchEnrollNumberTo.Location = new System.Drawing.Point(97, 11);
            this.txtSrchEnrollNumberTo.Name = "txtSrchEnrollNumberTo";
            this.txtSrchEnrollNumberTo.Size = new System.Drawing.Size(189, 20);
            this.txtSrchEnrollNumberTo.TabIndex = 932;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(320, 14);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 929;
            this.label2.Text = "Name";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(17, 14);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(73, 13);
            this.label14.TabIndex = 930;
            this.label14.Text = "Enroll Number";
            // 
            // dataGridInformationTO
            // 
            this.dataGridInformationTO.BackgroundColor = System.Drawing.Color.WhiteSmoke;
            this.dataGridInformationTO.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridInformationTO.Location = new System.Drawing.Point(6, 40);
            this.dataGridInformationTO.Name = "dataGridInformationTO";
            this.dataGridInformationTO.Size = new System.Drawing.Size(900, 319);
            this.dataGridInformationTO.TabIndex = 0;
            // 
            // tabPageError
            // 
            this.tabPageError.Controls.Add(this.btnDeleteLog);
            this.tabPageError.Controls.Add(this.txtLogError);
            this.tabPageError.Location = new System.Drawing.Point(4, 22);
            this.tabPageError.Name = "tabPageError";
            this.tabPageError.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageError.Size = new System.Drawing.Size(927, 567);
            this.tabPageError.TabIndex = 1;
            this.tabPageError.Text = "Log Error ";
            this.tabPageError.UseVisualStyleBackColor = true;
            // 
            // btnDeleteLog
            // 
            this.btnDeleteLog.Location = new System.Drawing.Point(6, 6);
            this.btnDeleteLog.Name = "btnDeleteLog";
            this.btnDeleteLog.Size = new System.Drawing.Size(94, 23);
            this.btnDeleteLog.TabIndex = 1;
            this.btnDeleteLog.Text = "Delete Log Error";
            this.btnDeleteLog.UseVisualStyleBackColor = true;
            this.btnDeleteLog.Click += new System.EventHandler(this.btnDeleteLog_Click);
            // 
            // txtLogError
            // 
            this.txtLogError.Location = new System.Drawing.Point(3, 33);
            this.txtLogError.Multiline = true;
            this.txtLogError.Name = "txtLogError";
            this.txtLogError.ReadOnly = true;
            this.txtLogError.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtLogError.Size = new System.Drawing.Size(918, 516);
            this.txtLogError.TabIndex = 0;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.btnReloadHistory);
            this.tabPage3.Controls.Add(this.GridViewTransferFingerprintHistory);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(927, 567);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "History Sync Transfer Employee ";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // btnReloadHistory
            // 
            this.btnReloadHistory.Location = new System.Drawing.Point(11, 8);
            this.btnReloadHistory.Name = "btnReloadHistory";
            this.btnReloadHistory.Size = new System.Drawing.Size(192, 23);
            this.btnReloadHistory.TabIndex = 1;
            this.btnReloadHistory.Text = "Reload History Transfer Employee ";
            this.btnReloadHistory.UseVisualStyleBackColor = true;
            this.btnReloadHistory.Click += new System.EventHandler(this.btnReloadHistory_Click);
            // 
            // GridViewTransferFingerprintHistory
            // 
            this.GridViewTransferFingerprintHistory.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.GridViewTransferFingerprintHistory.Location = new System.Drawing.Point(3, 39);
            this.GridViewTransferFingerprintHistory.Name = "GridViewTransferFingerprintHistory";
            this.GridViewTransferFingerprintHistory.Size = new System.Drawing.Size(918, 507);
            this.GridViewTransferFingerprintHistory.TabIndex = 0;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.linkLabel1);
            this.tabPage4.Controls.Add(this.label11);
            this.tabPage4.Controls.Add(this.label10);
            this.tabPage4.Controls.Add(this.label9);
            this.tabPage4.Controls.Add(this.label3);
            this.tabPage4.Controls.Add(this.pictureBox1);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(927, 567);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Help";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(435, 344);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(56, 13);
            this.linkLabel1.TabIndex = 5;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Tag = "https://www.vendor.example/";
            this.linkLabel1.Text = "vendor.example";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(459, 277);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(33, 13);
            this.label11.TabIndex = 4;
            this.label11.Text = "1.0.0";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(402, 277);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(52, 13);
            this.label10.TabIndex = 3;
            this.label10.Text = "Version : ";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(329, 304);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(286, 13);
            this.label9.TabIndex = 2;
            this.label9.Text = "All rights reserved © 2023 Example Vendor Ltd,";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(319, 246);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(295, 20);
            this.label3.TabIndex = 1;
            this.label3.Text = "Sync Transfer Employee Fingerprint";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(394, 88);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(137, 129);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // TimeNow
            // 
            this.TimeNow.Enabled = true;
            this.TimeNow.Interval = 1000;
            this.TimeNow.Tick += new System.EventHandler(this.TimeNow_Tick);
            // 
            // TransferFingerprint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(937, 600);
            this.Controls.Add(this.tabControlHome);
            this.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "TransferFingerprint";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Transfer Fingerprint";
            this.TransparencyKey = System.Drawing.Color.FromArgb(128, 64, 64);
            this.Load += new System.EventHandler(this.TransferFingerprint_Load);
            this.tabControlHome.ResumeLayout(false);
            this.tabPage7.ResumeLayout(false);
            this.tabPage7.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabControlDevice.ResumeLayout(false);
            this.tabDeviceFrom.ResumeLayout(false);
            this.tabDeviceFrom.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFrom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridInformation)).EndInit();
            this.tabDeviceTo.ResumeLayout(false);
            this.tabDeviceTo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridInformationTO)).EndInit();
            this.tabPageError.ResumeLayout(false);
            this.tabPageError.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GridViewTransferFingerprintHistory)).EndInit();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TabControl tabControlHome;
        private System.Windows.Forms.TabPage tabPage7;
        private System.Windows.Forms.TabPage tabPageError;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnConnectsTo;
        private System.Windows.Forms.Label lblDeviceInfoTo;
        private System.Windows.Forms.Label lblDeviceInfo;
        private System.Windows.Forms.Button btnConnectFrom;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox TxtPortTo;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox TxtPort;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cBoxMachineFrom;
        private System.Windows.Forms.TabControl tabControlDevice;
        private System.Windows.Forms.TabPage tabDeviceFrom;
        private System.Windows.Forms.TabPage tabDeviceTo;
        private System.Windows.Forms.DataGridView dataGridInformation;
        private System.Windows.Forms.DataGridView dataGridInformationTO;
        private System.Windows.Forms.Button btnTransferEmployeeFingerprint;
        private System.Windows.Forms.Button btnPingDeviceTO;
        private System.Windows.Forms.Button btnPingDeviceFrom;
        private System.Windows.Forms.Button btnRestartDeviceFrom;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnRestartDeviceTo;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Label lblTime;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Timer TimeNow;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.TextBox txtLogError;
        private System.Windows.Forms.DataGridView GridViewTransferFingerprintHistory;
        private System.Windows.Forms.Button btnReloadHistory;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button btnDeleteLog;
        private System.Windows.Forms.ComboBox cBoxMachineTO;
        private System.Windows.Forms.TextBox txtSrchName;
        private System.Windows.Forms.TextBox txtSrchEnrollNumber;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Button btnSearchUserInfo;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Button btnSearchUserInfoTo;
        private System.Windows.Forms.TextBox txtSrchNameTo;
        private System.Windows.Forms.TextBox txtSrchEnrollNumberTo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.PictureBox pictureBoxFrom;
        private System.Windows.Forms.PictureBox pictureBoxTo;
        private System.Windows.Forms.CheckBox checkBoxFIngerCardFrom;
        private System.Windows.Forms.CheckBox checkBoxFaceFingerFrom;
        private System.Windows.Forms.CheckBox checkBoxFingerPrintFrom;
        private System.Windows.Forms.Label lblFirmware;
    }
}
