namespace Models.Personal
{
    /// <summary>A group of bus directions as the personnel API sends and takes it.</summary>
    public partial class GroupBusDirectionListModel
    {
        public int? GroupCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
