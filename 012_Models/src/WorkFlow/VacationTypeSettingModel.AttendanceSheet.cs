namespace Models.WorkFlow
{
    public partial class VacationTypeSettingModel
    {
        /// <summary>The colour the calendar shows the vacation in, as a BGR number.</summary>
        public double? MYColor { get; set; }

        /// <summary>MYColor as an HTML colour "#RRGGBB"; null when no colour is set.</summary>
        public string ConvertColorToHex() => Models.Common.BgrColor.ToHex(MYColor);
    }

    /// <summary>The vacation types the attendance sheet marks by itself (VacationType.VacationCode rows).</summary>
    public enum VacationType
    {
        WeekEnd = 56001,
        Holiday = 56002
    }
}
