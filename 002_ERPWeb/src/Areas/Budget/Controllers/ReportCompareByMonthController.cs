/*
 * Hosts a report service endpoint whose resolver loads an XML report definition from disk. When
 * the report string carries usable parameters, the resolver binds that definition to budget
 * comparison data read directly through a repository on the branch connection. The configuration,
 * including file-based storage and the resolver, is built once and shared by every controller
 * instance.
 */
using Telerik.Reporting;
using Telerik.Reporting.Services;
using Telerik.Reporting.XmlSerialization;
using Telerik.Reporting.Services.WebApi;
using Telerik.Reporting.Cache.File;
using Telerik.Reporting.Services.Engine;
using Telerik.Reporting.Cache.Interfaces;
using System.Collections.Generic;
using System.Web.Http;
using System.IO;
using ERPWeb.Helper;

namespace ERPWeb.Areas.Budget.Controllers;

public class ReportCompareByMonthServiceController : ReportsControllerBase
{
    /// <summary>
    /// Built once in the static constructor and assigned to each new instance.
    /// </summary>
    private static readonly ReportServiceConfiguration ConfigurationInstance;

    static ReportCompareByMonthServiceController()
    {
        ConfigurationInstance =
          new ReportServiceConfiguration
          {
              HostAppId = "Html5DemoApp",
              Storage = new FileStorage(),
              ReportResolver = new MyResolverReportCompareByMonth()
          };
    }

    public ReportCompareByMonthServiceController()
    {
        this.ReportServiceConfiguration = ConfigurationInstance;
    }
}

public class MyResolverReportCompareByMonth : IReportResolver
{
    public ReportSource Resolve(string report)
    {
        // The report string is a relative file path followed by a query string whose first
        // parameter holds '+'-separated values. For "R.trdx?p=12+N+A+3" this gives head code 12,
        // year N, salary type "A" and source code 3.
        string path = report.Split('?')[0];
        string reportPath = GetReportPath(path);
        Report reportToReturn;
        using (FileStream fs = new FileStream(reportPath, FileMode.Open, FileAccess.Read))
        {
            ReportXmlSerializer xmlSerializer = new ReportXmlSerializer();
            reportToReturn = (Report)xmlSerializer.Deserialize(fs);
        }

        string queryString = report.Split('?')[1];
        string parameters = queryString.Split('&')[0].Split('=')[1];

        int budgetHeadCode = System.Convert.ToInt32(parameters.Split('+')[0]);
        int year = System.Convert.ToInt32(parameters.Split('+')[1]);
        string compareSalaryType = parameters.Split('+')[2];


        // If the head code or year is zero or the salary type is empty, the definition is returned
        // without a data source.
        if (budgetHeadCode == 0 || year == 0 || string.IsNullOrEmpty(compareSalaryType))
        {
            //report source from client
            return new InstanceReportSource { ReportDocument = reportToReturn };
        }
        else
        {

            int? budgetSourceCode = null;
            // An empty fourth value leaves the source code null, as with "p=12+N+A+".
            if (parameters.Split('+')[3] != "")
            {
                budgetSourceCode = System.Convert.ToInt32(parameters.Split('+')[3]);
            }

            // Data is read in English regardless of the UI language.
            var oBudgetReportDl = new BLL.Dashboard.Budget.BudgetReportRepository(CommonHelper.BranchAppConnection, global::Models.Base.Languages.English);
            List<global::Models.Dashboard.Budget.BudgetCompareByItemReportModel> data = oBudgetReportDl.GetBudgetCompareByItem(budgetHeadCode, year, compareSalaryType, budgetSourceCode);


            reportToReturn.DataSource = data;

            return new InstanceReportSource { ReportDocument = reportToReturn };

        }
    }

    /// <summary>
    /// Resolves the path against the application path, or against the current directory when none
    /// is set. It throws FileNotFoundException for any result that lands outside that base
    /// directory.
    /// </summary>
    private static string GetReportPath(string path)
    {
        string basePath = Path.GetFullPath(string.IsNullOrEmpty(CommonHelper.ApplicationPath)
            ? Directory.GetCurrentDirectory()
            : CommonHelper.ApplicationPath);
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            basePath += Path.DirectorySeparatorChar;

        string fullPath = Path.GetFullPath(Path.Combine(basePath, path));
        if (!fullPath.StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase))
            throw new FileNotFoundException("Report not found.", path);

        return fullPath;
    }
}
