namespace Models.Personal
{
    /// <summary>A penalty category as the personnel API sends and takes it.</summary>
    public partial class PenaltyCategoriesModel
    {
        public int? PenaltyCategoryCode { get; set; }
        public string PenaltyCategoriesSerial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
