using System.Collections.Generic;

namespace Models.WorkFlow
{
    public partial class ReimbursementRequestModel
    {
        /// <summary>The documents attached to the reimbursement, each tied to the master request.</summary>
        public List<ReimbursementRequestDocumentModel> Documents { get; set; }
    }

    /// <summary>A document of a reimbursement request.</summary>
    public partial class ReimbursementRequestDocumentModel
    {
        public int? MasterRequestCode { get; set; }
    }
}
