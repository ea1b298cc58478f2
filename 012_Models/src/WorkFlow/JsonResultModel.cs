namespace Models.WorkFlow
{
    /// <summary>The answer of a screen's JSON action: a status and a message (or any two values).</summary>
    public class JsonResultModel<TStatus, TMessage>
    {
        public JsonResultModel(TStatus status, TMessage message)
        {
            Status = status;
            Message = message;
        }

        public TStatus Status { get; set; }
        public TMessage Message { get; set; }
    }
}
