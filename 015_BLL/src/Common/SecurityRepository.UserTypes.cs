using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Common;

namespace BLL.Common
{
    public partial class SecurityRepository
    {
        /// <summary>Every user type of the workflow steps (table WF_UserType).</summary>
        public List<UserTypeModel> GetAllUserType()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<UserTypeModel>("SELECT UserTypeId AS UserTypeCode, Name, Arabic_Name FROM WF_UserType ORDER BY UserTypeId").ToList();
            }
        }
    }
}
