using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.Common
{
    /// <summary>
    /// The fields the forgotten-password e-mail template may show (@Model.UserName, @Model.VercationCode).
    /// </summary>
    public class ForgotPasswordFields
    {
        [Display(Name = "UserName", ResourceType = typeof(TransRepResources))]
        public string UserName { get; set; }

        [Display(Name = "VercationCode", ResourceType = typeof(TransRepResources))]
        public string VercationCode { get; set; }
    }
}
