namespace Models.Personal
{
    /// <summary>
    /// An employee's vacation balances by kind (Annual, DayOff, Holidays, Other): P = previous (opening) balance, Due = due,
    /// C = consumed, Dis = discounted, T = total at a point (closing month, end of year, end of contract).
    /// </summary>
    public class VacationsBalancesModel
    {
        public int EmployeeCode { get; set; }
        public int? PYear { get; set; }
        public int? Period { get; set; }

        public double? PAnnual { get; set; }
        public double? PDayOff { get; set; }
        public double? PHolidays { get; set; }
        public double? POther { get; set; }

        public double? DueAnnual { get; set; }
        public double? DueDayOff { get; set; }
        public double? DueHolidays { get; set; }
        public double? DueOther { get; set; }

        public double? CAnnual { get; set; }
        public double? CDayOff { get; set; }
        public double? CHolidays { get; set; }
        public double? COther { get; set; }

        public double? DisAnnual { get; set; }
        public double? DisDayOff { get; set; }
        public double? DisHolidays { get; set; }
        public double? DisOther { get; set; }

        public double? TAnnual { get; set; }
        public double? TDayOff { get; set; }
        public double? THolidays { get; set; }
        public double? TOther { get; set; }

        public double? TAnnualClosingMonth { get; set; }
        public double? TDayOffClosingMonth { get; set; }
        public double? THolidaysClosingMonth { get; set; }
        public double? TOtherClosingMonth { get; set; }

        public double? TAnnualEndYear { get; set; }
        public double? TDayOffEndYear { get; set; }
        public double? THolidaysEndYear { get; set; }
        public double? TOtherEndYear { get; set; }

        public double? TAnnualEndContract { get; set; }
        public double? TDayOffEndContract { get; set; }
        public double? THolidaysEndContract { get; set; }
        public double? TOtherEndContract { get; set; }
    }
}
