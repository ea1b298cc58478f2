/*
 * Serves the final performance appraisal report through the Telerik REST report service. The
 * controller installs one static configuration, and its resolver turns each report identifier into
 * a loaded report document. The resolver reads four integer codes from the identifier's query part
 * and picks the report file. It then deserializes the XML definition and loads the appraisal rows.
 * From those rows it builds per-category summaries for any subreports, and it attaches a resized
 * logo to the first row before returning the document in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BLL.Dashboard.Appraisal;
using ERPWeb.Helper;
using Models.Base;
using Models.Dashboard.Appraisal;
using System.Drawing;
using System.Drawing.Imaging;
using Telerik.Reporting;
using Telerik.Reporting.Cache.File;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.Engine;
using Telerik.Reporting.Services.WebApi;
using Telerik.Reporting.XmlSerialization;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class ReportPerformanceFinalAppraisalServiceController : ReportsControllerBase
    {

        /// <summary>
        /// Static, so every controller instance shares one configuration. FileStorage keeps the
        /// service's cache on disk, and the resolver below builds each requested report.
        /// </summary>
        static readonly ReportServiceConfiguration ConfigurationInstance =
            new ReportServiceConfiguration
            {
                HostAppId = "Html5DemoApp",
                Storage = new FileStorage(),
                ReportResolver = new ResolverPerformanceFinalAppraisalService()
            };

        public ReportPerformanceFinalAppraisalServiceController()
            : base()
        {
            // Must be set in the constructor, because the base controller reads
            // ReportServiceConfiguration to handle requests.
            this.ReportServiceConfiguration = ConfigurationInstance;
        }
    }
    /// <summary>
    /// Builds a report from an identifier of the form "path?name=lang+goal+period+section&amp;...".
    /// Only the value of the first query parameter is read.
    /// </summary>
    public class ResolverPerformanceFinalAppraisalService : IReportResolver
    {
        public ReportSource Resolve(string report)
        {
            // With no '?' or no '=', indexing [1] throws IndexOutOfRangeException. For example,
            // "x.trdx?p=1+5+3+7" yields langId 1, sectionGoalCode 5, periodCode 3 and
            // employeeSectionId 7.
            var parameters = report.Split('?')[1];
            var parameters1 = parameters.Split('&')[0].Split('=')[1];
            var langId = Convert.ToInt32(parameters1.Split('+')[0]);
            var sectionGoalCode = Convert.ToInt32(parameters1.Split('+')[1]);
            var periodCode = Convert.ToInt32(parameters1.Split('+')[2]);  
            var employeeSectionId= Convert.ToInt32(parameters1.Split('+')[3]);

            // The repository is always built with Languages.Arabic, whatever langId holds. The
            // same value is passed again to the data query below.
            EmployeeEvaluationCategoryRepository dashboardRepository = new(CommonHelper.BranchAppConnection, Languages.Arabic);
            var reportName = dashboardRepository.GetReportName(langId);

            var reportPath = string.Empty;

            // A name from the repository takes priority over the path in the identifier. The
            // shared Reports folder is tried first, and only if that file is missing is
            // Custom/{database name} used.
            if (!string.IsNullOrEmpty(reportName))
            {
                reportPath = $"Areas/Appraisal/Reports/{reportName}";
                if (!File.Exists(Path.Combine(CommonHelper.ApplicationPath, reportPath)))
                {
                    string databasename = CommonHelper.SelectedBranch.DatabaseName;
                    reportPath = $"Areas/Appraisal/Reports/Custom/{databasename}/{reportName}";
                }
            }
            else
            {
                reportPath = report.Split('?')[0];
            }

            var fullPath = GetReportFullPath(reportPath);
            Report reportXmlSerializer;
            using (var fs = new System.IO.FileStream(fullPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                ReportXmlSerializer xmlSerializer = new ReportXmlSerializer();
                reportXmlSerializer = (Report)xmlSerializer.Deserialize(fs);
            }

            // When either code is zero, no data is loaded and the bare report definition is
            // returned.
            if (sectionGoalCode != 0 && langId != 0)
            {   
               var viewModel = dashboardRepository.GetPerformanceFinalAppraisalReport(sectionGoalCode, langId, Languages.Arabic, periodCode, employeeSectionId);
               if (viewModel.Count > 0)
                   GetReportImage(viewModel[0], CommonHelper.CurrentLanguage);
               List<EmployeeEvaluationCategoryReport> finalList = new(); 
               // Each group holds the rows of one category. The first row supplies the name,
               // percentages and grade, and the weighted grade is the summed actual over the
               // summed target, times the grade. For example, actual 30+20 and target 50+50 with
               // grade 4 give 50/100*4 = 2.
               var groupByCategory = viewModel.GroupBy(x => x.AppraisalCategoryCode).ToList();
               foreach (var item in groupByCategory)
               {
                   EmployeeEvaluationCategoryReport obj = new();
                   obj.AppraisalCategoryCode = item.Key;
                   obj.AppraisalCategoryName = item.FirstOrDefault().AppraisalCategoryName;
                   obj.AppraisalCategoryNameAr= item.FirstOrDefault().AppraisalCategoryNameAr;
                       
                   obj.ActualPercentage= item.FirstOrDefault().ActualPercentage;

                   obj.TargetPercentage= item.FirstOrDefault().TargetPercentage;
                   obj.AppraisalGrade = item.FirstOrDefault().AppraisalGrade;

                   double actualWeight = item.Select(x=> x.ActualValue).Sum();
                   double TargetWeight = item.Select(x => x.TargetValue).Sum();
                   
                   obj.AvrageWeightGrade = (actualWeight / TargetWeight) * item.FirstOrDefault().AppraisalGrade;

                   finalList.Add(obj);
               }

                if (finalList.Count > 0)
                {
                    // The total is the sum of each category's first-row ActualPercentage, for
                    // example 40+35 = 75. It is stored only on the first element of each list.
                    finalList[0].TotalActualPercentage = finalList.Select(x=> x.ActualPercentage).Sum();
                    viewModel[0].TotalActualPercentage = finalList.Select(x => x.ActualPercentage).Sum();
                }
                // The main report binds to the ungrouped rows, while the subreports get finalList.
                reportXmlSerializer.DataSource = viewModel;
               
                // Any exception while wiring subreports is caught and ignored, so the main report
                // is still returned with its data source set.
                try
                {
                    // Only report items and their direct children are searched; subreports nested
                    // deeper are not visited.
                    for (int i = 0; i < reportXmlSerializer.Items.Count; i++)
                    {
                        if (reportXmlSerializer.Items[i].Items.Count > 0)
                        {
                            for (int j = 0; j < reportXmlSerializer.Items[i].Items.Count; j++)
                            {
                                if (reportXmlSerializer.Items[i].Items[j].GetType().Name == "SubReport")
                                {
                                    string newpath = ((Telerik.Reporting.UriReportSource)((SubReport)reportXmlSerializer.Items[i].Items[j]).ReportSource).Uri;
                                    // Replaces the main report's file name with the subreport's
                                    // Uri, so the subreport is read from the same folder as the
                                    // main report. For example, ".../Custom/db/Main.trdx" with Uri
                                    // "Sub.trdx" becomes ".../Custom/db/Sub.trdx".
                                    string removepath = reportPath.Split('/')[reportPath.Split('/').Length - 1].ToString();
                                    ((Telerik.Reporting.UriReportSource)((SubReport)reportXmlSerializer.Items[i].Items[j]).ReportSource).Uri = reportPath.Replace(removepath, newpath);
                                    var subReportPath = Path.Combine(CommonHelper.ApplicationPath, ((Telerik.Reporting.UriReportSource)((SubReport)reportXmlSerializer.Items[i].Items[j]).ReportSource).Uri);
                                    Report subReportDocument;
                                    using (var fs = new System.IO.FileStream(subReportPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                                    {
                                        ReportXmlSerializer xmlSerializer = new ReportXmlSerializer();
                                        subReportDocument = (Report)xmlSerializer.Deserialize(fs);
                                    }
                                    subReportDocument.DataSource = finalList;
                                    ((SubReport)reportXmlSerializer.Items[i].Items[j]).ReportSource = subReportDocument;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
            // InstanceReportSource hands the already built document to the service, so it is not
            // loaded again from a path.
            return new InstanceReportSource { ReportDocument = reportXmlSerializer };
        }

        /// <summary>
        /// Resolves reportPath against the application folder. It throws
        /// UnauthorizedAccessException when the normalized result lies outside that folder.
        /// </summary>
        private static string GetReportFullPath(string reportPath)
        {
            // An empty ApplicationPath falls back to the current directory.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(CommonHelper.ApplicationPath) ? "." : CommonHelper.ApplicationPath);
            string fullPath = Path.GetFullPath(Path.Combine(basePath, reportPath));
            // The trailing separator stops a sibling folder that shares the prefix, such as "app2"
            // next to "app", from passing the case-insensitive check.
            string baseWithSeparator = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(baseWithSeparator, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Report path is outside the application folder.");
            }
            return fullPath;
        }

        /// <summary>
        /// Looks for "{LocationCode}_logo.png" in the location logo folder and falls back to the
        /// branch logo. It needs HttpContext.Current, so it works only inside a request.
        /// </summary>
        private static void GetReportImage(EmployeeEvaluationCategoryReport viewModel, Languages currentLanguage)
        {
            // get image logo
            string s = (viewModel.LocationCode).ToString() + "_logo.png";
            var path = Path.Combine(System.Web.HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.LocationLogoFolder), s);
            if (!File.Exists(path))
            {
                path = System.Web.HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.BranchLogo);
            }
            // If neither file exists, ImageLogo is left unchanged.
            if (File.Exists(path))
            {
                Byte[] bytes = File.ReadAllBytes(path);
                MemoryStream ms = new MemoryStream(bytes);
                System.Drawing.Image img = System.Drawing.Image.FromStream(ms);
                // The image is scaled to a fixed 150x70 size, whatever its original aspect ratio.
                Bitmap bitmap = new Bitmap(img, new Size(150, 70));
                ImageConverter converter = new ImageConverter();
                byte[] data = (byte[])converter.ConvertTo(bitmap, typeof(byte[]));

                bitmap.Dispose();
                ms.Close();
                viewModel.ImageLogo = data;
            }
            // end of image logo
        }
    }
}
