namespace Models.Common
{
    /// <summary>
    /// The JSON answer of an action: a result and the message shown with it.
    /// </summary>
    public class Reply<TResult, TMessage>
    {
        public Reply(TResult result, TMessage message)
        {
            Result = result;
            Message = message;
        }

        public TResult Result { get; set; }

        public TMessage Message { get; set; }
    }
}
