// Stand-in for Progress Telerik Reporting: Telerik.Reporting.Processing. The renderer is the vendor's:
// this stand-in renders PDF only, as a plain listing of the report's items and the rows of its data
// source (a SqlDataSource runs its SelectCommand with its parameters on SQL Server, as the report engine does).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using StubSupport;
using Telerik.Reporting.XmlSerialization;

namespace Telerik.Reporting.Processing
{
    public class RenderingResult
    {
        public RenderingResult(byte[] documentBytes)
        {
            DocumentBytes = documentBytes;
        }

        public byte[] DocumentBytes { get; private set; }
    }

    public class ReportProcessor
    {
        public PrintController PrintController { get; set; }

        public RenderingResult RenderReport(string format, IReportDocument reportDocument, Hashtable deviceInfo)
        {
            if (!string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("The report stand-in renders PDF only, not " + format + ".");

            var lines = new List<string>();
            Describe(reportDocument, lines, string.Empty);
            return new RenderingResult(SimplePdf.Write(lines));
        }

        public RenderingResult RenderReport(string format, ReportSource reportSource, Hashtable deviceInfo)
        {
            return RenderReport(format, Open(reportSource), deviceInfo);
        }

        /// <summary>A report given as itself (it is both a report document and, by conversion, a report source).</summary>
        public RenderingResult RenderReport(string format, Report report, Hashtable deviceInfo)
        {
            return RenderReport(format, (IReportDocument)report, deviceInfo);
        }

        private static IReportDocument Open(ReportSource reportSource)
        {
            var instance = reportSource as InstanceReportSource;
            if (instance != null)
                return instance.ReportDocument;
            var uri = (UriReportSource)reportSource;
            using (var stream = File.OpenRead(uri.Uri))
                return (IReportDocument)new ReportXmlSerializer().Deserialize(stream);
        }

        private static void Describe(IReportDocument document, List<string> lines, string indent)
        {
            lines.Add(indent + "Report: " + document.Name);
            var report = document as Report;
            if (report == null)
                return;
            foreach (var item in report.Items)
                DescribeItem(item, lines, indent);
            if (report.DataSource != null)
            {
                lines.Add(string.Empty);
                AddRows(report.DataSource, lines, indent);
            }
        }

        private static void DescribeItem(ReportItemBase item, List<string> lines, string indent)
        {
            var picture = item as PictureBox;
            var subReport = item as SubReport;
            var graph = item as Graph;
            if (picture != null)
                lines.Add(indent + "[picture " + item.Name + "] " + picture.Value);
            else if (subReport != null && subReport.ReportSource is InstanceReportSource)
                Describe(((InstanceReportSource)subReport.ReportSource).ReportDocument, lines, indent + "  ");
            else if (subReport != null && subReport.ReportSource is UriReportSource)
                lines.Add(indent + "[subreport " + item.Name + "] " + ((UriReportSource)subReport.ReportSource).Uri);
            else if (graph != null)
            {
                lines.Add(indent + "[graph " + item.Name + "]");
                if (graph.DataSource != null)
                    AddRows(graph.DataSource, lines, indent + "  ");
            }
            else if (!string.IsNullOrEmpty(item.Text))
                lines.Add(indent + item.Text);

            foreach (var child in item.Items)
                DescribeItem(child, lines, indent);
        }

        private static void AddRows(object dataSource, List<string> lines, string indent)
        {
            var sql = dataSource as SqlDataSource;
            if (sql != null)
            {
                var table = new DataTable();
                using (var adapter = new SqlDataAdapter(sql.SelectCommand, sql.ConnectionString))
                {
                    foreach (var parameter in sql.Parameters)
                        adapter.SelectCommand.Parameters.Add(new SqlParameter { ParameterName = parameter.Name, DbType = parameter.DbType, Value = parameter.Value ?? DBNull.Value });
                    adapter.Fill(table);
                }
                dataSource = table;
            }

            var dataTable = dataSource as DataTable;
            if (dataTable != null)
            {
                lines.Add(indent + string.Join(" | ", dataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                foreach (DataRow row in dataTable.Rows)
                    lines.Add(indent + string.Join(" | ", row.ItemArray.Select(Format)));
                return;
            }

            var rows = dataSource as IEnumerable;
            if (rows == null || dataSource is string)
                rows = new[] { dataSource };
            var header = false;
            foreach (var row in rows)
            {
                if (row == null)
                    continue;
                var properties = row.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).ToList();
                if (!header)
                {
                    lines.Add(indent + string.Join(" | ", properties.Select(p => p.Name)));
                    header = true;
                }
                lines.Add(indent + string.Join(" | ", properties.Select(p => Format(p.GetValue(row, null)))));
            }
        }

        private static string Format(object value)
        {
            return value is byte[] ? "(binary)" : Convert.ToString(value);
        }
    }
}
