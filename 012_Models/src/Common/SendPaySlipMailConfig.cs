namespace Models.Common
{
    /// <summary>The mail server that pay slips are sent through (config parameters PaySlipMail*).</summary>
    public class SendPaySlipMailConfig
    {
        public string HostName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Port { get; set; }
        public string DisplayName { get; set; }
        public string IsEnableSSL { get; set; }
        public bool CanWorkBy465 { get; set; }
    }
}
