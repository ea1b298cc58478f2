namespace Models.Personal
{
    public partial class MilitaryModel
    {
        /// <summary>The serial the personnel API proposes for a new military status.</summary>
        public string Serial { get; set; }
    }
}
