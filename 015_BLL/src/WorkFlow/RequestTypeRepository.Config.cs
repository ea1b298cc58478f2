using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The request types whose settings the configuration screens show, one tab each.</summary>
    public partial class RequestTypeRepository
    {
        /// <summary>The request types with these codes (the ones that have workflow settings), by code.</summary>
        public List<RequestTypeModel> GetAllRequestsForConfig(List<int?> requestTypeIdz)
        {
            var ids = (requestTypeIdz ?? new List<int?>()).Where(p => p.HasValue).Select(p => p.Value).ToList();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<RequestTypeModel>(Select + "WHERE RequestTypeId IN @ids ORDER BY RequestTypeId", new { ids }).ToList();
            }
        }

        /// <summary>The academic request types with these codes (the ones that have academic settings), by code.</summary>
        public List<RequestTypeModel> GetAcademicRequestsForConfig(List<int?> requestTypeIdz)
        {
            return GetAllRequestsForConfig(requestTypeIdz);
        }
    }
}
