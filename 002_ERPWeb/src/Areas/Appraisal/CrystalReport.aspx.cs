/*
 * Hosts a report viewer page. On first load it points an iframe at DisplayPrint.aspx with the same
 * report name and selection formula. Its two export buttons rebuild the report here and send it as
 * an Excel or Word download. GetReportDocument picks the .rpt file, preferring a branch-specific
 * copy and refusing any path outside the reports folder, then configures the report with the
 * formula, company name and user name.
 */
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using ERPWeb.Helper;
using Models.Base;
using ERPWeb.Helper;
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ERPWeb.Areas.Appraisal
{
    public partial class CrystalReport : Page
    {
        #region Page Event
        private void Page_Init(object sender, EventArgs e)
        {
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs only on the first request, so export clicks, which post back, skip it. Both
            // values are URL-encoded so characters such as & or = inside the formula stay in one
            // parameter.
            if (!IsPostBack)
                ifrmPrintReport.Attributes.Add("src", "DisplayPrint.aspx?reportName=" + HttpUtility.UrlEncode(Request.QueryString["ReportName"]) + "&selectionFormula=" + HttpUtility.UrlEncode(Request.QueryString["SelectionFormula"]));
        }
        #endregion

        #region Private Function
        private ReportDocument GetReportDocument()
        {
            #region Report Path
            var reportName = Request.QueryString["ReportName"];
            var selectionFormula = Request.QueryString["SelectionFormula"];

            // For this report, the formula's first clause carries an employee evaluation category
            // id. Example: "X = 12 and Y = 3" splits into "X = 12 " and " Y = 3". The text after
            // '=' in the first piece, " 12 ", converts to 12. Without an '=' or a number there,
            // this throws. A non-empty name stored for the category replaces the requested report.
            if (reportName == "PerformanceFinalAppraisalReport.rpt")
            {
                string[] filters = selectionFormula.Split(new string[] { "and" }, StringSplitOptions.None);
                int empEvaluationCategoryId = Convert.ToInt32(filters[0].Split('=')[1]);
                var empEVCategoryRepo = new BLL.Dashboard.Appraisal.EmployeeEvaluationCategoryRepository(CommonHelper.BranchAppConnection, Languages.English);
                string customReportName = empEVCategoryRepo.GetReportName(empEvaluationCategoryId);
                if (!string.IsNullOrEmpty(customReportName))
                    reportName = customReportName;
            }

            string reportsFolder = Path.Combine(HttpContext.Current.Server.MapPath("~/"), "Areas/Appraisal/Reports/Rpt");

            string relReportPath = "Areas/Appraisal/Reports/Rpt/Custom/" + CommonHelper.SelectedBranch.DatabaseName + "/" + reportName;

            string physicalPath = Path.Combine(HttpContext.Current.Server.MapPath("~/"), relReportPath);

            // The custom copy is used only if it stays inside the reports folder and exists.
            // Otherwise the shared Rpt folder is tried with the same name.
            if (!IsUnderFolder(physicalPath, reportsFolder) || !File.Exists(physicalPath))
            {
                relReportPath = "Areas/Appraisal/Reports/Rpt/" + reportName;
                physicalPath = Path.Combine(HttpContext.Current.Server.MapPath("~/"), relReportPath);
            }

            // Rejects names such as "../x.rpt" that lead out of the folder once the path is
            // normalised.
            if (!IsUnderFolder(physicalPath, reportsFolder))
                throw new HttpException(400, "Invalid report name.");
            #endregion
            #region Configure Formula
            FormulaFieldModel formula = new FormulaFieldModel();
            formula.Company = "'" + CommonHelper.BranchNameAr + "'";
            formula.UserName = "'" + CommonHelper.CurrentUser.UserName + "'";
            #endregion
            ReportDocument cryRpt = CrystalReportHelper.ConfigureCrystalReport(physicalPath, selectionFormula, formula, "", "", false, false, true);

            return cryRpt;

        }

        private static bool IsUnderFolder(string path, string folder)
        {
            // The trailing separator stops a sibling such as "Rpt2" from matching "Rpt" as a
            // prefix. The comparison ignores case.
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Handlers
        protected void ExportToExcel_Click(object sender, ImageClickEventArgs e)
        {
            var reportName = Request.QueryString["ReportName"];
            // Drops the last four characters, the ".rpt" extension, to name the download. A name
            // shorter than four characters throws. Because the name comes from the query string, a
            // substituted custom report still downloads under the requested name.
            reportName = reportName.Remove(reportName.Length - 4);

            ReportDocument cryRpt = GetReportDocument();
            try
            {
                cryRpt.ExportToHttpResponse(ExportFormatType.ExcelWorkbook, Response, true, reportName);
            }
            finally
            {
                // Runs even when the export throws, so the report is released in every case.
                cryRpt.Close();
                cryRpt.Dispose();
            }
        }

        protected void ExportToWord_Click(object sender, ImageClickEventArgs e)
        {
            var reportName = Request.QueryString["ReportName"];
            reportName = reportName.Remove(reportName.Length - 4);

            ReportDocument cryRpt = GetReportDocument();
            try
            {
                cryRpt.ExportToHttpResponse(ExportFormatType.WordForWindows, Response, true, reportName);
            }
            finally
            {
                cryRpt.Close();
                cryRpt.Dispose();
            }
        }
        #endregion
    }
}
