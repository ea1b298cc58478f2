namespace Models.Personal
{
    /// <summary>A bus direction as the personnel API sends and takes it.</summary>
    public partial class BusDirectionsModel
    {
        public int? DirectionCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
