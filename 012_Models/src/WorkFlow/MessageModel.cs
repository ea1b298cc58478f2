namespace Models.WorkFlow
{
    /// <summary>The answer of a save or delete action: whether it succeeded and the message to show.</summary>
    public class MessageModel
    {
        public MessageModel(bool success, string message)
        {
            Success = success;
            Message = message;
        }

        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
