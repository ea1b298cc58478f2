using System;
using System.IO;
using System.Windows.Forms;
using ERPWeb.Helper;

namespace GoogleDriveUploader
{
    /// <summary>
    /// The share's tree, filled by AzureStorageManagement.DirectoryClient, with the upload (into the
    /// company and date folder), download and delete that the class offers.
    /// </summary>
    public class FrmMain : Form
    {
        private readonly AzureStorageManagement _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1);
        private readonly TreeView treeView = new TreeView { Dock = DockStyle.Fill, PathSeparator = "/" };
        private readonly TextBox txtCompany = new TextBox { Width = 150 };
        private readonly DateTimePicker dtpDate = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };

        public FrmMain()
        {
            Text = "Azure file share";
            Width = 720;
            Height = 450;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 35 };
            var btnLoad = new Button { Text = "Load" };
            var btnUpload = new Button { Text = "Upload" };
            var btnDownload = new Button { Text = "Download" };
            var btnDelete = new Button { Text = "Delete" };
            btnLoad.Click += (s, e) => LoadTree();
            btnUpload.Click += BtnUpload_Click;
            btnDownload.Click += async (s, e) => await _azureStorageManagement.DownloadFile(SelectedPath());
            btnDelete.Click += BtnDelete_Click;
            panel.Controls.AddRange(new Control[] { btnLoad, new Label { Text = "Company", AutoSize = true }, txtCompany, dtpDate, btnUpload, btnDownload, btnDelete });
            Controls.Add(treeView);
            Controls.Add(panel);
        }

        private void LoadTree()
        {
            treeView.Nodes.Clear();
            _azureStorageManagement.DirectoryClient(_azureStorageManagement.GetFolderNotAsync(), treeView.Nodes);
        }

        /// <summary>The selected node's path below the share (the top node is the share itself).</summary>
        private string SelectedPath()
        {
            string fullPath = treeView.SelectedNode?.FullPath ?? "";
            int slash = fullPath.IndexOf('/');
            return slash < 0 ? "" : fullPath.Substring(slash + 1);
        }

        private async void BtnUpload_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                using (var stream = File.OpenRead(dialog.FileName))
                    await _azureStorageManagement.UploadFile(Path.GetFileName(dialog.FileName), stream, txtCompany.Text, dtpDate.Value.ToString("yyyy-MM-dd"));
            }
            LoadTree();
        }

        private async void BtnDelete_Click(object sender, EventArgs e)
        {
            await _azureStorageManagement.DeleteFile(SelectedPath());
            LoadTree();
        }
    }
}
