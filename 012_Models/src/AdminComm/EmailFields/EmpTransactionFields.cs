using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.AdminComm
{
    /// <summary>
    /// The merge fields of the emp transaction e-mail templates (@Model.X in the template body).
    /// </summary>
    public class EmpTransactionFields
    {
        [Display(Name = "TransactionEncode", ResourceType = typeof(TransRepResources))]
        public string TransactionEncode { get; set; }

        [Display(Name = "ReleaseAuthority", ResourceType = typeof(TransRepResources))]
        public string ReleaseAuthority { get; set; }

        [Display(Name = "TransactionDate", ResourceType = typeof(TransRepResources))]
        public string TransactionDate { get; set; }

        [Display(Name = "PriorityDegree", ResourceType = typeof(TransRepResources))]
        public string PriorityDegree { get; set; }

        [Display(Name = "TransactionKind", ResourceType = typeof(TransRepResources))]
        public string TransactionKind { get; set; }

        [Display(Name = "Subject", ResourceType = typeof(TransRepResources))]
        public string Subject { get; set; }

        [Display(Name = "Body", ResourceType = typeof(TransRepResources))]
        public string Body { get; set; }

        public string TransactionType { get; set; }

        public string EmployeeName { get; set; }
    }
}
