using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.AdminComm
{
    /// <summary>
    /// The merge fields of the transaction reply e-mail templates (@Model.X in the template body).
    /// </summary>
    public class TransactionReplyFields
    {
        [Display(Name = "TransactionEncode", ResourceType = typeof(TransRepResources))]
        public string TransactionEncode { get; set; }

        [Display(Name = "AuthorityName", ResourceType = typeof(TransRepResources))]
        public string AuthorityName { get; set; }

        [Display(Name = "CreatedByName", ResourceType = typeof(TransRepResources))]
        public string CreatedByName { get; set; }

        [Display(Name = "ReplyDate", ResourceType = typeof(TransRepResources))]
        public string ReplyDate { get; set; }

        [Display(Name = "Comment", ResourceType = typeof(TransRepResources))]
        public string Comment { get; set; }
    }
}
