using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Common;

namespace BLL.Common
{
    /// <summary>The user types of the workflow steps (table WF_UserType).</summary>
    public partial class LookupRepository
    {
        /// <summary>Every user type: the places in the organisation, the roles and the specific user.</summary>
        public List<UserTypeModel> GetAllUserTypesAndOrg()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<UserTypeModel>("SELECT UserTypeId AS UserTypeCode, Name, Arabic_Name FROM WF_UserType ORDER BY UserTypeId").ToList();
            }
        }

        /// <summary>The user types with these codes: the ones a screen offers.</summary>
        public List<UserTypeModel> GetUserTypesAvailable(int[] userTypeCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<UserTypeModel>("SELECT UserTypeId AS UserTypeCode, Name, Arabic_Name FROM WF_UserType WHERE UserTypeId IN @userTypeCodes ORDER BY UserTypeId",
                    new { userTypeCodes = userTypeCodes ?? new int[0] }).ToList();
            }
        }
    }
}
