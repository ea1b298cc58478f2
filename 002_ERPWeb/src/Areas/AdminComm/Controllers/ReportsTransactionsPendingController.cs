/*
 * Serves the pending-transactions report through the Telerik reporting web service. A static
 * constructor builds one shared configuration around MyResolverTransactionsPending. For each
 * request the resolver loads the template from under the application folder and reads a role code
 * and four '+'-separated values from the report id. It combines them with two mode settings and
 * binds the pending transactions from ACDashboardRepository to the report.
 */
using System;
using System.IO;
using System.Web;
using System.Linq;
using System.Web.Http;
using System.Collections.Generic;

using Telerik.Reporting;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.WebApi;
using Telerik.Reporting.Cache.File;
using Telerik.Reporting.Services.Engine;
using Telerik.Reporting.XmlSerialization;
using Telerik.Reporting.Cache.Interfaces;

using Models.AdminComm;
using Models.Base;
using BLL.AdminComm;

using ERPWeb.Helper;
using Models.Common;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Reporting endpoint whose only setup is the shared configuration.
    /// </summary>
    public class ReportsTransactionsPendingController : ReportsControllerBase
    {
		static ReportsTransactionsPendingController()
		{
            ConfigurationInstance = new ReportServiceConfiguration
            {
                HostAppId = "Html5DemoApp",
                Storage = new FileStorage(),
                ReportResolver = new MyResolverTransactionsPending()
            };
		}

		public ReportsTransactionsPendingController()
		{
			this.ReportServiceConfiguration = ConfigurationInstance;
		}

		/// <summary>
		/// Set once in the static constructor and reused by every instance.
		/// </summary>
		private static readonly ReportServiceConfiguration ConfigurationInstance;
	}

    public class MyResolverTransactionsPending : IReportResolver
    {
        /// <summary>
        /// Fetched from application state on every access. It is null if the "AppSettings" entry is
        /// missing or not an AppSettings, and it needs HttpContext.Current, which exists only on a
        /// request thread.
        /// </summary>
        protected AppSettings AppSettings { get { return HttpContext.Current.Application["AppSettings"] as AppSettings; } }

        public ReportSource Resolve(string report)
        {
            string reportPath = report.Split('?')[0];

            var applicationPath = CommonHelper.ApplicationPath;

            var reportFullPath = System.IO.Path.Combine(applicationPath, reportPath);

            // Throws UnauthorizedAccessException when the template resolves outside the
            // application folder.
            EnsureWithinFolder(applicationPath, reportFullPath);

            Report reportDoc;

            using (var reportFileStream = new FileStream(reportFullPath, FileMode.Open, FileAccess.Read))
            {
                var reportXmlSerializer = new Telerik.Reporting.XmlSerialization.ReportXmlSerializer();
                reportDoc = (Report)reportXmlSerializer.Deserialize(reportFileStream);
            }

            // Reads two query pairs by position, ignoring their names: the first value is the
            // security role code and the second holds the '+'-separated fields.
            string query = report.Split('?')[1];
            string securityRoleCode = query.Split('&')[0].Split('=')[1];
            string param = query.Split('&')[1].Split('=')[1];

            var language = reportFullPath.Contains("_AR") ? Models.Base.Languages.Arabic : Models.Base.Languages.English;

            // Fields are unit-or-login id, document serial, document code and transaction type.
            // Convert.ToByte throws OverflowException above 255.
            Int32? securityUnitOrLoginId = Convert.ToInt32(param.Split('+')[0]);
            int securityDocumentSerial = Convert.ToInt32(param.Split('+')[1]);
            int securityDocumentCode = Convert.ToInt32(param.Split('+')[2]);
            byte transactionTypeCode = Convert.ToByte(param.Split('+')[3]);

            // The config value goes through Convert.ToBoolean, so only "True" or "False" in any
            // case is accepted; other text throws FormatException.
            bool acMode = Convert.ToBoolean(CommonHelper.GetConfigParameter("ACPendingOnOneAuthority").ConfigValue);


            ACDashboardRepository dashboardsRepo = new ACDashboardRepository(CommonHelper.BranchAppConnection, language);
            // Passes both AppSettings.ACMode and the ACPendingOnOneAuthority flag, and narrows the
            // role code to Int16.
            List<TransactionModel> lstpending = dashboardsRepo.GetTransactionModelsPending(securityUnitOrLoginId, securityDocumentSerial, securityDocumentCode, AppSettings.ACMode, Convert.ToInt16(securityRoleCode), transactionTypeCode, acMode);

            reportDoc.DataSource = lstpending;

            var instanceReportSource = new InstanceReportSource();
            instanceReportSource.ReportDocument = reportDoc;

            return instanceReportSource;
        }

        /// <summary>
        /// Compares normalized full paths case-insensitively against the base plus a trailing
        /// separator, and throws when the report lies outside it.
        /// </summary>
        private static void EnsureWithinFolder(string basePath, string fullPath)
        {
            var baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                baseFull += System.IO.Path.DirectorySeparatorChar;
            if (!System.IO.Path.GetFullPath(fullPath).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("The report is outside the application folder.");
        }
    }


}
