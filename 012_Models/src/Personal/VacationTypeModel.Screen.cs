namespace Models.Personal
{
    public partial class VacationTypeModel
    {
        /// <summary>The serial the personnel API proposes for a new vacation type.</summary>
        public string Serial { get; set; }
    }
}
