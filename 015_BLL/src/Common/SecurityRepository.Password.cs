using System;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using Dapper;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// Passwords: the policy a group's users must meet, random passwords, and the failed sign-ins that lock a user out.
    /// </summary>
    public partial class SecurityRepository
    {
        private const string RandomLetters = "abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ";
        private const string RandomDigits = "23456789";
        private const string RandomSymbols = "!@#$%^&*?_~";

        /// <summary>
        /// The password policy of the security group; the policy of no group when the group has none, and no
        /// rule at all when neither stands.
        /// </summary>
        public PasswordPolicyModel GetUserPasswordPolicyToChangePassword(int securityGroupCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<PasswordPolicyModel>(
                    "SELECT TOP 1 PasswordPolicyCode, SecurityGroupCode, SecurityPasswordCount, SecurityPasswordNumber, SecurityPasswordCharacters, SecurityPasswordSymbols " +
                    "FROM PasswordPolicy WHERE SecurityGroupCode = @securityGroupCode OR SecurityGroupCode IS NULL ORDER BY CASE WHEN SecurityGroupCode IS NULL THEN 1 ELSE 0 END",
                    new { securityGroupCode }) ?? new PasswordPolicyModel();
            }
        }

        /// <summary>
        /// A random password of ten characters holding letters, digits and a symbol, so that it meets any policy.
        /// </summary>
        public string GetRandomString()
        {
            var password = new StringBuilder();
            using (var random = RandomNumberGenerator.Create())
            {
                Func<string, char> pick = chars =>
                {
                    var bytes = new byte[4];
                    random.GetBytes(bytes);
                    return chars[(int)(BitConverter.ToUInt32(bytes, 0) % (uint)chars.Length)];
                };
                for (int i = 0; i < 7; i++) password.Append(pick(RandomLetters));
                password.Append(pick(RandomDigits));
                password.Append(pick(RandomDigits));
                password.Append(pick(RandomSymbols));
            }
            return password.ToString();
        }

        /// <summary>
        /// Clears the user's failed sign-ins of the last minutes given, which lock the user out.
        /// </summary>
        public void ResetLoginLogs(int userCode, int exceededLoginErrorTryAfterMinutes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "DELETE FROM SecurityLoginLog WHERE SecurityUserCode = @userCode AND IsSuccess = 0 AND LoginDate >= DATEADD(minute, -@minutes, GETDATE())",
                    new { userCode, minutes = exceededLoginErrorTryAfterMinutes });
            }
        }
    }
}
