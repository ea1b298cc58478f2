namespace Models.Common
{
    /// <summary>One value a configuration parameter may take, with its name in the repository's language.</summary>
    public class ConfigLookupModel
    {
        public int ConfigLookupCode { get; set; }
        public string ConfigLookupGroup { get; set; }
        public string ConfigLookupValue { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
