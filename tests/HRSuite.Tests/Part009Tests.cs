using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Azure;
using ERPWeb.Helper;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// The uploader's jobs through AzureStorageManagement as FrmMain calls them (Plan1, the account from the program's
    /// own GoogleDriveUploader.exe.config), against the Azure Files replacement on 127.0.0.1:10004 (build/azurefiles.sh).
    /// Each runs in an application domain of its own with the program's configuration file; alone, as Download writes
    /// into the process's working directory.
    /// </summary>
    [Collection("Part009")]
    public class Part009Tests
    {
        [CollectionDefinition("Part009", DisableParallelization = true)]
        public class Alone { }

        public class Uploader : MarshalByRefObject
        {
            private readonly GoogleDriveUploader.AzureStorageManagement storage = new GoogleDriveUploader.AzureStorageManagement(AzureServicePlanEnum.Plan1);

            /// <summary>Load: the tree's nodes as paths, as FrmMain's SelectedPath gives them (below the share).</summary>
            public string[] Load()
            {
                var top = new TreeNode();
                storage.DirectoryClient(storage.GetFolderNotAsync(), top.Nodes);
                return top.Nodes[0].Nodes.Cast<TreeNode>().SelectMany(Paths).ToArray();
            }

            private static string[] Paths(TreeNode node) =>
                new[] { node.Text }.Concat(node.Nodes.Cast<TreeNode>().SelectMany(Paths).Select(p => node.Text + "/" + p)).ToArray();

            public void Upload(string name, byte[] content, string company, string date)
            {
                using (var stream = new MemoryStream(content))
                    storage.UploadFile(name, stream, company, date).GetAwaiter().GetResult();
            }

            /// <summary>Download saves into the working directory; a temp one here, set back afterwards.</summary>
            public byte[] Download(string path)
            {
                string before = Environment.CurrentDirectory, dir = Path.Combine(Path.GetTempPath(), "hrsuite-009-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                Environment.CurrentDirectory = dir;
                try
                {
                    storage.DownloadFile(path).GetAwaiter().GetResult();
                    return File.ReadAllBytes(Path.Combine(dir, Path.GetFileName(path)));
                }
                finally
                {
                    Environment.CurrentDirectory = before;
                    Directory.Delete(dir, true);
                }
            }

            public string Delete(string path)
            {
                try
                {
                    storage.DeleteFile(path).GetAwaiter().GetResult();
                    return "";
                }
                catch (RequestFailedException e)
                {
                    return e.ErrorCode;
                }
            }
        }

        private static T Run<T>(Func<Uploader, T> job)
        {
            var domain = AppDomain.CreateDomain("uploader-" + Guid.NewGuid().ToString("N"), null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GoogleDriveUploader.exe.config")
            });
            try
            {
                return job((Uploader)domain.CreateInstanceAndUnwrap(typeof(Uploader).Assembly.FullName, typeof(Uploader).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void UploadedFilesShowInTheCompanyDateFolderDownloadAsSentAndDelete()
        {
            string company = "Co" + Guid.NewGuid().ToString("N").Substring(0, 8);
            byte[] report = Encoding.UTF8.GetBytes("backup of March"), big = new byte[300000];
            new Random(9).NextBytes(big);

            var (tree, downloaded, afterDelete) = Run(u =>
            {
                u.Upload("report.txt", report, company, "2024-03-11");
                u.Upload("db.bak", big, company, "2024-03-11");
                var loaded = u.Load();
                var bytes = u.Download(company + "/2024-03-11/db.bak");
                u.Delete(company + "/2024-03-11/db.bak");
                return (loaded, bytes, u.Load());
            });

            Assert.Equal(new[] { company, company + "/2024-03-11", company + "/2024-03-11/db.bak", company + "/2024-03-11/report.txt" },
                tree.Where(p => p.StartsWith(company)));
            Assert.Equal(big, downloaded);
            Assert.Equal(new[] { company, company + "/2024-03-11", company + "/2024-03-11/report.txt" }, afterDelete.Where(p => p.StartsWith(company)));
        }

        [Fact]
        public void DeletingAFolderTakesItsFilesAndNothingSelectedIsRefusedByTheShare()
        {
            string company = "Co" + Guid.NewGuid().ToString("N").Substring(0, 8);

            var (folderDeleted, nothingSelected, left) = Run(u =>
            {
                u.Upload("a.txt", new byte[] { 1 }, company, "2024-01-01");
                u.Upload("b.txt", new byte[] { 2 }, company, "2024-01-02");
                string folder = u.Delete(company + "/2024-01-01");
                // FrmMain's SelectedPath() is "" with no node selected.
                return (folder, u.Delete(""), u.Load());
            });

            Assert.Equal("", folderDeleted);
            Assert.Equal("InvalidUri", nothingSelected);
            Assert.Equal(new[] { company, company + "/2024-01-02", company + "/2024-01-02/b.txt" }, left.Where(p => p.StartsWith(company)));
        }
    }
}
