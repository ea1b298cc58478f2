using System.ComponentModel.DataAnnotations;

namespace Models.Meeting
{
    /// <summary>A branch of the meeting service (not Models.Base.BranchModel, the ERP's branch).</summary>
    public class BranchModel
    {
        public int? BranchCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }
    }
}
