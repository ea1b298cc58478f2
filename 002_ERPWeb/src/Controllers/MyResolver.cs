/*
 * Turns a report request string into a loaded report for the Telerik report viewer. Resolve splits
 * the string at '?' into a report name and a filter part, where a '$' in the filter part asks for
 * subreports to be loaded too. It reads the report XML from disk, points its SQL data source at
 * the branch connection, appends the filter as a parameterized condition and sets the header logo
 * from GetReportLogo. Subreports get the same connection and filter, and the finished in-memory
 * report goes back wrapped in an InstanceReportSource.
 */
using ERPWeb.Helper;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;

/// <summary>
/// /this is a resvoler class to make the report viewer able to read any report you request
/// </summary>
namespace ERPWeb.Controllers
{
    public class MyResolver : Telerik.Reporting.Services.Engine.IReportResolver
    {
        /// <summary>
        /// Example: "Reports/Inv.trdx?abc$1" gives the name "Reports/Inv.trdx" and the parameter
        /// text "abc", and sets isSubreport; text after the '$' is dropped.
        /// </summary>
        public Telerik.Reporting.ReportSource Resolve(string report)
        {
            var trimmedReportName = report;
            string selectCommandParameters = string.Empty;
            bool isSubreport = false;
            if (trimmedReportName.Contains("?"))
            {
                trimmedReportName = report.Split('?')[0];
                selectCommandParameters = report.Split('?')[1];
            }
            if (selectCommandParameters.Contains("$"))
            {
                selectCommandParameters = selectCommandParameters.Split('$')[0];
                isSubreport = true;
            }
            // The filter is worked out even when the parameter text is empty, but its two elements
            // (condition text and value) are read only when the text is non-empty.
            var filter = CommonController.ReportFilter(selectCommandParameters);

            string reportPath = CommonController.ResolveInsideFolder(CommonHelper.ApplicationPath, trimmedReportName);
            Telerik.Reporting.Report reportDefinition;
            using (var fs = new FileStream(reportPath, FileMode.Open, FileAccess.Read))
            {
                var reportXmlSerializer = new Telerik.Reporting
                    .XmlSerialization.ReportXmlSerializer();

                // The cast requires the XML root to be a Report.
                reportDefinition = (Telerik.Reporting.Report)reportXmlSerializer.Deserialize(fs);
            }

            ((Telerik.Reporting.SqlDataSource)reportDefinition.DataSource).ConnectionString = CommonHelper.BranchAppConnection;

            // The condition is concatenated straight onto the stored SelectCommand, so that
            // command must end where "text=@FilterValue" forms valid SQL; only the value travels
            // as a string parameter.
            if (!string.IsNullOrEmpty(selectCommandParameters))
            {
                var selectCommand = ((Telerik.Reporting.SqlDataSource)reportDefinition.DataSource).SelectCommand;
                ((Telerik.Reporting.SqlDataSource)reportDefinition.DataSource).SelectCommand = selectCommand + filter[0] + "=@FilterValue";
                ((Telerik.Reporting.SqlDataSource)reportDefinition.DataSource).Parameters.Add(new Telerik.Reporting.SqlDataSourceParameter("@FilterValue", DbType.String, filter[1]));
            }

            // Expects a control named pictureBox1 among the children of the second top-level item;
            // any failure here, including no current user, is caught and the report keeps its
            // stored picture value.
            try
            {
                (((Telerik.Reporting.ReportItemBase)reportDefinition).Items[1].Items.FirstOrDefault(x => x.Name == "pictureBox1") as Telerik.Reporting.PictureBox).Value = GetReportLogo();
            }
            catch (Exception)
            {
            }

            if (isSubreport)
            {
                // One exception stops the rest of the scan; subreports replaced before it stay
                // replaced.
                try
                {
                    // Only two levels are scanned: each top-level item and its direct children.
                    for (int i = 0; i < ((Telerik.Reporting.ReportItemBase)reportDefinition).Items.Count; i++)
                        {
                            if (((Telerik.Reporting.ReportItemBase)reportDefinition).Items[i].Items.Count > 0)
                            {
                                for (int j = 0; j < ((Telerik.Reporting.ReportItemBase)reportDefinition).Items[i].Items.Count; j++)
                                {
                                    // Matches subreports by the simple type name "SubReport".
                                    if (((Telerik.Reporting.ReportItemBase)reportDefinition).Items[i].Items[j].GetType().Name == "SubReport")
                                    {
                                    var uri = ((Telerik.Reporting.UriReportSource)((Telerik.Reporting.SubReport)((Telerik.Reporting.ReportItemBase)reportDefinition).Items[i].Items[j]).ReportSource).Uri;
                                    // Example: main name "Reports/Inv.trdx" with stored Uri
                                    // "Lines.trdx" gives "Reports/Lines.trdx"; Replace swaps every
                                    // occurrence of the last segment.
                                    var name = trimmedReportName.Split('/')[trimmedReportName.Split('/').Length - 1];
                                    ((Telerik.Reporting.UriReportSource)((Telerik.Reporting.SubReport)((Telerik.Reporting.ReportItemBase)reportDefinition).Items[i].Items[j]).ReportSource).Uri = trimmedReportName.Replace(name, uri);

                                    // The rewritten Uri is combined with ApplicationPath directly
                                    // rather than through ResolveInsideFolder.
                                    var srReportPath = Path.Combine(CommonHelper.ApplicationPath, ((Telerik.Reporting.UriReportSource)((Telerik.Reporting.SubReport)((Telerik.Reporting.ReportItemBase)reportDefinition).Items[i].Items[j]).ReportSource).Uri);
                                    Telerik.Reporting.Report reportDefinitionSubReport;
                                    using (var fs = new FileStream(srReportPath, FileMode.Open, FileAccess.Read))
                                    {
                                        var reportXmlSerializer = new Telerik.Reporting
                                            .XmlSerialization.ReportXmlSerializer();

                                        reportDefinitionSubReport = (Telerik.Reporting.Report)reportXmlSerializer.Deserialize(fs);
                                    }

                                    ((Telerik.Reporting.SqlDataSource)reportDefinitionSubReport.DataSource).ConnectionString = CommonHelper.BranchAppConnection;

                                    // The subreport gets the same condition and parameter as the
                                    // main report.
                                    if (!string.IsNullOrEmpty(selectCommandParameters))
                                    {
                                        var selectCommand = ((Telerik.Reporting.SqlDataSource)reportDefinitionSubReport.DataSource).SelectCommand;
                                        ((Telerik.Reporting.SqlDataSource)reportDefinitionSubReport.DataSource).SelectCommand = selectCommand + filter[0] + "=@FilterValue";
                                        ((Telerik.Reporting.SqlDataSource)reportDefinitionSubReport.DataSource).Parameters.Add(new Telerik.Reporting.SqlDataSourceParameter("@FilterValue", DbType.String, filter[1]));
                                    }

                                        (((Telerik.Reporting.ReportItemBase)reportDefinition).Items[i].Items[j] as Telerik.Reporting.SubReport).ReportSource = reportDefinitionSubReport;
                                    }
                                }
                            }
                        }
                }
                catch (Exception)
                {
                }
            }

            // The engine receives the modified object itself rather than a file path.
            var reportSource = new Telerik.Reporting.InstanceReportSource
                                {
                                    ReportDocument = reportDefinition
                                };

            return reportSource;
        }

        /// <summary>
        /// Returns a server file path: "&lt;LocationCode&gt;_logo.png" in the branch logo folder if
        /// that file exists, otherwise the mapped BranchLogo path, whose existence is not checked.
        /// </summary>
        private static string GetReportLogo()
        {

            var logoName = CommonHelper.CurrentUser.LocationCode.ToString() + "_logo.png";

            var logoPath = Path.Combine(HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.LocationLogoFolder), logoName);
            if (!File.Exists(logoPath))
            {
                logoPath = HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.BranchLogo);
            }
            return logoPath;
        }
    }
}
