namespace Models.Personal
{
    public partial class VacationTypeModel
    {
        /// <summary>The type is only shown in the attendance sheet (not chosen there).</summary>
        public bool? ForShowOnlyInAttendanceSystem { get; set; }

        /// <summary>MYColor (a BGR number) as an HTML colour "#RRGGBB"; null when no colour is set.</summary>
        public string ConvertColorToHex()
        {
            if (!MYColor.HasValue)
                return null;
            int bgr = (int)MYColor.Value;
            return string.Format("#{0:X2}{1:X2}{2:X2}", bgr & 0xFF, (bgr >> 8) & 0xFF, (bgr >> 16) & 0xFF);
        }
    }
}
