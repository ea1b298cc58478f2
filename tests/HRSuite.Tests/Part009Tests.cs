using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Azure.Storage.Files.Shares;
using ERPWeb.Helper;
using GoogleDriveUploader;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// AzureStorageManagement.DirectoryClient filling a tree from a file share, served by a small
    /// HTTP listener on 127.0.0.1 that answers the File service's directory calls.
    /// </summary>
    public class Part009Tests
    {
        private const string Listing = "<?xml version=\"1.0\" encoding=\"utf-8\"?><EnumerationResults ShareName=\"customerbackup\" DirectoryPath=\"\"><Entries>"
            + "<File><Name>a.txt</Name><Properties><Content-Length>3</Content-Length></Properties></File>"
            + "<File><Name>b.bak</Name><Properties><Content-Length>5</Content-Length></Properties></File>"
            + "</Entries><NextMarker /></EnumerationResults>";

        private static TreeNodeCollection Fill(string directoryPath, bool exists)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { return; }
                    byte[] body = new byte[0];
                    if (!exists)
                    {
                        ctx.Response.StatusCode = 404;
                        ctx.Response.AddHeader("x-ms-error-code", "ResourceNotFound");
                    }
                    else if (ctx.Request.QueryString["comp"] == "list")
                    {
                        body = Encoding.UTF8.GetBytes(Listing);
                        ctx.Response.ContentType = "application/xml";
                    }
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();
            try
            {
                string connectionString = $"DefaultEndpointsProtocol=http;AccountName=devacct;AccountKey={Convert.ToBase64String(new byte[32])};FileEndpoint=http://127.0.0.1:{port}/devacct";
                // A bare node's collection: a TreeView would need a display.
                var parent = new TreeNode();
                new GoogleDriveUploader.AzureStorageManagement(AzureServicePlanEnum.Plan1).DirectoryClient(new ShareDirectoryClient(connectionString, "customerbackup", directoryPath,
                    // HttpClient, not WebRequest: once another test has started System.Web, WebRequest reads the web configuration.
                    new ShareClientOptions { Transport = new Azure.Core.Pipeline.HttpClientTransport() }), parent.Nodes);
                return parent.Nodes;
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void ShareRootIsLabelledByTheShareAndListsItsFilesByName()
        {
            var nodes = Fill(null, true);
            var root = (TreeNode)Assert.Single(nodes);
            Assert.Equal("customerbackup", root.Text);
            Assert.Equal(new[] { "a.txt", "b.bak" }, new[] { root.Nodes[0].Text, root.Nodes[1].Text });
            Assert.Equal("a.txt", root.Nodes[0].Name);
        }

        [Fact]
        public void MissingFolderStaysALeafNamedByTheFolder()
        {
            var nodes = Fill("Company", false);
            var node = (TreeNode)Assert.Single(nodes);
            Assert.Equal("Company", node.Text);
            Assert.Empty(node.Nodes);
        }
    }
}
