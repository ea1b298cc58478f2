using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.Common
{
    /// <summary>
    /// The fields the random-password e-mail template may show (@Model.UserName, @Model.Password, @Model.Name, @Model.Arabic_Name).
    /// </summary>
    public class ResetPasswordRandomFields
    {
        [Display(Name = "UserName", ResourceType = typeof(TransRepResources))]
        public string UserName { get; set; }

        [Display(Name = "Password", ResourceType = typeof(TransRepResources))]
        public string Password { get; set; }

        [Display(Name = "Arabic_Name", ResourceType = typeof(TransRepResources))]
        public string Arabic_Name { get; set; }

        [Display(Name = "Name", ResourceType = typeof(TransRepResources))]
        public string Name { get; set; }
    }
}
