namespace Models.Personal
{
    public partial class CitiesModel
    {
        /// <summary>The serial the personnel API proposes for a new city.</summary>
        public int Serial { get; set; }
    }
}
