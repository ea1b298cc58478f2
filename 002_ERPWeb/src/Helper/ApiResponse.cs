namespace ERPWeb.Helper
{
    /// <summary>The answer a screen's post action gives the page as JSON: whether it worked (Status) and the message to show.</summary>
    public class ApiResponse : global::Models.WorkFlow.JsonResultModel<bool, string>
    {
        public ApiResponse(bool status, string message) : base(status, message)
        {
        }
    }
}
