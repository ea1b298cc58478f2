namespace Models.Base
{
    /// <summary>The mail server settings a mail is sent with (a request type's sender, or the branch's Mail* config).</summary>
    public class EmailSettings
    {
        public string HostName { get; set; }
        public string FromAddress { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public int PortNumber { get; set; }
        public string DisplayName { get; set; }
        public bool EnableSsl { get; set; }
    }
}
