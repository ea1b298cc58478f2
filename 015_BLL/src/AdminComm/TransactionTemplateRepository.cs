using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.AdminComm;
using Models.Base;
using Models.Common;
using SSTArchitectureBase.Paging;

namespace BLL.AdminComm
{
    /// <summary>
    /// The transaction templates (table AC_TransactionTemplate) with Dapper. A type has one default template at most; a template may not be
    /// deleted while it is its type's default (-1) or given to users (-2).
    /// </summary>
    public class TransactionTemplateRepository : BaseRepository, IDisposable
    {
        public TransactionTemplateRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select => "SELECT t.TransactionTemplateCode, t.Name, t.Arabic_Name, " + (LanguageId == Languages.Arabic ? "t.Arabic_Name" : "t.Name") +
            " AS DisplayName, t.EmailTemplateTypeCode, t.IsDefault, t.Body FROM AC_TransactionTemplate t ";

        public PagingResult<TransactionTemplateModel> GetAll(int? emailTemplateTypeCode, PagingRequest paging) =>
            AdminCommPaging.Page<TransactionTemplateModel>(ConnectionString, Select + "WHERE @emailTemplateTypeCode IS NULL OR t.EmailTemplateTypeCode = @emailTemplateTypeCode",
                "TransactionTemplateCode", new { emailTemplateTypeCode }, paging);

        public TransactionTemplateModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<TransactionTemplateModel>(Select + "WHERE t.TransactionTemplateCode = @id", new { id });
            }
        }

        public TransactionTemplateModel GetTemplateDetail(int id) => GetById(id);

        /// <summary>True when the template would be a second default of its type.</summary>
        public bool ValidateIsDefaultByEmailTemplateTypeCode(int emailTemplateTypeCode, bool isDefault, int? transactionTemplateCode = null)
        {
            if (!isDefault)
                return false;
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AC_TransactionTemplate WHERE EmailTemplateTypeCode = @emailTemplateTypeCode AND IsDefault = 1 " +
                    "AND (@transactionTemplateCode IS NULL OR TransactionTemplateCode <> @transactionTemplateCode)", new { emailTemplateTypeCode, transactionTemplateCode }) > 0;
            }
        }

        public int Add(TransactionTemplateModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>("INSERT INTO AC_TransactionTemplate (Name, Arabic_Name, EmailTemplateTypeCode, IsDefault, Body) " +
                    "VALUES (@Name, @Arabic_Name, @EmailTemplateTypeCode, @IsDefault, @Body); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(TransactionTemplateModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE AC_TransactionTemplate SET Name = @Name, Arabic_Name = @Arabic_Name, EmailTemplateTypeCode = @EmailTemplateTypeCode, " +
                    "IsDefault = @IsDefault, Body = @Body WHERE TransactionTemplateCode = @TransactionTemplateCode", model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (connection.ExecuteScalar<bool?>("SELECT IsDefault FROM AC_TransactionTemplate WHERE TransactionTemplateCode = @id", new { id }) == true)
                    OperationResult = -1;
                else if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AC_SecurityUserTemplate WHERE TransactionTemplateCode = @id", new { id }) > 0)
                    OperationResult = -2;
                else
                    OperationResult = connection.Execute("DELETE FROM AC_TransactionTemplate WHERE TransactionTemplateCode = @id", new { id });
            }
        }

        /// <summary>The e-mail template types with the codes (table EmailTemplateType).</summary>
        public List<EmailTemplateTypeModel> GetTransactionTemplateTypeByIDz(List<int> ids)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmailTemplateTypeModel>("SELECT * FROM EmailTemplateType WHERE EmailTemplateTypeCode IN @ids ORDER BY EmailTemplateTypeCode", new { ids }).ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
