using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base.Resources;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// Users and groups as the privilege and user screens read them, and the random passwords they are sent.
    /// </summary>
    public partial class SecurityRepository
    {
        public SecurityUserModel GetUserByCode(int userCode)
        {
            return new SecurityUserRepository(ConnectionString, LanguageId).GetById(userCode);
        }

        public SecurityGroupModel GetSecurityGroup(int securityGroupCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<SecurityGroupModel>(
                    "SELECT SecurityGroupCode, Name, Arabic_Name FROM SecurityGroup WHERE SecurityGroupCode = @securityGroupCode", new { securityGroupCode });
            }
        }

        /// <summary>
        /// True, with the user, when an active user has the user name; otherwise false with the message to show.
        /// </summary>
        public bool IsUserNameValid(string userName, out string message, out SecurityUserModel user)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int? userCode = connection.QueryFirstOrDefault<int?>("SELECT SecurityUserCode FROM SecurityUser WHERE UserName = @userName", new { userName });
                user = userCode.HasValue ? GetUserByCode(userCode.Value) : null;
            }

            if (user == null)
            {
                message = ValidationMessageRes.MsgInvalidUserNameOrEmail;
                return false;
            }
            if (!user.IsActive)
            {
                message = ValidationMessageRes.MsgUserNotActive;
                return false;
            }
            message = string.Empty;
            return true;
        }

        /// <summary>
        /// Stores the user's new random password (encrypted, as every password is stored) and the state of its
        /// sending; returns the rows written.
        /// </summary>
        public int RandomPassword(SecurityUserModel user, byte randomPasswordStatus)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE SecurityUser SET Password = @password, RandomPasswordStatus = @randomPasswordStatus WHERE SecurityUserCode = @SecurityUserCode",
                    new { password = EncryptionManager.Encrypt(user.Password), randomPasswordStatus, user.SecurityUserCode });
                return OperationResult;
            }
        }
    }
}
