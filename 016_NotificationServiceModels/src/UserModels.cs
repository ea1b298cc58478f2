using System.ComponentModel.DataAnnotations;
using NotificationServiceModels.Resources;

namespace NotificationServiceModels
{
    /// <summary>A user of the notification service (EmailUsers), as signed in and as edited.</summary>
    public class UserModel
    {
        public int? UserCode { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationMessages), ErrorMessageResourceName = "UserNameRequired")]
        public string UserName { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationMessages), ErrorMessageResourceName = "PasswordRequired")]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string Lang { get; set; }
        public string Skin { get; set; }
        public bool EnableSetting { get; set; }
        public bool EnablePaySlip { get; set; }

        [DataType(DataType.Password)]
        public string OldPassword { get; set; }
        public bool RememberMe { get; set; }
    }

    public class ChangePasswordModel
    {
        public int SecurityUserCode { get; set; }
        public string UserName { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationMessages), ErrorMessageResourceName = "PasswordRequired")]
        [DataType(DataType.Password)]
        public string OldPassword { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationMessages), ErrorMessageResourceName = "PasswordRequired")]
        [DataType(DataType.Password)]
        public string Password { get; set; }
    }

    /// <summary>A menu entry of the site, looked up by its controller path.</summary>
    public class EmailSystemMenuModel
    {
        public int EmailSystemMenuCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string ControllerName { get; set; }
    }
}
