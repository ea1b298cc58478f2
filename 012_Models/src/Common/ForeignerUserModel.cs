namespace Models.Common
{
    /// <summary>An outside user of the online recruitment (table ForeignerUser). The password is kept encrypted.</summary>
    public class ForeignerUserModel
    {
        public int? ForeignerUserCode { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string PhoneNumber { get; set; }
        public string PersonalPhoto { get; set; }
        public int? EmployeeCode { get; set; }
        public bool IsActive { get; set; }
        public bool IsApproveTermsAndConditions { get; set; }
        /// <summary>The registration form's captcha: the image (a data URL), its text as issued, and the text the user typed.</summary>
        public string CapImage { get; set; }
        public string CapImageText { get; set; }
        public string CaptchaCodeText { get; set; }
        /// <summary>The longest name allowed (setting RecForeignerNameLength).</summary>
        public int NameLength { get; set; }
    }
}
