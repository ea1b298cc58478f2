namespace Models.Common
{
    /// <summary>A job level (table Level); Name is the text of the list it was read for.</summary>
    public class LevelModel
    {
        public byte LevelCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
