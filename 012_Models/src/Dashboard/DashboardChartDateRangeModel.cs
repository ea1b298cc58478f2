using System;

namespace Models.Dashboard
{
    /// <summary>
    /// The period a dashboard chart covers. A year or month of 0 means the last closed payroll period; a period
    /// runs from its start day (the transaction start day of the work-flow settings) in the month before to the
    /// day before it in the month itself, or over the calendar month when the start day is 1 or unset.
    /// </summary>
    public class DashboardChartDateRangeModel
    {
        public DashboardChartDateRangeModel(int year, int month, int startPeriodTransaction, int lastClosingYear, int lastClosingPeriod)
        {
            Year = year > 0 ? year : (lastClosingYear > 0 ? lastClosingYear : DateTime.Today.Year);
            Month = month > 0 ? month : (lastClosingPeriod > 0 ? lastClosingPeriod : DateTime.Today.Month);

            var monthStart = new DateTime(Year, Month, 1);
            if (startPeriodTransaction > 1)
            {
                StartDate = monthStart.AddMonths(-1).AddDays(startPeriodTransaction - 1);
                EndDate = monthStart.AddDays(startPeriodTransaction - 2);
            }
            else
            {
                StartDate = monthStart;
                EndDate = monthStart.AddMonths(1).AddDays(-1);
            }
        }

        public int Year { get; set; }

        public int Month { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
