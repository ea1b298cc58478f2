namespace Models.WorkFlow
{
    public partial class VacationTypeSettingModel
    {
        /// <summary>The colour the calendar shows the vacation in, as a BGR number.</summary>
        public double? MYColor { get; set; }

        /// <summary>MYColor as an HTML colour "#RRGGBB"; null when no colour is set.</summary>
        public string ConvertColorToHex()
        {
            if (!MYColor.HasValue)
                return null;
            int bgr = (int)MYColor.Value;
            return string.Format("#{0:X2}{1:X2}{2:X2}", bgr & 0xFF, (bgr >> 8) & 0xFF, (bgr >> 16) & 0xFF);
        }
    }

    /// <summary>The vacation types the attendance sheet marks by itself (VacationType.VacationCode rows).</summary>
    public enum VacationType
    {
        WeekEnd = 56001,
        Holiday = 56002
    }
}
