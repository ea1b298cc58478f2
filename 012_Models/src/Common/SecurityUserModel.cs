namespace Models.Common
{
    /// <summary>A user of the application (table SecurityUser). The password is kept encrypted.</summary>
    public partial class SecurityUserModel
    {
        public int? SecurityUserCode { get; set; }
        public int? ClientUserCode { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string Email { get; set; }
        public int? EmployeeCode { get; set; }
        public int? SecurityGroupCode { get; set; }
        public int? SecurityLevel { get; set; }
        public int? DefaultBranchId { get; set; }
        public bool IsActive { get; set; }
        public bool IsGeneral { get; set; }
        /// <summary>A user of human resources, who is told of the requests of every employee.</summary>
        public bool IsHr { get; set; }
        public int? LocationCode { get; set; }
        public bool IsEditable { get; set; }
        public bool RecieveEmailNotifications { get; set; }
        /// <summary>0 or 1: the password was chosen by the user; other values: a random password was sent (4: by e-mail).</summary>
        public int RandomPasswordStatus { get; set; }
        public string UserImage { get; set; }
        public string SignaturePhoto { get; set; }
        public string Skin { get; set; }
        public string MobileLang { get; set; }
        /// <summary>The device the user's mobile sign-in is bound to.</summary>
        public string UserId { get; set; }
        /// <summary>The application database, from which the user's other branches are read.</summary>
        public string AppConnectionString { get; set; }
        public System.Collections.Generic.List<SecurityUserFavoriteMenuModel> UserFavoriteMenus { get; set; }
    }
}
