/*
 * Resolve builds the consolidated branch report for the Telerik report service. It loads the XML
 * definition named before the '?' and decodes a '+'-separated field list from the first query
 * value into a ConsolidatedReportSearch. ConsolidatedReportRepository then returns the rows, and
 * the first row gets a logo from GetReportImage before the rows become the report's data source.
 * GetReportDefinitionPath keeps the definition file under the application folder, and both
 * repositories are always created with English.
 */
using BLL.Common;
using BLL.ConsolidatedDashboard;
using ERPWeb.Helper;
using Models.Base;
using Models.ConsolidatedDashboard;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using Telerik.Reporting.Services.Engine;
using Telerik.Reporting.XmlSerialization;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class MyResolverConsolidatedReport : IReportResolver
    {
        /// <summary>
        /// Expects "definition?name=v0+v1+...+v15&amp;...". A string without '?' or '=' makes index
        /// [1] throw IndexOutOfRangeException, and by that point the definition file has already
        /// been opened.
        /// </summary>
        public Telerik.Reporting.ReportSource Resolve(string report)
        {
            var reportname = report.Split('?')[0];
            string friendlyReportDefinitionFileName = GetReportDefinitionPath(reportname);
            Telerik.Reporting.Report reportDefinition;
            using (FileStream fs = new FileStream(friendlyReportDefinitionFileName, FileMode.Open, FileAccess.Read))
            {
                ReportXmlSerializer xmlSerializer = new ReportXmlSerializer();
                reportDefinition = (Telerik.Reporting.Report)xmlSerializer.Deserialize(fs);
            }
            var branchRepo = new BranchRepository(CommonHelper.AppConnectionString, CommonHelper.ClientCode, Languages.English);

            var dt = report.Split('?')[1];
            // Only the first query parameter's value is used; anything after the first '&' is
            // ignored.
            var val = dt.Split('&')[0].Split('=')[1];

            var bplist = val.Split('+')[0];
            List<int> branchCodeList = new List<int>();
            // An empty first field means no branch was chosen, so every branch code from
            // BranchRepository is used instead.
            if (string.IsNullOrEmpty(bplist))
            {
                branchCodeList = branchRepo.GetBranchCodes();
            }
            else
            {
                string[] bpcode = bplist.Split(',');
                // The loop stops one short of the last piece, so the list must end with a comma.
                // "3,7," splits into "3", "7", "" and yields branches 3 and 7, while "3,7" yields
                // only 3.
                for (int i = 0; i < bpcode.Length - 1; i++)
                {
                    branchCodeList.Add(Convert.ToInt32(bpcode[i]));
                }
            }
            // Fields 1 to 3 must be integers; an empty or non-numeric value makes Convert.ToInt32
            // throw FormatException.
            var reportCode = Convert.ToInt32(val.Split('+')[1]);

            var fempcode = Convert.ToInt32(val.Split('+')[2]);
            var tempcode = Convert.ToInt32(val.Split('+')[3]);

            DateTime? dateFrom;
            DateTime? dateTo;
            DateTime? dateFrom1;
            DateTime? dateTo1;

            // Fields 4 to 7 are the hiring and resignation ranges. An empty field becomes null;
            // any other value is parsed by Convert.ToDateTime using the current culture.
            if (string.IsNullOrEmpty(val.Split('+')[4]))
            {
                dateFrom = null;
            }
            else
            {
                dateFrom = Convert.ToDateTime(val.Split('+')[4]);
            }
            if (string.IsNullOrEmpty(val.Split('+')[5]))
            {
                dateTo = null;
            }
            else
            {
                dateTo = Convert.ToDateTime(val.Split('+')[5]);
            }
            if (string.IsNullOrEmpty(val.Split('+')[6]))
            {
                dateFrom1 = null;
            }
            else
            {
                dateFrom1 = Convert.ToDateTime(val.Split('+')[6]);
            }
            if (string.IsNullOrEmpty(val.Split('+')[7]))
            {
                dateTo1 = null;
            }
            else
            {
                dateTo1 = Convert.ToDateTime(val.Split('+')[7]);
            }

            // Division, department and section lists (fields 8 to 10) follow the same
            // trailing-comma rule, but an empty field gives an empty list, not all codes.
            var vald = val.Split('+')[8];
            string[] divc = vald.Split(',');
            List<string> divisioncentralcodeList = new List<string>();
            for (int i = 0; i < divc.Length - 1; i++)
            {
                divisioncentralcodeList.Add(divc[i]);
            }
            var valdp = val.Split('+')[9];
            string[] depc = valdp.Split(',');
            List<string> departmentcentralcodeList = new List<string>();
            for (int i = 0; i < depc.Length - 1; i++)
            {
                departmentcentralcodeList.Add(depc[i]);
            }
            var vals = val.Split('+')[10];
            string[] secc = vals.Split(',');
            List<string> sectioncentralcodeList = new List<string>();
            for (int i = 0; i < secc.Length - 1; i++)
            {
                sectioncentralcodeList.Add(secc[i]);
            }
            var Month = Convert.ToInt32(val.Split('+')[11]);
            var Year = Convert.ToInt32(val.Split('+')[12]);

            DateTime? FromDate;
            DateTime? ToDate;
            byte? IsActive;
            if (string.IsNullOrEmpty(val.Split('+')[13]))
            {
                FromDate = null;
            }
            else
            {
                FromDate = Convert.ToDateTime(val.Split('+')[13]);
            }
            if (string.IsNullOrEmpty(val.Split('+')[14]))
            {
                ToDate = null;
            }
            else
            {
                ToDate = Convert.ToDateTime(val.Split('+')[14]);
            }
            // Field 15 is parsed as a byte, so values above 255 throw OverflowException. All
            // sixteen fields are read, so a shorter value throws IndexOutOfRangeException at the
            // first missing index.
            if (string.IsNullOrEmpty(val.Split('+')[15]))
            {
                IsActive = null;
            }
            else
            {
                IsActive = Convert.ToByte(val.Split('+')[15]);
            }


            #region Load Data

            var searchRequest = new ConsolidatedReportSearch();
            searchRequest.BranchCodeList = branchCodeList;
            searchRequest.ReportCode = reportCode;
            searchRequest.FromEmployeeCode = fempcode;
            searchRequest.ToEmployeeCode = tempcode;
            searchRequest.HiringFromDate = dateFrom;
            searchRequest.HiringToDate = dateTo;
            searchRequest.ResignationFromDate = dateFrom1;
            searchRequest.ResignationToDate = dateTo1;

            searchRequest.DivisionCentralCodeList = divisioncentralcodeList;
            searchRequest.DepartmentCentralCodeList = departmentcentralcodeList;
            searchRequest.SectionCentralCodeList = sectioncentralcodeList;

            searchRequest.Month = Month;
            searchRequest.Year = Year;
            searchRequest.FirstAttendaceDate = FromDate;
            searchRequest.SecondAttendaceDate = ToDate;
            searchRequest.IsActive = IsActive;

            var repo = new ConsolidatedReportRepository(CommonHelper.AppConnectionString, CommonHelper.ClientCode, Languages.English);
            var dataSource = repo.GetConsolidatedReport(searchRequest);

            //create the Image
            if (dataSource.Count > 0)
            {
                // Only the first row receives the logo; when no rows come back, the report gets an
                // empty data source and no image.
                GetReportImage(dataSource[0]);

            }
            #endregion
            reportDefinition.DataSource = dataSource;

            Telerik.Reporting.InstanceReportSource reportSource = new Telerik.Reporting.InstanceReportSource();
            reportSource.ReportDocument = reportDefinition;
            return reportSource;
        }
        private static string GetReportDefinitionPath(string reportName)
        {
            // The base is ApplicationPath, or the working directory when that is empty. Both the
            // base and the combined path are normalized before comparing.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(CommonHelper.ApplicationPath) ? "." : CommonHelper.ApplicationPath);
            string fullPath = Path.GetFullPath(Path.Combine(basePath, reportName));
            string baseWithSeparator = basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // The trailing separator stops a sibling such as C:\AppData from matching base C:\App.
            // "Reports\R.trdx" resolves to C:\App\Reports\R.trdx and passes, while "..\R.trdx"
            // resolves to C:\R.trdx and throws.
            if (!fullPath.StartsWith(baseWithSeparator, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Report definition must be located under the application folder.");
            }
            return fullPath;
        }
        private static void GetReportImage(BranchConsolidatedReportModel viewModel)
        {
            // The file "<LocationCode>_logo.png" in the selected branch's logo folder is tried
            // first, then the branch logo. If neither exists, ImageLogo is left unchanged. MapPath
            // goes through HttpContext.Current, so this must run within a request.
            string reportLogo = viewModel.LocationCode.ToString() + "_logo.png";
            string LogoPath = Path.Combine(HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.LocationLogoFolder), reportLogo);
            if (!File.Exists(LogoPath))
            {
                LogoPath = HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.BranchLogo);
            }
            if (File.Exists(LogoPath))
            {
                byte[] bytes = File.ReadAllBytes(LogoPath);

                MemoryStream memoryStream = new MemoryStream(bytes);

                Image image = Image.FromStream(memoryStream);

                // This Bitmap constructor stretches the image to exactly 150 by 70 pixels,
                // ignoring its aspect ratio.
                Bitmap bmp = new Bitmap(image, new Size(150, 70));

                ImageConverter converter = new ImageConverter();
                byte[] bits = (byte[])converter.ConvertTo(bmp, typeof(byte[]));
                bmp.Dispose();
                memoryStream.Close();

                viewModel.ImageLogo = bits;
            }
        }
    }
}
