namespace Models.Attendance.Policy
{
    /// <summary>The policy header every attendance policy carries: its code, its type and how many split shifts it covers.</summary>
    public partial class PolicyModel
    {
        public int PolicyCode { get; set; }
        /// <summary>1 come early, 2 come late, 3 leave early, 4 working out of work time, 5 overtime.</summary>
        public int PolicyTypeCode { get; set; }
        /// <summary>The number of attendance times (split shifts) a day, 1 to 3.</summary>
        public int SplitShiftsCount { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>What the policy screens share: the policy header and which of the three attendance times are set.</summary>
    public abstract partial class PolicyDetailModel
    {
        public int? PolicyCode { get; set; }
        public PolicyModel Policy { get; set; } = new PolicyModel();
        public bool SelectFirstTimeAttendance { get; set; }
        public bool SelectSecondTimeAttendance { get; set; }
        public bool SelectThirdTimeAttendance { get; set; }

        /// <summary>Marks the attendance times the policy covers from its split-shift count.</summary>
        public void SetSelectedProps(int splitShiftsCount)
        {
            SelectFirstTimeAttendance = splitShiftsCount >= 1;
            SelectSecondTimeAttendance = splitShiftsCount >= 2;
            SelectThirdTimeAttendance = splitShiftsCount >= 3;
        }
    }

    /// <summary>The policy for coming before the shift starts.</summary>
    public partial class PolicyComeEarlyModel : PolicyDetailModel
    {
        public bool FirstIgnoreMinutesBeforeTimeIn { get; set; }
        public bool FirstIsAddToOverTime { get; set; }
        public decimal? FirstMaximumInDay { get; set; }
        public int? FirstMaximumInDayType { get; set; }
        public bool FirstThereIsAMaximum { get; set; }
        public bool SecondIgnoreMinutesBeforeTimeIn { get; set; }
        public bool SecondIsAddToOverTime { get; set; }
        public decimal? SecondMaximumInDay { get; set; }
        public int? SecondMaximumInDayType { get; set; }
        public bool SecondThereIsAMaximum { get; set; }
        public bool ThirdIgnoreMinutesBeforeTimeIn { get; set; }
        public bool ThirdIsAddToOverTime { get; set; }
        public decimal? ThirdMaximumInDay { get; set; }
        public int? ThirdMaximumInDayType { get; set; }
        public bool ThirdThereIsAMaximum { get; set; }
    }

    /// <summary>The policy for coming after the shift starts.</summary>
    public partial class PolicyComeLateModel : PolicyDetailModel
    {
        public int? FirstAllowedDelayTime { get; set; }
        public bool FirstIsAfterAllowedDelay { get; set; }
        public bool FirstIsDeductedFromOverTime { get; set; }
        public decimal? FirstMaximumAllowanceDeducted { get; set; }
        public int? SecondAllowedDelayTime { get; set; }
        public bool SecondIsAfterAllowedDelay { get; set; }
        public bool SecondIsDeductedFromOverTime { get; set; }
        public decimal? SecondMaximumAllowanceDeducted { get; set; }
        public int? ThirdAllowedDelayTime { get; set; }
        public bool ThirdIsAfterAllowedDelay { get; set; }
        public bool ThirdIsDeductedFromOverTime { get; set; }
        public decimal? ThirdMaximumAllowanceDeducted { get; set; }
    }

    /// <summary>The policy for leaving before the shift ends.</summary>
    public partial class PolicyLeaveEarlyModel : PolicyDetailModel
    {
        public int? FirstAllowedTime { get; set; }
        public bool FirstAfterAllowedTime { get; set; }
        public int? SecondAllowedTime { get; set; }
        public bool SecondAfterAllowedTime { get; set; }
        public int? ThirdAllowedTime { get; set; }
        public bool ThirdAfterAllowedTime { get; set; }
    }

    /// <summary>The overtime policy.</summary>
    public partial class PolicyOverTimeModel : PolicyDetailModel
    {
        public int? FirstCalcOverTimeAfterMinute { get; set; }
        public bool FirstIgnoreOverTime { get; set; }
        public int? FirstMaximumTimeCount { get; set; }
        public int? FirstMinimumTimeCount { get; set; }
        public int? SecondCalcOverTimeAfterMinute { get; set; }
        public bool SecondIgnoreOverTime { get; set; }
        public int? SecondMaximumTimeCount { get; set; }
        public int? SecondMinimumTimeCount { get; set; }
        public int? ThirdCalcOverTimeAfterMinute { get; set; }
        public bool ThirdIgnoreOverTime { get; set; }
        public int? ThirdMaximumTimeCount { get; set; }
        public int? ThirdMinimumTimeCount { get; set; }
    }

    /// <summary>The policy for work done out of the work time: the rate of each kind of day and time.</summary>
    public partial class PolicyWorkingOutWorkTimeModel : PolicyDetailModel
    {
        public bool IsAddToOverTime { get; set; }
        public decimal? NormalMorningRate { get; set; }
        public decimal? NormalEveningRate { get; set; }
        public decimal? DayOffMorningRate { get; set; }
        public decimal? DayOffEveningRate { get; set; }
        public decimal? HolidayMorningRate { get; set; }
        public decimal? HolidayEveningRate { get; set; }
    }

    /// <summary>A group of attendance policies given to employees together.</summary>
    public partial class GroupPolicyModel
    {
        public int? GroupPolicyCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
