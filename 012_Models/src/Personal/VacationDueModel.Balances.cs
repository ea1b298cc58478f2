namespace Models.Personal
{
    /// <summary>
    /// The VacationDue row of an employee's year: opening balance (Open_Balanc for annual, PYB2..PYB4 for day off, holiday, fourth kind),
    /// the year's due, consumed and discounted totals, and the balance at the end of each month (…Balance1..…Balance12).
    /// </summary>
    public partial class VacationDueModel
    {
        public double? Open_Balanc { get; set; }
        public double? Total_Annual { get; set; }
        public double? Total_ConsumeAnnual { get; set; }
        public double? Total_DiscountAnnual { get; set; }
        public double? PYB2 { get; set; }
        public double? Total_Dayoff { get; set; }
        public double? Total_ConsumeDayoff { get; set; }
        public double? Total_DiscountDayoff { get; set; }
        public double? PYB3 { get; set; }
        public double? Total_Holiday { get; set; }
        public double? Total_ConsumeHoliday { get; set; }
        public double? Total_DiscountHoliday { get; set; }
        public double? PYB4 { get; set; }
        public double? Total_Fourth { get; set; }
        public double? Total_ConsumeFourth { get; set; }
        public double? Total_DiscountFourth { get; set; }

        public double? AnnualBalance1 { get; set; }
        public double? AnnualBalance2 { get; set; }
        public double? AnnualBalance3 { get; set; }
        public double? AnnualBalance4 { get; set; }
        public double? AnnualBalance5 { get; set; }
        public double? AnnualBalance6 { get; set; }
        public double? AnnualBalance7 { get; set; }
        public double? AnnualBalance8 { get; set; }
        public double? AnnualBalance9 { get; set; }
        public double? AnnualBalance10 { get; set; }
        public double? AnnualBalance11 { get; set; }
        public double? AnnualBalance12 { get; set; }

        public double? DayoffBalance1 { get; set; }
        public double? DayoffBalance2 { get; set; }
        public double? DayoffBalance3 { get; set; }
        public double? DayoffBalance4 { get; set; }
        public double? DayoffBalance5 { get; set; }
        public double? DayoffBalance6 { get; set; }
        public double? DayoffBalance7 { get; set; }
        public double? DayoffBalance8 { get; set; }
        public double? DayoffBalance9 { get; set; }
        public double? DayoffBalance10 { get; set; }
        public double? DayoffBalance11 { get; set; }
        public double? DayoffBalance12 { get; set; }

        public double? HolidayBalance1 { get; set; }
        public double? HolidayBalance2 { get; set; }
        public double? HolidayBalance3 { get; set; }
        public double? HolidayBalance4 { get; set; }
        public double? HolidayBalance5 { get; set; }
        public double? HolidayBalance6 { get; set; }
        public double? HolidayBalance7 { get; set; }
        public double? HolidayBalance8 { get; set; }
        public double? HolidayBalance9 { get; set; }
        public double? HolidayBalance10 { get; set; }
        public double? HolidayBalance11 { get; set; }
        public double? HolidayBalance12 { get; set; }

        public double? FourthBalance1 { get; set; }
        public double? FourthBalance2 { get; set; }
        public double? FourthBalance3 { get; set; }
        public double? FourthBalance4 { get; set; }
        public double? FourthBalance5 { get; set; }
        public double? FourthBalance6 { get; set; }
        public double? FourthBalance7 { get; set; }
        public double? FourthBalance8 { get; set; }
        public double? FourthBalance9 { get; set; }
        public double? FourthBalance10 { get; set; }
        public double? FourthBalance11 { get; set; }
        public double? FourthBalance12 { get; set; }
    }
}
