using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using BLL.Base;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Dapper;
using Models.Base;
using Models.NotificationService;

namespace BLL.NotificationService
{
    /// <summary>
    /// Vacation due mails (tables NotifVactionDue and NotifVactionDueDetail, one row an employee, with Dapper): each employee gets
    /// the vacation due report (690.rpt over the payroll database's VacationDue and its lookups) as a PDF, with the mail of the
    /// notification kind EmailVactionDue (27); a mail group gets one mail with the reports of all its employees. Employees are
    /// read from Employee; EmployeesFlags.HeHasNoRightToReceiveVacationsBalancesReport keeps an employee out.
    /// </summary>
    public class NotifVactionDueRepository : NotifPaySlipRepository
    {
        private const int EmailVactionDueTemplateType = 27;
        private const string EmployeesWithRight =
            "EmployeeCode IN (SELECT EmployeeCode FROM EmployeesFlags WHERE HeHasNoRightToReceiveVacationsBalancesReport = 0)";

        public NotifVactionDueRepository(string connectionString, Languages language, string payrollConnection, string reportPath, string imagePath)
            : base(connectionString, language, payrollConnection, reportPath, imagePath)
        {
        }

        public List<NotifVactionDueModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NotifVactionDueModel>(
                    "SELECT v.NotifVactionDueCode, v.PYear, v.Period, v.ConPeriod, v.CreatedBy, v.CreationDate, v.ModifiedBy, v.ModificationDate, " +
                    "v.SectionCode, v.Status, v.EmployeeType, CASE WHEN @language = 1 THEN c.Arabic_Name ELSE c.Name END AS CreatedByName, " +
                    "CASE WHEN @language = 1 THEN m.Arabic_Name ELSE m.Name END AS ModifiedByName FROM NotifVactionDue v " +
                    "LEFT JOIN SecurityUser c ON c.SecurityUserCode = v.CreatedBy LEFT JOIN SecurityUser m ON m.SecurityUserCode = v.ModifiedBy " +
                    "ORDER BY v.NotifVactionDueCode DESC", new { language = (int)LanguageId }).ToList();
            }
        }

        public NotifVactionDueModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QuerySingle<NotifVactionDueModel>(
                    "SELECT NotifVactionDueCode, PYear, Period, ConPeriod, CreatedBy, CreationDate, ModifiedBy, ModificationDate, SectionCode, Status, " +
                    "EmployeeType FROM NotifVactionDue WHERE NotifVactionDueCode = @id", new { id });
            }
        }

        public List<NotifVactionDueDetailModel> GetNotifVactionDueDetails(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var list = connection.Query<NotifVactionDueDetailModel>(
                    "SELECT d.NotifVactionDueDetailCode, d.NotifVactionDueCode, d.EmployeeCode, d.EMail, d.IsSent, d.SentDate, d.Reason, e.SectionCode, " +
                    "CASE WHEN @language = 1 THEN e.Arabic_Name ELSE e.English_Name END AS EmployeeName FROM NotifVactionDueDetail d " +
                    "JOIN Employee e ON e.EmployeeCode = d.EmployeeCode WHERE d.NotifVactionDueCode = @id ORDER BY d.NotifVactionDueDetailCode",
                    new { id, language = (int)LanguageId }).ToList();
                for (int i = 0; i < list.Count; i++)
                    list[i].AutoSerial = i + 1;
                return list;
            }
        }

        /// <summary>
        /// The employees a sending goes (or went) to: getByStatus 2 = the sections, 3 = the mail groups (each with its group's
        /// address), else all active employees of the employee type (0 permanent, 1 casual, 2 all); only employees of the user
        /// (userEmployees); sentStatus 1 = sent only, 2 = not sent only.
        /// </summary>
        public List<NotifVactionDueDetailModel> GetEmployeeNotifVactionDueDetails(List<string> sectionCodes, int? notifVactionDueCode,
            List<int> emailEmployeesGroupIdz, byte employeeType, byte getByStatus, List<int> userEmployees, byte? sentStatus)
        {
            string sql =
                "SELECT e.EmployeeCode, CASE WHEN @language = 1 THEN e.Arabic_Name ELSE e.English_Name END AS EmployeeName, e.SectionCode, " +
                "COALESCE(NULLIF(e.EMail, ''), d.EMail) AS EMail, ISNULL(d.IsSent, 0) AS IsSent, d.SentDate, d.Reason FROM Employee e " +
                "LEFT JOIN NotifVactionDueDetail d ON d.EmployeeCode = e.EmployeeCode AND d.NotifVactionDueCode = @code " +
                "WHERE e.Active IN (1, 3) AND e." + EmployeesWithRight + " AND e.EmployeeCode IN @userEmployees";
            if (getByStatus == 2)
                sql += " AND e.SectionCode IN @sectionCodes";
            if (getByStatus != 3 && employeeType != 2)
                sql += " AND e.EmployeeType = @employeeType";
            if (sentStatus == 1)
                sql += " AND d.IsSent = 1";
            else if (sentStatus == 2)
                sql += " AND ISNULL(d.IsSent, 0) = 0";

            using (var connection = new SqlConnection(ConnectionString))
            {
                var parameters = new
                {
                    language = (int)LanguageId,
                    code = notifVactionDueCode.GetValueOrDefault(),
                    userEmployees,
                    sectionCodes = sectionCodes ?? new List<string>(),
                    employeeType
                };
                if (getByStatus != 3)
                    return connection.Query<NotifVactionDueDetailModel>(sql, parameters).ToList();

                var result = new List<NotifVactionDueDetailModel>();
                foreach (int groupId in emailEmployeesGroupIdz)
                {
                    string groupMail = connection.Query<string>("SELECT EMail FROM NotifEmployeesGroup WHERE NotifEmployeesGroupId = @groupId",
                        new { groupId }).FirstOrDefault();
                    var rows = connection.Query<NotifVactionDueDetailModel>(sql +
                        " AND e.EmployeeCode IN (SELECT EmployeeCode FROM NotifEmployeesGroupDetails WHERE NotifEmployeesGroupId = @groupId)",
                        new { parameters.language, parameters.code, userEmployees, parameters.sectionCodes, employeeType, groupId }).ToList();
                    rows.ForEach(p => p.EMail = groupMail);
                    result.AddRange(rows);
                }
                return result;
            }
        }

        /// <summary>The active employees of a section with what a sending did for each.</summary>
        public List<NotifVactionDueDetailModel> GetEmployeeNotifPaySlip(int notifVactionDueCode, string sectionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NotifVactionDueDetailModel>(
                    "SELECT e.EmployeeCode, CASE WHEN @language = 1 THEN e.Arabic_Name ELSE e.English_Name END AS EmployeeName, e.SectionCode, " +
                    "COALESCE(NULLIF(e.EMail, ''), d.EMail) AS EMail, ISNULL(d.IsSent, 0) AS IsSent, d.SentDate, d.Reason, " +
                    "ISNULL(d.NotifVactionDueDetailCode, 0) AS NotifVactionDueDetailCode, @code AS NotifVactionDueCode FROM Employee e " +
                    "LEFT JOIN NotifVactionDueDetail d ON d.EmployeeCode = e.EmployeeCode AND d.NotifVactionDueCode = @code " +
                    "WHERE e.Active IN (1, 3) AND e.SectionCode = @sectionCode AND e." + EmployeesWithRight,
                    new { language = (int)LanguageId, code = notifVactionDueCode, sectionCode }).ToList();
            }
        }

        /// <summary>Another sending of the same year and months.</summary>
        public bool CheckVactionDueDuplicate(NotifVactionDueModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM NotifVactionDue WHERE NotifVactionDueCode <> ISNULL(@NotifVactionDueCode, 0) AND PYear = @PYear " +
                    "AND Period = @Period AND ConPeriod = @ConPeriod", model) > 0;
            }
        }

        public int Add(NotifVactionDueModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO NotifVactionDue (PYear, Period, ConPeriod, CreatedBy, CreationDate, SectionCode, Status, EmployeeType) " +
                    "VALUES (@PYear, @Period, @ConPeriod, @CreatedBy, @CreationDate, @SectionCode, @Status, @EmployeeType); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(NotifVactionDueModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE NotifVactionDue SET ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, SectionCode = @SectionCode, " +
                    "Status = @Status, EmployeeType = @EmployeeType WHERE NotifVactionDueCode = @NotifVactionDueCode", model);
            }
        }

        /// <summary>
        /// Sends the sending's mails: the employees of its sections, or of its mail groups (one mail a group), or all active
        /// employees with a mail address; with Resend only those who have not received it. Each employee gets a detail row.
        /// </summary>
        public void SendVactionDue(NotifVactionDueModel model, CrystalReportThreadModel threadModel)
        {
            CommonFunctions.SetCrystalReportThreadData(threadModel);
            int code = model.NotifVactionDueCode.GetValueOrDefault();
            string sql = "SELECT EmployeeCode, English_Name AS Name, Arabic_Name, EMail, BirthDate, LocationCode FROM Employee WHERE Active = 1 AND " + EmployeesWithRight +
                (model.Resend ? " AND EmployeeCode NOT IN (SELECT EmployeeCode FROM NotifVactionDueDetail WHERE NotifVactionDueCode = @code AND IsSent = 1)" : "");
            var sectionCodes = string.IsNullOrEmpty(model.SectionCode) ? new List<string>() : model.SectionCode.Split(',').ToList();
            List<int> chosen = model.LstEmployees.Select(p => p.EmployeeCode).ToList();

            using (var connection = new SqlConnection(ConnectionString))
            {
                if (model.GroupCodes.Count > 0)
                {
                    foreach (int groupId in model.GroupCodes)
                    {
                        var group = connection.Query("SELECT EMail, GroupName, GroupArabic_Name FROM NotifEmployeesGroup WHERE NotifEmployeesGroupId = @groupId",
                            new { groupId }).FirstOrDefault();
                        if (group == null)
                            continue;
                        var employees = connection.Query<VacationDueEmployee>(sql +
                            " AND EmployeeCode IN (SELECT EmployeeCode FROM NotifEmployeesGroupDetails WHERE NotifEmployeesGroupId = @groupId)",
                            new { code, employeeType = model.EmployeeType, groupId }).Where(p => chosen.Count == 0 || chosen.Contains(p.EmployeeCode)).ToList();
                        if (employees.Count == 0)
                            continue;
                        employees.ForEach(p => p.EMail = (string)group.EMail);
                        employees.ForEach(p => SaveDetail(connection, code, p.EmployeeCode, p.EMail));
                        var fields = new VactionDueFields { VactionDueMonth = $"{model.PYear} - {model.Period}", EmployeeCode = string.Empty };
                        SetEmployeeName(fields, (string)group.GroupName, (string)group.GroupArabic_Name);
                        var attachments = new List<Attachment>();
                        var reportErrors = new Dictionary<int, string>();
                        foreach (var employee in employees)
                        {
                            try
                            {
                                var attachment = GetVacationDueAttachment(employee, model);
                                if (attachment != null)
                                    attachments.Add(attachment);
                            }
                            catch (Exception ex)
                            {
                                reportErrors[employee.EmployeeCode] = ex.Message;
                            }
                        }
                        string error;
                        bool sent = SendMail((string)group.EMail, (string)group.GroupArabic_Name, fields, attachments, out error);
                        employees.ForEach(p => UpdateDetail(connection, code, p.EmployeeCode, sent && !reportErrors.ContainsKey(p.EmployeeCode),
                            reportErrors.ContainsKey(p.EmployeeCode) ? reportErrors[p.EmployeeCode] : error));
                    }
                    return;
                }

                if (model.EmployeeType != 2)
                    sql += " AND EmployeeType = @employeeType";
                if (sectionCodes.Count > 0)
                    sql += " AND SectionCode IN @sectionCodes";
                var list = connection.Query<VacationDueEmployee>(sql, new { code, employeeType = model.EmployeeType, sectionCodes })
                    .Where(p => sectionCodes.Count == 0 || model.Resend || chosen.Count == 0 || chosen.Contains(p.EmployeeCode)).ToList();
                foreach (var employee in list)
                {
                    SaveDetail(connection, code, employee.EmployeeCode, employee.EMail);
                    if (string.IsNullOrEmpty(employee.EMail))
                    {
                        UpdateDetail(connection, code, employee.EmployeeCode, false, "No mail address");
                        continue;
                    }
                    string error = null;
                    bool sent = false;
                    try
                    {
                        var fields = new VactionDueFields { VactionDueMonth = $"{model.PYear} - {model.Period}", EmployeeCode = employee.EmployeeCode.ToString() };
                        SetEmployeeName(fields, employee.Name, employee.Arabic_Name);
                        var attachment = GetVacationDueAttachment(employee, model);
                        sent = SendMail(employee.EMail, employee.Name, fields,
                            attachment == null ? new List<Attachment>() : new List<Attachment> { attachment }, out error);
                    }
                    catch (Exception ex)
                    {
                        error = ex.Message;
                    }
                    UpdateDetail(connection, code, employee.EmployeeCode, sent, error);
                }
            }
        }

        private static void SetEmployeeName(VactionDueFields fields, string name, string arabicName)
        {
            fields.EmployeeName = name;
            fields.EmployeeArabicName = arabicName;
        }

        private static void SaveDetail(SqlConnection connection, int code, int employeeCode, string email)
        {
            connection.Execute(
                "IF EXISTS (SELECT 1 FROM NotifVactionDueDetail WHERE NotifVactionDueCode = @code AND EmployeeCode = @employeeCode) " +
                "UPDATE NotifVactionDueDetail SET EMail = @email, IsSent = 0, SentDate = NULL, Reason = NULL WHERE NotifVactionDueCode = @code AND EmployeeCode = @employeeCode " +
                "ELSE INSERT INTO NotifVactionDueDetail (NotifVactionDueCode, EmployeeCode, EMail, IsSent) VALUES (@code, @employeeCode, @email, 0)",
                new { code, employeeCode, email });
        }

        private static void UpdateDetail(SqlConnection connection, int code, int employeeCode, bool sent, string reason)
        {
            connection.Execute(
                "UPDATE NotifVactionDueDetail SET IsSent = @sent, SentDate = CASE WHEN @sent = 1 THEN GETDATE() ELSE NULL END, Reason = @reason " +
                "WHERE NotifVactionDueCode = @code AND EmployeeCode = @employeeCode", new { code, employeeCode, sent, reason });
        }

        /// <summary>The employee's vacation due report of the year as a PDF; null when the year has no vacation due row.</summary>
        private Attachment GetVacationDueAttachment(VacationDueEmployee employee, NotifVactionDueModel model)
        {
            using (var ds = new DataSet())
            {
                string[] tables = { "VacationDue", "Location", "EmployeesAndExtend", "Employees", "Positions", "Religion", "Divisions", "Departments",
                    "Sections", "GeneralTypes", "Levels", "CostCenter", "VacationCalculationWays", "LeaveTransaction", "VacationType", "EmployeeEducationData" };
                string sql = "select * from dbo.VacationDue where EmployeeCode = @employeeCode and PYear = @pYear; select * from dbo.Location; " +
                    "select * from dbo.EmployeesAndExtend where EmployeeCode = @employeeCode; select * from dbo.Employees where EmployeeCode = @employeeCode; " +
                    "select * from dbo.Positions; select * from dbo.Religion; select * from dbo.Divisions; select * from dbo.Departments; select * from dbo.Sections; " +
                    "select * from dbo.GeneralTypes; select * from dbo.Levels; select * from dbo.CostCenter; select * from dbo.VacationCalculationWays; " +
                    "select * from dbo.LeaveTransaction where EmployeeCode = @employeeCode and Year(FromDate) = @pYear; select * from dbo.VacationType; " +
                    "select * from dbo.EmployeeEducationData where EmployeeCode = @employeeCode;";
                using (var adapter = new SqlDataAdapter(sql, PayrollConnection))
                {
                    adapter.SelectCommand.Parameters.AddWithValue("@employeeCode", employee.EmployeeCode);
                    adapter.SelectCommand.Parameters.AddWithValue("@pYear", model.PYear);
                    adapter.Fill(ds);
                }
                if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                    return null;
                for (int i = 0; i < tables.Length && i < ds.Tables.Count; i++)
                    ds.Tables[i].TableName = tables[i];
                ds.Tables.Add(GetLogo(employee.LocationCode));

                string companyName;
                using (var connection = new SqlConnection(PayrollConnection))
                {
                    companyName = connection.Query<string>("SELECT CompanyName FROM dbo.Company").FirstOrDefault();
                }
                using (var report = new ReportDocument())
                {
                    report.Load(Path.Combine(ReportPath, "690.rpt"));
                    report.SetDataSource(ds);
                    report.DataDefinition.FormulaFields["Company"].Text = "'" + companyName + "'";
                    report.DataDefinition.FormulaFields["MyMonth"].Text = model.Period.ToString();
                    report.DataDefinition.FormulaFields["ConMonth"].Text = model.ConPeriod.ToString();
                    var stream = new MemoryStream();
                    using (Stream pdf = report.ExportToStream(ExportFormatType.PortableDocFormat))
                    {
                        pdf.CopyTo(stream);
                    }
                    stream.Seek(0, SeekOrigin.Begin);
                    return new Attachment(stream, $"VactionDue{employee.Name}-{employee.EmployeeCode}-{model.Period:00}{model.PYear}.pdf", "application/pdf");
                }
            }
        }

        /// <summary>The branch logo (ImagePath/{payroll database}_{location}.png) as the report's Logo table; without the file the table has no picture.</summary>
        private DataTable GetLogo(int locationCode)
        {
            var table = new DataTable("Logo");
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Logo", typeof(byte[])).AllowDBNull = true;
            string file = Path.Combine(ImagePath ?? string.Empty, new SqlConnectionStringBuilder(PayrollConnection).InitialCatalog + "_" + locationCode + ".png");
            table.Rows.Add(1, File.Exists(file) ? File.ReadAllBytes(file) : null);
            return table;
        }

        /// <summary>Mails the template of EmailVactionDue (its fields filled) from the kind's sender account.</summary>
        private bool SendMail(string to, string toName, VactionDueFields fields, List<Attachment> attachments, out string error)
        {
            error = null;
            NotificationTemplateTypeModel type;
            NotificationTemplateModel template;
            using (var connection = new SqlConnection(ConnectionString))
            {
                type = connection.Query<NotificationTemplateTypeModel>(
                    "SELECT SenderHostName, SenderPort, SenderName, SenderFrom, SenderUserName, SenderPassword, HaveUserAccount, EnableSsl " +
                    "FROM NotificationTemplateType WHERE NotificationTemplateTypeCode = @type", new { type = EmailVactionDueTemplateType }).FirstOrDefault();
                template = connection.Query<NotificationTemplateModel>(
                    "SELECT TOP 1 Subject, Body FROM NotificationTemplate WHERE NotificationTemplateTypeCode = @type ORDER BY IsDefault DESC, NotificationTemplateCode",
                    new { type = EmailVactionDueTemplateType }).FirstOrDefault();
            }
            if (type == null || template == null || string.IsNullOrEmpty(to))
            {
                error = "There is no mail template for vacation due";
                return false;
            }
            string body = template.Body ?? string.Empty;
            foreach (var property in typeof(VactionDueFields).GetProperties())
                body = body.Replace("@Model." + property.Name, Convert.ToString(property.GetValue(fields)));
            try
            {
                using (var message = new MailMessage())
                using (var client = new SmtpClient(type.SenderHostName, type.SenderPort))
                {
                    message.From = new MailAddress(type.SenderFrom, type.SenderName);
                    message.To.Add(new MailAddress(to, toName ?? to));
                    message.Subject = template.Subject;
                    message.Body = body;
                    message.IsBodyHtml = true;
                    attachments.ForEach(message.Attachments.Add);
                    client.EnableSsl = type.EnableSsl;
                    if (type.HaveUserAccount)
                        client.Credentials = new NetworkCredential(type.SenderUserName, EncryptionManager.Decrypt(type.SenderPassword));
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

        private class VacationDueEmployee
        {
            public int EmployeeCode { get; set; }
            public string Name { get; set; }
            public string Arabic_Name { get; set; }
            public string EMail { get; set; }
            public DateTime? BirthDate { get; set; }
            public int LocationCode { get; set; }
        }
    }
}
