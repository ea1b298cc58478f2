// Stand-in for Progress Telerik Reporting: Telerik.Reporting (report definitions and report sources).
using System.Collections.ObjectModel;
using System.Data;
using Telerik.Reporting.Drawing;

namespace Telerik.Reporting
{
    public interface IReportDocument
    {
        string Name { get; set; }
    }

    public abstract class ReportSource
    {
        /// <summary>A report given where a report source is expected stands for that report's instance.</summary>
        public static implicit operator ReportSource(Report report)
        {
            return report == null ? null : new InstanceReportSource { ReportDocument = report };
        }
    }

    public class InstanceReportSource : ReportSource
    {
        public IReportDocument ReportDocument { get; set; }
    }

    public class UriReportSource : ReportSource
    {
        public string Uri { get; set; }
    }

    public class ReportItemBase
    {
        public ReportItemBase()
        {
            Items = new ItemCollection();
        }

        public string Name { get; set; }

        public ItemCollection Items { get; private set; }

        /// <summary>The Value the definition gave an item the stand-in does not model (a text box's text).</summary>
        internal string Text { get; set; }
    }

    public class ItemCollection : Collection<ReportItemBase>
    {
    }

    public class ReportItem : ReportItemBase
    {
        public ReportItem()
        {
            Style = new Style();
        }

        public SizeU Size { get; set; }

        public PointU Location { get; set; }

        public Style Style { get; private set; }
    }

    public class Report : ReportItemBase, IReportDocument
    {
        public object DataSource { get; set; }
    }

    /// <summary>A band of the report (header, detail, footer) holding items.</summary>
    public class ReportSection : ReportItemBase
    {
    }

    public class PictureBox : ReportItem
    {
        public object Value { get; set; }
    }

    public class SubReport : ReportItem
    {
        public ReportSource ReportSource { get; set; }
    }

    public class SqlDataSource
    {
        public SqlDataSource()
        {
            Parameters = new SqlDataSourceParameterCollection();
        }

        public string Name { get; set; }

        public string ConnectionString { get; set; }

        public string SelectCommand { get; set; }

        /// <summary>The values of the select command's parameters (named @name in it).</summary>
        public SqlDataSourceParameterCollection Parameters { get; private set; }
    }

    public class SqlDataSourceParameterCollection : Collection<SqlDataSourceParameter>
    {
    }

    public class SqlDataSourceParameter
    {
        public SqlDataSourceParameter(string name, DbType dbType, object value)
        {
            Name = name;
            DbType = dbType;
            Value = value;
        }

        public string Name { get; set; }

        public DbType DbType { get; set; }

        public object Value { get; set; }
    }
}
