/*
 * Finds employees who are due an attendance, permission, vacation, probation, contract, expiry,
 * anniversary or other event email on a given check date, and sends each one a templated message.
 * Each public method loads a template type through CommonRepository and works out a target date,
 * either by shifting it by the template's Duration and NotificationTiming or by rolling the
 * attendance month forward. It then queries matching employee codes, leaving out those already
 * recorded in EmailNotificationFlag for that type and date, and passes the list to
 * SendNotification or SendManagerNotification. Those helpers render the body with Razor through
 * BodyBuilder and collect To, Cc and Bcc addresses from the template's receiver details. They can
 * also attach Crystal Reports PDFs or write a birthday image before handing everything, with the
 * flag date, to CommonRepository's mail call.
 */
using Dapper;
using NotificationServiceModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Configuration;
using System.Text;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System.Drawing;
using System.Drawing.Imaging;
using RazorEngine;
using RazorEngine.Templating;
using Spire.Pdf;

namespace NotificationServiceBLL
{
    /// <summary>
    /// Each public method takes a check date and runs on its own, with no state carried between
    /// calls. All of them share the connection string and the commonRepository instance captured in
    /// the constructor, and most of them end in SendNotification, which does the per-employee
    /// rendering, addressing and sending.
    /// </summary>
    public class NotificationRepository : BaseRepository
    {
        /// <summary>
        /// Connection string used by nearly every query and report fill in this class; the
        /// constructor hands the same value to the base repository and to commonRepository.
        /// </summary>
        private string _connectionString;
        /// <summary>
        /// Provides the salary start day, template types with their receiver details, receiver
        /// lookups and the mail sender; it is created once in the constructor and reused by every
        /// method.
        /// </summary>
        private CommonRepository commonRepository;
        /// <summary>
        /// Used only by GetLogo, where it prefixes the per-location logo file name.
        /// </summary>
        private string _dataBaseName;

        /// <summary>
        /// Folder prefix for the logo images read by GetLogo, also passed to the mail call. GetLogo
        /// joins it to the file name by plain concatenation, so it must end with a path separator
        /// and must be set before anything is sent.
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// Folder holding the Crystal report files for the probation and contract attachments, read
        /// from appSettings on every access. If the key is missing the value is null and
        /// Path.Combine in the report builders throws ArgumentNullException.
        /// </summary>
        private string ReportPath
        {
            get
            {
                return ConfigurationManager.AppSettings["reportBirthdatePath"];
            }
        }
        /// <summary>
        /// Folder used by SaveBirthDateFile for the birthday report and the images it writes; the
        /// same value is also handed to the mail call for every message.
        /// </summary>
        private string ReportBirthdatePath
        {
            get
            {
                return ConfigurationManager.AppSettings["reportBirthdatePath"];
            }
        }


        /// <summary>
        /// Renders a Razor template string against a model object and returns the produced text;
        /// BodyBuilder calls it once per message with the template body and a fields object filled
        /// from the database.
        /// </summary>
        public string RazorParse(string body, object model)
        {
            // Prepending an @model directive with the model's full type name lets the template
            // bind strongly to the model. For a BirthDayFields model the template begins with
            // "@model" followed by that type's namespace-qualified name and a newline, so
            // expressions such as @Model.EmployeeName compile against that type.
            string newBody = "@model " + model.GetType().FullName + Environment.NewLine + body;
            return RazorEngine.Razor.Parse(newBody, model);
        }

        /// <summary>
        /// Stores the connection string and database name and builds the shared CommonRepository.
        /// languageId goes only to the base class.
        /// </summary>
        public NotificationRepository(string databaseName, string connectionString, Languages languageId) : base(connectionString, languageId)
        {
            _connectionString = connectionString;
            _dataBaseName = databaseName;
            // The helper repository is created with Languages.Arabic; it serves template lookups,
            // receiver lookups and mail sending for every method here.
            commonRepository = new CommonRepository(_connectionString, Languages.Arabic);
        }

        /// <summary>
        /// Notifies employees with late-arrival minutes recorded on the check date. It picks the
        /// monthly attendance table, selects qualifying employees not yet flagged and sends the
        /// late-arrival template with that table name so the body can read the minutes.
        /// </summary>
        public void ComeLate(DateTime checkDate)
        {
            // The start day is the day of the month on which the attendance period begins; it
            // decides which monthly table holds the check date.
            int startDay = commonRepository.GetStratDay();

            var date = checkDate;
            // From the start day onward a date belongs to the next month's table. With start day
            // 21, a check on day 25 of month 03 moves to month 04. A start day of 1 means periods
            // follow calendar months, so no shift happens then. AddMonths also carries month 12
            // into January of the next year.
            if (date.Day >= startDay && startDay != 1)
            {
                date = date.AddMonths(1);
            }
            // Builds the table name from the year and a zero-padded month, e.g. year Y and month 4
            // give "TimeAttend" + Y + "04". The name is concatenated into the SQL, so such a table
            // must exist for the shifted month or the query fails.
            string attendTable = "TimeAttend" + date.Year + date.Month.ToString("00");
            // The time part is dropped so the value compares equal to the Date column and to
            // NotificationDate in the flag table.
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                // Selects employees with ComeLateMinutes above zero on that day whose
                // EmployeesExtend row has OutOfTimePenaltiesActions 0. With the left join, an
                // employee without an extend row gets NULL there and is filtered out. The NOT IN
                // subquery skips anyone already flagged for the ComeLate type on the same date, so
                // a rerun on the same day sends nothing twice.
                lstEmployee = connection.Query<int>("SELECT EmployeeCode  from " + attendTable + " left join  EmployeesExtend on EmployeesExtend.EmployeeExtendCode=" + attendTable + ".EmployeeCode where OutOfTimePenaltiesActions=0 and  ComeLateMinutes>0 and Date=@date and EmployeeCode not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                        new { type = EmailTemplateTypes.ComeLate, date = currentDate }).ToList();
            }
            // Template type 3 is loaded here; BodyBuilder later picks its branch by comparing the
            // returned EmailTemplateTypeCode with EmailTemplateTypes.ComeLate.
            var emailTemplateType = commonRepository.GeTemplateType(3);
            // Passing the attendance table lets BodyBuilder read ComeLateMinutes for the same
            // employee and date from the same monthly table.
            SendNotification(lstEmployee, currentDate, emailTemplateType, attendTable, 0);
        }
        /// <summary>
        /// Works like ComeLate but selects employees with ShortMinutes above zero, uses the
        /// LeaveEarly flag type and loads template type 4; BodyBuilder then reads ShortMinutes from
        /// the same table.
        /// </summary>
        public void LeaveEarly(DateTime checkDate)
        {
            // Same start-day rule as ComeLate: on or after the start day (when it is not 1) the
            // next month's attendance table is used.
            int startDay = commonRepository.GetStratDay();

            var date = checkDate;
            if (date.Day >= startDay && startDay != 1)
            {
                date = date.AddMonths(1);
            }
            string attendTable = "TimeAttend" + date.Year + date.Month.ToString("00");
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                // Employees who left before their scheduled time (ShortMinutes > 0) on the check
                // date, excluding those with penalty actions enabled or already flagged for
                // LeaveEarly on this date.
                lstEmployee = connection.Query<int>("SELECT EmployeeCode  from " + attendTable + " left join  EmployeesExtend on EmployeesExtend.EmployeeExtendCode=" + attendTable + ".EmployeeCode where OutOfTimePenaltiesActions=0 and ShortMinutes>0 and Date=@date and EmployeeCode not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                        new { type = EmailTemplateTypes.LeaveEarly, date = currentDate }).ToList();
            }
            var emailTemplateType = commonRepository.GeTemplateType(4);
            SendNotification(lstEmployee, currentDate, emailTemplateType, attendTable, 0);
        }
        /// <summary>
        /// Notifies employees with no sign-in time recorded on the check date who are not on
        /// vacation. Before each mail, SendNotification also asks IsSendMailForMissingSighnIn
        /// whether the shift's grace period still allows sending.
        /// </summary>
        public void MissingSignIn(DateTime checkDate)
        {
            int startDay = commonRepository.GetStratDay();

            var date = checkDate;
            // Same start-day month rollover as ComeLate, applied to the check date itself.
            if (date.Day >= startDay && startDay != 1)
            {
                date = date.AddMonths(1);
            }
            string attendTable = "TimeAttend" + date.Year + date.Month.ToString("00");
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                // AcTimeIn counts as missing when it is NULL or has a length of zero or less;
                // VacationCode 0 or NULL means no vacation, so employees on leave are not
                // reported.
                lstEmployee = connection.Query<int>("SELECT EmployeeCode  from " + attendTable + " left join  EmployeesExtend on EmployeesExtend.EmployeeExtendCode=" + attendTable + ".EmployeeCode where OutOfTimePenaltiesActions=0 and   (Len(AcTimeIn) <=0 or AcTimeIn is null) and  (VacationCode=0 or VacationCode is null) and Date=@date  and EmployeeCode not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                        new { type = EmailTemplateTypes.MissingSighnIn, date = currentDate }).ToList();
            }
            var emailTemplateType = commonRepository.GeTemplateType(1);
            // The table name is needed twice downstream: by IsSendMailForMissingSighnIn to read
            // the employee's ShiftCode, and it is carried into BodyBuilder.
            SendNotification(lstEmployee, currentDate, emailTemplateType, attendTable, 0);
        }

        /// <summary>
        /// Notifies employees who have no sign-out on the day before the check date and are not on
        /// vacation; the whole run works on that previous day.
        /// </summary>
        public void MissingSignOut(DateTime checkDate)
        {

            int startDay = commonRepository.GetStratDay();

            // The month rollover is applied to the previous day, so the table is the one holding
            // that day. With start day 21 and a check on day 21, the previous day is 20, which
            // stays in the current month's table, whereas ComeLate on day 21 moves to the next
            // month.
            var date = checkDate.AddDays(-1);
            if (date.Day >= startDay && startDay != 1)
            {
                date = date.AddMonths(1);
            }
            string attendTable = "TimeAttend" + date.Year + date.Month.ToString("00");
            // The same previous day, without its time part, is used for the Date match, the flag
            // check and the date shown in the message.
            var currentDate = checkDate.AddDays(-1).Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                // AcTimeOut counts as missing when NULL or of length zero or less; vacation days
                // and employees with penalty actions enabled are excluded, as are those already
                // flagged for MissingSighnOut on that previous day.
                lstEmployee = connection.Query<int>("SELECT EmployeeCode  from " + attendTable + " left join  EmployeesExtend on EmployeesExtend.EmployeeExtendCode=" + attendTable + ".EmployeeCode where OutOfTimePenaltiesActions=0 and  (Len(AcTimeOut) <=0 or AcTimeOut is null) and (VacationCode=0 or VacationCode is null) and Date=@date  and EmployeeCode not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date )",
                        new { type = EmailTemplateTypes.MissingSighnOut, date = currentDate }).ToList();
            }
            var emailTemplateType = commonRepository.GeTemplateType(2);
            SendNotification(lstEmployee, currentDate, emailTemplateType, attendTable, 0);
        }

