namespace Models.Personal
{
    public partial class EmployeeAttandanceProfile
    {
        /// <summary>The hours the employee came late in the month.</summary>
        public decimal ComeLateHSum => LateHours;

        /// <summary>The days of the month read.</summary>
        public int DaysCount { get; set; }

        /// <summary>The hours the month requires (working days by the daily working hours).</summary>
        public decimal RequiredWorkingHours { get; set; }

        /// <summary>The hours worked.</summary>
        public decimal TotalTime { get; set; }

        /// <summary>The required hours not worked.</summary>
        public decimal RemainingHoursTime => RequiredWorkingHours > TotalTime ? RequiredWorkingHours - TotalTime : 0;

        /// <summary>The share of the required hours worked, in percent.</summary>
        public decimal PercentageWorking => RequiredWorkingHours > 0 ? System.Math.Round(TotalTime * 100 / RequiredWorkingHours, 2) : 0;
    }
}
