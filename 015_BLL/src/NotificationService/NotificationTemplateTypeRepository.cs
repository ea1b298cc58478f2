using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.NotificationService;

namespace BLL.NotificationService
{
    /// <summary>
    /// The notification kinds' settings (table NotificationTemplateType, receivers in NotificationRecieverDetail) and the
    /// lookups of the settings screen (EmailLookup, EmailUserType), with Dapper. Sender passwords are kept encrypted.
    /// </summary>
    public class NotificationTemplateTypeRepository : BaseRepository, IDisposable
    {
        private const string Columns = "NotificationTemplateTypeCode, Name, Arabic_Name, SenderHostName, SenderPort, SenderName, SenderFrom, SenderUserName, " +
            "SenderPassword, HaveUserAccount, EnableSsl, Duration, NotificationTiming, EnableAttachment, IsSendToOldManager, IsSendViaSMS";

        public NotificationTemplateTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public void Dispose()
        {
        }

        /// <summary>Every kind (code and names); IsApply starts false for the apply-setting list.</summary>
        public List<NotificationTemplateTypeModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NotificationTemplateTypeModel>(
                    "SELECT NotificationTemplateTypeCode, Name, Arabic_Name FROM NotificationTemplateType ORDER BY NotificationTemplateTypeCode").ToList();
            }
        }

        /// <summary>The kind with its receivers; the sender password comes back decrypted.</summary>
        public NotificationTemplateTypeModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var model = connection.QuerySingle<NotificationTemplateTypeModel>(
                    "SELECT " + Columns + " FROM NotificationTemplateType WHERE NotificationTemplateTypeCode = @id", new { id });
                model.NotificationRecieverDetails = connection.Query<NotificationRecieverDetailModel>(
                    "SELECT NotificationRecieverDetailCode, NotificationTemplateTypeCode, UserTypeCode, RecieverType, SpecifiedEmails " +
                    "FROM NotificationRecieverDetail WHERE NotificationTemplateTypeCode = @id", new { id }).ToList();
                model.SenderPassword = string.IsNullOrEmpty(model.SenderPassword) ? model.SenderPassword : EncryptionManager.Decrypt(model.SenderPassword);
                return model;
            }
        }

        /// <summary>
        /// Writes the kind's settings and replaces its receivers with the model's. Without a user account the sender's user name
        /// and password are blanked. OperationResult is 1 when the kind was written.
        /// </summary>
        public void Edit(NotificationTemplateTypeModel model)
        {
            if (model.HaveUserAccount)
                model.SenderPassword = EncryptionManager.Encrypt(model.SenderPassword ?? string.Empty);
            else
            {
                model.SenderUserName = string.Empty;
                model.SenderPassword = string.Empty;
            }
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    var rows = connection.Execute(
                        "UPDATE NotificationTemplateType SET Name = @Name, Arabic_Name = @Arabic_Name, SenderHostName = @SenderHostName, SenderPort = @SenderPort, " +
                        "SenderName = @SenderName, SenderFrom = @SenderFrom, SenderUserName = @SenderUserName, SenderPassword = @SenderPassword, " +
                        "HaveUserAccount = @HaveUserAccount, EnableSsl = @EnableSsl, Duration = @Duration, NotificationTiming = @NotificationTiming, " +
                        "EnableAttachment = @EnableAttachment, IsSendToOldManager = @IsSendToOldManager, IsSendViaSMS = @IsSendViaSMS " +
                        "WHERE NotificationTemplateTypeCode = @NotificationTemplateTypeCode", model, transaction);
                    connection.Execute("DELETE FROM NotificationRecieverDetail WHERE NotificationTemplateTypeCode = @NotificationTemplateTypeCode", model, transaction);
                    foreach (var detail in model.NotificationRecieverDetails ?? new List<NotificationRecieverDetailModel>())
                    {
                        connection.Execute(
                            "INSERT INTO NotificationRecieverDetail (NotificationTemplateTypeCode, UserTypeCode, RecieverType, SpecifiedEmails) " +
                            "VALUES (@code, @UserTypeCode, @RecieverType, @SpecifiedEmails)",
                            new { code = model.NotificationTemplateTypeCode, detail.UserTypeCode, detail.RecieverType, detail.SpecifiedEmails }, transaction);
                    }
                    transaction.Commit();
                    OperationResult = rows > 0 ? 1 : 0;
                }
            }
        }

        /// <summary>Copies the sender account (host, port, names, password) of the model onto the kind of its code.</summary>
        public void ApplySetting(NotificationTemplateTypeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE NotificationTemplateType SET SenderPort = @SenderPort, SenderHostName = @SenderHostName, SenderName = @SenderName, " +
                    "SenderUserName = @SenderUserName, SenderFrom = @SenderFrom, SenderPassword = @password WHERE NotificationTemplateTypeCode = @NotificationTemplateTypeCode",
                    new
                    {
                        model.SenderPort, model.SenderHostName, model.SenderName, model.SenderUserName, model.SenderFrom, model.NotificationTemplateTypeCode,
                        password = EncryptionManager.Encrypt(model.SenderPassword ?? string.Empty)
                    });
            }
        }

        /// <summary>The values of one lookup (1 duration types, 2 timing types) in the repository's language.</summary>
        public List<NotificationLookupModel> GetEmailLookups(int lookupType)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NotificationLookupModel>(
                    "SELECT LookupDetailCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS Name FROM EmailLookup WHERE LookupCode = @lookupType",
                    new { lookupType }).ToList();
            }
        }

        /// <summary>The receiver user types but 6 (which no notification kind takes).</summary>
        public List<NotificationUserTypeModel> GetEmailUserTypes()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NotificationUserTypeModel>(
                    "SELECT UserTypeCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS Name FROM EmailUserType WHERE UserTypeCode <> 6").ToList();
            }
        }
    }
}
