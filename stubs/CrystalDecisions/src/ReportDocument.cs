// Stand-in for SAP Crystal Reports for .NET: CrystalDecisions.CrystalReports.Engine.
// The renderer is the vendor's: this stand-in does not read the .rpt layout (a missing layout file is
// not an error here); it exports a plain document listing the report's name, its selection formula,
// its formula fields and the rows of the data source it was given.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using CrystalDecisions.Shared;
using StubSupport;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : Component
    {
        private DataSet dataSource;
        private string reportPath;

        public ReportDocument()
        {
            Database = new Database();
            DataDefinition = new DataDefinition();
            ReportDefinition = new ReportDefinition();
            Subreports = new Subreports();
        }

        public Database Database { get; private set; }

        public DataDefinition DataDefinition { get; private set; }

        public ReportDefinition ReportDefinition { get; private set; }

        public Subreports Subreports { get; private set; }

        public string RecordSelectionFormula { get; set; }

        public void Load(string filename)
        {
            reportPath = filename;
        }

        public void SetDatabaseLogon(string user, string password, string server, string database)
        {
            foreach (Table table in Database.Tables)
            {
                table.LogOnInfo.ConnectionInfo = new ConnectionInfo { UserID = user, Password = password, ServerName = server, DatabaseName = database };
            }
        }

        public void SetDataSource(DataSet dataSet)
        {
            dataSource = dataSet;
            Database.Tables.Clear();
            foreach (DataTable table in dataSet.Tables)
            {
                Database.Tables.Add(new Table(table.TableName));
            }
        }

        public Stream ExportToStream(ExportFormatType formatType)
        {
            var lines = DescribeReport();
            byte[] bytes;
            if (formatType == ExportFormatType.PortableDocFormat)
            {
                bytes = SimplePdf.Write(lines);
            }
            else
            {
                // Word and Excel both open an HTML document.
                var html = new StringBuilder("<html><head><meta charset=\"utf-8\"></head><body><pre>");
                foreach (var line in lines)
                    html.Append(WebUtility.HtmlEncode(line)).Append('\n');
                html.Append("</pre></body></html>");
                bytes = Encoding.UTF8.GetBytes(html.ToString());
            }
            return new MemoryStream(bytes);
        }

        public void ExportToHttpResponse(ExportFormatType formatType, HttpResponse response, bool asAttachment, string attachmentName)
        {
            var extension = formatType == ExportFormatType.PortableDocFormat ? ".pdf" : formatType == ExportFormatType.ExcelWorkbook ? ".xls" : ".doc";
            var contentType = formatType == ExportFormatType.PortableDocFormat ? "application/pdf" : formatType == ExportFormatType.ExcelWorkbook ? "application/vnd.ms-excel" : "application/msword";

            response.ClearContent();
            response.ClearHeaders();
            response.ContentType = contentType;
            response.AddHeader("Content-Disposition", (asAttachment ? "attachment" : "inline") + "; filename=" + attachmentName + extension);
            using (var stream = ExportToStream(formatType))
            {
                stream.CopyTo(response.OutputStream);
            }
            response.Flush();
            response.End();
        }

        public void Close()
        {
            dataSource = null;
        }

        private List<string> DescribeReport()
        {
            var lines = new List<string>();
            lines.Add("Report: " + (reportPath == null ? GetType().Name : Path.GetFileName(reportPath)));
            if (!string.IsNullOrEmpty(RecordSelectionFormula))
                lines.Add("Selection: " + RecordSelectionFormula);
            foreach (FormulaFieldDefinition formula in DataDefinition.FormulaFields)
                lines.Add(formula.Name + " = " + formula.Text);

            if (dataSource != null)
            {
                foreach (DataTable table in dataSource.Tables)
                {
                    lines.Add(string.Empty);
                    lines.Add(table.TableName + " (" + table.Rows.Count + " rows)");
                    lines.Add(string.Join(" | ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                    foreach (DataRow row in table.Rows)
                        lines.Add(string.Join(" | ", row.ItemArray.Select(v => v is byte[] ? "(binary)" : Convert.ToString(v))));
                }
            }
            return lines;
        }
    }

    /// <summary>The base of the designer-made report classes that name an embedded layout.</summary>
    public class ReportClass : ReportDocument
    {
        public virtual string ResourceName { get; set; }

        public virtual bool NewGenerator { get; set; }

        public virtual string FullResourceName { get; set; }
    }

    public class Subreports
    {
        private readonly Dictionary<string, ReportDocument> subreports = new Dictionary<string, ReportDocument>(StringComparer.OrdinalIgnoreCase);

        public ReportDocument this[string subreportName]
        {
            get
            {
                ReportDocument subreport;
                if (!subreports.TryGetValue(subreportName, out subreport))
                {
                    subreport = new ReportDocument();
                    subreport.Load(subreportName);
                    subreports.Add(subreportName, subreport);
                }
                return subreport;
            }
        }
    }

    public class Database
    {
        public Database()
        {
            Tables = new Tables();
        }

        public Tables Tables { get; private set; }
    }

    public class Tables : IEnumerable
    {
        private readonly List<Table> tables = new List<Table>();

        internal void Add(Table table)
        {
            tables.Add(table);
        }

        internal void Clear()
        {
            tables.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return tables.GetEnumerator();
        }
    }

    public class Table
    {
        internal Table(string name)
        {
            Location = name;
            LogOnInfo = new TableLogOnInfo { TableName = name };
        }

        public string Location { get; set; }

        public TableLogOnInfo LogOnInfo { get; private set; }

        public void ApplyLogOnInfo(TableLogOnInfo logOnInfo)
        {
            LogOnInfo = logOnInfo;
        }
    }

    public class DataDefinition
    {
        public DataDefinition()
        {
            FormulaFields = new FormulaFieldDefinitions();
        }

        public FormulaFieldDefinitions FormulaFields { get; private set; }
    }

    /// <summary>
    /// The layout's formula fields. The stand-in reads no layout, so a field is made when it is first named.
    /// </summary>
    public class FormulaFieldDefinitions : IEnumerable
    {
        private readonly List<FormulaFieldDefinition> fields = new List<FormulaFieldDefinition>();

        public FormulaFieldDefinition this[string fieldName]
        {
            get
            {
                var field = fields.FirstOrDefault(f => string.Equals(f.Name, fieldName, StringComparison.OrdinalIgnoreCase));
                if (field == null)
                {
                    field = new FormulaFieldDefinition(fieldName);
                    fields.Add(field);
                }
                return field;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return fields.ToList().GetEnumerator();
        }
    }

    public class FormulaFieldDefinition
    {
        internal FormulaFieldDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public string Text { get; set; }
    }

    public class ReportDefinition
    {
        public ReportDefinition()
        {
            Sections = new Sections();
        }

        public Sections Sections { get; private set; }
    }

    /// <summary>The layout's sections; the stand-in reads no layout, so there are none.</summary>
    public class Sections
    {
        private readonly List<Section> sections = new List<Section>();

        public Section this[int index]
        {
            get { return sections[index]; }
        }
    }

    public class Section
    {
    }
}
