/*
 * Serves transaction-tracking reports through the Telerik report service. Every controller
 * instance shares one static configuration whose resolver turns each requested report string into
 * a ready report instance. The resolver takes the path before '?' and loads that report definition
 * from under the application folder. It chooses Arabic or English from the path, parses a
 * '+'-separated query value into search filters, adds the current user's code, and binds the
 * repository's result list as the report's data source.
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
using BLL.AdminComm;

using ERPWeb.Helper;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    using Models = global::Models;
	public class ReportTransactionTrackingServiceController : ReportsControllerBase
	{
		/// <summary>
		/// A static constructor runs once, before the type is first used, so all requests share the
		/// same file storage and resolver.
		/// </summary>
		static ReportTransactionTrackingServiceController()
		{
            ConfigurationInstance = new ReportServiceConfiguration
            {
                HostAppId = "Html5DemoApp",
                Storage = new FileStorage(),
                ReportResolver = new MyResolverReportTransactionTracking()
            };
		}

		public ReportTransactionTrackingServiceController()
		{
			this.ReportServiceConfiguration = ConfigurationInstance;
		}

		private static readonly ReportServiceConfiguration ConfigurationInstance;
	}

    public class MyResolverReportTransactionTracking : IReportResolver
    {
        public ReportSource Resolve(string report)
        {
            // Index 0 is the report path. The parsing below reads index 1, so the string must
            // contain a '?'.
            string reportPath = report.Split('?')[0];

            var applicationPath = CommonHelper.ApplicationPath;

            var reportFullPath = System.IO.Path.Combine(applicationPath, reportPath);

            // The path is checked before the file is opened, so a relative path such as "..\x"
            // that resolves outside the application folder throws instead of being read.
            EnsureWithinFolder(applicationPath, reportFullPath);

            Report reportDoc;

            using (var reportFileStream = new FileStream(reportFullPath, FileMode.Open, FileAccess.Read))
            {
                var reportXmlSerializer = new Telerik.Reporting.XmlSerialization.ReportXmlSerializer();
                reportDoc = (Report)reportXmlSerializer.Deserialize(reportFileStream);
            }
            // Matches "_AR" anywhere in the full path, folder names included.
            var language = reportFullPath.Contains("_AR") ? Models.Base.Languages.Arabic : Models.Base.Languages.English;

            string query = report.Split('?')[1];
            // Only the value of the first query pair is used. It must hold at least eight
            // '+'-separated fields in this order: unit codes, authority codes, serial, status,
            // type, from date, to date and pending-authority codes.
            string param = query.Split('&')[0].Split('=')[1];
            string securityUnitCode = param.Split('+')[0];
            string isExternal = param.Split('+')[1];
            string transactionSerial = param.Split('+')[2];
            int transactionStatusCode = Convert.ToInt32(param.Split('+')[3]);
            int typeCode = Convert.ToInt32(param.Split('+')[4]);
            string transactionDateStr = param.Split('+')[5];
            string toTransactionDateStr = param.Split('+')[6];
            string srchOnAuthorityPending = param.Split('+')[7];
            int srchSecurityUserCode = CommonHelper.CurrentUser.UserCode;

            string[] items;
            List<int> lst;
            items = securityUnitCode.Split(',');
            lst = new List<int>();

            // The loop stops at Length - 1, so the last split item is skipped. For example, "3,7,"
            // splits into "3", "7" and "" and yields [3, 7].
            for (int i = 0; i < items.Length - 1; i++)
            {
                lst.Add(Convert.ToInt32(items[i]));
            }

            string[] AuthCodeList;
            List<int?> AuthCodeLst;
            AuthCodeList = isExternal.Split(',');
            AuthCodeLst = new List<int?>();

            for (int i = 0; i < AuthCodeList.Length - 1; i++)
            {
                AuthCodeLst.Add(Convert.ToInt32(AuthCodeList[i]));
            }

            long? SrchTransactionSerial;
            // An empty serial means no serial filter.
            if (!string.IsNullOrEmpty(transactionSerial))
            { SrchTransactionSerial = Convert.ToInt64(transactionSerial); }
            else { SrchTransactionSerial = null; }

            int? SrchTransactionStatusCode;
            // A status of zero or less is stored as null, meaning no status filter.
            if (transactionStatusCode > 0)
            { SrchTransactionStatusCode = transactionStatusCode; }
            else { SrchTransactionStatusCode = null; }

            int? SrchIsExternal;
            // The type code goes into SrchIsExternal; zero or less means no filter.
            if (typeCode > 0)
            { SrchIsExternal = typeCode; }
            else { SrchIsExternal = null; }

            string[] srchOnAuthorityPend;
            List<int?> AuthOnPendingLst;
            srchOnAuthorityPend = srchOnAuthorityPending.Split(',');
            AuthOnPendingLst = new List<int?>();

            for (int i = 0; i < srchOnAuthorityPend.Length - 1; i++)
            {
                AuthOnPendingLst.Add(Convert.ToInt32(srchOnAuthorityPend[i]));
            }


            DateTime? SrchTransactionDate;
            // Convert.ToDateTime parses with the current culture, so the date text must match its
            // format.
            if (!string.IsNullOrEmpty(transactionDateStr))
            { SrchTransactionDate = Convert.ToDateTime(transactionDateStr); }
            else { SrchTransactionDate = null; }

            DateTime? SrchToTransactionDate;
            if (!string.IsNullOrEmpty(toTransactionDateStr))
            { SrchToTransactionDate = Convert.ToDateTime(toTransactionDateStr); }
            else { SrchToTransactionDate = null; }

            TransactionSearch filters = new TransactionSearch();

            filters.srchUserLocations = lst;
            filters.SrchTransactionSerial = SrchTransactionSerial;

            filters.SrchTransactionStatusCode = SrchTransactionStatusCode;
            filters.SrchIsExternal = SrchIsExternal;

            filters.SrchTransactionDate = SrchTransactionDate;
            filters.SrchToTransactionDate = SrchToTransactionDate;

            filters.SrchOnAuthorityPending = AuthOnPendingLst;
            filters.SrchAuthorityCodeList = AuthCodeLst;
            filters.SrchSecurityUserCode = srchSecurityUserCode;

            // A new repository is created for each resolve, using the branch connection and the
            // language chosen above.
            TransactionAuthoritiesReportRepository _repo = new TransactionAuthoritiesReportRepository(CommonHelper.BranchAppConnection, language);

            List<TransactionModel> lstpending = _repo.GetTransactionsTrackingReport(filters);
            reportDoc.DataSource = lstpending;

            // Wraps the already populated report object, not a file path.
            var instanceReportSource = new InstanceReportSource();
            instanceReportSource.ReportDocument = reportDoc;

            return instanceReportSource;
        }

        private static void EnsureWithinFolder(string basePath, string fullPath)
        {
            // An empty base falls back to the current directory. A trailing separator is appended
            // so that "C:\app" does not also accept paths under "C:\app2".
            var baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                baseFull += System.IO.Path.DirectorySeparatorChar;
            // The comparison ignores case.
            if (!System.IO.Path.GetFullPath(fullPath).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("The report is outside the application folder.");
        }
    }
}
