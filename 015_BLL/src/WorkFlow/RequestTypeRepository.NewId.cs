using System.Data.SqlClient;
using Dapper;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The next free request type id, for the script of a new request menu written by the system menu screen.
    /// </summary>
    public partial class RequestTypeRepository
    {
        public int GetNewrequestTypeId()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT ISNULL(MAX(RequestTypeId), 0) + 1 FROM WF_RequestType");
            }
        }
    }
}
