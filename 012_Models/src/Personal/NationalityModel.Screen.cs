namespace Models.Personal
{
    public partial class NationalityModel
    {
        /// <summary>The serial the personnel API proposes for a new nationality.</summary>
        public string Serial { get; set; }
    }
}
