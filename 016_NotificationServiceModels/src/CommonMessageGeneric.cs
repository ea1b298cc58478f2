namespace NotificationServiceModels
{
    /// <summary>The JSON answer of a posted screen: whether it worked and the message to show.</summary>
    public class CommonMessageGeneric<TSuccess, TMessage>
    {
        public TSuccess Success { get; set; }
        public TMessage Message { get; set; }
    }
}
