using System;

namespace Models.WorkFlow
{
    /// <summary>A residence type as the workflow web API and its screen send it.</summary>
    public partial class ResidenceTypeModel
    {
        public int? ResidenceTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public bool IsEditable { get; set; }
    }
}
