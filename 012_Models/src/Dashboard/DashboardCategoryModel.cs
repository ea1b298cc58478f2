using System.Collections.Generic;

namespace Models.Dashboard
{
    /// <summary>A dashboard category (table DashboardCategory) with its charts, and the location and period they are drawn for.</summary>
    public class DashboardCategoryModel
    {
        public int DashboardCategoryCode { get; set; }

        public string Name { get; set; }

        public List<DashboardChartModel> Charts { get; set; } = new List<DashboardChartModel>();

        public byte LocationCode { get; private set; }

        public int Year { get; private set; }

        public int Month { get; private set; }

        public void SetLocationYearMonth(byte locationCode, int year, int month)
        {
            LocationCode = locationCode;
            Year = year;
            Month = month;
        }
    }
}
