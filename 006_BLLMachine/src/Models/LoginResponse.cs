namespace MachineApp.Models
{
    /// <summary>
    /// Outcome of signing in to the access-control web service: whether it succeeded and the
    /// session id it handed back in the "bs-session-id" header.
    /// </summary>
    public class LoginResponse
    {
        public bool Status { get; set; }
        public string BsSessionId { get; set; }
    }
}
