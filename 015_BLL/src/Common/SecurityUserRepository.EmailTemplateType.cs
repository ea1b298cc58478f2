using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;

namespace BLL.Common
{
    public partial class SecurityUserRepository
    {
        /// <summary>
        /// Of the given users, those who receive the mails of the template type: their mail notifications are on
        /// (SecurityUser.RecieveEmailNotifications) and the type is not turned off for them (SecurityUserEmailTemplateType).
        /// </summary>
        public List<int> GetSecurityUseByEmailTemplateType(List<int?> securityUserCodes, int emailTemplateTypeCode)
        {
            var codes = securityUserCodes.Where(p => p.HasValue).Select(p => p.Value).Distinct().ToList();
            if (codes.Count == 0)
                return new List<int>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<int>(
                    "SELECT u.SecurityUserCode FROM SecurityUser u WHERE u.SecurityUserCode IN @codes AND ISNULL(u.RecieveEmailNotifications, 0) = 1 " +
                    "AND NOT EXISTS (SELECT 1 FROM SecurityUserEmailTemplateType t WHERE t.SecurityUserCode = u.SecurityUserCode AND t.EmailTemplateTypeCode = @emailTemplateTypeCode AND t.IsStopped = 1)",
                    new { codes, emailTemplateTypeCode }).ToList();
            }
        }

        /// <summary>The user's code when the user receives the mails of the template type, else 0.</summary>
        public int GetSecurityUseByEmailTemplateType(int securityUserCode, int emailTemplateTypeCode)
        {
            return GetSecurityUseByEmailTemplateType(new List<int?> { securityUserCode }, emailTemplateTypeCode).FirstOrDefault();
        }
    }
}
