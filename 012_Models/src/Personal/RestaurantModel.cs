namespace Models.Personal
{
    /// <summary>A restaurant as the personnel API sends and takes it.</summary>
    public partial class RestaurantModel
    {
        public int? RestaurantCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
