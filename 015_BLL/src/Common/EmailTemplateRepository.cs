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
    /// The e-mail templates (table EmailTemplate, one or more per template type) and the templates chosen for
    /// a job level (EmailTemplateLevel), read and written with Dapper. The class is partial: an area that
    /// needs more of it adds its own part.
    /// </summary>
    public partial class EmailTemplateRepository : BaseRepository, IDisposable
    {
        public EmailTemplateRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string Columns = "t.EmailTemplateCode, t.EmailTemplateTypeCode, t.Name, t.Arabic_Name, t.Subject, t.Body, t.Arabic_Body, t.MessageTemplate, " +
            "t.SubjectAppendCode, t.IsDefault, t.AppModuleCode, t.RequestTypeCode, t.JobTypeCode";

        /// <summary>
        /// The template to send for a template type: the one chosen for the job level when there is one, else
        /// the type's template for the job type, else the type's default template; null when the type has none.
        /// </summary>
        public EmailTemplateModel GetEmailTemplate(int emailTemplateTypeCode, int? levelCode = null, int? jobTypeCode = null)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                EmailTemplateModel template = null;
                if (levelCode.HasValue)
                    template = connection.QueryFirstOrDefault<EmailTemplateModel>(
                        "SELECT " + Columns + " FROM EmailTemplate t INNER JOIN EmailTemplateLevel l ON l.EmailTemplateCode = t.EmailTemplateCode " +
                        "WHERE t.EmailTemplateTypeCode = @emailTemplateTypeCode AND l.LevelCode = @levelCode", new { emailTemplateTypeCode, levelCode });
                if (template == null && jobTypeCode.HasValue)
                    template = GetEmailTemplateJobType(emailTemplateTypeCode, jobTypeCode.Value).FirstOrDefault();
                return template ?? connection.QueryFirstOrDefault<EmailTemplateModel>(
                    "SELECT " + Columns + " FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = @emailTemplateTypeCode ORDER BY t.IsDefault DESC, t.EmailTemplateCode",
                    new { emailTemplateTypeCode });
            }
        }

        /// <summary>The type's templates for this job type (the template screen counts them).</summary>
        public List<EmailTemplateModel> GetEmailTemplateJobType(int emailTemplateTypeCode, int jobTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmailTemplateModel>(
                    "SELECT " + Columns + " FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = @emailTemplateTypeCode AND t.JobTypeCode = @jobTypeCode",
                    new { emailTemplateTypeCode, jobTypeCode }).ToList();
            }
        }

        public EmailTemplateModel GetById(int emailTemplateCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmailTemplateModel, EmailTemplateTypeModel, EmailTemplateModel>("SELECT " + Columns +
                    ", y.IsEditable, y.EmailTemplateTypeCode, y.AppModuleCode, y.RequestTypeCode FROM EmailTemplate t " +
                    "INNER JOIN EmailTemplateType y ON y.EmailTemplateTypeCode = t.EmailTemplateTypeCode WHERE t.EmailTemplateCode = @emailTemplateCode",
                    (t, y) => { t.EmailTemplateType = y; return t; }, new { emailTemplateCode }, splitOn: "IsEditable").FirstOrDefault();
            }
        }

        /// <summary>Code and name (in the repository's language) of every template, for a drop-down list.</summary>
        public List<EmailTemplateModel> GetEmailTemplatesDropDown()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmailTemplateModel>("SELECT EmailTemplateCode, EmailTemplateTypeCode, " +
                    (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS Name FROM EmailTemplate ORDER BY EmailTemplateCode").ToList();
            }
        }

        /// <summary>Adds the template and returns its new code.</summary>
        public int Add(EmailTemplateModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, Arabic_Body, MessageTemplate, SubjectAppendCode, IsDefault, AppModuleCode, RequestTypeCode, JobTypeCode) " +
                    "VALUES (@EmailTemplateTypeCode, @Name, @Arabic_Name, @Subject, @Body, @Arabic_Body, @MessageTemplate, @SubjectAppendCode, @IsDefault, @AppModuleCode, @RequestTypeCode, @JobTypeCode); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(EmailTemplateModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE EmailTemplate SET EmailTemplateTypeCode = @EmailTemplateTypeCode, Name = @Name, Arabic_Name = @Arabic_Name, Subject = @Subject, Body = @Body, " +
                    "Arabic_Body = @Arabic_Body, MessageTemplate = @MessageTemplate, SubjectAppendCode = @SubjectAppendCode, IsDefault = @IsDefault, AppModuleCode = @AppModuleCode, " +
                    "RequestTypeCode = @RequestTypeCode, JobTypeCode = @JobTypeCode WHERE EmailTemplateCode = @EmailTemplateCode", model);
            }
        }

        /// <summary>The templates chosen for the level, of the types of one application module.</summary>
        public List<EmailTemplateLevelModel> GetEmailTemplatesByLevel(byte levelCode, int appModuleCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmailTemplateLevelModel>(
                    "SELECT l.EmailTemplateLevelCode, l.LevelCode, t.EmailTemplateTypeCode, l.EmailTemplateCode FROM EmailTemplateLevel l " +
                    "INNER JOIN EmailTemplate t ON t.EmailTemplateCode = l.EmailTemplateCode INNER JOIN EmailTemplateType y ON y.EmailTemplateTypeCode = t.EmailTemplateTypeCode " +
                    "WHERE l.LevelCode = @levelCode AND y.AppModuleCode = @appModuleCode", new { levelCode, appModuleCode }).ToList();
            }
        }

        /// <summary>Every template chosen for the level.</summary>
        public List<EmailTemplateLevelModel> GetEmailTemplateLevels(byte levelCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmailTemplateLevelModel>(
                    "SELECT l.EmailTemplateLevelCode, l.LevelCode, t.EmailTemplateTypeCode, l.EmailTemplateCode FROM EmailTemplateLevel l " +
                    "INNER JOIN EmailTemplate t ON t.EmailTemplateCode = l.EmailTemplateCode WHERE l.LevelCode = @levelCode", new { levelCode }).ToList();
            }
        }

        /// <summary>
        /// Replaces the templates chosen for the level "LevelCode" with the template codes given under the other
        /// keys (an empty value chooses none), in one transaction.
        /// </summary>
        public void Save(Dictionary<string, string> model)
        {
            byte levelCode = Convert.ToByte(model["LevelCode"]);
            var templateCodes = model.Where(p => p.Key != "LevelCode" && !string.IsNullOrEmpty(p.Value)).Select(p => Convert.ToInt32(p.Value)).ToList();
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM EmailTemplateLevel WHERE LevelCode = @levelCode", new { levelCode }, transaction);
                    connection.Execute("INSERT INTO EmailTemplateLevel (LevelCode, EmailTemplateCode) VALUES (@levelCode, @emailTemplateCode)",
                        templateCodes.Select(emailTemplateCode => new { levelCode, emailTemplateCode }), transaction);
                    transaction.Commit();
                    OperationResult = 1;
                }
            }
        }

        /// <summary>
        /// The template types of an application module (and of one request type when given) that the user holds
        /// the e-mail template privilege for (table SecurityUserEmailTemplateType).
        /// </summary>
        public List<EmailTemplateTypeModel> GetEmailTemplateTypes(int appModuleCode, int securityUserCode, int? requestTypeCode = null)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmailTemplateTypeModel>(
                    "SELECT y.EmailTemplateTypeCode, y.Name, y.Arabic_Name, y.IsEditable, y.AppModuleCode FROM EmailTemplateType y " +
                    "INNER JOIN SecurityUserEmailTemplateType u ON u.EmailTemplateTypeCode = y.EmailTemplateTypeCode AND u.SecurityUserCode = @securityUserCode " +
                    "WHERE y.AppModuleCode = @appModuleCode AND (@requestTypeCode IS NULL OR y.RequestTypeCode = @requestTypeCode) ORDER BY y.EmailTemplateTypeCode",
                    new { appModuleCode, securityUserCode, requestTypeCode }).ToList();
            }
        }

        /// <summary>The template types of an application module.</summary>
        public List<EmailTemplateTypeModel> GetEmailTemplateTypesByModule(byte appModuleCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmailTemplateTypeModel>(
                    "SELECT EmailTemplateTypeCode, Name, Arabic_Name, IsEditable, AppModuleCode FROM EmailTemplateType WHERE AppModuleCode = @appModuleCode ORDER BY EmailTemplateTypeCode",
                    new { appModuleCode = (int)appModuleCode }).ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
