/*
 * Streams a Crystal report as PDF, the content CrystalReport.aspx shows in its iframe. On first
 * load GetReportDocument resolves and checks the .rpt path the same way that page does. The report
 * is exported to a PDF stream and released, and the stream is then copied to the client in chunks.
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

namespace ERPWeb.Areas.Appraisal
{
    public partial class DisplayPrint : Page
    {
        #region Page Event
        private void Page_Init(object sender, EventArgs e)
        {
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ReportDocument cryRpt = GetReportDocument();
                // The whole PDF is exported before anything is written, so the report can be
                // closed and disposed right after while the stream is still read.
                System.IO.Stream oStream = cryRpt.ExportToStream(ExportFormatType.PortableDocFormat);

                #region Format Stream To Pdf
                // Rewinds to the start so the copy loop reads the full PDF.
                oStream.Seek(0, System.IO.SeekOrigin.Begin);
                cryRpt.Close();
                cryRpt.Dispose();
                #endregion

                #region Write PDF To Page
                // Clears any buffered output so the PDF bytes form the whole body. Buffering is
                // then turned off so each flushed chunk goes out as it is written.
                Response.Clear();
                this.Context.Response.Buffer = false;
                int bytesRead;
                Byte[] buffer = new Byte[1024];
                // Copies 1024 bytes at a time until Read returns 0. If the client has gone, chunks
                // are still read but dropped, so the loop always drains the stream. An empty
                // stream writes nothing and leaves the content type unset.
                while ((bytesRead = oStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (this.Context.Response.IsClientConnected)
                    {
                        this.Context.Response.ContentType = "application/pdf";
                        this.Context.Response.OutputStream.Write(buffer, 0, bytesRead);
                        this.Context.Response.Flush();
                    }
                }
                #endregion
            }

        }
        #endregion

        #region Private Function
        private ReportDocument GetReportDocument()
        {
            #region Report Path
            var reportName = Request.QueryString["ReportName"];
            var selectionFormula = Request.QueryString["SelectionFormula"];

            // The id after the first '=' in the formula picks a stored report name, which replaces
            // the requested one when it is non-empty.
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

            // Tries the copy under Custom and the branch's database name first, then the shared
            // folder.
            if (!IsUnderFolder(physicalPath, reportsFolder) || !File.Exists(physicalPath))
            {
                relReportPath = "Areas/Appraisal/Reports/Rpt/" + reportName;
                physicalPath = Path.Combine(HttpContext.Current.Server.MapPath("~/"), relReportPath);
            }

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
            // Both paths are made absolute before the comparison, so "." and ".." segments in the
            // report name are resolved first.
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
