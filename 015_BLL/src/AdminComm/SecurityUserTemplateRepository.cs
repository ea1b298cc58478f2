using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Transactions;
using BLL.Base;
using Dapper;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>
    /// The transaction templates (AC_TransactionTemplate by e-mail template type: TransactionCode.Request content, SelfService reply) given to the users (AC_SecurityUserTemplate), with Dapper.
    /// Without a user, a group's users are shown (a template is selected when one of them has it) and saved together.
    /// </summary>
    public class SecurityUserTemplateRepository : BaseRepository, IDisposable
    {
        private const int ContentTemplate = (int)TransactionCode.Request;
        private const int ReplyTemplate = (int)TransactionCode.SelfService;

        public SecurityUserTemplateRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Name => LanguageId == Languages.Arabic ? "t.Arabic_Name" : "t.Name";

        private const string Holders = "(SELECT SecurityUserCode FROM SecurityUser WHERE (@userId IS NOT NULL AND SecurityUserCode = @userId) OR (@userId IS NULL AND SecurityGroupCode = @groupId))";

        private List<SecurityUserTemplateModel> GetUserTemplates(int groupId, int? userId, int templateType)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserTemplateModel>("SELECT ISNULL(@userId, 0) AS SecurityUserCode, t.TransactionTemplateCode, " + Name + " AS DisplayName, t.EmailTemplateTypeCode, " +
                    "CAST(CASE WHEN EXISTS (SELECT 1 FROM AC_SecurityUserTemplate u WHERE u.TransactionTemplateCode = t.TransactionTemplateCode AND u.SecurityUserCode IN " + Holders + ") " +
                    "THEN 1 ELSE 0 END AS bit) AS IsSelected FROM AC_TransactionTemplate t WHERE t.EmailTemplateTypeCode = @templateType ORDER BY t.TransactionTemplateCode",
                    new { groupId, userId, templateType }).ToList();
            }
        }

        public List<SecurityUserTemplateModel> GetUserTransactionContent(int groupId, int? userId) => GetUserTemplates(groupId, userId, ContentTemplate);

        public List<SecurityUserTemplateModel> GetUserReplayContent(int groupId, int? userId) => GetUserTemplates(groupId, userId, ReplyTemplate);

        public SecurityUserTemplateModel GetUserEmailTemplateForLog(int userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return new SecurityUserTemplateModel
                {
                    SecurityUserCode = userId,
                    TransactionTemplateCodes = connection.Query<int>("SELECT TransactionTemplateCode FROM AC_SecurityUserTemplate WHERE SecurityUserCode = @userId ORDER BY TransactionTemplateCode",
                        new { userId }).ToList()
                };
            }
        }

        public SecurityGroupTemplateModel GetGroupEmailTemplateForLog(int groupId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var users = connection.Query<int>("SELECT SecurityUserCode FROM SecurityUser WHERE SecurityGroupCode = @groupId", new { groupId }).ToList();
                return new SecurityGroupTemplateModel { SecurityGroupCode = groupId, UsersTemplates = users.Select(GetUserEmailTemplateForLog).ToList() };
            }
        }

        /// <summary>Gives the user exactly the selected templates; OperationResult 1 when saved.</summary>
        public void SaveUserAdminTemplatePrivilege(int userId, List<SecurityUserTemplateModel> templates) => Save(new List<int> { userId }, templates);

        /// <summary>Gives every user of the group exactly the selected templates; OperationResult 1 when saved, 0 when the group has no user.</summary>
        public void SavGroupAdminTemplatePrivilege(int groupId, List<SecurityUserTemplateModel> templates)
        {
            List<int> users;
            using (var connection = new SqlConnection(ConnectionString))
            {
                users = connection.Query<int>("SELECT SecurityUserCode FROM SecurityUser WHERE SecurityGroupCode = @groupId", new { groupId }).ToList();
            }
            Save(users, templates);
        }

        private void Save(List<int> users, List<SecurityUserTemplateModel> templates)
        {
            OperationResult = 0;
            if (users.Count == 0)
                return;
            var codes = (templates ?? new List<SecurityUserTemplateModel>()).Where(p => p.IsSelected).Select(p => p.TransactionTemplateCode).Distinct().ToList();
            using (var scope = new TransactionScope(TransactionScopeOption.Required))
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("DELETE FROM AC_SecurityUserTemplate WHERE SecurityUserCode IN @users", new { users });
                foreach (int user in users)
                    connection.Execute("INSERT INTO AC_SecurityUserTemplate (SecurityUserCode, TransactionTemplateCode) VALUES (@user, @code)", codes.Select(code => new { user, code }));
                scope.Complete();
                OperationResult = 1;
            }
        }

        private string TemplateSelect => "SELECT t.TransactionTemplateCode, t.Name, t.Arabic_Name, " + Name + " AS DisplayName, t.EmailTemplateTypeCode, t.Body FROM AC_TransactionTemplate t ";

        /// <summary>The templates of the type (all types when null) given to the user.</summary>
        public List<TransactionTemplateModel> GetEmailTemplateByTypeAndUserPrivilege(int? emailEmailTemplateTypeCode, int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransactionTemplateModel>(TemplateSelect + "WHERE (@emailEmailTemplateTypeCode IS NULL OR t.EmailTemplateTypeCode = @emailEmailTemplateTypeCode) " +
                    "AND t.TransactionTemplateCode IN (SELECT TransactionTemplateCode FROM AC_SecurityUserTemplate WHERE SecurityUserCode = @userCode) ORDER BY " + Name,
                    new { emailEmailTemplateTypeCode, userCode }).ToList();
            }
        }

        /// <summary>The templates of the type (all types when null).</summary>
        public List<TransactionTemplateModel> GetAllTransactionTemplateByType(int? emailEmailTemplateTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransactionTemplateModel>(TemplateSelect + "WHERE (@emailEmailTemplateTypeCode IS NULL OR t.EmailTemplateTypeCode = @emailEmailTemplateTypeCode) ORDER BY " + Name,
                    new { emailEmailTemplateTypeCode }).ToList();
            }
        }

        /// <summary>The users with each one marked when given the template.</summary>
        public List<SecurityUserTemplateModel> GetUserTemplatePrivilage(List<int> users, int transactionTemplateCode, int emailTemplateTypeCode)
        {
            if (users == null || users.Count == 0)
                return new List<SecurityUserTemplateModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserTemplateModel>("SELECT u.SecurityUserCode, u.UserName, @transactionTemplateCode AS TransactionTemplateCode, @emailTemplateTypeCode AS EmailTemplateTypeCode, " +
                    "CAST(CASE WHEN EXISTS (SELECT 1 FROM AC_SecurityUserTemplate s WHERE s.SecurityUserCode = u.SecurityUserCode AND s.TransactionTemplateCode = @transactionTemplateCode) THEN 1 ELSE 0 END AS bit) AS IsSelected " +
                    "FROM SecurityUser u WHERE u.SecurityUserCode IN @users ORDER BY u.UserName", new { users, transactionTemplateCode, emailTemplateTypeCode }).ToList();
            }
        }

        /// <summary>The users given the template.</summary>
        public List<SecurityUserTemplateModel> GetSecurityUserListByTemplateCode(int transactionTemplateCode, int emailTemplateTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserTemplateModel>("SELECT s.SecurityUserCode, u.UserName, s.TransactionTemplateCode, @emailTemplateTypeCode AS EmailTemplateTypeCode, CAST(1 AS bit) AS IsSelected " +
                    "FROM AC_SecurityUserTemplate s LEFT JOIN SecurityUser u ON u.SecurityUserCode = s.SecurityUserCode WHERE s.TransactionTemplateCode = @transactionTemplateCode",
                    new { transactionTemplateCode, emailTemplateTypeCode }).ToList();
            }
        }

        public List<SecurityUserTemplateModel> GetUserUserTemplateForLog(int transactionTemplateCode, int emailTemplateTypeCode) =>
            GetSecurityUserListByTemplateCode(transactionTemplateCode, emailTemplateTypeCode);

        /// <summary>Gives the template to the selected users of the list and takes it from the others; OperationResult 1 when saved.</summary>
        public void SaveUserTemplatePrivilege(List<SecurityUserTemplateModel> list)
        {
            OperationResult = 0;
            if (list == null || list.Count == 0)
                return;
            using (var scope = new TransactionScope(TransactionScopeOption.Required))
            using (var connection = new SqlConnection(ConnectionString))
            {
                foreach (var item in list)
                {
                    connection.Execute("DELETE FROM AC_SecurityUserTemplate WHERE SecurityUserCode = @SecurityUserCode AND TransactionTemplateCode = @TransactionTemplateCode", item);
                    if (item.IsSelected)
                        connection.Execute("INSERT INTO AC_SecurityUserTemplate (SecurityUserCode, TransactionTemplateCode) VALUES (@SecurityUserCode, @TransactionTemplateCode)", item);
                }
                scope.Complete();
                OperationResult = 1;
            }
        }

        public void Dispose()
        {
        }
    }
}
