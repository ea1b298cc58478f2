namespace Models.Common
{
    /// <summary>An action's answer: its result and a message for the user.</summary>
    public class ResultModel<TResult, TMessage>
    {
        public ResultModel(TResult result, TMessage message)
        {
            Result = result;
            Message = message;
        }

        public TResult Result { get; set; }

        public TMessage Message { get; set; }
    }
}
