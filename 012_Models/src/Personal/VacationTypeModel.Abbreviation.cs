namespace Models.Personal
{
    public partial class VacationTypeModel
    {
        /// <summary>The short sign of the type on the attendance sheet (e.g. "P" for attendance).</summary>
        public string Abbreviation { get; set; }
    }
}
