/*
 * Turns a penalty report request string into a Telerik report source. The path before '?' is
 * checked against the application folder and deserialized. The request id in the first query
 * parameter loads a single penalty record in Arabic. That record gets logo and stamp images and
 * its department value replaced by a name, and then it serves as the report's data source.
 */
using System;
using System.Drawing;
using System.IO;
using System.Web;

using BLL.WorkFlow;

using ERPWeb.Helper;

using global::Models.WorkFlow;

using Telerik.Reporting;
using Telerik.Reporting.Services.Engine;
using Telerik.Reporting.XmlSerialization;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// An user siplenmented resolver.
    /// It evaluates the file name and loads the report definition from the specified file. For security reasons it is
    /// important to ensure the file name is legal and user is authorized to access the file.
    /// </summary>
    public class MyResolveReportReportPenaltyRequest : IReportResolver
    {
        /// <summary>
        /// Expects path?name=id+... and uses only the number before '+' in the first parameter.
        /// Example: "Reports/Pen.trdx?id=9+2" loads penalty 9. A missing '?' or '=' throws
        /// IndexOutOfRangeException.
        /// </summary>
        public ReportSource Resolve(string report)
        {
            string reportFilePath = report.Split('?')[0];
            string fileName = Path.Combine(CommonHelper.ApplicationPath, reportFilePath);
            // The check precedes opening the file, so paths outside the application folder are
            // refused before any read.
            EnsureInApplicationPath(fileName);
            Report reportDefinition;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                ReportXmlSerializer xmlSerializer = new ReportXmlSerializer();
                reportDefinition = (Report)xmlSerializer.Deserialize(fs);
            }

            //Get RequestId
            string parameters = report.Split('?')[1];
            string paramsString = parameters.Split('&')[0];
            string requestId = paramsString.Split('=')[1];
            int requestIdValue = Convert.ToInt32(requestId.Split('+')[0]);

            // Both the repository query and the cancelled stamp are fixed to Arabic, whatever the
            // user's language.
            PenaltyRequestRepository repo = new PenaltyRequestRepository(CommonHelper.BranchAppConnection, global::Models.Base.Languages.Arabic);
            PenaltyRequestReportModel currentPenalty = repo.GetReportDetails(requestIdValue);
            GetReportImage(currentPenalty, global::Models.Base.Languages.Arabic);
            // EmployeeDepartment is overwritten with the name that GetDepartmentName returns for
            // its current value, so the report shows that name.
            currentPenalty.EmployeeDepartment = repo.GetDepartmentName(currentPenalty.EmployeeDepartment);
            // A single model object is the data source, so the report renders one record.
            reportDefinition.DataSource = currentPenalty;
            var result = new InstanceReportSource
            {
                ReportDocument = reportDefinition
            };

            return result;
        }

        /// <summary>
        /// Normalises base and target with GetFullPath and throws UnauthorizedAccessException
        /// unless the target starts with base plus a separator, ignoring case. An empty
        /// ApplicationPath means the current directory.
        /// </summary>
        private static void EnsureInApplicationPath(string fileName)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(CommonHelper.ApplicationPath) ? "." : CommonHelper.ApplicationPath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(fileName);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The report file is outside the application folder.");
            }
        }

        /// <summary>
        /// Sets ImageLogo to the location logo, or to the branch logo as fallback, resized to
        /// 150x70. When Closed is true it loads the language's cancelled stamp into ImageState.
        /// Files that do not exist leave the fields as they were.
        /// </summary>
        private static void GetReportImage(PenaltyRequestReportModel viewModel, global::Models.Base.Languages currentLanguage)
        {
            // Location logos follow the pattern code plus "_logo.png"; code 7 gives 7_logo.png.
            string locationImageName = viewModel.LocationCode.ToString() + "_logo.png";

            string logoPath =
            Path.Combine(
                HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.LocationLogoFolder), locationImageName);
            if (!File.Exists(logoPath))
            {
                logoPath = HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.BranchLogo);
            }

            if (File.Exists(logoPath))
            {
                var imageBytes = File.ReadAllBytes(logoPath);
                MemoryStream ms = new MemoryStream(imageBytes);
                var image = Image.FromStream(ms);
                var bmp = new Bitmap(image, new Size(150, 70));
                using (MemoryStream outMs = new MemoryStream())
                {
                    bmp.Save(outMs, System.Drawing.Imaging.ImageFormat.Png);
                }
                ImageConverter converter = new ImageConverter();
                // The stored logo bytes are produced by ImageConverter from the resized bitmap.
                byte[] logo = ((byte[])converter.ConvertTo(bmp, typeof(byte[])));
                bmp.Dispose();
                ms.Close();
                viewModel.ImageLogo = logo;
            }

            // Convert.ToBoolean treats a null Closed as false, so no stamp is read.
            if (Convert.ToBoolean(viewModel.Closed))
            {
                string canceledStampPath = currentLanguage == global::Models.Base.Languages.English ? CommonHelper.SelectedBranch.CancelledImageEn : CommonHelper.SelectedBranch.CancelledImageAr;
                string canceledImagePath = Path.Combine(CommonHelper.ApplicationPath, canceledStampPath);

                if (File.Exists(canceledImagePath))
                {
                    var imageStateBytes = File.ReadAllBytes(canceledImagePath);
                    viewModel.ImageState = imageStateBytes;
                }
            }
        }
    }
}
