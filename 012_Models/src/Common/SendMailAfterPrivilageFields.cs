using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.Common
{
    /// <summary>
    /// The fields of the mail sent after a user's or group's privileges change, filled into its template.
    /// </summary>
    public class SendMailAfterPrivilageFields
    {
        [Display(Name = "ChangePrivilageByName", ResourceType = typeof(TransRepResources))]
        public string ChangePrivilageByName { get; set; }

        [Display(Name = "ChangePrivilageByNameAr", ResourceType = typeof(TransRepResources))]
        public string ChangePrivilageByNameAr { get; set; }

        [Display(Name = "UserOrGroupName", ResourceType = typeof(TransRepResources))]
        public string UserOrGroupName { get; set; }

        [Display(Name = "UserOrGroupNameAr", ResourceType = typeof(TransRepResources))]
        public string UserOrGroupNameAr { get; set; }
    }
}
