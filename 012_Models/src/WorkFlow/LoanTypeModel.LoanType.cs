using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>The loan type's own fields and its detail/split rows, as the loan type screen reads them.</summary>
    public partial class LoanTypeModel
    {
        /// <summary>1, 2 or 3, as the loan request screen tests it.</summary>
        public int? LoanCategoryCode { get; set; }
        public bool IsSplitLoan { get; set; }
        /// <summary>The detail rows as the API returns them (the screen edits the first).</summary>
        public List<LoanTypeDetialsModel> LoanTypeDetialsNavigation { get; set; }
        /// <summary>The detail row bound to the save form.</summary>
        public LoanTypeDetialsModel LoanTypeDetialNavigation { get; set; }
        public List<LoanTypeSplitModel> LoanTypeSplitNavigation { get; set; }
    }
}
