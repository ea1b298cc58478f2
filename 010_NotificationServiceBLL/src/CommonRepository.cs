using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using AutoMapper;
using Dapper;
using NotificationServiceDAL;
using NotificationServiceModels;

namespace NotificationServiceBLL
{
    /// <summary>
    /// What the notification jobs share: the payroll period's start day, a template type with its
    /// receivers and texts, the receivers' addresses, and sending a mail that is flagged once sent.
    /// </summary>
    public class CommonRepository : BaseRepository
    {
        public CommonRepository(string connectionString, Languages languageId) : base(connectionString, languageId)
        {
        }

        /// <summary>The day of the month a payroll period starts on (setting WFStartPeriodTransaction); 1 when unset.</summary>
        public int GetStratDay()
        {
            using (IDbConnection connection = new SqlConnection(ConnectionString))
            {
                var value = connection.Query<string>("SELECT ConfigValue FROM ConfigParameter WHERE ConfigKey = @key",
                    new { key = "WFStartPeriodTransaction" }).FirstOrDefault();
                int day;
                return int.TryParse(value, out day) && day > 0 ? day : 1;
            }
        }

        /// <summary>
        /// The template type with its receivers and templates; the sender password comes back
        /// decrypted. Throws when the type does not exist.
        /// </summary>
        public EmailTemplateTypeModel GeTemplateType(int emailTemplateTypeCode)
        {
            using (var dbContext = new NotificationEntities(ConnectionString))
            {
                var entity = dbContext.EmailTemplateTypes
                    .Include(p => p.EmailRecieverDetails)
                    .Include(p => p.EmailTemplates)
                    .Single(p => p.EmailTemplateTypeCode == emailTemplateTypeCode);

                var model = Mapper.Map<EmailTemplateType, EmailTemplateTypeModel>(entity);
                model.EmailTemplate = entity.EmailTemplates.Select(p => new EmailTemplateModel
                {
                    EmailTemplateCode = p.EmailTemplateCode,
                    Name = p.Name,
                    Arabic_Name = p.Arabic_Name,
                    EmailTemplateTypeCode = p.EmailTemplateTypeCode,
                    Subject = p.Subject,
                    Body = p.Body,
                    IsDefault = p.IsDefault
                }).ToList();
                if (model.HaveUserAccount)
                {
                    model.SenderPassword = EncryptAndDecrypt.Decrypt(model.SenderPassword);
                }
                return model;
            }
        }

        /// <summary>
        /// The employee who receives a mail about employee empCode: the employee (user type 1) or
        /// the direct manager (user type 2). Null for other user types or when there is no address.
        /// </summary>
        public EmployeeModel GeEmployeeReciever(int userTypeCode, int empCode)
        {
            string sql;
            switch (userTypeCode)
            {
                case (int)UserTypes.Employee:
                    sql = "SELECT EmployeeCode, Name, Arabic_Name, EMail, Mobile FROM Employees WHERE EmployeeCode = @code";
                    break;
                case (int)UserTypes.DirectManager:
                    sql = "SELECT m.EmployeeCode, m.Name, m.Arabic_Name, m.EMail, m.Mobile FROM EmployeesExtend e INNER JOIN Employees m ON m.EmployeeCode = e.ManagerCode WHERE e.EmployeeExtendCode = @code";
                    break;
                default:
                    return null;
            }
            using (IDbConnection connection = new SqlConnection(ConnectionString))
            {
                var employee = connection.Query<EmployeeModel>(sql, new { code = empCode }).FirstOrDefault();
                return employee == null || string.IsNullOrEmpty(employee.EMail) ? null : employee;
            }
        }

        /// <summary>
        /// For a departmental change: the direct manager the employee had before the latest
        /// promotion (user type 2 only), or null.
        /// </summary>
        public EmployeeModel GetOldEmployeeReciever(int userTypeCode, int empCode)
        {
            if (userTypeCode != (int)UserTypes.DirectManager)
            {
                return null;
            }
            using (IDbConnection connection = new SqlConnection(ConnectionString))
            {
                var employee = connection.Query<EmployeeModel>("SELECT TOP 1 m.EmployeeCode, m.Name, m.Arabic_Name, m.EMail, m.Mobile FROM Promotions p INNER JOIN Employees m ON m.EmployeeCode = p.OldManagerCode WHERE p.EmployeeCode = @code ORDER BY p.PromotionDate DESC",
                    new { code = empCode }).FirstOrDefault();
                return employee == null || string.IsNullOrEmpty(employee.EMail) ? null : employee;
            }
        }

        /// <summary>
        /// Sends a notification mail and, once sent, records it in EmailNotificationFlag (employee,
        /// template type, date and kind) so that the selection queries skip the employee next time.
        /// A birthday mail with attachments on embeds the card that was rendered under
        /// reportBirthdatePath. retries is the number of further attempts after a failed send; the
        /// jobs pass no replyTo address (the mail carries the sender's).
        /// </summary>
        public bool SendMailWithEmbeddedImagesAsync(string replyTo, List<MailAddress> to, List<MailAddress> bcc, List<MailAddress> cc,
            List<Attachment> attachments, string subject, string mailBody, string imagePath, string userName, string from,
            string password, string displyName, string portNo, string serverName, int empCode, int emailTemplateTypeCode,
            DateTime notificationDate, byte notificationKind, bool enableAttachment, string reportBirthdatePath, int retries, bool enableSsl)
        {
            var imagesPath = enableAttachment && emailTemplateTypeCode == (int)EmailTemplateTypes.BirthDay ? reportBirthdatePath + @"\" : imagePath;
            string errorMessage = string.Empty;
            bool isSent = false;
            for (int attempt = 0; attempt <= retries && !isSent; attempt++)
            {
                isSent = to.SendMailWithEmbeddedImages(bcc, cc, attachments, subject, mailBody, imagesPath, userName, from, password, displyName, portNo, serverName, ref errorMessage, enableSsl);
            }
            if (isSent)
            {
                using (IDbConnection connection = new SqlConnection(ConnectionString))
                {
                    connection.Execute("INSERT INTO EmailNotificationFlag (EmployeeCode, NotificationTypeCode, NotificationDate, NotificationKind) VALUES (@code, @type, @date, @kind)",
                        new { code = empCode, type = emailTemplateTypeCode, date = notificationDate, kind = notificationKind });
                }
            }
            return isSent;
        }
    }
}
