using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.Common
{
    /// <summary>
    /// The fields the e-mail template sent to a new user may show (@Model.UserName, @Model.UserNameEn, @Model.UserNameAr).
    /// </summary>
    public class SendEmailToUserFields
    {
        [Display(Name = "UserName", ResourceType = typeof(TransRepResources))]
        public string UserName { get; set; }

        [Display(Name = "UserNameEn", ResourceType = typeof(TransRepResources))]
        public string UserNameEn { get; set; }

        [Display(Name = "UserNameAr", ResourceType = typeof(TransRepResources))]
        public string UserNameAr { get; set; }
    }
}
