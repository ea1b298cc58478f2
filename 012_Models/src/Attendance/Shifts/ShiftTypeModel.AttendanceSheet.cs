namespace Models.Attendance.Shifts
{
    public partial class ShiftTypeModel
    {
        /// <summary>The code the attendance sheet writes in a day cell for this shift.</summary>
        public int? ShiftCode { get; set; }

        /// <summary>The colour the sheet shows the shift in, as a BGR number.</summary>
        public double? MYColor { get; set; }

        /// <summary>MYColor as an HTML colour "#RRGGBB"; null when no colour is set.</summary>
        public string ConvertColorToHex() => Models.Common.BgrColor.ToHex(MYColor);
    }
}
