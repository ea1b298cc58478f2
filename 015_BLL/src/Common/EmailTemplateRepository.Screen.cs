using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The members the e-mail template screen (EmailTemplateController) calls: the filtered list, delete, and
    /// the lists its drop-downs read.
    /// </summary>
    public partial class EmailTemplateRepository
    {
        private string TypeNameColumn => LanguageId == Languages.Arabic ? "y.Arabic_Name" : "y.Name";

        /// <summary>The templates with their type's name, narrowed by module, template type and request type when given.</summary>
        public List<EmailTemplateModel> GetAll(int? appModuleCode, int? emailTemplateTypeCode, int? requestTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmailTemplateModel>(
                    "SELECT " + Columns.Replace("t.AppModuleCode, t.RequestTypeCode", "y.AppModuleCode, y.RequestTypeCode") + ", " + TypeNameColumn + " AS EmailTemplateTypeName " +
                    "FROM EmailTemplate t INNER JOIN EmailTemplateType y ON y.EmailTemplateTypeCode = t.EmailTemplateTypeCode " +
                    "WHERE (@appModuleCode IS NULL OR y.AppModuleCode = @appModuleCode) AND (@emailTemplateTypeCode IS NULL OR t.EmailTemplateTypeCode = @emailTemplateTypeCode) " +
                    "AND (@requestTypeCode IS NULL OR y.RequestTypeCode = @requestTypeCode) ORDER BY t.EmailTemplateCode DESC",
                    new { appModuleCode, emailTemplateTypeCode, requestTypeCode }).ToList();
            }
        }

        /// <summary>
        /// Deletes a template. OperationResult: rows deleted, -1 when it is a default template, -2 when a job
        /// level still uses it (EmailTemplateLevel).
        /// </summary>
        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (connection.ExecuteScalar<bool>("SELECT CAST(COUNT(1) AS bit) FROM EmailTemplate WHERE EmailTemplateCode = @id AND IsDefault = 1", new { id }))
                    OperationResult = -1;
                else if (connection.ExecuteScalar<bool>("SELECT CAST(COUNT(1) AS bit) FROM EmailTemplateLevel WHERE EmailTemplateCode = @id", new { id }))
                    OperationResult = -2;
                else
                    OperationResult = connection.Execute("DELETE FROM EmailTemplate WHERE EmailTemplateCode = @id", new { id });
            }
        }

        /// <summary>The templates of the template types that belong to a request type (sent after a track step).</summary>
        public List<EmailTemplateModel> GetEmailTemplateAfterTrack(int requestTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmailTemplateModel>(
                    "SELECT " + Columns + ", " + TypeNameColumn + " AS EmailTemplateTypeName FROM EmailTemplate t " +
                    "INNER JOIN EmailTemplateType y ON y.EmailTemplateTypeCode = t.EmailTemplateTypeCode WHERE y.RequestTypeCode = @requestTypeCode ORDER BY t.EmailTemplateCode",
                    new { requestTypeCode }).ToList();
            }
        }

        /// <summary>The templates of one template type.</summary>
        public List<EmailTemplateModel> GetEmailTemplateByType(int? emailTemplateTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmailTemplateModel>(
                    "SELECT " + Columns + " FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = @emailTemplateTypeCode ORDER BY t.IsDefault DESC, t.EmailTemplateCode",
                    new { emailTemplateTypeCode }).ToList();
            }
        }

        /// <summary>The user's template types as the screen asks for them: of every module when none is chosen.</summary>
        public List<EmailTemplateTypeModel> GetEmailTemplateTypes(int? appModuleCode, int securityUserCode, int? requestTypeCode = null)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmailTemplateTypeModel>(
                    "SELECT y.EmailTemplateTypeCode, " + TypeNameColumn + " AS Name, y.Arabic_Name, y.IsEditable, y.AppModuleCode, y.RequestTypeCode FROM EmailTemplateType y " +
                    "INNER JOIN SecurityUserEmailTemplateType u ON u.EmailTemplateTypeCode = y.EmailTemplateTypeCode AND u.SecurityUserCode = @securityUserCode " +
                    "WHERE (@appModuleCode IS NULL OR y.AppModuleCode = @appModuleCode) AND (@requestTypeCode IS NULL OR y.RequestTypeCode = @requestTypeCode) ORDER BY y.EmailTemplateTypeCode",
                    new { appModuleCode, securityUserCode, requestTypeCode }).ToList();
            }
        }
    }
}
