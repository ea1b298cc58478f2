using System.Collections.Generic;

namespace Models.WorkFlow
{
    public partial class LoanTypeDetialsModel
    {
        /// <summary>The salary item codes, comma separated.</summary>
        public string SalaryItems { get; set; }
        /// <summary>SalaryItems split into codes, for the form's multi-select.</summary>
        public List<int> SalaryItemsList { get; set; }
        public bool CanEditLoanDate { get; set; }
        public bool DisplayMonthToStartLoanDeduct { get; set; }
        public bool HasGuarantor { get; set; }
        public bool IsAttachmentRequired { get; set; }
    }
}
