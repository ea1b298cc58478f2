namespace Models.Personal
{
    public partial class VacationTypeModel
    {
        /// <summary>The days a requested day counts for (the request's effect days are its days times this); null counts a day as one.</summary>
        public double? FixedNumberOfDays { get; set; }
        public bool CantAddRequestForEmpHaveFingerPrint { get; set; }
        public bool CanSplitVacation { get; set; }
        public bool ShowAirTicketRequired { get; set; }
        public bool ShowSalaryAdvanceRequired { get; set; }
    }
}

namespace Models.WorkFlow
{
    public partial class VacationTypeSettingModel
    {
        public bool ReplacementEmployeeRequired { get; set; }

        /// <summary>The vacation type as the request screens read it.</summary>
        public static implicit operator Personal.VacationTypeModel(VacationTypeSettingModel setting) => setting == null ? null : new Personal.VacationTypeModel
        {
            VacationCode = setting.VacationCode,
            Name = setting.Name,
            Arabic_Name = setting.Arabic_Name
        };
    }
}
