namespace Models.Base
{
    /// <summary>An action's answer to the page: the result and the message to show (on success too).</summary>
    public class ReturnedResult<TResult, TMessage>
    {
        public TResult Result { get; set; }
        public TMessage ErrorMessage { get; set; }
    }
}
