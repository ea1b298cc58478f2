namespace Models.Common
{
    /// <summary>The alerts of the top bar that the user has already seen in this session.</summary>
    public class AlertNotification
    {
        public bool AlertExpireDelegateSeen { get; set; }
    }
}
