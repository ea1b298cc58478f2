using System.Net;

namespace SST.Integration.Dto
{
    /// <summary>
    /// What a call to a web API gave back: whether it succeeded, its HTTP status, the body read as T, and the
    /// message of a failure (the body as text, or the error when the API could not be reached).
    /// </summary>
    public class WebApiResponse<T>
    {
        public bool IsSucceded { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public T Response { get; set; }
        public string Message { get; set; }
    }
}
