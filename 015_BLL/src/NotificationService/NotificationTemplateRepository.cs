using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.NotificationService;

namespace BLL.NotificationService
{
    /// <summary>The notification mail templates (table NotificationTemplate; a level's template in NotificationTemplateLevel), with Dapper.</summary>
    public class NotificationTemplateRepository : BaseRepository
    {
        public NotificationTemplateRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select =>
            "SELECT t.NotificationTemplateCode, t.Name, t.Arabic_Name, t.NotificationTemplateTypeCode, y." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
            " AS NotificationTemplateTypeName, t.Subject, t.Body, t.IsDefault FROM NotificationTemplate t " +
            "LEFT JOIN NotificationTemplateType y ON y.NotificationTemplateTypeCode = t.NotificationTemplateTypeCode ";

        public List<NotificationTemplateModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NotificationTemplateModel>(Select + "ORDER BY t.NotificationTemplateCode").ToList();
            }
        }

        public NotificationTemplateModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QuerySingle<NotificationTemplateModel>(Select + "WHERE t.NotificationTemplateCode = @id", new { id });
            }
        }

        public int Add(NotificationTemplateModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                model.NotificationTemplateCode = connection.ExecuteScalar<int?>(
                    "INSERT INTO NotificationTemplate (Name, Arabic_Name, NotificationTemplateTypeCode, Subject, Body, IsDefault) " +
                    "VALUES (@Name, @Arabic_Name, @NotificationTemplateTypeCode, @Subject, @Body, @IsDefault); SELECT CAST(SCOPE_IDENTITY() AS int)", model);
                OperationResult = model.NotificationTemplateCode.HasValue ? 1 : 0;
                return model.NotificationTemplateCode ?? 0;
            }
        }

        /// <summary>Writes the template; OperationResult is 1 when it exists (also when nothing changed).</summary>
        public void Edit(NotificationTemplateModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE NotificationTemplate SET Name = @Name, Arabic_Name = @Arabic_Name, NotificationTemplateTypeCode = @NotificationTemplateTypeCode, " +
                    "Subject = @Subject, Body = @Body, IsDefault = @IsDefault WHERE NotificationTemplateCode = @NotificationTemplateCode", model) > 0 ? 1 : 0;
            }
        }

        /// <summary>Deletes the template; a template a level uses is kept and OperationResult is -1.</summary>
        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM NotificationTemplateLevel WHERE NotificationTemplateCode = @id", new { id }) > 0)
                {
                    OperationResult = -1;
                    return;
                }
                OperationResult = connection.Execute("DELETE FROM NotificationTemplate WHERE NotificationTemplateCode = @id", new { id });
            }
        }

        /// <summary>The notification kinds, named in the repository's language.</summary>
        public List<NotificationTemplateTypeModel> GetNotificationTemplateTypes()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NotificationTemplateTypeModel>(
                    "SELECT NotificationTemplateTypeCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS Name FROM NotificationTemplateType " +
                    "ORDER BY NotificationTemplateTypeCode").ToList();
            }
        }
    }
}
