namespace ERPWeb.Helper
{
    /// <summary>The answer a screen's post action gives the page as JSON: whether it worked and the message to show.</summary>
    public class ApiResponse
    {
        public ApiResponse(bool status, string message)
        {
            Status = status;
            Message = message;
        }

        public bool Status { get; }
        public string Message { get; }
    }
}
