namespace Models.Personal
{
    public partial class VacationTypeModel
    {
        /// <summary>The type is only shown in the attendance sheet (not chosen there).</summary>
        public bool? ForShowOnlyInAttendanceSystem { get; set; }

        /// <summary>MYColor (a BGR number) as an HTML colour "#RRGGBB"; null when no colour is set.</summary>
        public string ConvertColorToHex() => Models.Common.BgrColor.ToHex(MYColor);
    }
}
