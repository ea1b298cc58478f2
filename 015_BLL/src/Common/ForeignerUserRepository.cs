using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The outside users of the online recruitment (table ForeignerUser), read and written with Dapper. The
    /// class is partial: an area that needs more of it adds its own part.
    /// </summary>
    public partial class ForeignerUserRepository : BaseRepository, IDisposable
    {
        public ForeignerUserRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string Select = "SELECT ForeignerUserCode, UserName, Email, Password, Name, Arabic_Name, PhoneNumber, PersonalPhoto, EmployeeCode, IsActive, IsApproveTermsAndConditions FROM ForeignerUser ";

        /// <summary>The active user with this e-mail and password, or null.</summary>
        public ForeignerLoggedUser AuthenticateUser(string email, string password)
        {
            ForeignerUserModel user;
            using (var connection = new SqlConnection(ConnectionString))
            {
                user = connection.QueryFirstOrDefault<ForeignerUserModel>(Select + "WHERE Email = @email AND IsActive = 1", new { email });
            }
            if (user == null || !EncryptionManager.Verify(password, user.Password))
                return null;
            return new ForeignerLoggedUser { ForeignerUserCode = user.ForeignerUserCode ?? 0, UserName = user.UserName, Email = user.Email, PersonalPhoto = user.PersonalPhoto };
        }

        public ForeignerUserModel GetForeignerById(int foreignerUserCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ForeignerUserModel>(Select + "WHERE ForeignerUserCode = @foreignerUserCode", new { foreignerUserCode });
            }
        }

        public ForeignerUserModel GetForeignerUserByUserNameAndEmail(string userName, string email)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ForeignerUserModel>(Select + "WHERE UserName = @userName AND Email = @email", new { userName, email });
            }
        }

        /// <summary>The users with these codes (their names and e-mail addresses, to mail them).</summary>
        public List<ForeignerUserModel> GetEmailForeignerUser(List<int> foreignerUserCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ForeignerUserModel>(Select + "WHERE ForeignerUserCode IN @foreignerUserCodes", new { foreignerUserCodes }).ToList();
            }
        }

        /// <summary>Whether the user under this user name has approved the terms and conditions.</summary>
        public bool IsApproveTermsAndConditions(string userName)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<bool?>("SELECT IsApproveTermsAndConditions FROM ForeignerUser WHERE UserName = @userName", new { userName }) ?? false;
            }
        }

        /// <summary>Records the user's approval of the terms and conditions; the number of rows written.</summary>
        public int UpdateIsApproveTermsAndConditions(int foreignerUserCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE ForeignerUser SET IsApproveTermsAndConditions = 1 WHERE ForeignerUserCode = @foreignerUserCode", new { foreignerUserCode });
                return OperationResult;
            }
        }

        /// <summary>
        /// Sets the user's new password when the old one given is the user's; OperationResult is 1 when it was
        /// changed, 0 when the user name or old password did not match.
        /// </summary>
        public void ChangePassword(ChangePasswordModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var stored = connection.QueryFirstOrDefault<string>("SELECT Password FROM ForeignerUser WHERE UserName = @UserName", new { model.UserName });
                OperationResult = stored != null && EncryptionManager.Verify(model.OldPassword, stored)
                    ? connection.Execute("UPDATE ForeignerUser SET Password = @password WHERE UserName = @UserName", new { password = EncryptionManager.Encrypt(model.Password), model.UserName })
                    : 0;
            }
        }

        /// <summary>Stores the new password sent to the user with this user name and e-mail.</summary>
        public void ForgotPassword(ForgotPasswordModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE ForeignerUser SET Password = @password WHERE UserName = @UserName AND Email = @Email",
                    new { password = EncryptionManager.Encrypt(model.Password), model.UserName, model.Email });
            }
        }

        public void Dispose()
        {
        }
    }
}
