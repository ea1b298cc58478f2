namespace Models.Personal
{
    /// <summary>A group of positions (table PositionsGroup).</summary>
    public partial class PositionsGroupModel
    {
        public int PositionsGroupCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
    }
}
