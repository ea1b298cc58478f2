using Models.Base;

namespace Models.Budget
{
    /// <summary>A different value (a change of an amount from a month on), as the budget API sends and takes it.</summary>
    public partial class DifferentValueModel
    {
        public int? DifferentValueCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }
}
