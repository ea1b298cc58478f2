/*
 * Serves the hiring and resignation report through a reporting REST service. A configuration built
 * once by the static constructor is shared by all controller instances. Its resolver loads the
 * report definition from inside the application path and takes the language from the file name. It
 * then parses a date range and report id from the query value and binds rows for every branch to
 * the report.
 */
using System.Web.Http;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.Engine;
using Telerik.Reporting.Services.WebApi;
using System.Web.Http.Cors;
using Telerik.Reporting.Cache.File;
using System.IO;
using System;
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
    /// تقرير التعيينات والاستقالات
    /// </summary>
    public class ReportEmployeesStatusStaticsController : ReportsControllerBase
    {
        /// <summary>
        /// Filled once by the static constructor; every request shares it and its one resolver,
        /// which keeps no instance state.
        /// </summary>
        private static readonly ReportServiceConfiguration ConfigurationInstance;
        static ReportEmployeesStatusStaticsController()
        {
            // Refer here for further details: telerik.com/reporting/html5-report-viewer/rest-service-configuration

            // Initialize the service configuration
            ConfigurationInstance = new ReportServiceConfiguration
            {
                HostAppId = "Html5DemoApp",
                Storage = new FileStorage(),
                ReportResolver = new MyResolverEmployeesStatusStatics()
            };
        }

        public ReportEmployeesStatusStaticsController()
        {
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
    public class MyResolverEmployeesStatusStatics : IReportResolver
    {
        /// <summary>
        /// Throws UnauthorizedAccessException for any path whose full form is not under the
        /// application path, or under the current directory if that path is empty. The separator
        /// appended to the base keeps a folder like app2 from matching app, and case is ignored.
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

            string[] arrParam = report.Split('?');
            string FilePath = arrParam[0];

            string reportPath = Path.Combine(CommonHelper.ApplicationPath, FilePath);
            EnsureInsideApplicationPath(reportPath);
            Report myReport;
            // The definition is read through a read-only stream that is closed right after
            // deserialization.
            using (FileStream fs = new FileStream(reportPath, FileMode.Open, FileAccess.Read))
            {
                ReportXmlSerializer reportXmlSerializer = new ReportXmlSerializer();
                myReport = (Report)reportXmlSerializer.Deserialize(fs);
            }
            // The language depends only on whether the file path contains _AR, matched
            // case-sensitively; every other path renders in English.
            var lang = reportPath.Contains("_AR") ? Languages.Arabic : Languages.English;

            #endregion ملف التقرير

            #region بيانات التقرير (خصائص سجل المعدل)

            // The first query value is from+to+reportId. The dates go through Convert.ToDateTime,
            // so their text must parse under the server's current culture, and a missing segment
            // throws IndexOutOfRangeException.
            string strParameters = report.Split('?')[1];
            string strUrlData = strParameters.Split('&')[0].Split('=')[1];
            var p_DateFrom = Convert.ToDateTime(strUrlData.Split('+')[0]);
            var p_DateTo = Convert.ToDateTime(strUrlData.Split('+')[1]);
            var reportId = Convert.ToInt32(strUrlData.Split('+')[2]);
            /*
               استخدام التقرير في الشاشات تختلف عن اللغة المرفقة في العنوان
               في الشاشات يتم التأكد من اللغة الحالية وتحديد نوع الشاشة على أساسها
               أما في حالة الضغط على ايقونة طباعة التقرير الموجودة في الشاشة سيتم عرض التقرير بأي غة المرفقة في انهاية عنوا
             */


            var repository = new BranchRepository(
               CommonHelper.AppConnectionString,
               CommonHelper.ClientCode,
               lang);

            // No branch list comes from the query value, so the report always spans every branch
            // code the repository returns.
            var branchCodes = repository.GetBranchCodes();
            

            // reportId is passed on to the repository rather than chosen between here, so every
            // report file that uses this service gets its data from the same call.
            var reposit = new HiringAndResignationReportRepository(
                CommonHelper.AppConnectionString,
                CommonHelper.BranchAppConnection,
                CommonHelper.ClientCode,
                lang);
            /*
               يجب على كل تقرير لديه أكثر من نسخة منفصلة الاعتماد على البيانات والاستعلامات نفسها مع تغيير طريقة عرض البيانات حسب اللغة
               ففي حالة وجود تقرير للنسخة العربية وآخر للنسخة الإنجليزية فيجب إرسال اللغة للـ 
             */



            #region ربط التقرير بمصدر بياناته

            var data = reposit.GetHiringAndResignationReport(p_DateFrom, p_DateTo, branchCodes, reportId);
            myReport.DataSource = data;

            #endregion ربط التقرير بمصدر بياناته

            #endregion بيانات التقرير (خصائص سجل المعدل)

            // Wrapping the populated instance makes the service render it directly instead of
            // reloading the definition.
            var instanceReportSource = new Telerik.Reporting.InstanceReportSource();
            instanceReportSource.ReportDocument = myReport;

            return instanceReportSource;
        }

    }

    #endregion مصادر بيانات التقارير
}
