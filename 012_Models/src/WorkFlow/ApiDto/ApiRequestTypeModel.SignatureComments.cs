using System;

namespace Models.WorkFlow.ApiDto
{
    public partial class ApiRequestTypeModel
    {
        public bool SignatureApprovedCommentMandatory { get; set; }
        public bool SignatureRefusedComentMandatory { get; set; }
        /// <summary>The day of the month after which requests of the closed month are refused.</summary>
        public DateTime? MonthlyCloseDate { get; set; }
    }
}
