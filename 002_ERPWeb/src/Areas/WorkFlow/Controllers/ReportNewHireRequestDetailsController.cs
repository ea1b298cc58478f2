/*
 * Serves a Telerik report for a new-hire request. All controller instances share one static
 * ReportServiceConfiguration, and its resolver turns a report string into a populated report. The
 * resolver reads a report definition XML from under the application folder and takes the master
 * request code from the first query value. It then loads the report data from the branch database
 * and attaches logo and cancelled-state images before returning an instance source. The language
 * of both the data and the stamp image depends on whether the report path contains "_AR".
 */
using ERPWeb.Helper;
using Models.Base;
using Models.WorkFlow;
using System;
using System.Data.SqlTypes;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Web.Http;
using Telerik.Reporting;
using Telerik.Reporting.Cache.File;
using Telerik.Reporting.Cache.Interfaces;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.Engine;
using Telerik.Reporting.Services.WebApi;
using Telerik.Reporting.XmlSerialization;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ReportNewHireRequestDetailsController : ReportsControllerBase
    {
        /// <summary>
        /// Runs once per type, so every controller instance shares the same configuration, file
        /// storage and resolver.
        /// </summary>
        static ReportNewHireRequestDetailsController()
        {
            var configurationInstance = new ReportServiceConfiguration
            {
                HostAppId = "Html5DemoApp",
                Storage = new FileStorage(),
                ReportResolver = new MyResolveReportNewHireRequest()
            };
            ConfigurationInstance = configurationInstance;
        }

        public ReportNewHireRequestDetailsController()
        {
            // Each instance points at the shared configuration instead of building its own.
            ReportServiceConfiguration = ConfigurationInstance;
        }
        private static readonly ReportServiceConfiguration ConfigurationInstance;

    }

    public class MyResolveReportNewHireRequest : IReportResolver
    {
        public ReportSource Resolve(string report)
        {
            // For example, "Reports/Hire_AR.trdx?code=15+x&y=1" gives the path part
            // "Reports/Hire_AR.trdx"; everything after the first '?' is parsed further below.
            var rep = report.Split('?')[0];
            var reportPath = Path.Combine(CommonHelper.ApplicationPath, rep);
            // A path that resolves outside the application folder returns null before any file is
            // opened.
            if (!IsWithinFolder(CommonHelper.ApplicationPath, reportPath))
            {
                return null;
            }
            Report rpt;
            using (System.IO.FileStream fs = new System.IO.FileStream(reportPath, FileMode.Open, FileAccess.Read))
            {
                var xmlSerializer = new ReportXmlSerializer();
                rpt = (Report)xmlSerializer.Deserialize(fs);
            }
            // Continuing the example, the query "code=15+x&y=1" gives the first parameter
            // "code=15+x" and its value "15+x", and the part before '+' converts to 15. Only the
            // first parameter's value is used, whatever its name; a string without '?' or '='
            // throws here.
            var master = report.Split('?')[1];
            var masterRequestCode = master.Split('&')[0].Split('=')[1];

            var masterCode = Convert.ToInt32(masterRequestCode.Split('+')[0]);

            // The "_AR" test is case-sensitive and looks at the whole resolved path, folder names
            // included.
            var language = (reportPath.Contains("_AR")) ? Languages.Arabic : Languages.English;

            // The data is read through the repository over the branch connection, in the chosen
            // language.
            var api = new BLL.WorkFlow.NewHireRequestRepository(CommonHelper.BranchAppConnection, language);
            var viewModel = api.GetNewHireReportDetails(masterCode);
            GetReportImage(viewModel, language);
            rpt.DataSource = viewModel;

            var instanceReportSource = new Telerik.Reporting.InstanceReportSource();
            instanceReportSource.ReportDocument = rpt;

            return instanceReportSource;
        }

        /// <summary>
        /// Both paths are made absolute and the root is given a trailing separator, so "C:\App\"
        /// matches "C:\App\r.trdx" but not "C:\AppOld\r.trdx". The comparison ignores case, and an
        /// empty base folder means the current directory.
        /// </summary>
        private static bool IsWithinFolder(string baseFolder, string path)
        {
            var root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }



        private static void GetReportImage(ReportNewHireRequestModel viewModel, Languages currentLanguage)
        {
            // The logo is looked up as "<LocationCode>_logo.png" in the location logo folder,
            // falling back to the branch logo; when neither file exists, ImageLogo is left
            // unchanged.
            var logoPhotoName = viewModel.LocationCode + "_logo.png";
            var imagePath = Path.Combine(HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.LocationLogoFolder), logoPhotoName);

            if (!File.Exists(imagePath))
            {
                imagePath = System.Web.HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.BranchLogo);
            }

            if (File.Exists(imagePath))
            {
                var imageData = File.ReadAllBytes(imagePath);
                var memoryStream = new MemoryStream(imageData);
                Image image = Image.FromStream(memoryStream);
                // The logo is scaled to a fixed 150 by 70 pixels and re-encoded to bytes by
                // ImageConverter.
                Bitmap newImage = new Bitmap(image, new Size(150, 70));

                var converter = new ImageConverter();
                var newImageData = (byte[])converter.ConvertTo(newImage, typeof(byte[]));
                newImage.Dispose();
                memoryStream.Close();

                viewModel.ImageLogo = newImageData;
            }

            //Close FromDB
            if (Convert.ToBoolean(viewModel.Closed))
            {
                // A closed request gets the English stamp for English and the Arabic one for any
                // other language, resolved against the application folder; if that file is
                // missing, ImageState is left unset.
                var imageName = (currentLanguage == Languages.English) ? CommonHelper.SelectedBranch.CancelledImageEn : CommonHelper.SelectedBranch.CancelledImageAr;
                var imagePathState = Path.Combine(CommonHelper.ApplicationPath, imageName);
                if (File.Exists(imagePathState))
                {
                    var imageData = File.ReadAllBytes(imagePathState);
                    viewModel.ImageState = imageData;
                }
            }

        }
    }
}
