using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Mail;
using BLL.Base;
using BLL.Common;
using Dapper;
using Models.Base;
using Models.Common;
using Models.NotificationService;

namespace BLL.NotificationService
{
    /// <summary>
    /// Pay slip mails (tables NotifPaySlip and NotifPaySlipDetail, one row an employee): each employee with a net salary of the
    /// month (ResultNet) gets the pay slip mail of ~/MyEmployee (template type SendSalaryNotification, 119, its fields those of
    /// SendSalaryNotificationFields) through the branch's pay slip mail server (config parameters PaySlipMail*); a mail group
    /// gets one mail listing the nets of its employees.
    /// </summary>
    public partial class NotifPaySlipRepository
    {
        private const string DetailColumns =
            "e.EmployeeCode, CASE WHEN @language = 1 THEN e.Arabic_Name ELSE e.English_Name END AS EmployeeName, e.SectionCode, " +
            "COALESCE(NULLIF(e.EMail, ''), d.EMail) AS EMail, r.Net, ISNULL(d.IsSent, 0) AS IsSent, d.SentDate, d.Reason, " +
            "ISNULL(d.NotifPaySlipDetailCode, 0) AS NotifPaySlipDetailCode, @code AS NotifPaySlipCode FROM Employee e " +
            "JOIN ResultNet r ON r.EmployeeCode = e.EmployeeCode AND r.PYear = @pYear AND r.Period = @period " +
            "LEFT JOIN NotifPaySlipDetail d ON d.EmployeeCode = e.EmployeeCode AND d.NotifPaySlipCode = @code ";

