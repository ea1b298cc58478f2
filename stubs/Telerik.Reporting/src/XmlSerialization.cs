// Stand-in for Progress Telerik Reporting: Telerik.Reporting.XmlSerialization. Reads a report definition
// (.trdx XML) into the stand-in's report items: its name, its data sources (SqlDataSource), the
// report's data source, and the items of each section (picture boxes, subreports with their Uri,
// other items with their Value). What the stand-in does not model is left out.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Telerik.Reporting.XmlSerialization
{
    public class ReportXmlSerializer
    {
        public object Deserialize(Stream stream)
        {
            var root = XDocument.Load(stream).Root;
            if (root == null || root.Name.LocalName != "Report")
                throw new InvalidDataException("The document is not a report definition.");

            var report = new Report { Name = Attribute(root, "Name") };
            var dataSources = Child(root, "DataSources");
            var dataSourceName = Attribute(root, "DataSource");
            if (dataSources != null && dataSourceName != null)
            {
                var source = dataSources.Elements().FirstOrDefault(e => Attribute(e, "Name") == dataSourceName);
                if (source != null && source.Name.LocalName == "SqlDataSource")
                {
                    report.DataSource = new SqlDataSource
                    {
                        Name = dataSourceName,
                        ConnectionString = Attribute(source, "ConnectionString") ?? ChildText(source, "ConnectionString"),
                        SelectCommand = Attribute(source, "SelectCommand") ?? ChildText(source, "SelectCommand")
                    };
                }
            }
            ReadItems(root, report);
            return report;
        }

        private static void ReadItems(XElement element, ReportItemBase parent)
        {
            var items = Child(element, "Items");
            if (items == null)
                return;

            foreach (var child in items.Elements())
            {
                ReportItemBase item;
                var type = child.Name.LocalName;
                if (type.EndsWith("Section", StringComparison.Ordinal))
                {
                    item = new ReportSection();
                }
                else if (type == "PictureBox")
                {
                    item = new PictureBox { Value = Attribute(child, "Value") };
                }
                else if (type == "SubReport")
                {
                    var source = Child(child, "ReportSource");
                    var uri = source == null ? null : source.Elements().FirstOrDefault(e => e.Name.LocalName == "UriReportSource");
                    item = new SubReport { ReportSource = uri == null ? null : new UriReportSource { Uri = Attribute(uri, "Uri") } };
                }
                else
                {
                    item = new ReportItem { Text = Attribute(child, "Value") };
                }
                item.Name = Attribute(child, "Name");
                ReadItems(child, item);
                parent.Items.Add(item);
            }
        }

        private static XElement Child(XElement element, string name)
        {
            return element.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        private static string ChildText(XElement element, string name)
        {
            var child = Child(element, name);
            return child == null ? null : child.Value;
        }

        private static string Attribute(XElement element, string name)
        {
            var attribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
            return attribute == null ? null : attribute.Value;
        }
    }
}
