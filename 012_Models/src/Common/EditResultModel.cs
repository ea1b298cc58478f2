namespace Models.Common
{
    /// <summary>A save's answer to the screen: its result and the message to show.</summary>
    public class EditResultModel<TResult, TMessage>
    {
        public EditResultModel(TResult result, TMessage message)
        {
            Result = result;
            Message = message;
        }

        public TResult Result { get; }

        public TMessage Message { get; }
    }
}
