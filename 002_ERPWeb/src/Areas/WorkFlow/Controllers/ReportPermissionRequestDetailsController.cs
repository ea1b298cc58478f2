/*
 * Serves permission request reports through the reporting REST service in the same way as the loan
 * reports. The controller installs a shared configuration whose resolver parses the report name
 * and keeps the template path inside the application folder. It deserializes the XML template and
 * loads the permission data by the parsed id. GetReportImage then adds the logo and, for closed
 * requests, a stamp image. Language is fixed to Arabic for both the data and the stamp.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using Telerik.Reporting;
using Telerik.Reporting.Cache.File;
using Telerik.Reporting.Cache.Interfaces;
using Telerik.Reporting.Services.Engine;
using Telerik.Reporting.Services.WebApi;
using Telerik.Reporting.XmlSerialization;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ReportPermissionRequestDetailsController : ReportsControllerBase
    {
        /// <summary>
        /// Shared static configuration: every controller instance uses one file-based cache and one
        /// field-less resolver.
        /// </summary>
        private static readonly Telerik.Reporting.Services.ReportServiceConfiguration ConfigurationInstance = new Telerik.Reporting.Services.ReportServiceConfiguration
        {
            HostAppId = "Html5DemoApp",
            Storage = new FileStorage(),
            ReportResolver = new MyResolvReporPermissionRequest()
        };

        public ReportPermissionRequestDetailsController()
        {
            this.ReportServiceConfiguration = ConfigurationInstance;
        }
    }

    public class MyResolvReporPermissionRequest : IReportResolver
    {
        #region IReportResolver Members

        /// <summary>
        /// Example: "Reports/Permission.trdx?id=42+7" yields id 42; the part after '+' is split out
        /// but never read, though a missing '+' still throws IndexOutOfRangeException.
        /// </summary>
        public ReportSource Resolve(string report)
        {
            //report name is expected to be "talk.trdx?param1=value1&param2=value3&....&paramN=valueN".
            string[] parameters = report.Split('?');
            string reportPath = parameters[0];

            var basePath = GetApplicationBasePath();
            var absolutePath = Path.GetFullPath(Path.Combine(basePath, reportPath));
            // Rejects any template whose fully resolved path falls outside the base folder before
            // the file is opened.
            if (!absolutePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Report path is outside the application folder.");
            }
            Telerik.Reporting.Report reportToRender;
            using (var reportStream = new FileStream(absolutePath, FileMode.Open, FileAccess.Read))
            {
                ReportXmlSerializer xmlSerializer = new ReportXmlSerializer();

                reportToRender = (Telerik.Reporting.Report)xmlSerializer.Deserialize(reportStream);
            }
            string parameterList = report.Split('?')[1];
            var requestId = parameterList.Split('&')[0].Split('=')[1];
            var parameterListClear = requestId.Split('+');

            long id = Convert.ToInt32(parameterListClear[0]);

            // Arabic is passed regardless of the template name, so the data and the cancellation
            // stamp chosen in GetReportImage are always the Arabic variants.
            var repo = new PermissionRequestRepository(CommonHelper.BranchAppConnection, Languages.Arabic);

            PermissionRequestReportMode viewModel = repo.GetPermissionReportDetails(id);
            GetReportImage(viewModel,Languages.Arabic);

            reportToRender.DataSource = viewModel;
            return new InstanceReportSource { ReportDocument = reportToRender };
        }
        #endregion

        private static string GetApplicationBasePath()
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(CommonHelper.ApplicationPath) ? "." : CommonHelper.ApplicationPath);
            return basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Uses the location logo if "&lt;LocationCode&gt;_logo.png" exists, otherwise the branch
        /// logo, scaled to 150x70. When Closed converts to true, the Arabic or English stamp file
        /// is attached as raw bytes if present; missing files leave the image properties untouched.
        /// </summary>
        private static void GetReportImage(PermissionRequestReportMode viewModel, Languages currentLanguage)
        {
            string imageName = viewModel.LocationCode.ToString() + "_logo.png";

            string imagePath = Path.Combine(HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.LocationLogoFolder), imageName);

            if (!System.IO.File.Exists(imagePath))
            {
                imagePath = HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.BranchLogo);
            }
            if (System.IO.File.Exists(imagePath))
            {
                var imageArray = System.IO.File.ReadAllBytes(imagePath);

                MemoryStream ms = new MemoryStream(imageArray);
                Image img = Image.FromStream(ms);

                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(img, new Size(150, 70));

                ImageConverter ic = new ImageConverter();
                byte[] bytes = (byte[])ic.ConvertTo(bmp, typeof(byte[]));
                bmp.Dispose();
                ms.Close();
                viewModel.ImageLogo = (byte[])bytes;
            }
            if (Convert.ToBoolean(viewModel.Closed))
            {
                var cancelledImageFile = currentLanguage == Languages.English ? CommonHelper.SelectedBranch.CancelledImageEn : CommonHelper.SelectedBranch.CancelledImageAr;
                var cancelledImagePath = Path.Combine(CommonHelper.ApplicationPath, cancelledImageFile);
                if (System.IO.File.Exists(cancelledImagePath))
                {
                    var imageArray = System.IO.File.ReadAllBytes(cancelledImagePath);
                    viewModel.ImageState = imageArray;

                }
            }
        }
    }
}
