using System.Collections.Generic;

namespace SST.Integration.Dto
{
    /// <summary>Extra headers that the integration manager sends with each of its calls.</summary>
    public class HeaderData
    {
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        /// <summary>The headers of a workflow request: its request type.</summary>
        public static HeaderData CreateHeaderData(int requestType)
        {
            var headerData = new HeaderData();
            headerData.Headers["RequestType"] = requestType.ToString();
            return headerData;
        }
    }
}
