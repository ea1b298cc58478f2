namespace Models.BasicData
{
    /// <summary>A position (job) as the basic-data API sends and takes it.</summary>
    public partial class PositionModel
    {
        public string PositionCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? JobCategoryCode { get; set; }
        public decimal? MinimumSalary { get; set; }
        public decimal? MaximumSalary { get; set; }
    }

    /// <summary>A condition a position asks for, in its category.</summary>
    public partial class PositionConditionModel
    {
        public int? PositionConditionCode { get; set; }
        public string PositionCode { get; set; }
        public int? ConditionCode { get; set; }
        public int? ConditioncategoryCode { get; set; }
        public string ConditionName { get; set; }
        public string ConditionCategoryName { get; set; }
        public bool IsSelected { get; set; }
    }
}
