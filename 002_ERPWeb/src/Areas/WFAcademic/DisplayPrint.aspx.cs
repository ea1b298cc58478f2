/*
 * Renders a Crystal report as PDF directly into the HTTP response; CrystalReport.aspx loads this
 * page inside its frame. GetReportDocument resolves the report the same way that page does: it
 * keeps the name inside the Reports folder and fills the formula fields from the current user.
 */
using BLL.Common;
using ERPWeb.Helper;
using Models.Common;
using System;
using System.IO;
using System.Web;


namespace ERPWeb.Areas.WFAcademic
{
    public partial class DisplayPrint : System.Web.UI.Page
    {
        private void Page_Init(object sender, EventArgs e)
        {
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                
                var rptDocument = GetReportDocument();
                Stream stream =  rptDocument.ExportToStream(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat);

                // Rewinds the exported stream so the copy loop below reads the PDF from its first
                // byte.
                stream.Seek(0, SeekOrigin.Begin);

                // The document is closed and disposed as soon as the stream holds its output,
                // before the copy to the client begins.
                rptDocument.Close();
                rptDocument.Dispose();

                Response.Clear();
                // With buffering off and a Flush after each chunk, the PDF goes out in 1024-byte
                // pieces as it is read. For example, a 2500-byte file is sent as 1024, 1024 and
                // 452 bytes.
                this.Context.Response.Buffer = false;
                byte[] buf = new byte[1024];
                long dataToRead;
                while ((dataToRead = stream.Read(buf, 0, buf.Length)) > 0)
                {
                    // If the client has disconnected, the writes are skipped, but the loop still
                    // reads the stream to its end.
                    if (this.Context.Response.IsClientConnected)
                    {
                        this.Context.Response.ContentType = "application/pdf";
                        this.Context.Response.OutputStream.Write(buf, 0, (int)dataToRead);
                        this.Context.Response.Flush();
                    }
                }               
            }
        }
        CrystalDecisions.CrystalReports.Engine.ReportDocument GetReportDocument()
        {

            string ReportName = Request.QueryString["ReportName"];
            string selectionFormula = Request.QueryString["SelectionFormula"];
          

            string reportsFolder = Path.GetFullPath(Path.Combine(System.Web.HttpContext.Current.Server.MapPath("~/"), "Areas/WFAcademic/Reports/"));

            string reportPath = Path.GetFullPath(Path.Combine(reportsFolder, ReportName ?? string.Empty));
            // This is the same containment test as in CrystalReport: a name that resolves outside
            // the Reports folder is refused with status 400.
            if (!reportPath.StartsWith(reportsFolder, StringComparison.OrdinalIgnoreCase))
            {
                throw new HttpException(400, "Invalid report name.");
            }

            ERPWeb.Helper.FormulaFieldModel formulaF = new ERPWeb.Helper.FormulaFieldModel();

            formulaF.Company = "'" + CommonHelper.BranchNameAr + "'";
            formulaF.UserName = "'" + CommonHelper.CurrentUser.UserName + "'";
            formulaF.SecurityUserLogin = CommonHelper.CurrentUser.UserCode;


            return CrystalReportHelper.ConfigureCrystalReport(reportPath, selectionFormula, formulaF);

        }
    }
}