        public List<NotifPaySlipModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NotifPaySlipModel>(
                    "SELECT p.NotifPaySlipCode, p.PYear, p.Period, p.CalculateNumber, p.CreatedBy, p.CreationDate, p.ModifiedBy, p.ModificationDate, " +
                    "p.SectionCode, p.Status, p.EmployeeType, CASE WHEN @language = 1 THEN c.Arabic_Name ELSE c.Name END AS CreatedByName, " +
                    "CASE WHEN @language = 1 THEN m.Arabic_Name ELSE m.Name END AS ModifiedByName FROM NotifPaySlip p " +
                    "LEFT JOIN SecurityUser c ON c.SecurityUserCode = p.CreatedBy LEFT JOIN SecurityUser m ON m.SecurityUserCode = p.ModifiedBy " +
                    "ORDER BY p.NotifPaySlipCode DESC", new { language = (int)LanguageId }).ToList();
            }
        }

        public NotifPaySlipModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QuerySingle<NotifPaySlipModel>(
                    "SELECT NotifPaySlipCode, PYear, Period, CalculateNumber, CreatedBy, CreationDate, ModifiedBy, ModificationDate, SectionCode, Status, " +
                    "EmployeeType FROM NotifPaySlip WHERE NotifPaySlipCode = @id", new { id });
            }
        }

        public List<NotifPaySlipDetailModel> GetNotifPaySlipDetails(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var list = connection.Query<NotifPaySlipDetailModel>(
                    "SELECT d.NotifPaySlipDetailCode, d.NotifPaySlipCode, d.EmployeeCode, d.EMail, d.Net, d.IsSent, d.SentDate, d.Reason, e.SectionCode, " +
                    "CASE WHEN @language = 1 THEN e.Arabic_Name ELSE e.English_Name END AS EmployeeName FROM NotifPaySlipDetail d " +
                    "JOIN Employee e ON e.EmployeeCode = d.EmployeeCode WHERE d.NotifPaySlipCode = @id ORDER BY d.NotifPaySlipDetailCode",
                    new { id, language = (int)LanguageId }).ToList();
                for (int i = 0; i < list.Count; i++)
                    list[i].AutoSerial = i + 1;
                return list;
            }
        }

        /// <summary>
        /// The employees with a net salary of the month that a sending goes (or went) to: the sections given, or the mail groups
        /// given (each with its group's address), else all active employees of the employee type (0 permanent, 1 casual, 2 all);
        /// only the user's employees; sentStatus 1 = sent only, 2 = not sent only.
        /// </summary>
        public List<NotifPaySlipDetailModel> GetEmployeeNotifPaySlipDetails(List<string> sectionCodes, int? notifPaySlipCode, int pYear,
            int? period, List<int> emailEmployeesGroupIdz, byte? employeeType, List<int> userEmployees, byte? sentStatus)
        {
            string sql = "SELECT " + DetailColumns + "WHERE e.Active = 1 AND e.EmployeeCode IN @userEmployees";
            bool byGroups = emailEmployeesGroupIdz != null && emailEmployeesGroupIdz.Count > 0;
            if (!byGroups && sectionCodes != null && sectionCodes.Count > 0)
                sql += " AND e.SectionCode IN @sectionCodes";
            if (!byGroups && employeeType.HasValue && employeeType != 2)
                sql += " AND e.EmployeeType = @employeeType";
            if (sentStatus == 1)
                sql += " AND d.IsSent = 1";
            else if (sentStatus == 2)
                sql += " AND ISNULL(d.IsSent, 0) = 0";

            using (var connection = new SqlConnection(ConnectionString))
            {
                var parameters = new DynamicParameters(new
                {
                    language = (int)LanguageId,
                    code = notifPaySlipCode.GetValueOrDefault(),
                    pYear,
                    period = period.GetValueOrDefault(),
                    userEmployees,
                    sectionCodes = sectionCodes ?? new List<string>(),
                    employeeType = (int)employeeType.GetValueOrDefault()
                });
                if (!byGroups)
                    return connection.Query<NotifPaySlipDetailModel>(sql, parameters).ToList();

                var result = new List<NotifPaySlipDetailModel>();
                foreach (int groupId in emailEmployeesGroupIdz)
                {
                    string groupMail = connection.Query<string>("SELECT EMail FROM NotifEmployeesGroup WHERE NotifEmployeesGroupId = @groupId",
                        new { groupId }).FirstOrDefault();
                    parameters.Add("groupId", groupId);
                    var rows = connection.Query<NotifPaySlipDetailModel>(sql +
                        " AND e.EmployeeCode IN (SELECT EmployeeCode FROM NotifEmployeesGroupDetails WHERE NotifEmployeesGroupId = @groupId)", parameters).ToList();
                    rows.ForEach(p => p.EMail = groupMail);
                    result.AddRange(rows);
                }
                return result;
            }
        }

        /// <summary>The active employees of a section with a net salary of the sending's month, with what the sending did for each.</summary>
        public List<NotifPaySlipDetailModel> GetEmployeeNotifPaySlip(int notifPaySlipCode, string sectionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var sending = connection.Query("SELECT PYear, Period FROM NotifPaySlip WHERE NotifPaySlipCode = @notifPaySlipCode",
                    new { notifPaySlipCode }).FirstOrDefault();
                short pYear = 0;
                int period = sending == null ? GetMaxClosingMonthByConfig(out pYear) : (int)sending.Period;
                if (sending != null)
                    pYear = (short)sending.PYear;
                return connection.Query<NotifPaySlipDetailModel>(
                    "SELECT " + DetailColumns + "WHERE e.Active = 1 AND e.SectionCode = @sectionCode",
                    new { language = (int)LanguageId, code = notifPaySlipCode, pYear = (int)pYear, period, sectionCode }).ToList();
            }
        }

        /// <summary>Another sending of the same year, month and calculation.</summary>
        public bool CheckPaySlipDuplicate(NotifPaySlipModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM NotifPaySlip WHERE NotifPaySlipCode <> ISNULL(@NotifPaySlipCode, 0) AND PYear = @PYear " +
                    "AND Period = @Period AND CalculateNumber = @CalculateNumber", model) > 0;
            }
        }

        public int Add(NotifPaySlipModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO NotifPaySlip (PYear, Period, CalculateNumber, CreatedBy, CreationDate, SectionCode, Status, EmployeeType) " +
                    "VALUES (@PYear, @Period, @CalculateNumber, @CreatedBy, @CreationDate, @SectionCode, @Status, @EmployeeType); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(NotifPaySlipModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE NotifPaySlip SET ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, SectionCode = @SectionCode, " +
                    "Status = @Status, EmployeeType = @EmployeeType WHERE NotifPaySlipCode = @NotifPaySlipCode", model);
            }
        }

        /// <summary>The months of the mail screens, the last closed payroll month marked.</summary>
        public List<PeriodModel> GetEmailMonthsWithMaxClosing()
        {
            short pYear;
            byte maxClosing = GetMaxClosingMonthByConfig(out pYear);
            using (var connection = new SqlConnection(ConnectionString))
            {
                var list = connection.Query<PeriodModel>(
                    "SELECT CAST(EmailMonthCode AS tinyint) AS Period, CASE WHEN @language = 1 THEN Arabic_Name ELSE Name END AS Name FROM EmailMonths ORDER BY EmailMonthCode",
                    new { language = (int)LanguageId }).ToList();
                list.ForEach(p => p.IsMaxClosing = p.Period == maxClosing);
                return list;
            }
        }

        /// <summary>
        /// Sends the sending's pay slip mails: to the employees of its mail groups (one mail a group), or of its sections, or all
        /// active employees of its type, each with a net salary of the month; the employees chosen on the form only, with Resend
        /// those who have not received it. Each employee gets a detail row with the result.
        /// </summary>
        public void SendPaySlip(NotifPaySlipModel model, CrystalReportThreadModel threadModel)
        {
            CommonFunctions.SetCrystalReportThreadData(threadModel);
            int code = model.NotifPaySlipCode.GetValueOrDefault();
            string sql = "SELECT e.EmployeeCode, e.English_Name AS Name, e.EMail, r.Net FROM Employee e " +
                "JOIN ResultNet r ON r.EmployeeCode = e.EmployeeCode AND r.PYear = @pYear AND r.Period = @period WHERE e.Active = 1" +
                (model.Resend ? " AND e.EmployeeCode NOT IN (SELECT EmployeeCode FROM NotifPaySlipDetail WHERE NotifPaySlipCode = @code AND IsSent = 1)" : "");
            var sectionCodes = string.IsNullOrEmpty(model.SectionCode) ? new List<string>() : model.SectionCode.Split(',').ToList();
            List<int> chosen = (model.LstEmployees ?? new List<NotifPaySlipDetailModel>()).Select(p => p.EmployeeCode).ToList();
            var template = new EmailTemplateRepository(ConnectionString, LanguageId).GetEmailTemplate((int)EmailTemplateCodes.SendSalaryNotification);

            using (var connection = new SqlConnection(ConnectionString))
            {
                var parameters = new { code, pYear = (int)model.PYear, period = (int)model.Period, employeeType = (int)model.EmployeeType, sectionCodes };
                var config = connection.Query("SELECT ConfigKey, ConfigValue FROM ConfigParameter WHERE ConfigKey LIKE 'PaySlipMail%'")
                    .ToDictionary(p => (string)p.ConfigKey, p => (string)p.ConfigValue);
                if (model.GroupCodes != null && model.GroupCodes.Count > 0)
                {
                    foreach (int groupId in model.GroupCodes)
                    {
                        string groupMail = connection.Query<string>("SELECT EMail FROM NotifEmployeesGroup WHERE NotifEmployeesGroupId = @groupId",
                            new { groupId }).FirstOrDefault();
                        var employees = connection.Query<PaySlipEmployee>(sql +
                            " AND e.EmployeeCode IN (SELECT EmployeeCode FROM NotifEmployeesGroupDetails WHERE NotifEmployeesGroupId = @groupId)",
                            new { parameters.code, parameters.pYear, parameters.period, groupId })
                            .Where(p => chosen.Count == 0 || chosen.Contains(p.EmployeeCode)).ToList();
                        if (employees.Count == 0)
                            continue;
                        employees.ForEach(p => SaveDetail(connection, code, p, groupMail));
                        string net = string.Join("<br/>", employees.Select(p => $"{p.EmployeeCode} {p.Name}: {p.Net.ToString(CultureInfo.InvariantCulture)}"));
                        string error;
                        bool sent = SendMail(config, template, groupMail, net, model.Period, out error);
                        employees.ForEach(p => UpdateDetail(connection, code, p.EmployeeCode, sent, error));
                    }
                    return;
                }

                if (model.EmployeeType != 2)
                    sql += " AND e.EmployeeType = @employeeType";
                if (sectionCodes.Count > 0)
                    sql += " AND e.SectionCode IN @sectionCodes";
                var list = connection.Query<PaySlipEmployee>(sql, parameters)
                    .Where(p => model.Resend || chosen.Count == 0 || chosen.Contains(p.EmployeeCode)).ToList();
                foreach (var employee in list)
                {
                    SaveDetail(connection, code, employee, employee.EMail);
                    string error;
                    bool sent = SendMail(config, template, employee.EMail, employee.Net.ToString(CultureInfo.InvariantCulture), model.Period, out error);
                    UpdateDetail(connection, code, employee.EmployeeCode, sent, error);
                }
            }
        }

        private static void SaveDetail(SqlConnection connection, int code, PaySlipEmployee employee, string email)
        {
            connection.Execute(
                "IF EXISTS (SELECT 1 FROM NotifPaySlipDetail WHERE NotifPaySlipCode = @code AND EmployeeCode = @employeeCode) " +
                "UPDATE NotifPaySlipDetail SET EMail = @email, Net = @net, IsSent = 0, SentDate = NULL, Reason = NULL WHERE NotifPaySlipCode = @code AND EmployeeCode = @employeeCode " +
                "ELSE INSERT INTO NotifPaySlipDetail (NotifPaySlipCode, EmployeeCode, EMail, Net, IsSent) VALUES (@code, @employeeCode, @email, @net, 0)",
                new { code, employeeCode = employee.EmployeeCode, email, net = employee.Net });
        }

        private static void UpdateDetail(SqlConnection connection, int code, int employeeCode, bool sent, string reason)
        {
            connection.Execute(
                "UPDATE NotifPaySlipDetail SET IsSent = @sent, SentDate = CASE WHEN @sent = 1 THEN GETDATE() ELSE NULL END, Reason = @reason " +
                "WHERE NotifPaySlipCode = @code AND EmployeeCode = @employeeCode", new { code, employeeCode, sent, reason });
        }

        /// <summary>Mails the pay slip template, its fields filled, through the pay slip mail server; false with the reason when not sent.</summary>
        private static bool SendMail(Dictionary<string, string> config, EmailTemplateModel template, string to, string net, byte period, out string error)
        {
            error = null;
            if (template == null)
            {
                error = "There is no mail template for the pay slip";
                return false;
            }
            if (string.IsNullOrEmpty(to))
            {
                error = "No mail address";
                return false;
            }
            var fields = new SendSalaryNotificationFields
            {
                SalaryNet = net,
                MonthNameArabic = CommonFunctions.GetMonthName(period),
                MonthNameEnglish = CommonFunctions.GetMonthName(period, Languages.English)
            };
            string body = template.Body ?? string.Empty;
            foreach (var property in typeof(SendSalaryNotificationFields).GetProperties())
                body = body.Replace("@Model." + property.Name, Convert.ToString(property.GetValue(fields)));
            string value;
            int port;
            string host = config.TryGetValue("PaySlipMailHost", out value) ? value : null;
            string userName = config.TryGetValue("PaySlipMailUserName", out value) ? value : null;
            string password = config.TryGetValue("PaySlipMailPassword", out value) ? value : null;
            string senderName = config.TryGetValue("PaySlipMailSenderName", out value) ? value : null;
            bool ssl = config.TryGetValue("PaySlipMailIsEnableSSL", out value) && (string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) || value == "1");
            try
            {
                using (var message = new MailMessage())
                using (var client = new SmtpClient(host, config.TryGetValue("PaySlipMailPort", out value) && int.TryParse(value, out port) ? port : 25))
                {
                    message.From = new MailAddress(userName, senderName);
                    message.To.Add(new MailAddress(to));
                    message.Subject = template.Subject;
                    message.Body = body;
                    message.IsBodyHtml = true;
                    client.EnableSsl = ssl;
                    if (!string.IsNullOrEmpty(password))
                        client.Credentials = new NetworkCredential(userName, password);
                    client.Send(message);
                }
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        private class PaySlipEmployee
        {
            public int EmployeeCode { get; set; }
            public string Name { get; set; }
            public string EMail { get; set; }
            public double Net { get; set; }
        }
    }

    /// <summary>The lookups of the pay slip mail screen.</summary>
    public class CommonRepository : BaseRepository
    {
        protected string PayrollConnection { get; }

        public CommonRepository(string connectionString, Languages language, string payrollConnection) : base(connectionString, language)
        {
            PayrollConnection = payrollConnection;
        }

        /// <summary>Every section of the branch.</summary>
        public List<SectionModel> GetSections()
        {
            return new SectionRepository(ConnectionString, LanguageId).GetSections((int?)null);
        }

        /// <summary>The sent-status filter of the employees' list: 1 sent, 2 not sent (EmployeeEmailPaySlip_Read's sentStatus).</summary>
        public List<LookupModel> GetEmployeeSentStatus()
        {
            bool arabic = LanguageId == Languages.Arabic;
            return new List<LookupModel>
            {
                new LookupModel { LookupCode = 1, LookupName = arabic ? "تم الإرسال" : "Sent" },
                new LookupModel { LookupCode = 2, LookupName = arabic ? "لم يتم الإرسال" : "Not sent" }
            };
        }
    }
}
