namespace Models.WorkFlow
{
    public partial class MissionPlaceModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
