using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Common;

namespace BLL.Common
{
    /// <summary>The outside users' sign-up, their profile updates, and the terms they approve.</summary>
    public partial class ForeignerUserRepository
    {
        /// <summary>Adds the user who signed up, the password kept encrypted; the new code is set on the model and OperationResult is 1.</summary>
        public void SaveForeignerUser(ForeignerUserModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                model.ForeignerUserCode = connection.ExecuteScalar<int>(
                    "INSERT INTO ForeignerUser (UserName, Email, Password, Name, Arabic_Name, PhoneNumber, PersonalPhoto, EmployeeCode, IsActive, IsApproveTermsAndConditions) " +
                    "VALUES (@UserName, @Email, @password, @Name, @Arabic_Name, @PhoneNumber, @PersonalPhoto, @EmployeeCode, @IsActive, @IsApproveTermsAndConditions); SELECT CAST(SCOPE_IDENTITY() AS int);",
                    new { model.UserName, model.Email, password = EncryptionManager.Encrypt(model.Password), model.Name, model.Arabic_Name, model.PhoneNumber, model.PersonalPhoto, model.EmployeeCode, model.IsActive, model.IsApproveTermsAndConditions });
                OperationResult = model.ForeignerUserCode > 0 ? 1 : 0;
            }
        }

        /// <summary>Writes the user's profile and state (the password is changed elsewhere); OperationResult is the number of rows written.</summary>
        public void UpdateForeignerUser(ForeignerUserModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE ForeignerUser SET Name = @Name, Arabic_Name = @Arabic_Name, Email = @Email, PhoneNumber = @PhoneNumber, PersonalPhoto = @PersonalPhoto, " +
                    "EmployeeCode = @EmployeeCode, IsActive = @IsActive WHERE ForeignerUserCode = @ForeignerUserCode", model);
            }
        }

        /// <summary>The active outside users.</summary>
        public List<ForeignerUserModel> GetForeignerUserActive()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ForeignerUserModel>(Select + "WHERE IsActive = 1 ORDER BY UserName").ToList();
            }
        }

        /// <summary>The terms and conditions an outside user approves.</summary>
        public TermAndConditionModel GetTermAndCondition()
        {
            return new TermAndConditionRepository(ConnectionString, LanguageId).GetTermAndCondition();
        }
    }
}
