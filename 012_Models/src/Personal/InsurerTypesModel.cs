namespace Models.Personal
{
    /// <summary>A insurer type as the personnel API sends and takes it.</summary>
    public partial class InsurerTypesModel
    {
        public int? InsurerCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
