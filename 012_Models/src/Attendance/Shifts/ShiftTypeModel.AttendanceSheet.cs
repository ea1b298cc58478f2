namespace Models.Attendance.Shifts
{
    public partial class ShiftTypeModel
    {
        /// <summary>The code the attendance sheet writes in a day cell for this shift.</summary>
        public int? ShiftCode { get; set; }

        /// <summary>The colour the sheet shows the shift in, as a BGR number.</summary>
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
}