        /// <summary>
        /// Reports employees whose number of time permissions of one type has reached that type's
        /// daily or monthly maximum. Daily limits are checked against the check date, monthly
        /// limits against the period year and month, and every permission type gets its own
        /// SendNotification call with notification kind 1 (day) or 2 (month).
        /// </summary>
        public void PermmissionExceed(DateTime checkDate)
        {
            int startDay = commonRepository.GetStratDay();

            // The rollover gives the period year and month used by the monthly check, following
            // the same start-day rule as the attendance methods.
            var date = checkDate;
            if (date.Day >= startDay && startDay != 1)
            {
                date = date.AddMonths(1);
            }
            var year = date.Year;
            var month = date.Month;

            // The daily pass uses the plain check date; only the monthly pass uses the shifted
            // period.
            var currentDate = checkDate.Date;
            var emailTemplateType = commonRepository.GeTemplateType(5);
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                //Exceeds the allotted number of allowed permissions per day
                var permTyps = connection.Query<int>("SELECT TimePermissionCode  from TimePermissionsTypes where MaximumCountPerDay is not null").ToList();


                // One pass per permission type that has a daily maximum; the type code is carried
                // into the message so BodyBuilder can print the type name.
                foreach (var permTyp in permTyps)
                {
                    var lstEmployee = new List<int>();
                    // Candidates are distinct employees who took this permission type on the check
                    // date, have penalty actions disabled and are not yet flagged for this type,
                    // date and the DayAllownceExceeds kind. Including the kind in the flag check
                    // keeps daily and monthly notices from blocking each other.
                    var lstEmpPermissionCountPerDay = connection.Query<int>("SELECT DISTINCT EmployeeCode  from TimePermissions left join EmployeesExtend on TimePermissions.EmployeeCode=EmployeesExtend.EmployeeExtendCode    where  OutOfTimePenaltiesActions=0 and  TimePermissionCode=@permCode  and PermissionsDate=@date  and EmployeeCode not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date and NotificationKind=@notificationKind)", new { permCode = permTyp, type = EmailTemplateTypes.PermmissionExceed, date = currentDate, notificationKind = EmailTemplateKind.DayAllownceExceeds }).ToList();
                    foreach (var empCode in lstEmpPermissionCountPerDay)
                    {
                        // The query returns the type code only when MaximumCountPerDay is at most
                        // the employee's count for that day. With a maximum of 2 and three
                        // permissions, 2 <= 3 holds and the code is returned; with one permission
                        // no row comes back and FirstOrDefault yields 0.
                        var permTypResult = connection.Query<int>("SELECT TimePermissionCode  from TimePermissionsTypes where MaximumCountPerDay<= (select count(EmployeeCode)  from TimePermissions where TimePermissions.TimePermissionCode=@permCode  and PermissionsDate=@date and EmployeeCode=@code) And TimePermissionCode=@permCode", new { permCode = permTyp, date = currentDate, code = empCode }).FirstOrDefault();
                        // A match with the current type code means the limit has been reached or
                        // passed; a result of 0 (no row) does not match and the employee is
                        // skipped.
                        if (permTypResult == permTyp)
                        {
                            lstEmployee.Add(empCode);
                        }
                    }
                    // Kind 1 is passed so the flag recorded for this mail can be told apart from
                    // the monthly kind; an empty list produces no mail.
                    SendNotification(lstEmployee, currentDate, emailTemplateType, "", 1, permTyp);
                }

                //Exceeds the allotted number of allowed permissions per Month
                var permTypsPerMonth = connection.Query<int>("SELECT TimePermissionCode  from TimePermissionsTypes where MaximumCountPerMonth is not null").ToList();
                // One pass per permission type that has a monthly maximum, counted over PYear and
                // Period rather than a single date.
                foreach (var permTyp in permTypsPerMonth)
                {
                    var lstEmployee = new List<int>();
                    // Candidates took this permission type in the period and have not been flagged
                    // in the same calendar year and month of NotificationDate with the
                    // MonthAllownceExceeds kind, so each employee gets at most one monthly notice
                    // per type while that flag exists.
                    var lstPermissionCountPerMonth = connection.Query<int>("SELECT DISTINCT EmployeeCode  from TimePermissions left join EmployeesExtend on TimePermissions.EmployeeCode=EmployeesExtend.EmployeeExtendCode    where  OutOfTimePenaltiesActions=0 and  TimePermissionCode=@permCode  and PYear=@year and Period=@month and EmployeeCode not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and Year([NotificationDate])=@year and MONTH([NotificationDate])=@month and NotificationKind=@notificationKind)", new { permCode = permTyp, type = EmailTemplateTypes.PermmissionExceed, year = year, month = month, notificationKind = EmailTemplateKind.MonthAllownceExceeds }).ToList();

                    foreach (var empCode in lstPermissionCountPerMonth)
                    {
                        // Same threshold test as the daily pass, but the count covers the whole
                        // period; a maximum of 5 with 5 permissions already qualifies, because the
                        // comparison is <=.
                        var permTyCode = connection.Query<int>("SELECT TimePermissionCode  from TimePermissionsTypes where MaximumCountPerMonth<= (select count(EmployeeCode)  from TimePermissions where TimePermissions.TimePermissionCode=@permCode  and PYear=@year and Period=@month and EmployeeCode=@code) And TimePermissionCode=@permCode", new { permCode = permTyp, year = year, month = month, code = empCode }).FirstOrDefault();
                        if (permTyCode == permTyp)
                        {
                            lstEmployee.Add(empCode);
                        }
                    }
                    // The monthly pass passes the shifted date, so the flag date handed to the
                    // mail call falls in the same year and month that the monthly flag check
                    // reads.
                    SendNotification(lstEmployee, date, emailTemplateType, "", 2, permTyp);
                }

            }
        }

        /// <summary>
        /// Notifies employees whose annual vacation balance for the check date's year has dropped
        /// to the template's Duration or below, using template type 11.
        /// </summary>
        public void VacationBalance(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(11);
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                // Duration serves as the balance threshold here, not a day offset. With Duration
                // 5, an AnnualBalance12 of 3 or 5 qualifies and 6 does not. The flag check is per
                // date, so the same employee can be selected again on a later day.
                lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[VacationDue] where PYear = @year and  AnnualBalance12<=@duration  and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                         new { type = EmailTemplateTypes.VacationBalance, year = currentDate.Year, duration = emailTemplateType.Duration, date = currentDate }).ToList();

            }
            SendNotification(lstEmployee, currentDate, emailTemplateType);
        }

        /// <summary>
        /// Notifies about employees whose probation date falls on one of three target days derived
        /// from the check date, with template type 7; SendNotification can attach a probation
        /// report to these mails.
        /// </summary>
        public void ExpiredProbation(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(7);
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                // NotificationTiming 4 moves the target forward by Duration days, 5 moves it back
                // by Duration days, and any other value leaves it on the check date. With Duration
                // 7, timing 4 gives +7 and timing 5 gives -7.
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                // Three consecutive target days are processed, each with its own query and its own
                // SendNotification call.
                for (int i = 0; i < 3; i++)
                {
                    // The offsets run duration, duration-1 and duration-2; with duration 7 the
                    // targets are check date +7, +6 and +5 days, and with duration -7 they are -7,
                    // -8 and -9.
                    var date = duration - i;
                    var currentDate = checkDate.Date;
                    currentDate = currentDate.AddDays(date);
                    // Only active employees whose ProbationDate equals the target day and who are
                    // not yet flagged for that exact day are selected, so a day covered by an
                    // earlier run is not mailed again.
                    lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[Employees] where Active=1 and ProbationDate = @date and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                        new { type = EmailTemplateTypes.ExpiredProbation, date = currentDate }).ToList();
                    // The target day, not the check date, is passed on, so it becomes both the
                    // date shown in the body and the flag date.
                    SendNotification(lstEmployee, currentDate, emailTemplateType);
                }
            }
        }

        /// <summary>
        /// Builds the probation report PDF for one employee as a mail attachment, or returns null
        /// when the report file is absent so that the caller sends the mail without it.
        /// </summary>
        private Attachment GetExpiredProbationReport(int employeeCode, DataTable logo, string companyName)
        {
            string reportName = "383.rpt";
            string myReportPath = Path.Combine(ReportPath, reportName);
            // A missing report file is not an error: SendNotification adds an attachment only when
            // this method returns one.
            if (!File.Exists(myReportPath))
            {
                return null;
            }

            // A single batch of SELECT statements fills the DataSet in one round trip; the order
            // of statements must match the table renames below, because the adapter names the
            // results by position.
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("select * from Employees where EmployeeCode = {0};", employeeCode));
            sb.Append("select * from Positions;");
            sb.Append("select * from Divisions;");
            sb.Append("select * from Location;");
            sb.Append("select * from Departments;");
            sb.Append("select * from Sections;");
            sb.Append("select * from MaritalStatus;");
            sb.Append("select * from InsuranceTypes;");
            sb.Append("select * from Levels;");
            sb.Append("select * from EmployeeEducationData;");
            // The adapter opens and closes its own connection for Fill, so no explicit connection
            // is needed here.
            SqlDataAdapter da = new SqlDataAdapter(sb.ToString(), _connectionString);
            DataSet ds = new DataSet();
            da.Fill(ds);
            // The report binds to tables by name, so each positional result table is renamed to
            // the name the report expects; adding or reordering a statement requires the same
            // change here.
            ds.Tables[0].TableName = "Employees";
            ds.Tables[1].TableName = "Positions";
            ds.Tables[2].TableName = "Divisions";
            ds.Tables[3].TableName = "Location";
            ds.Tables[4].TableName = "Departments";
            ds.Tables[5].TableName = "Sections";
            ds.Tables[6].TableName = "MaritalStatus";
            ds.Tables[7].TableName = "InsuranceTypes";
            ds.Tables[8].TableName = "Levels";
            ds.Tables[9].TableName = "EmployeeEducationData";

            // A DataTable can belong to only one DataSet, and the same logo table is reused for
            // every employee of a run, so a copy is added instead of the original.
            DataTable logoTable = logo.Copy();
            ds.Tables.Add(logoTable);

            using (ReportDocument rd = new ReportDocument())
            {
                rd.Load(myReportPath);
                rd.SetDataSource(ds);
                // The Company formula receives a quoted string literal; a company name containing
                // a single quote would break the formula text.
                rd.DataDefinition.FormulaFields["Company"].Text = "'" + companyName + "'";
                // The export returns a stream positioned at its end, so it is rewound before it is
                // wrapped; the stream is left open because the Attachment reads it when the mail
                // is sent.
                Stream strm = rd.ExportToStream(ExportFormatType.PortableDocFormat);
                strm.Seek(0, System.IO.SeekOrigin.Begin);
                rd.Close();
                rd.Dispose();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return new Attachment(strm, "ProbationEnd.pdf", "application/pdf");
            }
        }
        /// <summary>
        /// Notifies about active employees whose contract expires on one of three target days
        /// derived from the check date, using template type 12; SendNotification can attach a
        /// contract report to these mails.
        /// </summary>
        public void ContractRenewal(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(12);
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                // Same timing rule as ExpiredProbation: timing 4 adds Duration days, timing 5
                // subtracts them, and anything else uses the check date.
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                for (int i = 0; i < 3; i++)
                {
                    var date = duration - i;
                    var currentDate = checkDate.Date;
                    currentDate = currentDate.AddDays(date);
                    // Only active employees whose ResignationDate equals the fixed literal and
                    // whose ContractExpireDate equals the target day are selected, minus those
                    // already flagged for that day.
                    lstEmployee = connection.Query<int>(@"SELECT EmployeeCode from [dbo].[Employees] where Active=1 and ResignationDate='2112-12-12 00:00:00.000' and  ContractExpireDate = @date  and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where  NotificationTypeCode=@type and NotificationDate=@date)",
                        new { type = EmailTemplateTypes.ContractRenewal, date = currentDate }).ToList();
                    // Each of the three target days is sent separately, so the flag date and the
                    // expiry date in the body are that target day.
                    SendNotification(lstEmployee, currentDate, emailTemplateType);
                }
            }
        }

        /// <summary>
        /// Builds the contract report PDF for one employee in the same way as the probation report,
        /// but without setting a company formula; it returns null when the report file is absent.
        /// </summary>
        private Attachment GetContractRenewalReport(int employeeCode, DataTable logo)
        {
            string reportName = "027.rpt";
            string myReportPath = Path.Combine(ReportPath, reportName);
            if (!File.Exists(myReportPath))
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            // The Active = 1 filter means an inactive employee yields an empty Employees table,
            // while the lookup tables are still loaded in full.
            sb.Append(String.Format("select * from Employees where Active =1 and EmployeeCode = {0};", employeeCode));
            sb.Append("select * from Positions;");
            sb.Append("select * from Divisions;");
            sb.Append("select * from Location;");
            sb.Append("select * from Departments;");
            sb.Append("select * from Sections;");
            sb.Append("select * from EmployeeEducationData;");
            sb.Append("select * from Contract;");
            sb.Append("select * from Nationality;");
            SqlDataAdapter da = new SqlDataAdapter(sb.ToString(), _connectionString);
            DataSet ds = new DataSet();
            da.Fill(ds);
            // Positional renames must line up with the nine SELECT statements above; the logo copy
            // added afterwards keeps the name "Logo" given by GetLogo.
            ds.Tables[0].TableName = "Employees";
            ds.Tables[1].TableName = "Positions";
            ds.Tables[2].TableName = "Divisions";
            ds.Tables[3].TableName = "Location";
            ds.Tables[4].TableName = "Departments";
            ds.Tables[5].TableName = "Sections";
            ds.Tables[6].TableName = "EmployeeEducationData";
            ds.Tables[7].TableName = "Contract";
            ds.Tables[8].TableName = "Nationality";

            DataTable logoTable = logo.Copy();
            ds.Tables.Add(logoTable);

            using (ReportDocument rd = new ReportDocument())
            {
                rd.Load(myReportPath);
                rd.SetDataSource(ds);
                // The stream is rewound and handed to the Attachment unclosed, as in
                // GetExpiredProbationReport.
                Stream strm = rd.ExportToStream(ExportFormatType.PortableDocFormat);
                strm.Seek(0, System.IO.SeekOrigin.Begin);
                rd.Close();
                rd.Dispose();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return new Attachment(strm, "ContractRenewal.pdf", "application/pdf");
            }
        }

        /// <summary>
        /// Notifies about promotions or transfers dated on the single target day obtained by
        /// shifting the check date with the template's timing and Duration, using template type 9.
        /// </summary>
        public void DepartmentalChange(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(9);
            var currentDate = checkDate.Date;

            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                // Unlike the date-window methods, only one target day is checked here, shifted
                // forward for timing 4, backward for timing 5 or left as is.
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);
                // No Active filter is applied: any Promotions row on that day qualifies unless the
                // employee is already flagged for it.
                lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[Promotions] where PromotionDate = @date   and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.DepartmentalChange, date = currentDate }).ToList();
            }
            // For this type, FillAddressesList can also add the employee's previous receivers when
            // the template's IsSendToOldManager is set.
            SendNotification(lstEmployee, currentDate, emailTemplateType);
        }

        /// <summary>
        /// Sends work-anniversary notices for active employees whose hiring month and day match one
        /// of three target days, using template type 26.
        /// </summary>
        public void AnniversaryEmployeeJoinFacility(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(26);
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                // Same timing rule as ExpiredProbation, producing the first of three target days.
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                for (int i = 0; i < 3; i++)
                {
                    var date = duration - i;
                    var currentDate = checkDate.Date;
                    currentDate = currentDate.AddDays(date);
                    // Only month and day are compared, so any past hiring year matches; a hire on
                    // day 29 of month 2 is matched only in years that contain that day.
                    lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[Employees] where Active =1 and Month([HiringDate]) = @month and Day([HiringDate]) = @day and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                        new { type = EmailTemplateTypes.AnniversaryEmployeeJoinFacility, date = currentDate, month = currentDate.Month, day = currentDate.Day }).ToList();
                    // The body for this type is filled by a single aliased query in BodyBuilder,
                    // which also fetches the direct manager's names.
                    SendNotification(lstEmployee, currentDate, emailTemplateType);
                }
            }
        }

        /// <summary>
        /// Sends birthday notices for active employees whose birth month and day match one of three
        /// target days, using template type 10; when attachments are enabled, SendNotification also
        /// renders the birthday image first.
        /// </summary>
        public void BirthDay(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(10);
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                for (int i = 0; i < 3; i++)
                {
                    var date = duration - i;
                    var currentDate = checkDate.Date;
                    currentDate = currentDate.AddDays(date);
                    // Year is ignored as in the anniversary query, and the flag check is by full
                    // target date, so each employee is reached once per year for the same day.
                    lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[Employees] where Active=1 and Month([BirthDate]) = @month and Day([BirthDate]) = @day and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                        new { type = EmailTemplateTypes.BirthDay, date = currentDate, month = currentDate.Month, day = currentDate.Day }).ToList();
                    // The target day becomes the BirthDate text in the body, not the employee's
                    // actual birth date.
                    SendNotification(lstEmployee, currentDate, emailTemplateType);
                }
            }
        }

        /// <summary>
        /// Notifies about employees whose ResignationDate equals the single shifted target day,
        /// using template type 8.
        /// </summary>
        public void Resignations(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(8);
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);
                // No Active filter is applied, so employees already marked inactive are still
                // included when their resignation date matches.
                lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[Employees] where [ResignationDate] = @date and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.Resignations, date = currentDate }).ToList();
            }
            SendNotification(lstEmployee, currentDate, emailTemplateType);
        }
        /// <summary>
        /// Notifies direct managers about newly hired employees whose HiringDate equals the shifted
        /// target day; one mail goes to each distinct manager and lists all of that manager's new
        /// hires.
        /// </summary>
        public void NewHire(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(6);
            var currentDate = checkDate.Date;
            List<EmployeeModel> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);
                // The inner join drops employees without an EmployeesExtend row, and ManagerCode
                // is aliased to DirectManger to fill EmployeeModel. The flag exclusion tests the
                // manager's code, not the employee's, because the manager is the one mailed.
                lstEmployee = connection.Query<EmployeeModel>("SELECT EmployeeCode,ManagerCode as DirectManger from [dbo].[Employees] inner join EmployeesExtend on EmployeesExtend.EmployeeExtendCode=Employees.EmployeeCode where HiringDate = @date and New=1 and EmployeesExtend.[ManagerCode] is not null and  EmployeesExtend.[ManagerCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.NewHire, date = currentDate }).ToList();
            }
            // The manager path builds its own address lists instead of using FillAddressesList,
            // and BodyBuilder is later called with the manager code.
            SendManagerNotification(lstEmployee, currentDate, emailTemplateType);
        }
        /// <summary>
        /// Notifies about active employees whose ID expires on the shifted target day (template
        /// type 14); the body uses the shared expiry-date fields.
        /// </summary>
        public void IdPersonal(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(14);
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);
                // Exact equality on IdExpireDate means only that single day matches; a run that
                // skips a day does not pick it up later, because this method looks at one day
                // only.
                lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[Employees] where Active=1 and IdExpireDate = @date  and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.IdPersonal, date = currentDate }).ToList();
            }
            SendNotification(lstEmployee, currentDate, emailTemplateType);
        }

        /// <summary>
        /// Same pattern for MilitaryData expiry dates (template type 15); no Active filter is
        /// applied.
        /// </summary>
        public void Military(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(15);
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);
                lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[MilitaryData] where  MilitaryExpireDate = @date  and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.Military, date = currentDate }).ToList();
            }
            SendNotification(lstEmployee, currentDate, emailTemplateType);
        }


        /// <summary>
        /// Same pattern for HealthCard expiry dates (template type 16); every matching card row
        /// contributes its EmployeeCode.
        /// </summary>
        public void HealthCard(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(16);
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);
                lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[HealthCard] where ExpireDate = @date   and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.HealthCard, date = currentDate }).ToList();
            }
            SendNotification(lstEmployee, currentDate, emailTemplateType);
        }
        /// <summary>
        /// Same pattern for EmployeeDrivingLicence expiry dates (template type 17).
        /// </summary>
        public void DrivingLicense(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(17);
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);

                lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[EmployeeDrivingLicence] where DrivingLicenceExpireDate = @date  and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.DrivingLicense, date = currentDate }).ToList();
            }
            SendNotification(lstEmployee, currentDate, emailTemplateType);
        }

        /// <summary>
        /// Same pattern for the ExpireDate column of EmployeesExtend (template type 18);
        /// EmployeeExtendCode serves as the employee code and is compared with EmployeeCode in the
        /// flag table.
        /// </summary>
        public void MedicalInsurance(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(18);
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);
                // The NOT IN test compares EmployeeExtendCode with EmployeeCode, which relies on
                // the two codes being the same value for one employee.
                lstEmployee = connection.Query<int>("SELECT EmployeeExtendCode from [dbo].[EmployeesExtend] where ExpireDate = @date  and [EmployeeExtendCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.MedicalInsurance, date = currentDate }).ToList();
            }
            SendNotification(lstEmployee, currentDate, emailTemplateType);
        }

        /// <summary>
        /// Same pattern for RescueCertificate expiry dates (template type 19).
        /// </summary>
        public void RescueCertificate(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(19);
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);
                lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[RescueCertificate] where ExpireDate = @date  and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.RescueCertificate, date = currentDate }).ToList();
            }
            SendNotification(lstEmployee, currentDate, emailTemplateType);
        }

        /// <summary>
        /// Same pattern for SkillTestCertificate expiry dates (template type 20).
        /// </summary>
        public void SkillTestCertificate(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(20);
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);
                lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[SkillTestCertificate] where ExpireDate = @date   and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.SkillTestCertificate, date = currentDate }).ToList();
            }
            SendNotification(lstEmployee, currentDate, emailTemplateType);
        }

        /// <summary>
        /// Same pattern for MarineCertificate expiry dates (template type 21).
        /// </summary>
        public void MarineCertificate(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(21);
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);
                lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[MarineCertificate] where ExpireDate = @date and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.MarineCertificate, date = currentDate }).ToList();
            }
            SendNotification(lstEmployee, currentDate, emailTemplateType);
        }

        /// <summary>
        /// Same pattern for EmployeeCriminalInvestigation expiry dates (template type 22).
        /// </summary>
        public void EmployeeCriminalInvestigation(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(22);
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);
                lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[EmployeeCriminalInvestigation] where ExpireDate = @date  and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.EmployeeCriminalInvestigation, date = currentDate }).ToList();
            }
            SendNotification(lstEmployee, currentDate, emailTemplateType);
        }



        /// <summary>
        /// Same pattern for WorkPermissions expiry dates (template type 23).
        /// </summary>
        public void WorkPermission(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(23);
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);
                lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[WorkPermissions] where ExpireDate = @date  and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.WorkPermission, date = currentDate }).ToList();
            }
            SendNotification(lstEmployee, currentDate, emailTemplateType);
        }

        /// <summary>
        /// Same pattern for ResidenceExpireDate in EmployeesExtend (template type 24), again using
        /// EmployeeExtendCode as the employee code.
        /// </summary>
        public void Residence(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(24);
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);
                lstEmployee = connection.Query<int>("SELECT EmployeeExtendCode from [dbo].[EmployeesExtend] where ResidenceExpireDate = @date   and [EmployeeExtendCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.Residence, date = currentDate }).ToList();
            }
            SendNotification(lstEmployee, currentDate, emailTemplateType);
        }

        /// <summary>
        /// Notifies about employees who turn 60 on the shifted target day, using template type 25;
        /// the flag date is the birth date searched for, while the body shows the target day.
        /// </summary>
        public void Retirement(DateTime checkDate)
        {
            var emailTemplateType = commonRepository.GeTemplateType(25);
            var currentDate = checkDate.Date;
            List<int> lstEmployee;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                var duration = emailTemplateType.NotificationTiming == 4 ? emailTemplateType.Duration : emailTemplateType.NotificationTiming == 5 ? emailTemplateType.Duration * -1 : 0;
                currentDate = currentDate.AddDays(duration);
                // Subtracting 60 years gives the birth date that matches. With a target day in
                // year Y, the employees born on the same month and day in year Y-60 are found.
                var realCurrentDate = currentDate.AddYears(-60);
                // The NOT IN test uses the birth date (realCurrentDate) as NotificationDate, so
                // the flag date given to the mail call has to be that same value for the exclusion
                // to work on a rerun.
                lstEmployee = connection.Query<int>("SELECT EmployeeCode from [dbo].[Employees] where BirthDate = @date  and [EmployeeCode] not in (select EmployeeCode from EmailNotificationFlag where NotificationTypeCode=@type and NotificationDate=@date)",
                    new { type = EmailTemplateTypes.Retirement, date = realCurrentDate }).ToList();
            }
            // flagDate carries the birth date into the mail call so it matches the flag check
            // above, while currentDate (the target day) is still used by BodyBuilder as
            // RetirementDate.
            SendNotification(lstEmployee, currentDate, emailTemplateType, flagDate: currentDate.AddYears(-60));
        }

        /// <summary>
        /// Sends one mail per employee code using the template's first body and subject. For each
        /// employee it loads the location logo when a report may be attached, applies the
        /// missing-sign-in gate, renders the body, collects addresses and sends only when at least
        /// one To address was found. timeAttendTable, notificationKind and permTypeCode flow
        /// through to the body builder and the mail call; flagDate, when given, replaces
        /// currentDate as the flag date.
        /// </summary>
        private void SendNotification(List<int> lstEmployeeCode, DateTime currentDate, EmailTemplateTypeModel emailTemplateType, string timeAttendTable = "", byte notificationKind = 0, int? permTypeCode = null, DateTime? flagDate = null)
        {
            // Only the first EmailTemplate of the type is used; if there is none, body is null and
            // every render gets a null template.
            var body = emailTemplateType.EmailTemplate.Select(a => a.Body).FirstOrDefault();
            // Starts empty and is replaced per employee only for the three types that can carry a
            // report, so the report builders always get a table loaded by GetLogo.
            DataTable logoTable = new DataTable();
            foreach (var empCode in lstEmployeeCode)
            {
                // The logo depends on the employee's LocationCode, so it is loaded again for every
                // employee of these types; an employee without a row gives location 0.
                if (emailTemplateType.EmailTemplateTypeCode == (int)EmailTemplateTypes.PaySlip || emailTemplateType.EmailTemplateTypeCode == (int)EmailTemplateTypes.ExpiredProbation || emailTemplateType.EmailTemplateTypeCode == (int)EmailTemplateTypes.ContractRenewal)
                {
                    using (IDbConnection connection = new SqlConnection(_connectionString))
                    {
                        var locationCode = connection.Query<int>("SELECT LocationCode  from Employees where  EmployeeCode=@employeeCode", new { employeeCode = empCode }).FirstOrDefault();
                        logoTable = GetLogo(locationCode);

                    }
                }

                var toAddresses = new List<MailAddress>();
                var bccAddresses = new List<MailAddress>();
                var ccAddresses = new List<MailAddress>();

                // Every type is sent by default; only the missing-sign-in type runs the extra
                // shift-time check.
                var isSend = true;
                if (emailTemplateType.EmailTemplateTypeCode == (int)EmailTemplateTypes.MissingSighnIn)
                {
                    isSend = IsSendMailForMissingSighnIn(currentDate, timeAttendTable, empCode, emailTemplateType);
                }
                if (isSend)
                {

                    // The body is rendered before addresses are known, so the rendering queries
                    // run even for employees who end up with no To address.
                    string newBody = BodyBuilder(currentDate, emailTemplateType.EmailTemplateTypeCode, body, empCode, timeAttendTable, permTypeCode);
                    // Fills the three lists for this employee; the lists are new on every
                    // iteration, so addresses never carry over between employees.
                    FillAddressesList(toAddresses, emailTemplateType, commonRepository, empCode, bccAddresses, ccAddresses);
                    // Without a To address no mail call is made for this employee, so no
                    // attachment is built and nothing is passed on to be flagged.
                    if (toAddresses.Count > 0)
                    {
                        var attachments = new List<Attachment>();

                        // Probation mails get a report only when attachments are enabled on the
                        // template; the company name is read first because that report prints it.
                        if (emailTemplateType.EnableAttachment && emailTemplateType.EmailTemplateTypeCode == (int)EmailTemplateTypes.ExpiredProbation)
                        {
                            string companyName;
                            using (IDbConnection connection = new SqlConnection(ConnectionString))
                            {
                                // Takes the first Company row; if the table is empty the name is
                                // null and the formula text becomes two quotes around nothing.
                                companyName = connection.Query<string>("Select CompanyName from [dbo].[Company]",
                                       new { langCode = LanguageId == Languages.Arabic ? 1 : 2 }).FirstOrDefault();
                            }


                            // A null result (report file missing) leaves the attachment list empty
                            // and the mail is still sent.
                            var attachment = GetExpiredProbationReport(empCode, logoTable, companyName);
                            if (attachment != null)
                            {
                                attachments.Add(attachment);
                            }
                        }
                        else if (emailTemplateType.EnableAttachment && emailTemplateType.EmailTemplateTypeCode == (int)EmailTemplateTypes.ContractRenewal)
                        {
                            var attachment = GetContractRenewalReport(empCode, logoTable);
                            if (attachment != null)
                            {
                                attachments.Add(attachment);
                            }
                        }

                        // The birthday report image is written to ReportBirthdatePath
                        // synchronously, before the mail call that receives that path.
                        if (emailTemplateType.EnableAttachment && emailTemplateType.EmailTemplateTypeCode == (int)EmailTemplateTypes.BirthDay)
                        {
                            SaveBirthDateFile(empCode);
                        }

                        // The mail call receives the employee code, the template type code, the
                        // flag date (flagDate when supplied, otherwise currentDate) and the
                        // notification kind along with the message parts, so the same values as
                        // the selection's flag check reach it.
                        commonRepository.SendMailWithEmbeddedImagesAsync(string.Empty, toAddresses, bccAddresses, ccAddresses, attachments, emailTemplateType.EmailTemplate.Select(a => a.Subject).FirstOrDefault(), newBody,
                            ImagePath, emailTemplateType.SenderUserName,
                         emailTemplateType.SenderFrom, emailTemplateType.SenderPassword, emailTemplateType.SenderName, emailTemplateType.SenderPort.ToString(), emailTemplateType.SenderHostName, empCode,
                         emailTemplateType.EmailTemplateTypeCode, flagDate ?? currentDate, notificationKind, emailTemplateType.EnableAttachment, ReportBirthdatePath, 0, emailTemplateType.EnableSsl);
                    }
                }


            }
        }

        /// <summary>
        /// Returns a one-row "Logo" table with an ID column and a byte-array Logo column holding
        /// the location's PNG, which is the shape the report files bind to. If anything fails, such
        /// as a missing image file, the row keeps ID 1 and a null Logo, and the report renders
        /// without a picture.
        /// </summary>
        private DataTable GetLogo(int locationCode)
        {
            var Logo = new DataTable("Logo");
            try
            {
                DataColumn idColumn = new DataColumn("ID");
                Logo.Columns.Add(idColumn);
                DataColumn dtColumn = new DataColumn("Logo");
                // The Logo column must be typed as a byte array so the report can read it as image
                // data; AllowDBNull lets the row stay valid when loading fails.
                dtColumn.DataType = System.Type.GetType("System.Byte[]");
                dtColumn.AllowDBNull = true;
                Logo.Columns.Add(dtColumn);
                DataRow drRow = Logo.Rows.Add();
                drRow.SetField("ID", 1);

                // File name is database name, underscore, location code and ".png"; database
                // "Main" and location 3 give ImagePath + "Main_3.png".
                string newFileName = _dataBaseName + "_" + locationCode;
                string imagepath = ImagePath + newFileName + ".png";

                // Image.FromFile throws FileNotFoundException for a missing file, which lands in
                // the catch below and returns the table without logo bytes.
                var file = Image.FromFile((imagepath));
                byte[] filebytearray = null;
                MemoryStream memoryStream = new MemoryStream();
                // Re-encodes the image as PNG into memory so the column holds PNG bytes whatever
                // the source file's actual encoding.
                file.Save(memoryStream, ImageFormat.Png);
                filebytearray = memoryStream.GetBuffer();
                drRow.SetField("Logo", filebytearray);



                return Logo;

            }
            catch (Exception)
            {
                return Logo;
            }
        }

        /// <summary>
        /// Sends New Hire mails to direct managers rather than to the new employees. First, Cc and
        /// Bcc addresses are gathered from the template's receiver details for every new hire in
        /// the list. Then one mail goes to each distinct DirectManger, rendered by BodyBuilder with
        /// the manager's code so the body lists all of that manager's new hires for the date.
        /// </summary>
        private void SendManagerNotification(List<EmployeeModel> lstEmployee, DateTime currentDate, EmailTemplateTypeModel emailTemplateType, List<Attachment> attachments = null, string timeAttendTable = "", byte notificationKind = 0, int? permTypeCode = null)
        {
            var body = emailTemplateType.EmailTemplate.Select(a => a.Body).FirstOrDefault();
            var toAddresses = new List<MailAddress>();
            var bccAddresses = new List<MailAddress>();
            var ccAddresses = new List<MailAddress>();
            foreach (var item in lstEmployee)
            {
                var empCode = item.EmployeeCode;
                // Bcc receivers are looked up once per new hire, so with two hires and one Bcc
                // receiver detail, two lookups run and up to two addresses are added, plus every
                // specified address for each hire.
                foreach (var emailRecieverDetailModel in emailTemplateType.EmailRecieverDetails.Where(w => w.RecieverType == (int)RecieverTypes.Bcc))
                {
                    var employee = commonRepository.GeEmployeeReciever(emailRecieverDetailModel.UserTypeCode, empCode);
                    if (employee != null)
                    {
                        bccAddresses.Add(new MailAddress(employee.EMail, employee.Arabic_Name));
                    }
                    // SpecifiedEmails is a comma-separated list of fixed addresses; each entry
                    // becomes a MailAddress with the address as its display name, and an entry
                    // that is not a valid address makes the MailAddress constructor throw.
                    if (string.IsNullOrEmpty(emailRecieverDetailModel.SpecifiedEmails))
                    {
                        continue;
                    }
                    var specifiedEmails = (emailRecieverDetailModel.SpecifiedEmails).Split(',');
                    for (int i = 0; i < specifiedEmails.Length; i++)
                    {
                        bccAddresses.Add(new MailAddress(specifiedEmails[i], specifiedEmails[i]));
                    }
                }

                // Cc receivers are collected the same way as Bcc, including the comma-separated
                // specified addresses.
                foreach (var emailRecieverDetailModel in emailTemplateType.EmailRecieverDetails.Where(w => w.RecieverType == (int)RecieverTypes.Cc))
                {
                    var employee = commonRepository.GeEmployeeReciever(emailRecieverDetailModel.UserTypeCode, empCode);
                    if (employee != null)
                    {
                        ccAddresses.Add(new MailAddress(employee.EMail, employee.Arabic_Name));
                    }
                    if (string.IsNullOrEmpty(emailRecieverDetailModel.SpecifiedEmails))
                    {
                        continue;
                    }
                    var specifiedEmails = (emailRecieverDetailModel.SpecifiedEmails).Split(',');
                    for (int i = 0; i < specifiedEmails.Length; i++)
                    {
                        ccAddresses.Add(new MailAddress(specifiedEmails[i], specifiedEmails[i]));
                    }
                }

            }

            // Distinct keeps one mail per manager even when several new hires share that manager.
            foreach (var item in lstEmployee.Select(a => a.DirectManger).Distinct().ToList())
            {
                var empCode = item;
                // Receiver type 1 is looked up with the manager's code to obtain the manager's own
                // address.
                var employee = commonRepository.GeEmployeeReciever(1, empCode);
                if (employee != null)
                {
                    toAddresses.Add(new MailAddress(employee.EMail, employee.Arabic_Name));
                }
                // The manager's code is passed as empCode, which the New Hire branch of
                // BodyBuilder uses to match ManagerCode.
                string newBody = BodyBuilder(currentDate, emailTemplateType.EmailTemplateTypeCode, body, empCode, timeAttendTable, permTypeCode);
                if (toAddresses.Count > 0)
                {
                    // The manager's code is handed to the mail call as the employee code, matching
                    // the NewHire selection's flag check, which compares EmailNotificationFlag
                    // with ManagerCode.
                    commonRepository.SendMailWithEmbeddedImagesAsync(string.Empty, toAddresses, bccAddresses, ccAddresses, attachments, emailTemplateType.EmailTemplate.Select(a => a.Subject).FirstOrDefault(), newBody,
                           ImagePath, emailTemplateType.SenderUserName,
                        emailTemplateType.SenderFrom, emailTemplateType.SenderPassword, emailTemplateType.SenderName, emailTemplateType.SenderPort.ToString(), emailTemplateType.SenderHostName, empCode,
                        emailTemplateType.EmailTemplateTypeCode, currentDate, notificationKind, emailTemplateType.EnableAttachment, ReportBirthdatePath, 0, emailTemplateType.EnableSsl);
                }
            }
        }

        /// <summary>
        /// Builds the mail body for one employee by choosing a fields model according to the
        /// template type code, filling it from the database and rendering it through RazorParse.
        /// For a type code that matches no branch, the result stays string.Empty.
        /// </summary>
        private string BodyBuilder(DateTime currentDate, int emailTempType, string body, int empCode, string timeAttendTable, int? permTypeCode)
        {
            string newBody = string.Empty;
            // Literal codes 1 and 2 are the same numbers that MissingSignIn and MissingSignOut
            // pass to GeTemplateType; both render MissingInOutFields.
            if (emailTempType == 1 || emailTempType == 2)
            {
                MissingInOutFields missingInOutFields = new MissingInOutFields();
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {
                    // Several columns are joined into one comma-separated string and split by
                    // position below. If any joined column is NULL, SQL Server's + yields NULL for
                    // the whole string, so the fields stay unset; a comma inside a name would
                    // shift every later position.
                    var cobinedEmp = connection.Query<string>("SELECT Employees.Arabic_Name +','+Employees.Name +','+Sections.Arabic_Name+','+Sections.Name +','+Departments.Arabic_Name+','+Departments.Name+','+CONVERT(NVARCHAR(20), Employees.EmployeeCode) from [dbo].[Employees] left join Sections on Sections.SectionCode=Employees.SectionCode left join Departments on Departments.DepartmentCode=Employees.DepartmentCode where  EmployeeCode=@code", new { code = empCode }).FirstOrDefault();
                    if (!string.IsNullOrEmpty(cobinedEmp))
                    {
                        missingInOutFields.EmployeeArabicName = cobinedEmp.Split(',')[0];
                        missingInOutFields.EmployeeName = cobinedEmp.Split(',')[1];
                        missingInOutFields.SectionNameAr = cobinedEmp.Split(',')[2];
                        missingInOutFields.SectionName = cobinedEmp.Split(',')[3];
                        missingInOutFields.DepartmentNameAr = cobinedEmp.Split(',')[4];
                        missingInOutFields.DepartmentName = cobinedEmp.Split(',')[5];
                        missingInOutFields.EmployeeCode = cobinedEmp.Split(',')[6];
                    }
                }
                // The date in the body is the run's currentDate (the previous day for missing
                // sign-out), formatted as year-month-day.
                missingInOutFields.MissingSignDate = currentDate.ToString("yyyy-MM-dd");
                newBody = RazorParse(body, missingInOutFields);
            }
            else if (emailTempType == (int)EmailTemplateTypes.ComeLate)
            {
                LateShortTimeFields lateShortTimeFields = new LateShortTimeFields();
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {
                    // Minutes come from the same monthly table the selection used; with no row,
                    // FirstOrDefault gives 0.
                    lateShortTimeFields.MinutesCount = connection.Query<int>("SELECT ComeLateMinutes  from " + timeAttendTable + " where  Date=@date and EmployeeCode=@code", new { date = currentDate, code = empCode }).FirstOrDefault();
                    var cobinedEmp = connection.Query<string>("SELECT Employees.Arabic_Name +','+Employees.Name +','+Sections.Arabic_Name+','+Sections.Name +','+Departments.Arabic_Name+','+Departments.Name+','+CONVERT(NVARCHAR(20), Employees.EmployeeCode) from [dbo].[Employees] left join Sections on Sections.SectionCode=Employees.SectionCode left join Departments on Departments.DepartmentCode=Employees.DepartmentCode where  EmployeeCode=@code", new { code = empCode }).FirstOrDefault();

                    if (!string.IsNullOrEmpty(cobinedEmp))
                    {
                        lateShortTimeFields.EmployeeArabicName = cobinedEmp.Split(',')[0];
                        lateShortTimeFields.EmployeeName = cobinedEmp.Split(',')[1];
                        lateShortTimeFields.SectionNameAr = cobinedEmp.Split(',')[2];
                        lateShortTimeFields.SectionName = cobinedEmp.Split(',')[3];
                        lateShortTimeFields.DepartmentNameAr = cobinedEmp.Split(',')[4];
                        lateShortTimeFields.DepartmentName = cobinedEmp.Split(',')[5];
                        lateShortTimeFields.EmployeeCode = cobinedEmp.Split(',')[6];
                    }
                }
                lateShortTimeFields.EventDate = currentDate.ToString("yyyy-MM-dd");
                newBody = RazorParse(body, lateShortTimeFields);
            }
            else if (emailTempType == (int)EmailTemplateTypes.LeaveEarly)
            {
                LateShortTimeFields lateShortTimeFields = new LateShortTimeFields();
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {
                    // Reads ShortMinutes instead of ComeLateMinutes, otherwise filling the same
                    // LateShortTimeFields model as the late-arrival branch.
                    lateShortTimeFields.MinutesCount = connection.Query<int>("SELECT ShortMinutes  from " + timeAttendTable + " where  Date=@date and EmployeeCode=@code", new { date = currentDate, code = empCode }).FirstOrDefault();
                    var cobinedEmp = connection.Query<string>("SELECT Employees.Arabic_Name +','+Employees.Name +','+Sections.Arabic_Name+','+Sections.Name +','+Departments.Arabic_Name+','+Departments.Name+','+CONVERT(NVARCHAR(20), Employees.EmployeeCode) from [dbo].[Employees] left join Sections on Sections.SectionCode=Employees.SectionCode left join Departments on Departments.DepartmentCode=Employees.DepartmentCode where  EmployeeCode=@code", new { code = empCode }).FirstOrDefault();
                    if (!string.IsNullOrEmpty(cobinedEmp))
                    {
                        lateShortTimeFields.EmployeeArabicName = cobinedEmp.Split(',')[0];
                        lateShortTimeFields.EmployeeName = cobinedEmp.Split(',')[1];
                        lateShortTimeFields.SectionNameAr = cobinedEmp.Split(',')[2];
                        lateShortTimeFields.SectionName = cobinedEmp.Split(',')[3];
                        lateShortTimeFields.DepartmentNameAr = cobinedEmp.Split(',')[4];
                        lateShortTimeFields.DepartmentName = cobinedEmp.Split(',')[5];
                        lateShortTimeFields.EmployeeCode = cobinedEmp.Split(',')[6];
                    }
                }
                lateShortTimeFields.EventDate = currentDate.ToString("yyyy-MM-dd");
                newBody = RazorParse(body, lateShortTimeFields);
            }
            else if (emailTempType == (int)EmailTemplateTypes.PermmissionExceed)
            {

                TimePermissionFields timePermissionFields = new TimePermissionFields();
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {
                    // The permission type name comes from permTypeCode, which is set only by
                    // PermmissionExceed; it is null for other callers and the query then finds no
                    // row.
                    timePermissionFields.PermissionType = connection.Query<string>("SELECT Arabic_Name  from TimePermissionsTypes where   TimePermissionCode=@code", new { code = permTypeCode }).FirstOrDefault();
                    var cobinedEmp = connection.Query<string>("SELECT Employees.Arabic_Name +','+Employees.Name +','+Sections.Arabic_Name+','+Sections.Name +','+Departments.Arabic_Name+','+Departments.Name+','+CONVERT(NVARCHAR(20), Employees.EmployeeCode) from [dbo].[Employees] left join Sections on Sections.SectionCode=Employees.SectionCode left join Departments on Departments.DepartmentCode=Employees.DepartmentCode where  EmployeeCode=@code", new { code = empCode }).FirstOrDefault();
                    if (!string.IsNullOrEmpty(cobinedEmp))
                    {

                        timePermissionFields.EmployeeArabicName = cobinedEmp.Split(',')[0];
                        timePermissionFields.EmployeeName = cobinedEmp.Split(',')[1];
                        timePermissionFields.SectionNameAr = cobinedEmp.Split(',')[2];
                        timePermissionFields.SectionName = cobinedEmp.Split(',')[3];
                        timePermissionFields.DepartmentNameAr = cobinedEmp.Split(',')[4];
                        timePermissionFields.DepartmentName = cobinedEmp.Split(',')[5];
                        timePermissionFields.EmployeeCode = cobinedEmp.Split(',')[6];
                    }
                }
                // No date is set on this model, so the template can show only the names, codes and
                // permission type.
                newBody = RazorParse(body, timePermissionFields);


            }
            else if (emailTempType == (int)EmailTemplateTypes.NewHire)
            {
                NewHireFields newHireFields = new NewHireFields();
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {
                    // Collects the Arabic names of every new hire on this date whose ManagerCode
                    // is the given code, so one mail lists them all.
                    var empName = connection.Query<string>("SELECT Arabic_Name  from [dbo].[Employees] inner join EmployeesExtend on EmployeesExtend.EmployeeExtendCode=Employees.EmployeeCode where HiringDate = @date and New=1 and ManagerCode=@code", new { code = empCode, date = currentDate }).ToList();
                    // Each name is followed by " / "; the cut at the last slash then drops the
                    // final separator. Names "A" and "B" give "A / B / ", trimmed to "A / B " with
                    // the trailing space kept. The selection in NewHire guarantees at least one
                    // name for the manager, since it used the same date and New filter.
                    var allEmp = empName.Aggregate(string.Empty, (current, name) => current + (name + " / "));
                    var spliter = allEmp.LastIndexOf("/", StringComparison.Ordinal);
                    newHireFields.EmployeesList = allEmp.Substring(0, spliter);
                }
                newHireFields.HiringDate = currentDate.ToString("yyyy-MM-dd");
                newBody = RazorParse(body, newHireFields);
            }
            else if (emailTempType == (int)EmailTemplateTypes.AnniversaryEmployeeJoinFacility)
            {
                AnniversaryHiringEmployeeFields anniversaryHiringEmployee = new AnniversaryHiringEmployeeFields();
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {
                    // Column aliases match the property names of AnniversaryHiringEmployeeFields,
                    // which lets Dapper fill the model directly from the row.
                    StringBuilder sb = new StringBuilder("Select ");
                    sb.Append("emp.Arabic_Name as EmployeeArabicName,");
                    sb.Append("emp.Name as EmployeeName,");
                    sb.Append("emp.HiringDate as HiringDate,");
                    sb.Append("Sections.Arabic_Name as SectionNameAr,");
                    sb.Append("Sections.Name as SectionName,");
                    sb.Append("Departments.Arabic_Name as DepartmentNameAr,");
                    sb.Append("Departments.Name as DepartmentName,");
                    sb.Append("Convert(nvarchar, emp.EmployeeCode) as EmployeeCode,");
                    sb.Append("dmEmp.Arabic_Name as DirectManagerNameAr,");
                    sb.Append("dmEmp.Name as DirectManagerName");
                    sb.Append(" From [dbo].[Employees] emp");
                    sb.Append(" left join Sections on Sections.SectionCode = emp.SectionCode");
                    sb.Append(" left join Departments on Departments.DepartmentCode = emp.DepartmentCode");
                    sb.Append(" left join EmployeesExtend empExtend on empExtend.EmployeeExtendCode = emp.EmployeeCode");
                    // A second self-join through EmployeesExtend.ManagerCode supplies the direct
                    // manager's names; the left joins keep the employee row, with null manager
                    // names, when no manager is set.
                    sb.Append(" left join Employees dmEmp on dmEmp.EmployeeCode = empExtend.ManagerCode");
                    sb.Append(" where emp.EmployeeCode = @code");

                    // First() throws when the employee code has no Employees row, and the whole
                    // SendNotification run stops at that point.
                    anniversaryHiringEmployee = connection.Query<AnniversaryHiringEmployeeFields>(sb.ToString(),
                            new { code = empCode }).First();
                }
                newBody = RazorParse(body, anniversaryHiringEmployee);
            }
            else if (emailTempType == (int)EmailTemplateTypes.ProbationPeriod)
            {
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {
                    StringBuilder sb = new StringBuilder("Select ");
                    sb.Append("emp.Arabic_Name as EmployeeArabicName,");
                    sb.Append("emp.Name as EmployeeName,");
                    sb.Append("Sections.Arabic_Name as SectionNameAr,");
                    sb.Append("Sections.Name as SectionName,");
                    sb.Append("Departments.Arabic_Name as DepartmentNameAr,");
                    sb.Append("Departments.Name as DepartmentName,");
                    sb.Append("Convert(nvarchar, emp.EmployeeCode) as EmployeeCode,");
                    sb.Append("dmEmp.Arabic_Name as DirectManagerNameAr,");
                    sb.Append("dmEmp.Name as DirectManagerName");
                    sb.Append(" From [dbo].[Employees] emp");
                    sb.Append(" left join Sections on Sections.SectionCode = emp.SectionCode");
                    sb.Append(" left join Departments on Departments.DepartmentCode = emp.DepartmentCode");
                    sb.Append(" left join EmployeesExtend empExtend on empExtend.EmployeeExtendCode = emp.EmployeeCode");
                    sb.Append(" left join Employees dmEmp on dmEmp.EmployeeCode = empExtend.ManagerCode");
                    sb.Append(" where emp.EmployeeCode = @code");

                    // Same aliased query as the anniversary branch, minus HiringDate, mapped into
                    // ProbationPeriodFields; currentDate is then added as the probation date.
                    var newEmployee = connection.Query<ProbationPeriodFields>(sb.ToString(),
                            new { code = empCode }).First();
                    newEmployee.ProbationPeriodDate = currentDate.ToString("yyyy-MM-dd");
                    newBody = RazorParse(body, newEmployee);
                }
            }
            else if (emailTempType == (int)EmailTemplateTypes.ContractRenewal)
            {
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {
                    StringBuilder sb = new StringBuilder("Select ");
                    sb.Append("emp.Arabic_Name as EmployeeArabicName,");
                    sb.Append("emp.Name as EmployeeName,");
                    sb.Append("Sections.Arabic_Name as SectionNameAr,");
                    sb.Append("Sections.Name as SectionName,");
                    sb.Append("Departments.Arabic_Name as DepartmentNameAr,");
                    sb.Append("Departments.Name as DepartmentName,");
                    sb.Append("Convert(nvarchar, emp.EmployeeCode) as EmployeeCode,");
                    sb.Append("dmEmp.Arabic_Name as DirectManagerNameAr,");
                    sb.Append("dmEmp.Name as DirectManagerName");
                    sb.Append(" From [dbo].[Employees] emp");
                    sb.Append(" left join Sections on Sections.SectionCode = emp.SectionCode");
                    sb.Append(" left join Departments on Departments.DepartmentCode = emp.DepartmentCode");
                    sb.Append(" left join EmployeesExtend empExtend on empExtend.EmployeeExtendCode = emp.EmployeeCode");
                    sb.Append(" left join Employees dmEmp on dmEmp.EmployeeCode = empExtend.ManagerCode");
                    sb.Append(" where emp.EmployeeCode = @code");

                    // Same aliased query mapped into ContractExpirationFields; the contract expiry
                    // date shown is the target day the employee was selected for.
                    var newEmployee = connection.Query<ContractExpirationFields>(sb.ToString(),
                            new { code = empCode }).First();
                    newEmployee.ContractExpireDate = currentDate.ToString("yyyy-MM-dd");
                    newBody = RazorParse(body, newEmployee);
                }

            }
            else if (emailTempType == (int)EmailTemplateTypes.PaySlip)
            {
                PaySlipFields paySlipFields = new PaySlipFields();
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {
                    // The salary month is the highest period of the highest year in Closing; year
                    // Y with period 7 gives "7 - Y". An empty Closing table gives 0 for both
                    // values.
                    int pYear = connection.Query<int>("SELECT Max(PYear) from [dbo].[Closing]").FirstOrDefault();
                    byte period = connection.Query<byte>("SELECT Max(period) from [dbo].[Closing] where PYear = @pyear", new { pyear = pYear }).FirstOrDefault();

                    paySlipFields.SalaryDueMonth = string.Format("{0} - {1}", period, pYear);

                    var cobinedEmp = connection.Query<string>("SELECT Employees.Arabic_Name +','+Employees.Name +','+Sections.Arabic_Name+','+Sections.Name +','+Departments.Arabic_Name+','+Departments.Name+','+CONVERT(NVARCHAR(20), Employees.EmployeeCode) from [dbo].[Employees] left join Sections on Sections.SectionCode=Employees.SectionCode left join Departments on Departments.DepartmentCode=Employees.DepartmentCode where  EmployeeCode=@code", new { code = empCode }).FirstOrDefault();
                    if (!string.IsNullOrEmpty(cobinedEmp))
                    {
                        // Only the name and code positions are read here, although the section and
                        // department positions are fetched as well.
                        paySlipFields.EmployeeArabicName = cobinedEmp.Split(',')[0];
                        paySlipFields.EmployeeName = cobinedEmp.Split(',')[1];
                        paySlipFields.EmployeeCode = cobinedEmp.Split(',')[6];
                    }
                }
                newBody = RazorParse(body, paySlipFields);
            }
            else if (emailTempType == (int)EmailTemplateTypes.Resignations)
            {
                ResignationFields resignationFields = new ResignationFields();
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {
                    // Resignation reason names are appended at positions 7 and 8; a missing reason
                    // makes the whole joined string NULL, leaving every field of the model unset.
                    var cobinedEmp = connection.Query<string>("SELECT Employees.Arabic_Name +','+Employees.Name +','+Sections.Arabic_Name+','+Sections.Name +','+Departments.Arabic_Name+','+Departments.Name+','+CONVERT(NVARCHAR(20), Employees.EmployeeCode)+','+ResignationReasons.Name+','+ResignationReasons.Arabic_Name from [dbo].[Employees] left join Sections on Sections.SectionCode=Employees.SectionCode left join Departments on Departments.DepartmentCode=Employees.DepartmentCode left join ResignationReasons on ResignationReasons.ResignationCode=Employees.ResignationCode where  EmployeeCode=@code", new { code = empCode }).FirstOrDefault();
                    if (!string.IsNullOrEmpty(cobinedEmp))
                    {
                        resignationFields.EmployeeArabicName = cobinedEmp.Split(',')[0];
                        resignationFields.EmployeeName = cobinedEmp.Split(',')[1];
                        resignationFields.SectionNameAr = cobinedEmp.Split(',')[2];
                        resignationFields.SectionName = cobinedEmp.Split(',')[3];
                        resignationFields.DepartmentNameAr = cobinedEmp.Split(',')[4];
                        resignationFields.DepartmentName = cobinedEmp.Split(',')[5];
                        resignationFields.EmployeeCode = cobinedEmp.Split(',')[6];
                        resignationFields.ResignationName = cobinedEmp.Split(',')[7];
                        resignationFields.ResignationNameAr = cobinedEmp.Split(',')[8];
                    }
                }
                resignationFields.ResignationDate = currentDate.ToString("yyyy-MM-dd");
                newBody = RazorParse(body, resignationFields);
            }
            else if (emailTempType == (int)EmailTemplateTypes.BirthDay)
            {
                BirthDayFields birthDayFields = new BirthDayFields();
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {
                    var cobinedEmp = connection.Query<string>("SELECT Employees.Arabic_Name +','+Employees.Name +','+Sections.Arabic_Name+','+Sections.Name +','+Departments.Arabic_Name+','+Departments.Name+','+CONVERT(NVARCHAR(20), Employees.EmployeeCode) from [dbo].[Employees] left join Sections on Sections.SectionCode=Employees.SectionCode left join Departments on Departments.DepartmentCode=Employees.DepartmentCode where  EmployeeCode=@code", new { code = empCode }).FirstOrDefault();
                    if (!string.IsNullOrEmpty(cobinedEmp))
                    {
                        birthDayFields.EmployeeArabicName = cobinedEmp.Split(',')[0];
                        birthDayFields.EmployeeName = cobinedEmp.Split(',')[1];
                        birthDayFields.SectionNameAr = cobinedEmp.Split(',')[2];
                        birthDayFields.SectionName = cobinedEmp.Split(',')[3];
                        birthDayFields.DepartmentNameAr = cobinedEmp.Split(',')[4];
                        birthDayFields.DepartmentName = cobinedEmp.Split(',')[5];
                        birthDayFields.EmployeeCode = cobinedEmp.Split(',')[6];
                    }
                }
                birthDayFields.BirthDate = currentDate.ToString("yyyy-MM-dd");
                newBody = RazorParse(body, birthDayFields);
            }
            else if (emailTempType == (int)EmailTemplateTypes.VacationBalance)
            {
                VacationFields vacation = new VacationFields();
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {

                    // The balance is read for the same year that VacationBalance used when it
                    // selected the employee, so the figure shown is the one that triggered the
                    // mail.
                    vacation.VacationBalance = connection.Query<string>("SELECT AnnualBalance12 from [dbo].[VacationDue] where PYear = @year   and EmployeeCode=@code ",
                        new { code = empCode, year = currentDate.Year }).FirstOrDefault();
                    var cobinedEmp = connection.Query<string>("SELECT Employees.Arabic_Name +','+Employees.Name +','+Sections.Arabic_Name+','+Sections.Name +','+Departments.Arabic_Name+','+Departments.Name+','+CONVERT(NVARCHAR(20), Employees.EmployeeCode) from [dbo].[Employees] left join Sections on Sections.SectionCode=Employees.SectionCode left join Departments on Departments.DepartmentCode=Employees.DepartmentCode where  EmployeeCode=@code", new { code = empCode }).FirstOrDefault();
                    if (!string.IsNullOrEmpty(cobinedEmp))
                    {
                        vacation.EmployeeArabicName = cobinedEmp.Split(',')[0];
                        vacation.EmployeeName = cobinedEmp.Split(',')[1];
                        vacation.SectionNameAr = cobinedEmp.Split(',')[2];
                        vacation.SectionName = cobinedEmp.Split(',')[3];
                        vacation.DepartmentNameAr = cobinedEmp.Split(',')[4];
                        vacation.DepartmentName = cobinedEmp.Split(',')[5];
                        vacation.EmployeeCode = cobinedEmp.Split(',')[6];
                    }
                }
                newBody = RazorParse(body, vacation);
            }
            else if (emailTempType == (int)EmailTemplateTypes.DepartmentalChange)
            {
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {
                    // Inner joins require every old and new section, position, level and location
                    // code on the promotion to exist; if any lookup is missing, no row matches and
                    // First() throws for the run.
                    DepartmentalChangeFields departmentalChange = connection.Query<DepartmentalChangeFields>(
                           "SELECT oldPosition.Arabic_Name as[OldPosition],newPosition.Arabic_Name as[NewPosition],oldLevels.Arabic_Name as[OldLevel],newLevels.Arabic_Name as[NewLevel],[OldSalary],[NewSalary],oldLocation.Arabic_Name as[OldLocation],newLocation.Arabic_Name as[NewLocation],oldSections.Arabic_Name as[OldSection],newSections.Arabic_Name as [NewSection] from [dbo].[Promotions] inner join Sections as newSections on newSections.SectionCode=Promotions.NewSection inner join Sections as oldSections on oldSections.SectionCode=Promotions.OldSection INNER join Positions as newPosition on newPosition.PositionCode=Promotions.NewPosition INNER join Positions as oldPosition on oldPosition.PositionCode=Promotions.OldPosition INNER join Levels as newLevels on newLevels.LevelCode=Promotions.NewLevel INNER join Levels as oldLevels on oldLevels.LevelCode=Promotions.OldLevel INNER join Location as newLocation on newLocation.LocationCode=Promotions.NewLocation INNER join Location as oldLocation on oldLocation.LocationCode=Promotions.OldLocation where PromotionDate = @date   and EmployeeCode=@code ",
                           new { code = empCode, date = currentDate }).First();

                    // Only the name, English name and code are joined here, so positions 0 to 2
                    // are read, not 0 to 6.
                    var cobinedEmp = connection.Query<string>("SELECT Arabic_Name +','+Name+','+CONVERT(NVARCHAR(20), Employees.EmployeeCode) from [dbo].[Employees] where  EmployeeCode=@code", new { code = empCode }).FirstOrDefault();

                    if (!string.IsNullOrEmpty(cobinedEmp))
                    {
                        departmentalChange.EmployeeArabicName = cobinedEmp.Split(',')[0];
                        departmentalChange.EmployeeName = cobinedEmp.Split(',')[1];
                        departmentalChange.EmployeeCode = cobinedEmp.Split(',')[2];
                    }
                    departmentalChange.PromotionDate = currentDate.ToString("yyyy-MM-dd");

                    newBody = RazorParse(body, departmentalChange);
                }
            }
            else if (emailTempType == (int)EmailTemplateTypes.IdPersonal || emailTempType == (int)EmailTemplateTypes.Military
                       || emailTempType == (int)EmailTemplateTypes.HealthCard
                       || emailTempType == (int)EmailTemplateTypes.DrivingLicense
                       || emailTempType == (int)EmailTemplateTypes.MedicalInsurance
                       || emailTempType == (int)EmailTemplateTypes.RescueCertificate
                       || emailTempType == (int)EmailTemplateTypes.SkillTestCertificate
                       || emailTempType == (int)EmailTemplateTypes.MarineCertificate
                       || emailTempType == (int)EmailTemplateTypes.EmployeeCriminalInvestigation
                       || emailTempType == (int)EmailTemplateTypes.WorkPermission
                       || emailTempType == (int)EmailTemplateTypes.Residence)
            {
                // One model serves every document-expiry type; the expiry date shown is the target
                // day the employee was selected for.
                ExpireDateFields currentExpireDate = new ExpireDateFields();
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {
                    var cobinedEmp = connection.Query<string>("SELECT Employees.Arabic_Name +','+Employees.Name +','+Sections.Arabic_Name+','+Sections.Name +','+Departments.Arabic_Name+','+Departments.Name+','+CONVERT(NVARCHAR(20), Employees.EmployeeCode) from [dbo].[Employees] left join Sections on Sections.SectionCode=Employees.SectionCode left join Departments on Departments.DepartmentCode=Employees.DepartmentCode where  EmployeeCode=@code", new { code = empCode }).FirstOrDefault();
                    if (!string.IsNullOrEmpty(cobinedEmp))
                    {
                        currentExpireDate.EmployeeArabicName = cobinedEmp.Split(',')[0];
                        currentExpireDate.EmployeeName = cobinedEmp.Split(',')[1];
                        currentExpireDate.SectionNameAr = cobinedEmp.Split(',')[2];
                        currentExpireDate.SectionName = cobinedEmp.Split(',')[3];
                        currentExpireDate.DepartmentNameAr = cobinedEmp.Split(',')[4];
                        currentExpireDate.DepartmentName = cobinedEmp.Split(',')[5];
                        currentExpireDate.EmployeeCode = cobinedEmp.Split(',')[6];
                    }
                }
                currentExpireDate.ExpireDate = currentDate.ToString("yyyy-MM-dd");
                newBody = RazorParse(body, currentExpireDate);
            }
            else if (emailTempType == (int)EmailTemplateTypes.Retirement)
            {
                // Retirement shows currentDate (the target day) as RetirementDate, not the birth
                // date used for the flag.
                RetirementFields retirementFields = new RetirementFields();
                using (IDbConnection connection = new SqlConnection(_connectionString))
                {
                    var cobinedEmp = connection.Query<string>("SELECT Employees.Arabic_Name +','+Employees.Name +','+Sections.Arabic_Name+','+Sections.Name +','+Departments.Arabic_Name+','+Departments.Name+','+CONVERT(NVARCHAR(20), Employees.EmployeeCode) from [dbo].[Employees] left join Sections on Sections.SectionCode=Employees.SectionCode left join Departments on Departments.DepartmentCode=Employees.DepartmentCode where  EmployeeCode=@code", new { code = empCode }).FirstOrDefault();
                    if (!string.IsNullOrEmpty(cobinedEmp))
                    {
                        retirementFields.EmployeeArabicName = cobinedEmp.Split(',')[0];
                        retirementFields.EmployeeName = cobinedEmp.Split(',')[1];
                        retirementFields.SectionNameAr = cobinedEmp.Split(',')[2];
                        retirementFields.SectionName = cobinedEmp.Split(',')[3];
                        retirementFields.DepartmentNameAr = cobinedEmp.Split(',')[4];
                        retirementFields.DepartmentName = cobinedEmp.Split(',')[5];
                        retirementFields.EmployeeCode = cobinedEmp.Split(',')[6];
                    }
                }
                retirementFields.RetirementDate = currentDate.ToString("yyyy-MM-dd");
                newBody = RazorParse(body, retirementFields);
            }
            return newBody;
        }

        /// <summary>
        /// Fills the caller's To, Bcc and Cc lists for one employee from the template's receiver
        /// details. To receives only the looked-up employee receivers; Bcc and Cc also receive the
        /// specified fixed addresses and, for departmental changes with IsSendToOldManager set, the
        /// matching receiver from before the change.
        /// </summary>
        private static void FillAddressesList(List<MailAddress> toAddresses, EmailTemplateTypeModel emailTemplateType, CommonRepository commonRepository, int empCode, List<MailAddress> bccAddresses, List<MailAddress> ccAddresses)
        {

            // Each To receiver detail is resolved against this employee through its UserTypeCode;
            // a null result adds nothing.
            foreach (var emailRecieverDetailModel in emailTemplateType.EmailRecieverDetails.Where(w => w.RecieverType == (int)RecieverTypes.To))
            {
                var employee = commonRepository.GeEmployeeReciever(emailRecieverDetailModel.UserTypeCode, empCode);
                if (employee != null)
                {
                    toAddresses.Add(new MailAddress(employee.EMail, employee.Arabic_Name));
                }
            }
            foreach (var emailRecieverDetailModel in emailTemplateType.EmailRecieverDetails.Where(w => w.RecieverType == (int)RecieverTypes.Bcc))
            {
                var employee = commonRepository.GeEmployeeReciever(emailRecieverDetailModel.UserTypeCode, empCode);
                if (employee != null)
                {
                    bccAddresses.Add(new MailAddress(employee.EMail, employee.Arabic_Name));
                }
                // Only for the departmental-change type and when the template asks for it, the
                // same receiver detail is also resolved through GetOldEmployeeReciever, so both
                // the current and the previous receiver get a copy.
                if (emailTemplateType.EmailTemplateTypeCode == (int)EmailTemplateTypes.DepartmentalChange)
                {
                    if (emailTemplateType.IsSendToOldManager)
                    {
                        var oldEmployee = commonRepository.GetOldEmployeeReciever(emailRecieverDetailModel.UserTypeCode, empCode);
                        if (oldEmployee != null)
                        {
                            bccAddresses.Add(new MailAddress(oldEmployee.EMail, oldEmployee.Arabic_Name));
                        }
                    }
                }
                if (string.IsNullOrEmpty(emailRecieverDetailModel.SpecifiedEmails))
                {
                    continue;
                }
                // Fixed addresses are split on commas with no trimming; each entry is used as both
                // address and display name.
                var specifiedEmails = (emailRecieverDetailModel.SpecifiedEmails).Split(',');
                for (int i = 0; i < specifiedEmails.Length; i++)
                {
                    bccAddresses.Add(new MailAddress(specifiedEmails[i], specifiedEmails[i]));
                }
            }

            // Cc follows exactly the same three steps as Bcc: looked-up receiver, optional old
            // receiver, then the fixed addresses.
            foreach (var emailRecieverDetailModel in emailTemplateType.EmailRecieverDetails.Where(w => w.RecieverType == (int)RecieverTypes.Cc))
            {
                var employee = commonRepository.GeEmployeeReciever(emailRecieverDetailModel.UserTypeCode, empCode);
                if (employee != null)
                {
                    ccAddresses.Add(new MailAddress(employee.EMail, employee.Arabic_Name));
                }
                if (emailTemplateType.EmailTemplateTypeCode == (int)EmailTemplateTypes.DepartmentalChange)
                {

                    if (emailTemplateType.IsSendToOldManager)
                    {
                        var oldEmployee = commonRepository.GetOldEmployeeReciever(emailRecieverDetailModel.UserTypeCode, empCode);
                        if (oldEmployee != null)
                        {
                            ccAddresses.Add(new MailAddress(oldEmployee.EMail, oldEmployee.Arabic_Name));
                        }
                    }



                }
                if (string.IsNullOrEmpty(emailRecieverDetailModel.SpecifiedEmails))
                {
                    continue;
                }
                var specifiedEmails = (emailRecieverDetailModel.SpecifiedEmails).Split(',');
                for (int i = 0; i < specifiedEmails.Length; i++)
                {
                    ccAddresses.Add(new MailAddress(specifiedEmails[i], specifiedEmails[i]));
                }
            }
        }

        /// <summary>
        /// Decides whether a missing-sign-in mail may go out for one employee by comparing a
        /// shift-based cut-off time with currentDate's time of day. The grace minutes are the
        /// larger of the shift's IgnoreLateTimeIfLessThan and the template's Duration. Without a
        /// shift row or a shift start time the result is false and no mail is sent.
        /// </summary>
        private bool IsSendMailForMissingSighnIn(DateTime currentDate, string timeAttendTable, int empCode, EmailTemplateTypeModel emailTemplateType)
        {
            int? shiftCode;
            using (IDbConnection connection = new SqlConnection(_connectionString))
            {
                // ShiftCode comes from the employee's row in the monthly attendance table; with no
                // row it is null, the shift queries below return nothing and the method returns
                // false.
                shiftCode = connection.Query<int?>("SELECT ShiftCode  from " + timeAttendTable + " where  Date=@date and EmployeeCode=@code", new { date = currentDate, code = empCode }).FirstOrDefault();
                float? ignoreLateTimeIfLessThan = connection.Query<float?>("SELECT IgnoreLateTimeIfLessThan  from ShiftsTypes  where ShiftCode=@code", new { code = shiftCode }).FirstOrDefault();
                var shiftTimeFrom = connection.Query<string>("SELECT ShiftTimeFrom  from ShiftsTypes  where ShiftCode=@code", new { code = shiftCode }).FirstOrDefault();
                // A null IgnoreLateTimeIfLessThan makes the comparison false, so Duration is used.
                // With IgnoreLateTimeIfLessThan 15 and Duration 10 the grace is 15 minutes; with 5
                // and 10 it is 10. The float is truncated, so 12.7 becomes 12.
                int minutesCount = (int?)ignoreLateTimeIfLessThan > emailTemplateType.Duration ? (int)ignoreLateTimeIfLessThan.Value : emailTemplateType.Duration;
                if (shiftTimeFrom != null)
                {

                    // ShiftTimeFrom is expected as "HH:mm"; its first two colon-separated parts
                    // become hours and minutes, and a non-numeric part makes Convert.ToInt16
                    // throw.
                    var shiftTime = new TimeSpan(Convert.ToInt16(shiftTimeFrom.Split(':')[0]), Convert.ToInt16(shiftTimeFrom.Split(':')[1]), 0);
                    // With a shift start of 08:00 and 15 grace minutes the cut-off is 08:15; a
                    // time of day of 08:10 returns true and 08:20 falls through to false.
                    if (shiftTime.Add(new TimeSpan(0, minutesCount, 0)) > currentDate.TimeOfDay)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Renders the birthday report for one employee and turns its first page into a cropped PNG
        /// under ReportBirthdatePath; it returns nothing, and the image is left on disk under a
        /// fixed name that each employee overwrites.
        /// </summary>
        private void SaveBirthDateFile(int employeeCode)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select * from dbo.Divisions;");
            sb.Append("select * from dbo.Positions;");
            sb.Append("select * from dbo.Cities;");
            sb.Append("select * from dbo.Departments;");
            sb.Append("select * from dbo.Location;");
            sb.Append("select * from dbo.Sections;");
            sb.Append("select * from dbo.Religion;");
            // EmployeeEducationData and Employees are limited to this employee, while the other
            // lookup tables are loaded whole for the report's joins.
            sb.Append("select * from dbo.EmployeeEducationData where EmployeeCode = " + employeeCode + ";");
            sb.Append(String.Format("select * from dbo.Employees where EmployeeCode = {0};", employeeCode));
            using (DataSet ds = new DataSet())
            {
                SqlDataAdapter da = new SqlDataAdapter(sb.ToString(), ConnectionString);
                da.Fill(ds);
                // The positional renames follow the order of the nine statements above, because
                // the report binds by table name.
                ds.Tables[0].TableName = "Divisions";
                ds.Tables[1].TableName = "Positions";
                ds.Tables[2].TableName = "Cities";
                ds.Tables[3].TableName = "Departments";
                ds.Tables[4].TableName = "Location";
                ds.Tables[5].TableName = "Sections";
                ds.Tables[6].TableName = "Religion";
                ds.Tables[7].TableName = "EmployeeEducationData";
                ds.Tables[8].TableName = "Employees";
                string reportName = "147.rpt";
                using (ReportDocument rd = new ReportDocument())
                {
                    // The appended backslash matters because ConvertPdfToImage and CropImage join
                    // file names to this folder by plain concatenation.
                    string path = ReportBirthdatePath + @"\";
                    rd.Load(Path.Combine(path, reportName));
                    rd.SetDataSource(ds);
                    Stream strm = rd.ExportToStream(ExportFormatType.PortableDocFormat);
                    strm.Seek(0, SeekOrigin.Begin);
                    // The PDF stream is converted while the report document is still open; the
                    // returned image path is not used further here.
                    var fileName = ConvertPdfToImage(strm, path);
                    rd.Close();
                    rd.Dispose();
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
        }

        /// <summary>
        /// Loads a PDF from the stream with Spire.Pdf, renders its first page as a bitmap and saves
        /// it as BirthDate_1.png in the given folder, then crops that file into BirthDate.png and
        /// returns the cropped file's path.
        /// </summary>
        private string ConvertPdfToImage(Stream stream, string reportFullPath)
        {
            //load the pdf file

            PdfDocument pdf = new PdfDocument();
            // The stream must already be rewound; SaveBirthDateFile seeks to the start before
            // calling.
            pdf.LoadFromStream(stream);
            //Convert the pdf to image (currently converting first page)
            Image image = pdf.SaveAsImage(0, Spire.Pdf.Graphics.PdfImageType.Bitmap);

            //image.Size is readonly
            Image newImage = new Bitmap(image.Size.Width * 2, image.Size.Height * 2);

            // Draws the first-page image into a bitmap twice its width and height, with a 2x scale
            // transform.
            using (Graphics gr = Graphics.FromImage(newImage))
            {
                //Define the scale, make it bigger.
                gr.ScaleTransform(2, 2);
                gr.DrawImage(image, new Rectangle(new Point(0, 0), image.Size),
                                 new Rectangle(new Point(0, 0), image.Size), GraphicsUnit.Pixel);
            }
            // The format string has no placeholder, so the name is always the literal
            // BirthDate_1.png, and reportFullPath must end with a separator.
            string imageName = String.Format("BirthDate_1.png", 1);
            var fullPath = reportFullPath + imageName;
            image.Save(fullPath, ImageFormat.Png);

            // The crop takes a 1000 by 1000 pixel area starting 18 pixels from the left and 25
            // from the top of the saved page image.
            return CropImage(fullPath, 25, 18, 1000, 1000, reportFullPath);
        }
        /// <summary>
        /// Copies a cropW by cropH area, starting at (cropStartX, cropStartY) in the source image,
        /// to the top-left corner of a canvas the size of the source, and saves it as BirthDate.png
        /// in the given folder. The parameters put the Y start before the X start, and the height
        /// before the width.
        /// </summary>
        private string CropImage(string originalFilePath, int cropStartY, int cropStartX, int cropH, int cropW, string reportFullPath)
        {


            //load the image file

            Image img = Image.FromFile(originalFilePath);

            // A bitmap copy of the loaded image is used as the drawing source; the source file
            // stays locked until img is disposed at the end.
            Bitmap orignalImage = new Bitmap(img, img.Width, img.Height);

            Bitmap newImage = new Bitmap(img.Width, img.Height);

            SolidBrush brush = new SolidBrush(Color.FromArgb(255, 255, 255));

            using (Graphics g = Graphics.FromImage(newImage))
            {

                // The crop area is filled white first, so any part of the source rectangle that
                // lies outside the image shows white instead of transparent pixels.
                g.FillRectangle(brush, 0, 0, cropW, cropH);

                // With the values from ConvertPdfToImage, source pixels from (18, 25) to (1018,
                // 1025) land at (0, 0) to (1000, 1000); the rest of the canvas stays transparent.
                g.DrawImage(orignalImage, new Rectangle(0, 0, cropW, cropH),

                                 new Rectangle(cropStartX, cropStartY, cropW, cropH), GraphicsUnit.Pixel);

                g.Dispose();

            }
            // As with the uncropped file, the name is the literal BirthDate.png, so each call
            // replaces the previous image in the folder.
            string imageName = String.Format("BirthDate.png", 1);
            var fullPath = reportFullPath + imageName;

            newImage.Save(fullPath, ImageFormat.Png);
            newImage.Dispose();
            img.Dispose();
            return fullPath;
        }
    }
}
