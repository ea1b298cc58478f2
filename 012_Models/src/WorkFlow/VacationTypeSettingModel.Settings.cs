namespace Models.WorkFlow
{
    /// <summary>The settings of one vacation type (table VacationType) that the vacation type screen edits.</summary>
    public partial class VacationTypeSettingModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>1 male, 2 female (CommonHelper.GetGender); empty for both.</summary>
        public byte? Gender { get; set; }
        /// <summary>1 yearly, 2 once in service, 3 twice in service (CommonHelper.GetRepeatVacationType).</summary>
        public byte? RepeatVacationType { get; set; }
        /// <summary>1 from the last vacation date (CommonHelper.GetCalcVacationYearlyFrom).</summary>
        public byte? CalcVacationYearlyFrom { get; set; }
    }
}
