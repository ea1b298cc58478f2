using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The request type groups (WF_RequestTypeGroup: RequestTypeGroupCode, Name, Arabic_Name; WF_RequestType.RequestTypeGroupCode).</summary>
    public partial class RequestTypeRepository
    {
        public List<RequestTypeGroupModel> GetRequestTypesGroups()
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<RequestTypeGroupModel>(
                    "SELECT RequestTypeGroupCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS Name FROM WF_RequestTypeGroup ORDER BY RequestTypeGroupCode").ToList();
        }

        /// <summary>The active request types of a group.</summary>
        public List<RequestTypeModel> GetAllActiveTypesByGroups(int requestTypeGroupCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<RequestTypeModel>(Select + "WHERE IsActive = 1 AND RequestTypeGroupCode = @requestTypeGroupCode ORDER BY RequestTypeId",
                    new { requestTypeGroupCode }).ToList();
        }
    }
}
