namespace Models.WorkFlow
{
    /// <summary>A kind of letter employees may request, kept by the ERP web API.</summary>
    public partial class letterTypeModel
    {
        public int? letterTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
