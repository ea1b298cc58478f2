using Models.Base;

namespace Models.Budget
{
    /// <summary>A condition of the different values, as the budget API sends and takes it.</summary>
    public partial class DifferentValueConditionModel
    {
        public int? DifferentValueConditionCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? DifferentValueCode { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }
}
