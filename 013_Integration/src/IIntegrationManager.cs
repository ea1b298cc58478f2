using System.Threading.Tasks;
using SST.Integration.Dto;

namespace SST.Integration
{
    /// <summary>
    /// Calls the client's web APIs. client is the API's base address, endpoint its action; a key is added to the
    /// address as a path segment, or as the query string when it is a dictionary of names and values.
    /// addTokenToHeaders sends the signed-in user's token; checksUser sends the user's code as actionBy;
    /// pIsNetworkCall marks a call that the API must not answer from its cache; customTimeOut is in seconds.
    /// </summary>
    public interface IIntegrationManager
    {
        HeaderData HeaderData { get; set; }

        Task<WebApiResponse<T>> Get<T>(string client, string endpoint, object key = null, bool addTokenToHeaders = false, bool pIsNetworkCall = false, bool checksUser = false, int? customTimeOut = null);

        Task<WebApiResponse<T>> Get<T>(string client, string endpoint, bool addTokenToHeaders, bool pIsNetworkCall = false, bool checksUser = false, int? customTimeOut = null);

        /// <summary>The token flag alone, so that a call naming only addTokenToHeaders picks neither of the two above.</summary>
        Task<WebApiResponse<T>> Get<T>(string client, string endpoint, bool addTokenToHeaders);

        Task<WebApiResponse<TResult>> Post<TBody, TResult>(string client, string endpoint, TBody body, bool addTokenToHeaders = false, bool pIsNetworkCall = false, bool checksUser = false, int? customTimeOut = null);

        Task<WebApiResponse<TResult>> Post<TBody, TResult>(string client, string endpoint, TBody body, object key, bool addTokenToHeaders = false, bool pIsNetworkCall = false, bool checksUser = false, int? customTimeOut = null);

        Task<WebApiResponse<TResult>> Put<TBody, TResult>(string client, string endpoint, TBody body, object key = null, bool addTokenToHeaders = false, bool pIsNetworkCall = false, bool checksUser = false, int? customTimeOut = null);

        Task<WebApiResponse<T>> Delete<T>(string client, string endpoint, object key, bool addTokenToHeaders = false, bool pIsNetworkCall = false, bool checksUser = false, int? customTimeOut = null);
    }
}
