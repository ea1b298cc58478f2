namespace ERPWeb.Controllers
{
    /// <summary>The answer of an ajax action: whether it succeeded and its message (JSON { Success, Message }).</summary>
    public class AjaxReturnModel<TSuccess, TMessage>
    {
        public AjaxReturnModel(TSuccess success, TMessage message)
        {
            Success = success;
            Message = message;
        }

        public TSuccess Success { get; set; }

        public TMessage Message { get; set; }
    }
}
