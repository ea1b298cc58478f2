using System.Threading.Tasks;
using SST.Integration.Dto;

namespace SST.Integration
{
    /// <summary>Call forms of <see cref="IIntegrationManager"/> that the callers use besides its own members.</summary>
    public static class IntegrationManagerExtensions
    {
        /// <summary>A POST with no body: the key (a value or a dictionary of query parameters) goes into the address.</summary>
        public static Task<WebApiResponse<TResult>> Post<TResult>(this IIntegrationManager integrationManager, string client, string endpoint, object key, bool addTokenToHeaders = false, bool pIsNetworkCall = false, bool checksUser = false, int? customTimeOut = null)
        {
            return integrationManager.Post<object, TResult>(client, endpoint, null, key, addTokenToHeaders, pIsNetworkCall, checksUser, customTimeOut);
        }
    }
}
