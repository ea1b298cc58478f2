namespace Models.Common
{
    /// <summary>An action's answer: its result and a message for the user.</summary>
    public class ResultModel<T1, T2>
    {
        public ResultModel(T1 result, T2 message)
        {
            Result = result;
            Message = message;
        }

        public T1 Result { get; set; }

        public T2 Message { get; set; }
    }
}
