namespace Models.Personal
{
    /// <summary>A relative type as the personnel API sends and takes it.</summary>
    public partial class RelativeTypesModel
    {
        public int? RelativeTypeCode { get; set; }
        public string Serial { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
