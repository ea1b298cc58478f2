namespace Models.WorkFlow
{
    /// <summary>The balances (and pending vacations) by kind and the employee's place, as the combined vacation form shows them.</summary>
    public partial class EmployeeInfoAndVacationBalance
    {
        public double Annual { get; set; }
        public double DayOff { get; set; }
        public double Holiday { get; set; }
        public double Other { get; set; }
        public double TotalVacationsBalance { get; set; }
        public double PendingAnnual { get; set; }
        public double PendingDayOff { get; set; }
        public double PendingHoliday { get; set; }
        public double PendingOther { get; set; }
        public double TotalPendingVacationsBalance { get; set; }
        public string PositionName { get; set; }
        public string LocationName { get; set; }
        public string DivisionName { get; set; }
        public string DepartmentName { get; set; }
        public string SectionName { get; set; }
        public string HiringDateString { get; set; }
        public string HiringDateHijri { get; set; }
    }
}
