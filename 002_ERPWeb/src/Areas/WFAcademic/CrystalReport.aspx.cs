/*
 * Hosts a Crystal Reports page that shows a report inside an embedded frame and offers Excel and
 * Word exports. On first load it points the frame at DisplayPrint.aspx, forwarding the ReportName
 * and SelectionFormula query values URL-encoded, so that page renders the PDF. The export buttons
 * instead rebuild the report here through GetReportDocument. That method resolves the name inside
 * the area's Reports folder and fills the formula fields from the current user.
 */
using BLL.Common;
using ERPWeb.Helper;
using Models.Common;
using System;
using System.IO;
using System.Web;
using System.Web.UI;


namespace ERPWeb.Areas.WFAcademic
{
    public partial class CrystalReport : System.Web.UI.Page
    {
        private void Page_Init(object sender, EventArgs e)
        {
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // The frame source is set only on first load. Postbacks from the export buttons leave
            // it as it was.
            if (!IsPostBack)
            {
                string reportUrl = "DisplayPrint.aspx?" +
                    "reportName=" + HttpUtility.UrlEncode(Request.QueryString["ReportName"]) +
                    "&selectionFormula=" + HttpUtility.UrlEncode(Request.QueryString["SelectionFormula"]);
                                                             
                ifrmPrintReport.Attributes.Add("src", reportUrl);
            }
        }

        CrystalDecisions.CrystalReports.Engine.ReportDocument GetReportDocument()
        {

            string ReportName = Request.QueryString["ReportName"];
            string selectionFormula = Request.QueryString["SelectionFormula"];

          
            // The folder path ends in a separator, so the prefix test below also rejects sibling
            // folders whose names merely begin with Reports.
            string reportsFolder = Path.GetFullPath(Path.Combine(System.Web.HttpContext.Current.Server.MapPath("~/"), "Areas/WFAcademic/Reports/"));
         
            string reportPath = Path.GetFullPath(Path.Combine(reportsFolder, ReportName ?? string.Empty));
            // GetFullPath collapses any .. segments first. A name that escapes the folder, such as
            // ../x.rpt, then no longer starts with the folder path and is refused with status 400
            // before any report is loaded.
            if (!reportPath.StartsWith(reportsFolder, StringComparison.OrdinalIgnoreCase))
            {
                throw new HttpException(400, "Invalid report name.");
            }
            ERPWeb.Helper.FormulaFieldModel formulaF = new ERPWeb.Helper.FormulaFieldModel();

            // Company and UserName are wrapped in single quotes so the report receives them as
            // string literals. The login code is passed without quotes.
            formulaF.Company = "'" + CommonHelper.BranchNameAr + "'";
            formulaF.UserName = "'" + CommonHelper.CurrentUser.UserName + "'";
            formulaF.SecurityUserLogin = CommonHelper.CurrentUser.UserCode;

            return CrystalReportHelper.ConfigureCrystalReport(reportPath, selectionFormula, formulaF);

        }

       
        protected void ExportToExcel_Click(object sender, ImageClickEventArgs e)
        {

            string ReportName = Request.QueryString["ReportName"];
            // Drops the last four characters to form the download name, so Summary.rpt becomes
            // Summary.
            ReportName = ReportName.Remove(ReportName.Length - 4);

            var rptDoc = GetReportDocument();
            // The finally block closes and disposes the report even when the export throws.
            try
            {
                rptDoc.ExportToHttpResponse(CrystalDecisions.Shared.ExportFormatType.ExcelWorkbook, Response, true, ReportName);
            }
            finally
            {
                rptDoc.Close();
                rptDoc.Dispose();
            }
        }
        protected void ExportToWord_Click(object sender, ImageClickEventArgs e)
        {
            string ReportName = Request.QueryString["ReportName"];
            ReportName = ReportName.Remove(ReportName.Length - 4);

            var rptDoc = GetReportDocument();
            try
            {
                rptDoc.ExportToHttpResponse(CrystalDecisions.Shared.ExportFormatType.WordForWindows, Response, true, ReportName);
            }
            finally
            {
                rptDoc.Close();
                rptDoc.Dispose();
            }
        }
    }
}
