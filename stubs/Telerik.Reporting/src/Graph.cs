// Stand-in for Progress Telerik Reporting: the Graph item and its groups, axes and series as the
// report code builds them. The stand-in renderer lists a graph's data; it draws no chart.
using System.Collections.ObjectModel;
using Telerik.Reporting.Drawing;

namespace Telerik.Reporting
{
    public class DataItem : ReportItem
    {
        public object DataSource { get; set; }
    }

    public class Graph : DataItem
    {
        public Graph()
        {
            CategoryGroups = new Collection<GraphGroup>();
            SeriesGroups = new Collection<GraphGroup>();
            CoordinateSystems = new Collection<GraphCoordinateSystem>();
            Series = new Collection<GraphSeriesBase>();
            Legend = new Legend();
        }

        public Collection<GraphGroup> CategoryGroups { get; private set; }

        public Collection<GraphGroup> SeriesGroups { get; private set; }

        public Collection<GraphCoordinateSystem> CoordinateSystems { get; private set; }

        public Collection<GraphSeriesBase> Series { get; private set; }

        public Legend Legend { get; private set; }
    }

    public class Legend
    {
        public Legend()
        {
            Style = new Style();
        }

        public Style Style { get; private set; }
    }

    public class Grouping
    {
        public Grouping(string expression)
        {
            Expression = expression;
        }

        public string Expression { get; set; }
    }

    public class GraphGroup
    {
        public GraphGroup()
        {
            Groupings = new Collection<Grouping>();
        }

        public string Name { get; set; }

        public Collection<Grouping> Groupings { get; private set; }
    }

    public abstract class GraphScale
    {
    }

    public class CategoryScale : GraphScale
    {
    }

    public class NumericalScale : GraphScale
    {
    }

    public class GraphAxis
    {
        public string Name { get; set; }

        public GraphScale Scale { get; set; }

        public Unit Size { get; set; }
    }

    public abstract class GraphCoordinateSystem
    {
        public string Name { get; set; }
    }

    public class CartesianCoordinateSystem : GraphCoordinateSystem
    {
        public GraphAxis XAxis { get; set; }

        public GraphAxis YAxis { get; set; }
    }

    public enum BarDataPointLabelAlignment
    {
        InsideEnd,
        OutsideEnd
    }

    public abstract class GraphSeriesBase
    {
        public GraphGroup CategoryGroup { get; set; }

        public GraphGroup SeriesGroup { get; set; }

        public GraphCoordinateSystem CoordinateSystem { get; set; }

        public ColorPalette ColorPalette { get; set; }
    }

    public class BarSeries : GraphSeriesBase
    {
        public string Y { get; set; }

        public BarDataPointLabelAlignment DataPointLabelAlignment { get; set; }

        public Unit DataPointLabelOffset { get; set; }

        public GraphAxis ArrangeByAxis { get; set; }
    }
}
