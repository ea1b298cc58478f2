using System.Linq;
using Models.Dashboard.Resources;

namespace Models.Dashboard
{
    /// <summary>A chart of a dashboard category (table DashboardChart).</summary>
    public class DashboardChartModel
    {
        public int DashboardChartCode { get; set; }

        public int DashboardCategoryCode { get; set; }

        public string Name { get; set; }

        /// <summary>1 pie, 2 column, 3 bar; anything else a single figure.</summary>
        public int ChartType { get; set; }

        /// <summary>The action of GeneralDashboard that draws the chart.</summary>
        public string ActionName { get; set; }

        /// <summary>The chart's Google Charts options, a format string whose {0}, {1}... are the resources below.</summary>
        public string Options { get; set; }

        /// <summary>Comma-separated GoogleDashboardRes keys put into the options (titles, axis names).</summary>
        public string Resources { get; set; }

        public string[] ResourcesArray =>
            string.IsNullOrEmpty(Resources)
                ? new string[0]
                : Resources.Split(',').Select(key => GoogleDashboardRes.ResourceManager.GetString(key.Trim(), GoogleDashboardRes.Culture) ?? key.Trim()).ToArray();
    }
}
