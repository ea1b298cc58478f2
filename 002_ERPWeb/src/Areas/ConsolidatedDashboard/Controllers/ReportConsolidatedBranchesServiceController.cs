/*
 * Hosts a reporting REST service for the consolidated multi-branch reports and turns each report
 * request into a populated report document. The controller only attaches a configuration that its
 * static constructor builds once; the resolver does the work. The resolver splits the report
 * string into a file path and a '+'-separated data value, and loads the report definition from
 * inside the application path. It then takes the branches, language and report id from that value,
 * fetches rows for the report id, and returns the report wrapped in an instance source.
 */
using System.Web.Http;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.Engine;
using Telerik.Reporting.Services.WebApi;
using System.Web.Http.Cors;
using Telerik.Reporting.Cache.File;
using System.IO;
using System;
using System.Collections.Generic;
using Models.ConsolidatedDashboard;
using ERPWeb.Helper;
using BLL.ConsolidatedDashboard;
using Models.Base;
using Telerik.Reporting;
using Telerik.Reporting.XmlSerialization;
using System.Web;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    /// <summary>
    /// الميزانية قبل قرارات قوة المهام
    /// الميزانية بعد قوة المهام
    /// مؤشر أجور وتعويضات العاملين
    /// الملف الأساسي للموظفين بالمقارنة مع اخر تصنيف مهني
    /// </summary>
    public class ReportConsolidatedBranchesServiceController : ReportsControllerBase
    {
        /// <summary>
        /// Shared by every instance. The static constructor fills it once before first use, so all
        /// requests share one file-backed storage and one resolver object, which keeps no instance
        /// state.
        /// </summary>
        private static readonly ReportServiceConfiguration ConfigurationInstance;
        static ReportConsolidatedBranchesServiceController()
        {
            // Refer here for further details: telerik.com/reporting/html5-report-viewer/rest-service-configuration

            // Initialize the service configuration
            ConfigurationInstance = new ReportServiceConfiguration
            {
                HostAppId = "Html5DemoApp",
                Storage = new FileStorage(),
                ReportResolver = new MyResolverConsolidatedBranchesReport()
            };
        }

        public ReportConsolidatedBranchesServiceController()
        {
            // Each request creates a new controller, which just points the base service at the
            // shared configuration.
            this.ReportServiceConfiguration = ConfigurationInstance;
        }
    }

    #region مصادر بيانات التقارير

    /// <summary>
    /// في حال الرغبة في عرض بيانات من قاعدة البيانات في التقارير فإنه يجب إنشاء مصدر بيانات لكل تقرير وربطه مع التقارير المنشأة
    /// Resolver إنشاء مصدر بيانات للتقارير باستخدام 
    /// زيارة للموقع لجلب المعلومات Reporting يث قام بتوضيح طريقة عمل Telerik وهو من قبل شركة Reporting يعتمد هذا الجزئ من الكود عل 
    /// https://www.telerik.com/support/demos/aspnet-mvc/report-viewer/overview
    /// </summary>
    public class MyResolverConsolidatedBranchesReport : IReportResolver
    {
        /// <summary>
        /// Throws UnauthorizedAccessException unless the fully resolved path lies under the
        /// application path, or under the current directory when that path is empty. GetFullPath
        /// collapses '..' segments and the base gets a trailing separator, so with base C:\app\
        /// both C:\app\..\web.config and C:\app2\x.trdx are rejected. The comparison ignores case.
        /// </summary>
        private static void EnsureInsideApplicationPath(string path)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(CommonHelper.ApplicationPath) ? "." : CommonHelper.ApplicationPath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException();
        }

        /// <summary>
        /// مصدر بيانات التقارير
        /// </summary>
        public Telerik.Reporting.ReportSource Resolve(string report)
        {
            #region ملف التقرير

            // The report string is expected as path?name=value&..., where value is
            // branchCodes+language+reportId, as in Reports/X.trdx?p=3,5,+_AR+2. The text before
            // '?' names the definition file, relative to the application path.
            string[] arrParam = report.Split('?');
            string FilePath = arrParam[0];

            string reportPath = Path.Combine(CommonHelper.ApplicationPath, FilePath);
            // Checked before the file is opened, so a path that leaves the application folder
            // fails before anything is read.
            EnsureInsideApplicationPath(reportPath);
            Report myReport;
            // The definition is read through a read-only stream that is closed as soon as
            // deserialization ends.
            using (FileStream fs = new FileStream(reportPath, FileMode.Open, FileAccess.Read))
            {
                ReportXmlSerializer reportXmlSerializer = new ReportXmlSerializer();
                // Deserializes the XML report definition; the cast fails unless the file's root
                // object is a Report.
                myReport = (Report)reportXmlSerializer.Deserialize(fs);
            }

            #endregion ملف التقرير

            #region بيانات التقرير (خصائص سجل المعدل)

            // Only the value of the first query pair is read. A string without '?' or '=' throws
            // IndexOutOfRangeException here.
            string strParameters = report.Split('?')[1];
            string strUrlData = strParameters.Split('&')[0].Split('=')[1];
            /*
               استخدام التقرير في الشاشات تختلف عن اللغة المرفقة في العنوان
               في الشاشات يتم التأكد من اللغة الحالية وتحديد نوع الشاشة على أساسها
               أما في حالة الضغط على ايقونة طباعة التقرير الموجودة في الشاشة سيتم عرض التقرير بأي غة المرفقة في انهاية عنوا
             */

            List<int> branchCodes = new List<int>();
            string srBranchCodes = strUrlData.Split('+')[0];
            // An empty branch segment, as in "+_EN+2", means all branches. Their codes are loaded
            // from the branch repository, which is always built with Arabic whatever language was
            // requested.
            if (string.IsNullOrEmpty(srBranchCodes))
            {
                var repository = new BranchRepository(
                   CommonHelper.AppConnectionString,
                   CommonHelper.ClientCode,
                   Languages.Arabic);
                branchCodes = repository.GetBranchCodes();
            }
            else
            {
                string[] arrBranchCodes = srBranchCodes.Split(',');
                // The loop stops before the last element, so the list must end with a comma:
                // "3,5," gives 3 and 5, while "3,5" gives only 3.
                for (int i = 0; i < arrBranchCodes.Length - 1; i++)
                {
                    branchCodes.Add(Convert.ToInt32(arrBranchCodes[i]));
                }
            }

            // Only the exact token _AR selects Arabic; any other text, including _ar, gives
            // English.
            string strLang = strUrlData.Split('+')[1];
            int reportId = Convert.ToInt32(strUrlData.Split('+')[2]);
            Languages? lang = strLang == "_AR" ? Languages.Arabic : Languages.English;
            var reposit = new ConsolidatedBranchesReportRepository(
                CommonHelper.AppConnectionString,
                CommonHelper.BranchAppConnection,
                CommonHelper.ClientCode,
                (Languages)lang);
            /*
               يجب على كل تقرير لديه أكثر من نسخة منفصلة الاعتماد على البيانات والاستعلامات نفسها مع تغيير طريقة عرض البيانات حسب اللغة
               ففي حالة وجود تقرير للنسخة العربية وآخر للنسخة الإنجليزية فيجب إرسال اللغة للـ 
             */

            #region ربط التقرير بمصدر بياناته

            switch (reportId)
            {
                // A reportId that matches no case leaves the data source as it was deserialized
                // from the file. Both salary pivots run the same query and differ only in their
                // definition files.
                case (int)ReportId.EmployeesBasicDataReport:
                    List<EmployeeBasicDataReportModel> dt = reposit.GetEmployeesBasicDataReport(branchCodes);
                    myReport.DataSource = dt;
                    break;
                case (int)ReportId.BudgetAfterTaskForceDepartment:
                    List<BudgetAfterTaskForceDepartmentReportModel> budgetAfterTaskForceReport = reposit.GetBudgetAfterTaskForceReport(branchCodes);
                    myReport.DataSource = budgetAfterTaskForceReport;
                    break;
                case (int)ReportId.EmployeesTotalSalaries_PivotBranches:
                    List<SalariesForEachPositionReportModel> salariesForEachPositionReport = reposit.GetTotalSalariesForEachPositionReport(branchCodes);
                    myReport.DataSource = salariesForEachPositionReport;
                    break;
                case (int)ReportId.EmployeesTotalSalaries_PivotPositions:
                    List<SalariesForEachPositionReportModel> salaries = reposit.GetTotalSalariesForEachPositionReport(branchCodes);
                    myReport.DataSource = salaries;
                    break;
                case (int)ReportId.BudgetWithTaskForceDepartment:
                    List<BudgetWithTaskForceReportModel> budgetWithTaskForceReportModel = reposit.GetBudgetWithTaskForceReport(branchCodes);
                    myReport.DataSource = budgetWithTaskForceReportModel;
                    break;
            }

            #endregion ربط التقرير بمصدر بياناته

            #endregion بيانات التقرير (خصائص سجل المعدل)

            // Wraps the already populated object, so the service renders this in-memory report
            // instead of loading the definition again.
            var instanceReportSource = new Telerik.Reporting.InstanceReportSource();
            instanceReportSource.ReportDocument = myReport;

            return instanceReportSource;
        }

        #region طريقة عرض الصور في التقارير

        private static void GetReportImage(BranchConsolidatedReportModel viewModel)
        {
            string logoName = viewModel.LocationCode.ToString() + "_logo.png";
            /*
             * التأكد من وجود شعار خاص للموقع
             */
            string serverPath = System.IO.Path.Combine(HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.LocationLogoFolder), logoName);

            if (!File.Exists(serverPath))
            {
                serverPath = HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.BranchLogo);
            }
            if (File.Exists(serverPath))
            {
                byte[] imgBytes = File.ReadAllBytes(serverPath);
                var stream = new MemoryStream(imgBytes);
                var img = System.Drawing.Image.FromStream(stream);
                var resized = new System.Drawing.Bitmap(img, new System.Drawing.Size(150, 70));
                resized.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                var converter = new System.Drawing.ImageConverter();
                byte[] resizedBytes = (byte[])converter.ConvertTo(resized, typeof(byte[]));
                resized.Dispose();
                stream.Close();
                viewModel.ImageLogo = resizedBytes;
            }
        }

        #endregion طريقة عرض الصور في التقارير
    }

    #endregion مصادر بيانات التقارير
}
