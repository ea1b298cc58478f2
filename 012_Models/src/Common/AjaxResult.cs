namespace Models.Common
{
    /// <summary>
    /// The JSON answer of a save or delete posted from a screen: whether it was done, and the message shown.
    /// </summary>
    public class AjaxResult
    {
        public AjaxResult(bool result, string message)
        {
            Result = result;
            Message = message;
        }

        public bool Result { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// The JSON answer of an action that returns one value.
    /// </summary>
    public class AjaxResult<TResult>
    {
        public AjaxResult(TResult result)
        {
            Result = result;
        }

        public TResult Result { get; set; }
    }

    /// <summary>
    /// The JSON answer of an action: a result and the message shown with it.
    /// </summary>
    public class AjaxResult<TResult, TMessage>
    {
        public AjaxResult(TResult result, TMessage message)
        {
            Result = result;
            Message = message;
        }

        public TResult Result { get; set; }

        public TMessage Message { get; set; }
    }
}
