namespace Models.NotificationService
{
    /// <summary>A user's mobile device token (table MobileToken) with the language the mobile application runs in.</summary>
    public partial class UserTokenDto
    {
        public int SecurityUserCode { get; set; }
        public string Token { get; set; }
        public string MobileLang { get; set; }
    }
}
