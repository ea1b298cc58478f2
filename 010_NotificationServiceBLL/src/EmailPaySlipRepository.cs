/*
 * Manages payslip e-mail batches and sends each employee's payslip. Batch records are read and
 * saved through the Entity Framework context, and the candidate recipients for a batch can be
 * listed. SendPaySlip chooses employees in one of three ways: by section codes, by employee
 * groups, or by a raw SQL query. It then writes or resets one EmailPaySlipDetail row per employee
 * with Dapper and passes the list to SendNotification or SendNotificationGroup. Those build a PDF
 * per employee from a Crystal Reports template and a location logo, render the body with
 * RazorEngine, send the mail or SMS, and record the outcome with UpdateEmailPaySlipDetail, which
 * only updates rows that the earlier step created.
 */
namespace NotificationServiceBLL
{
    using AutoMapper;
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.Shared;
    using Dapper;
    using NotificationServiceDAL;
    using NotificationServiceModels;
    using RazorEngine;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.Entity;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Net.Mail;
    using System.Text;

    /// <summary>
    /// Repository for payslip batches keyed by int. LanguageId from the base class chooses between
    /// Arabic_Name and Name in every projection, and ConnectionString from the base class feeds
    /// each Dapper connection.
    /// </summary>
    public class EmailPaySlipRepository : BaseRepository, IRepository<EmailPaySlipModel, int>, IDisposable
    {
        /// <summary>
        /// Created in the constructor from the same connection string the Dapper calls use, and
        /// released in Dispose(bool). Every LINQ query in this class goes through it.
        /// </summary>
        private readonly NotificationEntities dbContext;
        /// <summary>
        /// Lets Dispose(bool) release dbContext only on the first call.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Read from configuration on each access. This folder holds the location logos, the daily
        /// error logs and the images embedded in mails. Paths are built by plain string
        /// concatenation, so the setting must end with a directory separator.
        /// </summary>
        private string ImagePath
        {
            get
            {
                return ConfigurationManager.AppSettings["imagePhysicalPath"];
            }
        }

        /// <summary>
        /// Root folder for the .rpt templates. GetSalarySlip appends the Database setting and a
        /// backslash to it, so each database has its own template subfolder.
        /// </summary>
        private string ReportPath
        {
            get
            {
                return ConfigurationManager.AppSettings["reportPhysicalPath"];
            }
        }

        #region generic methods

        /// <summary>
        /// The base class keeps the connection string and language. A new context is opened on the
        /// same database, and the instance owns it until Dispose.
        /// </summary>
        public EmailPaySlipRepository(string connectionString, Languages languageId)
            : base(connectionString, languageId)
        {
            dbContext = new NotificationEntities(connectionString);
        }

        /// <summary>
        /// Projects every batch with the creator and modifier names in the current language. Only
        /// the names are filled here, not the CreatedBy or ModifiedBy ids, which GetById fills
        /// instead.
        /// </summary>
        public List<EmailPaySlipModel> GetAll()
        {
            return (dbContext.EmailPaySlips.Include(p => p.CreatedByUser).Include(p => p.ModifiedByUser).Select(p => new EmailPaySlipModel()
            {
                EmailPaySlipCode = p.EmailPaySlipCode,

                PYear = p.PYear,
                Period = p.Period,
                CalculateNumber = p.CalculateNumber,
                CreatedByName = LanguageId == Languages.Arabic ? p.CreatedByUser.Arabic_Name : p.CreatedByUser.Name,
                CreationDate = p.CreationDate,
                ModifiedByName = LanguageId == Languages.Arabic ? p.ModifiedByUser.Arabic_Name : p.ModifiedByUser.Name,
                ModificationDate = p.ModificationDate,
                SectionCode = p.SectionCode,
                Status = p.Status
            })).ToList();
        }

        /// <summary>
        /// Single throws if no batch has this code, so callers must pass an existing id.
        /// </summary>
        public EmailPaySlipModel GetById(int id)
        {
            return dbContext.EmailPaySlips.Where(p => p.EmailPaySlipCode == id).Select(p => new EmailPaySlipModel()
            {
                EmailPaySlipCode = p.EmailPaySlipCode,
                PYear = p.PYear,
                Period = p.Period,
                CalculateNumber = p.CalculateNumber,
                CreatedBy = p.CreatedBy,
                CreationDate = p.CreationDate,
                ModifiedBy = p.ModifiedBy,
                ModificationDate = p.ModificationDate,
                SectionCode = p.SectionCode,
                Status = p.Status
            }).Single();
        }

        /// <summary>
        /// The rows are loaded into memory first so that the indexed Select can number them.
        /// AutoSerial runs from 1 in the order the database returned the rows; with no OrderBy,
        /// three rows simply become 1, 2 and 3.
        /// </summary>
        public List<EmailPaySlipDetailModel> GetEmailPaySlipDetails(int id)
        {
            List<EmailPaySlipDetail> localList = dbContext.EmailPaySlipDetails.Where(p => p.EmailPaySlipCode == id).Include(p => p.Employee).ToList();
            return localList.Select((p, i) => new EmailPaySlipDetailModel
            {
                EmailPaySlipDetailCode = p.EmailPaySlipDetailCode,
                EmailPaySlipCode = p.EmailPaySlipCode,
                EmployeeCode = p.EmployeeCode,
                EmployeeName = this.LanguageId == Languages.Arabic ? p.Employee.Arabic_Name : p.Employee.Name,
                EMail = p.EMail,
                IsSent = p.IsSent,
                SentDate = p.SentDate,
                AutoSerial = i + 1,
                SectionCode = p.Employee.SectionCode,
                Reason = p.Reason
            }).ToList();
        }

        /// <summary>
        /// Lists the employees that a batch screen can send to, in one of three ways. With an
        /// existing batch code it lists active employees along with their sent state in that batch.
        /// With group ids it lists members under each group's address. Otherwise it lists employees
        /// filtered by type and section. Every branch keeps only employees with a non-empty e-mail
        /// whose extended record allows receiving the slip.
        /// </summary>
        public List<EmailPaySlipDetailModel> GetEmployeeEmailPaySlipDetails(List<string> sectionCode, int? emailPaySlipCode, int? pYear, int? period, List<int> emailEmployeesGroupId, byte employeeType)
        {
            using (IDbConnection dbConnection = new SqlConnection(ConnectionString))
            {
                // The base query always requires an e-mail address, and every branch below narrows
                // it further.
                IQueryable<Employee> query = dbContext.Employees.Include(p => p.EmailPaySlipDetails).Where(p => !string.IsNullOrEmpty(p.EMail));
                // Codes of employees who are not barred from receiving a salary receipt.
                // EmployeeExtendCode is compared with EmployeeCode in every branch, so both must
                // use the same numbering.
                List<int> lstEmpPaySlips = dbContext.EmployeesExtend.Where(p => p.HeHasNoRightToReceiveTheSalaryReceipt.Value == false).Select(s => s.EmployeeExtendCode).ToList();
                // A year of 0 is replaced with the current UTC year; a null year stays null.
                if (pYear == 0)
                {
                    pYear = DateTime.UtcNow.Year;
                }
                List<int> lstEmpIds = new List<int>();

                try
                {
                    // The payroll year is part of the table name, so each year's results live in
                    // their own ResultNet table. The query returns the codes of employees who have
                    // a result for this period.
                    string strsql = string.Format("SELECT    ResultNet.EmployeeCode    FROM dbo.ResultNet{0} as ResultNet where ResultNet.Period={1} and ResultNet.PYear={2}   ", pYear, period, pYear);

                    // If the query fails, for example because that year's table does not exist,
                    // the empty catch leaves lstEmpIds empty. The section filter below then
                    // matches no one.
                    lstEmpIds = dbConnection.Query<int>(strsql, null, null, true, null, null).ToList();
                }
                catch (Exception)
                {
                }

                // When sections are given, an employee must be in one of them and also have a
                // result row for the period.
                if (sectionCode != null)
                {
                    query = query.Where(p => sectionCode.Contains(p.SectionCode) && lstEmpIds.Contains(p.EmployeeCode));
                }
                // A non-zero batch code means an existing batch, so the list shows its recipients
                // with their sent state.
                if (emailPaySlipCode != 0)
                {
                    EmailPaySlip EmailPaySlip = dbContext.EmailPaySlips.FirstOrDefault(p => p.EmailPaySlipCode == emailPaySlipCode);
                    // For a batch whose Status is 3, SectionCode holds comma-separated group ids
                    // rather than section codes. Each part is parsed with Convert.ToInt32, which
                    // throws on a non-numeric part, and the query is narrowed to members of those
                    // groups.
                    if (EmailPaySlip.Status == 3)
                    {
                        List<int> emailEmployeesGroupCodes = new List<int>();
                        string[] lstCodes = EmailPaySlip.SectionCode.Split(',');
                        foreach (string code in lstCodes)
                        {
                            int emailEmployeesGroupCode = Convert.ToInt32(code);
                            emailEmployeesGroupCodes.Add(emailEmployeesGroupCode);
                        }
                        List<int> employeeIdz =
                            dbContext.EmailEmployeesGroupDetails.Where(
                                p => emailEmployeesGroupCodes.Contains(p.EmailEmployeeGroupId))
                                .Select(p => p.EmployeeCode)
                                .ToList();
                        query = query.Where(p => employeeIdz.Contains(p.EmployeeCode));
                    }
                    // Only employees whose ResignationDate is exactly this fixed value are listed
                    // in this branch.
                    DateTime resignationDate = Convert.ToDateTime("2112-12-12 00:00:00.000");
                    // Active must be 1 or 3. IsSent and SentDate come from this employee's detail
                    // row for the batch; with no row, IsSent is false and SentDate is null.
                    return query.Where(w => lstEmpPaySlips.Contains(w.EmployeeCode) && (w.Active == 1 || w.Active == 3) && w.ResignationDate == resignationDate).Select(p => new EmailPaySlipDetailModel
                    {

                        EmployeeCode = p.EmployeeCode,
                        EmployeeName = this.LanguageId == Languages.Arabic ? p.Arabic_Name : p.Name,
                        EMail = p.EMail == "" ? p.EmailPaySlipDetails.FirstOrDefault(x => x.EmailPaySlipCode == emailPaySlipCode.Value).EMail : p.EMail,
                        IsSent = p.EmailPaySlipDetails.FirstOrDefault(x => x.EmailPaySlipCode == emailPaySlipCode.Value) != null ? p.EmailPaySlipDetails.FirstOrDefault(x => x.EmailPaySlipCode == emailPaySlipCode.Value).IsSent : false,
                        SentDate = p.EmailPaySlipDetails.FirstOrDefault(x => x.EmailPaySlipCode == emailPaySlipCode.Value).SentDate

                    }).ToList();
                }
                else if (emailEmployeesGroupId != null)
                {
                    // One pass per group. The results are appended, so an employee who belongs to
                    // two selected groups appears twice.
                    List<EmailPaySlipDetailModel> lstemails = new List<EmailPaySlipDetailModel>();
                    foreach (int emailEmployeeGroupCode in emailEmployeesGroupId)
                    {
                        // The group's own address replaces each member's e-mail in the rows below.
                        var employeeGroup = dbContext.EmailEmployeesGroup.FirstOrDefault(p => emailEmployeeGroupCode == p.EmailEmployeesGroupId);
                        List<int> employeeIdz =
                             dbContext.EmailEmployeesGroupDetails.Where(
                                 p => emailEmployeeGroupCode == p.EmailEmployeeGroupId)
                                 .Select(p => p.EmployeeCode)
                                 .ToList();
                        // Members of this group who are allowed to receive and are active (1 or
                        // 3). They are always shown as unsent.
                        List<EmailPaySlipDetailModel> list = query.Where(w => lstEmpPaySlips.Contains(w.EmployeeCode) && employeeIdz.Contains(w.EmployeeCode) && (w.Active == 1 || w.Active == 3)).Select(p => new EmailPaySlipDetailModel
                        {
                            EmployeeCode = p.EmployeeCode,
                            EmployeeName = this.LanguageId == Languages.Arabic ? p.Arabic_Name : p.Name,
                            EMail = employeeGroup.EMail,
                            IsSent = false,
                            SentDate = null,
                        }).ToList();

                        lstemails.AddRange(list);
                    }
                    return lstemails;
                }
                else
                {
                    // Only the values 1 and 0 restrict the type. Any other value leaves
                    // employeesTypes empty, and the Count == 0 test then admits every type; for
                    // example, 2 lists both kinds.
                    List<byte> employeesTypes = new List<byte>();
                    if (employeeType == 1)
                    {
                        employeesTypes.Add(1);
                    }
                    else if (employeeType == 0)
                    {
                        employeesTypes.Add(0);
                    }
                    // The section filter was already applied above. Without section codes this
                    // branch returns nothing specific and falls through to the empty list.
                    if (sectionCode != null)
                    {
                        return query.Where(w => lstEmpPaySlips.Contains(w.EmployeeCode) && (w.Active == 1 || w.Active == 3))
                            .Where(p => employeesTypes.Count == 0 || employeesTypes.Contains(p.EmployeeType.Value))
                       .Select(p => new EmailPaySlipDetailModel
                       {
                           EmployeeCode = p.EmployeeCode,
                           EmployeeName = this.LanguageId == Languages.Arabic ? p.Arabic_Name : p.Name,
                           EMail = p.EMail,
                           IsSent = false,
                           SentDate = null
                       }).ToList();
                    }
                }
            }
            // Reached when neither a batch code, a group list nor section codes selected
            // employees.
            return new List<EmailPaySlipDetailModel>();
        }

        /// <summary>
        /// AutoMapper copies the model into a new entity, and SaveChanges fills in its generated
        /// key, which is returned. OperationResult holds the number of rows written.
        /// </summary>
        public int Add(EmailPaySlipModel model)
        {
            var data = Mapper.Map<EmailPaySlipModel, EmailPaySlip>(model);
            dbContext.EmailPaySlips.Add(data);
            var errs = dbContext.GetValidationErrors();
            OperationResult = dbContext.SaveChanges();
            return data.EmailPaySlipCode;
        }

        /// <summary>
        /// SetValues copies every model property whose name matches an entity property onto the
        /// tracked row, so only matching names are changed.
        /// </summary>
        public void Edit(EmailPaySlipModel model)
        {
            var data = dbContext.EmailPaySlips.Single(p => p.EmailPaySlipCode == model.EmailPaySlipCode);
            dbContext.Entry(data).CurrentValues.SetValues(model);
            // SaveChanges returns 0 when no value differs. This is reported as 1 so that saving an
            // unchanged batch still counts as success.
            OperationResult = dbContext.SaveChanges();
            if (OperationResult == 0)
                OperationResult = 1;
        }

        /// <summary>
        /// Batches cannot be deleted through this repository.
        /// </summary>
        public void Delete(int id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// True when another batch (a different code) has the same year, period and calculation
        /// number and shares at least one employee. For example, if batch 5 already holds employee
        /// 10 for that year, period and calculation, a new model with employee 10 returns true.
        /// </summary>
        public bool CheckPaySlipDuplicate(EmailPaySlipModel model)
        {
            List<int> employeeCodes = model.LstEmployees.Select(x => x.EmployeeCode).ToList();
            return dbContext.EmailPaySlips.Include(x => x.EmailPaySlipDetails).Any(p => p.EmailPaySlipCode != model.EmailPaySlipCode && p.PYear == model.PYear && p.Period == model.Period && p.CalculateNumber == model.CalculateNumber && p.EmailPaySlipDetails.Any(w => employeeCodes.Contains(w.EmployeeCode)));
        }

        /// <summary>
        /// Month lookup list with names in the current language.
        /// </summary>
        public List<EmailMonthModel> GetEmailMonths()
        {
            return dbContext.EmailMonths.Select(s => new EmailMonthModel
            {
                EmailMonthCode = s.EmailMonthCode,
                Name = this.LanguageId == Languages.Arabic ? s.Arabic_Name : s.Name
            }).ToList();
        }
        #endregion
        #region SendEmail
        /// <summary>
        /// Entry point for sending a batch. SectionCode chooses the section route, then a non-empty
        /// GroupCodes chooses the group route, and otherwise a raw query chooses the employees.
        /// Each route creates or resets a detail row for every employee before any mail goes out,
        /// because UpdateEmailPaySlipDetail can only update existing rows.
        /// </summary>
        public void SendPaySlip(EmailPaySlipModel model)
        {
            // Codes of employees allowed to receive the slip. Only these get detail rows in the
            // section route.
            List<int> lstEmpPaySlips = dbContext.EmployeesExtend.Where(p => p.HeHasNoRightToReceiveTheSalaryReceipt.Value == false).Select(s => s.EmployeeExtendCode).ToList();
            // The same type rule as in the listing: 1 or 0 restricts the type, and any other value
            // admits every type.
            List<byte> employeesTypes = new List<byte>();
            if (model.EmployeeType == 1)
            {
                employeesTypes.Add(1);
            }
            else if (model.EmployeeType == 0)
            {
                employeesTypes.Add(0);
            }
            List<EmployeeModel> lstEmployees;

            // SectionCode is a single string here, the chosen section codes joined by commas, and
            // each employee's section code is matched against its parts.
            if (!string.IsNullOrEmpty(model.SectionCode))
            {
                // A resend takes every employee in the listed sections and ignores the hand-picked
                // LstEmployees. A first send takes only the employees picked in the model.
                if (model.Resend)
                {
                    string[] sectionCodes = model.SectionCode.Split(',');
                    lstEmployees = dbContext.Employees.Where(p => sectionCodes.Contains(p.SectionCode))
                        .Where(p => employeesTypes.Count == 0 || employeesTypes.Contains(p.EmployeeType.Value))
                        .Select(p => new EmployeeModel
                        {
                            EmployeeCode = p.EmployeeCode,
                            EMail = p.EMail,
                            Name = p.Name,
                            Arabic_Name = p.Arabic_Name,
                            CurrencyCode = p.CurrencyCode,
                            BirthDate = p.BirthDate,
                            Mobile = p.Mobile
                        }).ToList();
                }
                else
                {
                    List<int> lstIds = model.LstEmployees.Select(x => x.EmployeeCode).ToList();
                    lstEmployees = dbContext.Employees.Where(p => lstIds.Contains(p.EmployeeCode))
                        .Where(p => employeesTypes.Count == 0 || employeesTypes.Contains(p.EmployeeType.Value))
                        .Select(p => new EmployeeModel
                        {
                            EmployeeCode = p.EmployeeCode,
                            EMail = p.EMail,
                            Name = p.Name,
                            Arabic_Name = p.Arabic_Name,
                            CurrencyCode = p.CurrencyCode,
                            BirthDate = p.BirthDate,
                            Mobile = p.Mobile
                        }).ToList();
                }

                // For each allowed employee, a row is inserted if none exists for this batch.
                // Otherwise the row gets the current address and is reset to IsSent 0 with a null
                // SentDate, so a resend starts from a pending state.
                using (IDbConnection dbConnection = new SqlConnection(ConnectionString))
                {
                    foreach (EmployeeModel employee in lstEmployees.Where(p => lstEmpPaySlips.Contains(p.EmployeeCode)))
                    {
                        try
                        {
                            int records = dbConnection.Query<int>("SELECT Count(EmailPaySlipDetailCode) from [dbo].[EmailPaySlipDetail] where EmailPaySlipCode = @emailPaySlipCode and EmployeeCode = @employeeCode", new
                            {
                                emailPaySlipCode = model.EmailPaySlipCode,
                                employeeCode = employee.EmployeeCode
                            }).FirstOrDefault();
                            string Query = records == 0 ? "insert into [dbo].[EmailPaySlipDetail] (EmailPaySlipCode,EmployeeCode,EMail,IsSent) values(@emailPaySlipCode, @employeeCode, @email, 0)" : "update [dbo].[EmailPaySlipDetail] set EMail=@email,IsSent=0,SentDate=NULL where EmployeeCode = @employeeCode and EmailPaySlipCode = @emailPaySlipCode";
                            dbConnection.Execute(Query, new
                            {
                                emailPaySlipCode = model.EmailPaySlipCode,
                                employeeCode = employee.EmployeeCode,
                                email = employee.EMail
                            });
                        }
                        catch (Exception)
                        {
                            // The rethrow stops the loop and skips SendNotification for the whole
                            // batch.
                            throw;
                        }
                    }
                }
                // Sends to the list selected above and records each outcome on the rows just
                // written.
                this.SendNotification(lstEmployees, model);
            }
            else if (model.GroupCodes.Count > 0)
            {
                // Group route: each group gets one mail, sent to the group's own address, that
                // carries its members' slips.
                EmailEmployeesGroupRepository repository = new EmailEmployeesGroupRepository(ConnectionString, this.LanguageId);
                List<EmailEmployeesGroupModel> lstGroups = repository.GetByIdz(model.GroupCodes);
                foreach (EmailEmployeesGroupModel item in lstGroups)
                {
                    List<int> lstIds = model.LstEmployees.Select(x => x.EmployeeCode).ToList();
                    // Passes the group id (0 when it is null) and the codes picked in the model,
                    // and gets back the member codes to include.
                    List<int> empCodes = repository.GetEmailGroupEmployees(item.EmailEmployeesGroupId.GetValueOrDefault(), lstIds);
                    string groupEmail = item.EMail;
                    List<EmployeeModel> emps = this.SendEmailPayslipGroup(model, empCodes, groupEmail);
                    // A group whose member list came back empty is skipped, so no mail and no
                    // detail updates happen for it.
                    if (emps.Count > 0)
                    {
                        this.SendNotificationGroup(emps, model, item);
                    }
                }
                // Ends here so that the raw-query route below does not run as well.
                return;
            }
            else
            {
                // A resend picks active employees with an e-mail who are not yet marked sent in
                // this batch. A first send picks the period's rows from that year's ResultNet
                // table joined to Employees. In the format string, {0} is the year and is used
                // both as the table suffix and as the PYear filter, and {1} is the period.
                string query = model.Resend ? "SELECT EmployeeType,EmployeeCode, CurrencyCode, EMail, BirthDate,Name,Arabic_Name from [dbo].[Employees] where Active = 1 and email !='' and [EmployeeCode] not in (select EmployeeCode from dbo.[EmailPaySlipDetail] where EmailPaySlipCode = @emailPaySlipCode and IsSent = 1)"
               : string.Format("SELECT Employees.EmployeeType, ResultNet.EmployeeCode, ResultNet.Period,ResultNet.CurrencyCode, Employees.EMail,Employees.BirthDate,ResultNet.Name,ResultNet.Arabic_Name FROM dbo.ResultNet{0} as ResultNet LEFT JOIN dbo.Employees ON ResultNet.EmployeeCode = Employees.EmployeeCode and ResultNet.Period={1} and ResultNet.PYear={0} where  Employees.Active = 1  and Employees.email !='' ", model.PYear, model.Period);
                lstEmployees = this.SendEmailPayslip(model, query);
                // The second pass re-selects active employees, with or without an e-mail, whose
                // row in this batch is not marked sent. Employees sent successfully in the first
                // pass already have IsSent = 1 and are left out, while failures and anyone missed
                // by the first query are processed again.
                query = "SELECT EmployeeType,EmployeeCode, CurrencyCode, EMail, BirthDate,Name,Arabic_Name from [dbo].[Employees] where Active = 1 and [EmployeeCode] not in (select EmployeeCode from dbo.[EmailPaySlipDetail] where EmailPaySlipCode = @emailPaySlipCode and IsSent = 1)";
                lstEmployees = this.SendEmailPayslip(model, query);
            }
        }

        /// <summary>
        /// Prepares one group's members. It runs the employee query, keeps only members listed in
        /// empCodes who are allowed to receive, and writes or resets each member's detail row with
        /// the group address. The filtered list is returned for the group mail.
        /// </summary>
        private List<EmployeeModel> SendEmailPayslipGroup(EmailPaySlipModel model, List<int> empCodes, string groupEmail)
        {
            List<int> lstEmpPaySlips = dbContext.EmployeesExtend.Where(p => p.HeHasNoRightToReceiveTheSalaryReceipt.Value == false).Select(s => s.EmployeeExtendCode).ToList();
            // The resend query leaves out members already marked sent in this batch. The
            // first-send query takes all active employees, and the filters below narrow them to
            // the group.
            string query = model.Resend ? "SELECT EmployeeCode, CurrencyCode, EMail, BirthDate,Name,Arabic_Name from [dbo].[Employees] where Active = 1  and [EmployeeCode] not in (select EmployeeCode from dbo.[EmailPaySlipDetail] where EmailPaySlipCode = @emailPaySlipCode and IsSent = 1)"
               : "SELECT EmployeeCode, CurrencyCode, EMail, BirthDate,Name,Arabic_Name from [dbo].[Employees] where Active = 1  ";
            List<EmployeeModel> employees;
            using (IDbConnection dbConnection = new SqlConnection(ConnectionString))
            {
                // Dapper ignores the emailPaySlipCode parameter when the query text does not use
                // it, so one call serves both queries.
                employees = dbConnection.Query<EmployeeModel>(query, new { emailPaySlipCode = model.EmailPaySlipCode }).ToList();
                employees = employees.Where(p => empCodes.Contains(p.EmployeeCode)).ToList();
                employees = employees.Where(p => lstEmpPaySlips.Contains(p.EmployeeCode)).ToList();
                foreach (EmployeeModel employee in employees)
                {
                    try
                    {
                        int records = dbConnection.Query<int>("SELECT Count(EmailPaySlipDetailCode) from [dbo].[EmailPaySlipDetail] where EmailPaySlipCode = @emailPaySlipCode and EmployeeCode = @employeeCode", new
                        {
                            emailPaySlipCode = model.EmailPaySlipCode,
                            employeeCode = employee.EmployeeCode
                        }).FirstOrDefault();
                        string Query = records == 0 ? "insert into [dbo].[EmailPaySlipDetail] (EmailPaySlipCode,EmployeeCode,EMail,IsSent) values(@emailPaySlipCode, @employeeCode, @email, 0)" : "update [dbo].[EmailPaySlipDetail] set EMail=@email,IsSent=0,SentDate=NULL where EmployeeCode = @employeeCode and EmailPaySlipCode = @emailPaySlipCode";
                        dbConnection.Execute(Query, new
                        {
                            emailPaySlipCode = model.EmailPaySlipCode,
                            employeeCode = employee.EmployeeCode,
                            email = groupEmail
                        });
                    }
                    catch (Exception e)
                    {
                        // A failure for one member is appended to a daily file named Error plus
                        // the local date in yyyy-MM-dd form, kept in the image folder. The loop
                        // then moves on to the next member. The file is created on its first error
                        // of the day and appended to after that.
                        string _imagePath = ConfigurationManager.AppSettings["imagePhysicalPath"].ToString();

                        string Filename = "Error" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";

                        if (!System.IO.File.Exists(_imagePath + Filename))
                        {
                            var Errorfile = System.IO.File.CreateText(@_imagePath + Filename);
                            Errorfile.Write("\r\n" + e + DateTime.Now.ToString() + "\r\n");
                            Errorfile.Close();
                        }
                        else
                        {
                            var Errorfile = new System.IO.StreamWriter(@_imagePath + Filename, true);
                            Errorfile.Write("\r\n" + e + DateTime.Now.ToString() + "\r\n");
                            Errorfile.Close();
                        }
                    }
                }
            }
            return employees;
        }

        /// <summary>
        /// Sends one mail for a whole group. Each member's slip is attached, and the mail goes only
        /// to the group's address. AsNoTracking keeps the decrypted password below in memory, so no
        /// later SaveChanges on the context writes it back. Single throws unless exactly one
        /// PaySlip template type exists, and First throws if it has no template.
        /// </summary>
        private void SendNotificationGroup(List<EmployeeModel> lstEmployees, EmailPaySlipModel model, EmailEmployeesGroupModel employeesGroup)
        {
            EmailTemplateType emailTemplateType = this.dbContext.EmailTemplateTypes.AsNoTracking().Include(p => p.EmailTemplates).Include(p => p.EmailRecieverDetails).Single(p => p.EmailTemplateTypeCode == (byte)EmailTemplateTypes.PaySlip);
            EmailTemplate emailTemplate = emailTemplateType.EmailTemplates.First();
            if (emailTemplateType.HaveUserAccount)
            {
                emailTemplateType.SenderPassword = EncryptAndDecrypt.Decrypt(emailTemplateType.SenderPassword);
            }

            string companyName;
            using (IDbConnection dbConnection = new SqlConnection(this.ConnectionString))
            {
                // Takes the CompanyName from the first row returned, or null when the table is
                // empty. It is later printed in the report's Company formula.
                companyName = dbConnection.Query<string>("Select CompanyName from [dbo].[Company]", new { LanguageId = this.LanguageId == Languages.Arabic ? (int)Languages.Arabic : (int)Languages.English }).FirstOrDefault();
            }

            List<MailAddress> to = new List<MailAddress>();
            List<MailAddress> cc = new List<MailAddress>();
            List<MailAddress> bcc = new List<MailAddress>();
            // The only To address is the group's own, shown with the group's Arabic name.
            to.Add(new System.Net.Mail.MailAddress(employeesGroup.EMail, employeesGroup.GroupArabic_Name));

            List<Attachment> attachments = new List<Attachment>();
            Dictionary<int, string> slipErrors = new Dictionary<int, string>();
            foreach (EmployeeModel emp in lstEmployees)
            {
                // A failure for one employee drops only that employee's slip, and the group mail
                // still goes out with the rest; that employee is marked failed with its error.
                try
                {
                    int LocationCode;

                    using (IDbConnection dbConnection = new SqlConnection(ConnectionString))
                    {
                        // FirstOrDefault gives 0 when the employee has no row, so the logo lookup
                        // then uses location 0.
                        LocationCode =
                            dbConnection.Query<int>("SELECT LocationCode  from Employees where  EmployeeCode=@employeeCode",
                                new { employeeCode = emp.EmployeeCode }).FirstOrDefault();
                    }
                    DataTable logo = this.GetLogo(LocationCode);
                    // Returns null when the employee has no result for the period. That employee
                    // gets no attachment but is not recorded in slipErrors, so it still receives
                    // the group outcome below.
                    Attachment attachment = this.GetSalarySlip(emp, logo, model, companyName);
                    if (attachment != null)
                    {
                        attachments.Add(attachment);
                    }
                }
                catch (Exception e)
                {
                    slipErrors[emp.EmployeeCode] = e.Message;
                }
            }
            // Stays false unless a mail is actually sent.
            bool x = false;
            string reason = string.Empty;
            if (attachments.Count > 0)
            {
                PaySlipFields paySlipFields = new PaySlipFields();
                // Joins the year and period with " - ", so period 7 ends the text with " - 7". The
                // group's names fill the employee fields of the template model, and the code is
                // left empty.
                paySlipFields.SalaryDueMonth = string.Format("{0} - {1}", model.PYear, model.Period);
                paySlipFields.EmployeeName = employeesGroup.GroupName;
                paySlipFields.EmployeeArabicName = employeesGroup.GroupArabic_Name;
                paySlipFields.EmployeeCode = string.Empty;
                string body = this.RazorParse(emailTemplate.Body, paySlipFields);
                // Reports whether the mail went out and passes a failure reason back through the
                // ref parameter.
                x = to.SendMailWithEmbeddedImages(cc, bcc, attachments, emailTemplate.Subject, body, ImagePath,
                 emailTemplateType.SenderUserName
                     , emailTemplateType.SenderFrom
                     , emailTemplateType.SenderPassword
                     , emailTemplateType.SenderName
                     , emailTemplateType.SenderPort.ToString()
                     , emailTemplateType.SenderHostName
                     , ref reason, emailTemplateType.EnableSsl);
            }
            else
            {
                // No member produced a slip, so nothing is sent and every member is recorded as
                // not sent with this reason.
                reason = "Exception In Get Attachments";
            }
            // issent mirrors x, and a failure with no reason gets a default message.
            bool issent = x == true;
            if (!x)
            {
                reason = string.IsNullOrEmpty(reason) ? "There are error in send mail......" : reason;
                issent = false;
            }
            // Every member whose slip was made gets the same outcome and reason, and the group
            // address is recorded on the detail row.
            foreach (EmployeeModel employee in lstEmployees)
            {
                // Setting the group address here makes UpdateEmailPaySlipDetail store it as the
                // member's address.
                employee.EMail = employeesGroup.EMail;
                bool slipFailed = slipErrors.ContainsKey(employee.EmployeeCode);
                // For example, take members 10 and 11 where building 11's slip threw "X". If the
                // mail went out, 10 is marked sent with an empty reason and 11 is marked not sent
                // with reason "X".
                this.UpdateEmailPaySlipDetail(employee, model.EmailPaySlipCode.GetValueOrDefault(), issent && !slipFailed, slipFailed ? slipErrors[employee.EmployeeCode] : reason);
            }
        }

        /// <summary>
        /// Runs the given employee query and keeps only employees who are allowed to receive and
        /// who match the model's type, where 1 or 0 filters and any other value keeps everyone. It
        /// writes or resets each employee's detail row with their own address, then sends through
        /// SendNotification and returns the list it used.
        /// </summary>
        private List<EmployeeModel> SendEmailPayslip(EmailPaySlipModel model, string query)
        {
            List<int> lstEmpPaySlips = dbContext.EmployeesExtend.Where(p => p.HeHasNoRightToReceiveTheSalaryReceipt.Value == false).Select(s => s.EmployeeExtendCode).ToList();
            List<EmployeeModel> lstEmployees;
            using (IDbConnection dbConnection = new SqlConnection(ConnectionString))
            {
                // Queries that do not refer to @emailPaySlipCode simply ignore the parameter.
                lstEmployees = dbConnection.Query<EmployeeModel>(query, new { emailPaySlipCode = model.EmailPaySlipCode }).ToList();
                lstEmployees = lstEmployees.Where(p => lstEmpPaySlips.Contains(p.EmployeeCode)).ToList();
                if (model.EmployeeType == 1)
                {
                    lstEmployees = lstEmployees.Where(p => p.EmployeeType == 1).ToList();
                }
                else if (model.EmployeeType == 0)
                {
                    lstEmployees = lstEmployees.Where(p => p.EmployeeType == 0).ToList();
                }
                foreach (EmployeeModel employee in lstEmployees)
                {
                    try
                    {
                        int records = dbConnection.Query<int>("SELECT Count(EmailPaySlipDetailCode) from [dbo].[EmailPaySlipDetail] where EmailPaySlipCode = @emailPaySlipCode and EmployeeCode = @employeeCode", new
                        {
                            emailPaySlipCode = model.EmailPaySlipCode,
                            employeeCode = employee.EmployeeCode
                        }).FirstOrDefault();
                        string Query = records == 0 ? "insert into [dbo].[EmailPaySlipDetail] (EmailPaySlipCode,EmployeeCode,EMail,IsSent) values(@emailPaySlipCode, @employeeCode, @email, 0)" : "update [dbo].[EmailPaySlipDetail] set EMail=@email,IsSent=0,SentDate=NULL where EmployeeCode = @employeeCode and EmailPaySlipCode = @emailPaySlipCode";
                        dbConnection.Execute(Query, new
                        {
                            emailPaySlipCode = model.EmailPaySlipCode,
                            employeeCode = employee.EmployeeCode,
                            email = employee.EMail
                        });
                    }
                    catch (Exception e)
                    {
                        // The same daily error file as in SendEmailPayslipGroup. The failed
                        // employee's row is left as it was, and the loop continues.
                        string _imagePath = ConfigurationManager.AppSettings["imagePhysicalPath"].ToString();

                        string Filename = "Error" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";

                        if (!System.IO.File.Exists(_imagePath + Filename))
                        {
                            var Errorfile = System.IO.File.CreateText(@_imagePath + Filename);
                            Errorfile.Write("\r\n" + e + DateTime.Now.ToString() + "\r\n");
                            Errorfile.Close();
                        }
                        else
                        {
                            var Errorfile = new System.IO.StreamWriter(@_imagePath + Filename, true);
                            Errorfile.Write("\r\n" + e + DateTime.Now.ToString() + "\r\n");
                            Errorfile.Close();
                        }
                    }
                }
            }
            this.SendNotification(lstEmployees, model);
            return lstEmployees;
        }

        /// <summary>
        /// Chooses how to deliver based on the template's first To receiver. If that receiver type
        /// is neither Employee nor ModuleDistributed and SMS is off, the slips are bundled per
        /// receiver. If SMS is on, an SMS text goes to each employee who has a mobile number.
        /// Otherwise each employee gets their own mail with their own PDF.
        /// </summary>
        private void SendNotification(List<EmployeeModel> lstEmployees, EmailPaySlipModel model)
        {
            // Loaded without tracking so that the in-memory password decryption is never saved.
            EmailTemplateType emailTemplateType = this.dbContext.EmailTemplateTypes.AsNoTracking().Include(p => p.EmailTemplates).Include(p => p.EmailRecieverDetails).Single(p => p.EmailTemplateTypeCode == (byte)EmailTemplateTypes.PaySlip);
            EmailTemplate emailTemplate = emailTemplateType.EmailTemplates.First();
            if (emailTemplateType.HaveUserAccount)
            {
                emailTemplateType.SenderPassword = EncryptAndDecrypt.Decrypt(emailTemplateType.SenderPassword);
            }

            string companyName;
            using (IDbConnection dbConnection = new SqlConnection(this.ConnectionString))
            {
                companyName = dbConnection.Query<string>("Select CompanyName from [dbo].[Company]", new { LanguageId = this.LanguageId == Languages.Arabic ? (int)Languages.Arabic : (int)Languages.English }).FirstOrDefault();
            }

            // FirstOrDefault assumes the PaySlip template has a To receiver, since its
            // UserTypeCode is read directly.
            int userTypeCode = emailTemplateType.EmailRecieverDetails.FirstOrDefault(w => w.RecieverType == (int)RecieverTypes.To).UserTypeCode;
            if ((userTypeCode != (int)UserTypes.Employee) && (userTypeCode != (int)UserTypes.ModuleDistributed) && !emailTemplateType.IsSendViaSMS)
            {
                this.SendEmialByGroup(lstEmployees, model, emailTemplateType, emailTemplate, companyName, userTypeCode);
            }
            else if (emailTemplateType.IsSendViaSMS)
            {
                StringBuilder smsBody;
                // Employees without a mobile number are skipped and their rows stay pending.
                foreach (EmployeeModel employee in lstEmployees.Where(p => !string.IsNullOrEmpty(p.Mobile)))
                {
                    try
                    {
                        smsBody = new StringBuilder();
                        // The first SMS line is the template type's Arabic name followed by
                        // year-period, for example ending in "-7" for period 7.
                        smsBody.AppendLine(string.Format("{0} {1}-{2}", emailTemplateType.Arabic_Name, model.PYear, model.Period));
                        smsBody = this.GetSalarySlip(employee, model, smsBody);
                        this.SendSMS(smsBody, employee, model.EmailPaySlipCode.GetValueOrDefault());
                    }
                    catch (Exception e)
                    {
                        // Only the inner exception is logged here, so an error without one adds
                        // just the timestamp to the daily file.
                        string _imagePath = ConfigurationManager.AppSettings["imagePhysicalPath"].ToString();

                        string Filename = "Error" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";

                        if (!System.IO.File.Exists(_imagePath + Filename))
                        {
                            var Errorfile = System.IO.File.CreateText(@_imagePath + Filename);

                            Errorfile.Write("\r\n" + e.InnerException + DateTime.Now.ToString() + "\r\n");
                            Errorfile.Close();
                        }
                        else
                        {
                            var Errorfile = new System.IO.StreamWriter(@_imagePath + Filename, true);

                            Errorfile.Write("\r\n" + e.InnerException + DateTime.Now.ToString() + "\r\n");
                            Errorfile.Close();
                        }
                    }
                }
            }
            else
            {
                // One mail per employee. Any exception for an employee is swallowed, and that
                // employee's row keeps the pending state written earlier.
                foreach (EmployeeModel emp in lstEmployees)
                {
                    try
                    {
                        List<MailAddress> to = new List<MailAddress>();
                        List<MailAddress> cc = new List<MailAddress>();
                        List<MailAddress> bcc = new List<MailAddress>();
                        this.FillAddressesList(to, emailTemplateType, emp.EmployeeCode, cc, bcc);
                        // An employee with no resolvable To address gets no mail and no row
                        // update.
                        if (to.Count > 0)
                        {
                            PaySlipFields paySlipFields = new PaySlipFields();
                            paySlipFields.SalaryDueMonth = string.Format("{0} - {1}", model.PYear, model.Period);
                            paySlipFields.EmployeeName = emp.Name;
                            paySlipFields.EmployeeArabicName = emp.Arabic_Name;
                            paySlipFields.EmployeeCode = emp.EmployeeCode.ToString();
                            string body = this.RazorParse(emailTemplate.Body, paySlipFields);
                            List<Attachment> attachments = new List<Attachment>();
                            int LocationCode;
                            using (IDbConnection dbConnection = new SqlConnection(ConnectionString))
                            {
                                LocationCode =
                                    dbConnection.Query<int>("SELECT LocationCode  from Employees where  EmployeeCode=@employeeCode",
                                        new { employeeCode = emp.EmployeeCode }).FirstOrDefault();
                            }
                            DataTable logo = this.GetLogo(LocationCode);
                            Attachment attachment = this.GetSalarySlip(emp, logo, model, companyName);
                            attachments.Add(attachment);
                            // Holds only this employee, so the send outcome updates only their
                            // row.
                            List<EmployeeModel> EmpLst = lstEmployees.Where(x => x.EmployeeCode == emp.EmployeeCode).ToList();
                            // Despite its name, this is an ordinary synchronous call, and it
                            // records the outcome before the loop moves on.
                            this.SendMailWithEmbeddedImagesAsync(to, cc, bcc, attachments, emailTemplate.Subject, body,
                            emailTemplateType.SenderUserName
                            , emailTemplateType.SenderFrom
                            , emailTemplateType.SenderPassword
                            , emailTemplateType.SenderName
                            , emailTemplateType.SenderPort.ToString()
                            , emailTemplateType.SenderHostName
                            , EmpLst, model.EmailPaySlipCode.GetValueOrDefault(), emailTemplateType.EnableSsl);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Sends slips in bundles, one mail per receiver. The receiver of the first employee
        /// defines the current bundle. Every employee whose receiver has the same employee code has
        /// their slip attached, and the rest are passed to a recursive call where the first
        /// remaining employee defines the next bundle. For example, with employees A, B and C whose
        /// receivers are M, N and M, the first call mails M with the slips of A and C, and the
        /// recursive call mails N with B's slip.
        /// </summary>
        private void SendEmialByGroup(List<EmployeeModel> lstEmployees, EmailPaySlipModel model, EmailTemplateType emailTemplateType, EmailTemplate emailTemplate, string companyName, int userTypeCode)
        {
            CommonRepository repository = new CommonRepository(this.ConnectionString, this.LanguageId);
            EmployeeModel groupEmployee = repository.GeEmployeeReciever(userTypeCode, lstEmployees[0].EmployeeCode);
            List<MailAddress> to = new List<MailAddress>();
            List<MailAddress> cc = new List<MailAddress>();
            List<MailAddress> bcc = new List<MailAddress>();
            // Addresses are resolved for the first employee, and the whole bundle uses them.
            this.FillAddressesList(to, emailTemplateType, lstEmployees[0].EmployeeCode, cc, bcc);

            List<Attachment> attachments = new List<Attachment>();
            List<int> employeeGroupNotSend = new List<int>();
            List<int> employeeLstSend = new List<int>();
            foreach (EmployeeModel emp in lstEmployees)
            {
                int LocationCode;

                using (IDbConnection dbConnection = new SqlConnection(ConnectionString))
                {
                    LocationCode =
                        dbConnection.Query<int>("SELECT LocationCode  from Employees where  EmployeeCode=@employeeCode",
                            new { employeeCode = emp.EmployeeCode }).FirstOrDefault();
                }
                DataTable logo = this.GetLogo(LocationCode);
                EmployeeModel employee = repository.GeEmployeeReciever(userTypeCode, emp.EmployeeCode);
                // The first employee always matches its own receiver, so each call removes at
                // least one employee and the recursion ends.
                if (employee.EmployeeCode == groupEmployee.EmployeeCode)
                {
                    Attachment attachment = this.GetSalarySlip(emp, logo, model, companyName);
                    attachments.Add(attachment);
                    employeeLstSend.Add(emp.EmployeeCode);
                }
                else
                {
                    employeeGroupNotSend.Add(emp.EmployeeCode);
                }
            }
            // Without a To address nothing is sent, and the employees of this bundle keep their
            // pending rows.
            if (to.Count > 0)
            {
                PaySlipFields paySlipFields = new PaySlipFields();
                paySlipFields.SalaryDueMonth = string.Format("{0} - {1}", model.PYear, model.Period);
                paySlipFields.EmployeeName = groupEmployee.Name;
                paySlipFields.EmployeeArabicName = groupEmployee.Arabic_Name;
                paySlipFields.EmployeeCode = groupEmployee.EmployeeCode.ToString();
                string body = this.RazorParse(emailTemplate.Body, paySlipFields);
                // Only the employees whose slips were attached are updated with the outcome.
                List<EmployeeModel> EmpLst = lstEmployees.Where(x => employeeLstSend.Contains(x.EmployeeCode)).ToList();
                this.SendMailWithEmbeddedImagesAsync(to, cc, bcc, attachments, emailTemplate.Subject, body,
                emailTemplateType.SenderUserName
                , emailTemplateType.SenderFrom
                , emailTemplateType.SenderPassword
                , emailTemplateType.SenderName
                , emailTemplateType.SenderPort.ToString()
                , emailTemplateType.SenderHostName
                , EmpLst, model.EmailPaySlipCode.GetValueOrDefault(), emailTemplateType.EnableSsl);
            }
            // Employees with a different receiver go to the next recursive round.
            if (employeeGroupNotSend.Count > 0)
            {
                lstEmployees = lstEmployees.Where(x => employeeGroupNotSend.Contains(x.EmployeeCode)).ToList();
                this.SendEmialByGroup(lstEmployees, model, emailTemplateType, emailTemplate, companyName, userTypeCode);
            }
        }

        /// <summary>
        /// Records the SMS for one employee. Passing a non-empty body makes
        /// UpdateEmailPaySlipDetail store FullMobile as the address and the text as MessageBody.
        /// </summary>
        private void SendSMS(StringBuilder smsBody, EmployeeModel employee, int emailPaySlipCode)
        {
            bool isSent = true;
            string reason = string.Empty;
            if (!isSent)
                reason = string.IsNullOrEmpty(reason) ? "There are error in send SMS ......" : reason;
            this.UpdateEmailPaySlipDetail(employee, emailPaySlipCode, isSent, reason, smsBody.ToString());
        }

        private StringBuilder GetSalarySlip(EmployeeModel employee, EmailPaySlipModel model, StringBuilder smsBody)
        {
            using (IDbConnection dbConnection = new SqlConnection(this.ConnectionString))
            {
                List<PaySlipSmsModel> PaySlip = dbConnection.Query<PaySlipSmsModel>(string.Format("SELECT R.BandCode, b.Name, b.Arabic_Name, R.PYear, R.Period, R.LineValue, R.EmployeeCode FROM [dbo].[Results{0}{1:00}] R INNER JOIN basis b ON R.BandCode=B.BandCode AND B.Hide=0 where EmployeeCode={2}", model.PYear, model.Period, employee.EmployeeCode)).ToList();
                smsBody.AppendLine("الاستحقاقات:");
                PaySlip.Where(x => x.LineValue > 0).ToList().ForEach(x => smsBody.AppendLine(string.Format("{0}:{1}", x.Arabic_Name, x.LineValue)));
                smsBody.AppendLine(string.Format("اجمالي الاستحقاقات:{0}", PaySlip.Where(x => x.LineValue > 0).Sum(x => x.LineValue)));
                smsBody.AppendLine("الاستقطاعات:");
                PaySlip.Where(x => x.LineValue < 0).ToList().ForEach(x => smsBody.AppendLine(string.Format("{0}:{1}", x.Arabic_Name, x.LineValue * -1)));
                smsBody.AppendLine(string.Format("اجمالي الاستقطاعات:{0}", PaySlip.Where(x => x.LineValue < 0).Sum(x => x.LineValue) * -1));
                double salaryNet = PaySlip.Sum(x => x.LineValue) > 0 ? PaySlip.Sum(x => x.LineValue) : PaySlip.Sum(x => x.LineValue) * -1;
                smsBody.AppendLine(string.Format("صافي الراتب:{0}", salaryNet));
            }
            return smsBody;
        }

        /// <summary>
        /// Builds one employee's PDF payslip. It returns null when that year's ResultNet table has
        /// no row for the employee in the period. Otherwise it loads the report data, fills the
        /// Crystal template and its subreports, and exports the result to PDF, password-protected
        /// if the model asks for it.
        /// </summary>
        private Attachment GetSalarySlip(EmployeeModel employee, DataTable logo, EmailPaySlipModel model, string companyName)
        {
            StringBuilder str_sql = new StringBuilder();

            str_sql.Append(string.Format("select * from dbo.ResultNet{0} as ResultNet where EmployeeCode = {1} and Period= {2} ;", model.PYear, employee.EmployeeCode, model.Period));
            using (DataSet dataSetCheckResultNet = new DataSet())
            {
                SqlDataAdapter objDACheck = new SqlDataAdapter(str_sql.ToString(), ConnectionString);
                objDACheck.Fill(dataSetCheckResultNet);
                if (dataSetCheckResultNet.Tables[0].Rows.Count > 0)
                {
                    StringBuilder reportQuery = new StringBuilder();
                    // Fifteen result sets are read in one batch. The DataSet receives them in
                    // query order, and the names below are given by position, so adding, removing
                    // or reordering a query here means renumbering those names to keep the
                    // report's table names matched.
                    reportQuery.Append(string.Format("select * from dbo.ResultNet{0} as ResultNet where EmployeeCode = {1};", model.PYear, employee.EmployeeCode));
                    reportQuery.Append("select * from dbo.Currencies;");
                    reportQuery.Append("select * from dbo.Banks;");
                    // The period is padded to two digits in the table name, so year Y with period
                    // 3 reads the Results table named Y followed by 03, limited to the model's
                    // calculation number.
                    reportQuery.Append(string.Format("select * from dbo.Results{0}{1} as Results where EmployeeCode = {2} and CalculateNumber = {3};", model.PYear, model.Period.ToString("00"), employee.EmployeeCode, model.CalculateNumber));
                    reportQuery.Append("select * from dbo.Basis;");
                    reportQuery.Append("select * from dbo.Basis as Basis_1;");
                    reportQuery.Append("select * from dbo.Periods;");
                    reportQuery.Append("select * from dbo.SaveVacations where EmployeeCode = " + employee.EmployeeCode + ";");
                    reportQuery.Append("select * from dbo.TimeSheet where EmployeeCode = " + employee.EmployeeCode + ";");
                    reportQuery.Append(string.Format("select * from dbo.SaveAirTicket where EmployeeCode = {0} and PYear = {1} and Period = {2};", employee.EmployeeCode, model.PYear, model.Period.ToString("00")));
                    reportQuery.Append(string.Format("select * from dbo.SaveIndemnity where EmployeeCode = {0} and PYear = {1} and Period = {2};", employee.EmployeeCode, model.PYear, model.Period.ToString("00")));
                    reportQuery.Append(string.Format("select * from dbo.ResultNetFinalPaymentAll where EmployeeCode = {0} and PYear = {1} and Period = {2} ;", employee.EmployeeCode, model.PYear, model.Period.ToString("00")));
                    reportQuery.Append(string.Format("select [CostCenter],[BandCode],[AccountCode] from dbo.CostCenterAndAccountDistribution ;"));
                    reportQuery.Append(string.Format("select * from dbo.ResultNetExtension where EmployeeCode = {0};", employee.EmployeeCode));
                    reportQuery.Append(string.Format("select * from dbo.Employees where EmployeeCode = {0};", employee.EmployeeCode));

                    using (DataSet DatasetRpt = new DataSet())
                    {
                        SqlDataAdapter objDA = new SqlDataAdapter(reportQuery.ToString(), this.ConnectionString);
                        objDA.Fill(DatasetRpt);

                        DatasetRpt.Tables[0].TableName = "ResultNet";
                        DatasetRpt.Tables[1].TableName = "Currencies";
                        DatasetRpt.Tables[2].TableName = "Banks";
                        DatasetRpt.Tables[3].TableName = "Results";
                        DatasetRpt.Tables[4].TableName = "Basis";
                        DatasetRpt.Tables[5].TableName = "Basis_1";
                        DatasetRpt.Tables[6].TableName = "Periods";
                        DatasetRpt.Tables[7].TableName = "SaveVacations";
                        DatasetRpt.Tables[8].TableName = "TimeSheet";
                        DatasetRpt.Tables[9].TableName = "SaveAirTicket";
                        DatasetRpt.Tables[10].TableName = "SaveIndemnity";
                        DatasetRpt.Tables[11].TableName = "ResultNetFinalPaymentAll";
                        DatasetRpt.Tables[12].TableName = "CostCenterAndAccountDistribution";
                        DatasetRpt.Tables[13].TableName = "ResultNetExtension";
                        DatasetRpt.Tables[14].TableName = "Employees";

                        // A copy of the logo table is added as the "Logo" table, so the caller's
                        // table stays outside this DataSet.
                        DatasetRpt.Tables.Add(logo.Copy());

                        string Path = ConfigurationManager.AppSettings["imagePhysicalPath"].ToString();

                        // Employees with CurrencyCode 0 get one template and all others get the
                        // second template.
                        string _RptFileName = employee.CurrencyCode == 0 ? "201.rpt" : "450.rpt";
                        using (ReportDocument reportDocument = new ReportDocument())
                        {
                            string reportpath = this.ReportPath + ConfigurationManager.AppSettings["Database"] + "\\";

                            reportDocument.Load(System.IO.Path.Combine(reportpath, _RptFileName));

                            // The subreports are read from the settings SubreportName1 through
                            // SubreportName{SubreportNo}, and each one gets the same DataSet. A
                            // missing SubreportNo converts to 0, so no subreport is set.
                            int subreportsCount = Convert.ToInt32(ConfigurationManager.AppSettings["SubreportNo"]);
                            for (int i = 1; i < subreportsCount + 1; i++)
                            {
                                string subreportCode = ConfigurationManager.AppSettings["SubreportName" + i.ToString()].ToString();
                                reportDocument.Subreports[subreportCode].SetDataSource(DatasetRpt);
                            }
                            reportDocument.SetDataSource(DatasetRpt);
                            // The company name is wrapped in single quotes so that the formula
                            // treats it as a string literal.
                            reportDocument.DataDefinition.FormulaFields["Company"].Text = "'" + companyName + "'";

                            System.IO.Stream oStream = reportDocument.ExportToStream(ExportFormatType.PortableDocFormat);
                            // The stream is rewound so that the attachment reads the PDF from its
                            // first byte.
                            oStream.Seek(0, System.IO.SeekOrigin.Begin);
                            reportDocument.Close();
                            reportDocument.Dispose();
                            // The name is built from the code, then -Name-, then the two-digit
                            // period, then the year. Employee 15 named Sam in period 3 gives
                            // "15-Sam-03" followed by the year and ".pdf".
                            var reportName = string.Format("{3}{2}{1}{0}.pdf", model.PYear, model.Period.ToString("00"), "-" + employee.Name + "-", employee.EmployeeCode);
                            if (model.PasswordProtection)
                            {
                                // The password is the birth year followed by the employee code, so
                                // employee 15 uses their birth year digits then "15".
                                var pass = string.Format("{0}{1}", employee.BirthDate.Value.Year, employee.EmployeeCode);

                                Byte[] bt = oStream.ProtectPDF(pass);
                                return new System.Net.Mail.Attachment(new MemoryStream(bt), reportName, "application/pdf");
                            }
                            return new System.Net.Mail.Attachment(oStream, reportName, "application/pdf");
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Builds the one-row "Logo" table that the report expects, with ID 1 and the PNG bytes of
        /// {ImagePath}{Database}_{locationCode}.png. For example, Database "Pay" and location 4
        /// read Pay_4.png. If anything fails, such as a missing file, the table is still returned
        /// and its row keeps a null Logo.
        /// </summary>
        private DataTable GetLogo(int locationCode)
        {
            DataTable table = new DataTable("Logo");

            try
            {
                DataColumn dtColumn;

                dtColumn = new DataColumn();
                dtColumn.ColumnName = "ID";
                table.Columns.Add(dtColumn);

                dtColumn = new DataColumn();
                dtColumn.ColumnName = "Logo";
                dtColumn.DataType = System.Type.GetType("System.Byte[]");
                dtColumn.AllowDBNull = true;
                table.Columns.Add(dtColumn);

                DataRow logoRow = table.Rows.Add();

                logoRow["ID"] = 1;

                var databaseName = System.Configuration.ConfigurationManager.AppSettings["Database"];

                var location = databaseName + "_" + locationCode.ToString();

                string ImagePath = this.ImagePath + location + ".png";

                //Convert Image to byte array
                System.Drawing.Image _image
                                    = System.Drawing.Image.FromFile(ImagePath);

                byte[] _imageStream = null;
                MemoryStream ms = new MemoryStream();
                _image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                _imageStream = ms.GetBuffer();

                logoRow["Logo"] = _imageStream;

                return table;
            }
            catch (Exception)
            {
                return table;
            }
        }

        /// <summary>
        /// Resolves the receivers configured on the template for one employee. Each receiver's user
        /// type is turned into an employee through CommonRepository, and null results are dropped.
        /// Cc receivers are added to the list passed fourth and Bcc receivers to the list passed
        /// fifth. SpecifiedEmails is split on commas, each address is also used as its display
        /// name, and MailAddress throws on an empty or malformed part, such as the empty part after
        /// a trailing comma.
        /// </summary>
        private void FillAddressesList(List<MailAddress> toAddresses, EmailTemplateType emailTemplateType, int empCode, List<MailAddress> bccAddresses, List<MailAddress> ccAddresses)
        {
            CommonRepository commonRepository = new CommonRepository(ConnectionString, this.LanguageId);
            // Only To receivers that resolve to an employee are added, each shown under the
            // employee's Arabic name.
            toAddresses.AddRange(emailTemplateType.EmailRecieverDetails.Where(w => w.RecieverType == (int)RecieverTypes.To).Select(item => commonRepository.GeEmployeeReciever(item.UserTypeCode, empCode)).Where(employee => employee != null).Select(employee => new MailAddress(employee.EMail, employee.Arabic_Name)));

            foreach (var item in emailTemplateType.EmailRecieverDetails.Where(w => w.RecieverType == (int)RecieverTypes.Cc))
            {
                EmployeeModel employee = commonRepository.GeEmployeeReciever(item.UserTypeCode, empCode);
                if (employee != null)
                {
                    bccAddresses.Add(new MailAddress(employee.EMail, employee.Arabic_Name));
                }

                if (string.IsNullOrEmpty(item.SpecifiedEmails))
                {
                }
                else
                {
                    string[] arrayEmail = item.SpecifiedEmails.Split(',');
                    bccAddresses.AddRange(arrayEmail.Select(email => new MailAddress(email, email)));
                }
            }

            foreach (var item in emailTemplateType.EmailRecieverDetails.Where(w => w.RecieverType == (int)RecieverTypes.Bcc))
            {
                EmployeeModel employee = commonRepository.GeEmployeeReciever(item.UserTypeCode, empCode);
                if (employee != null)
                {
                    ccAddresses.Add(new MailAddress(employee.EMail, employee.Arabic_Name));
                }

                if (string.IsNullOrEmpty(item.SpecifiedEmails))
                {
                }
                else
                {
                    string[] arrayEmail = item.SpecifiedEmails.Split(',');

                    ccAddresses.AddRange(arrayEmail.Select(email => new MailAddress(email, email)));
                }
            }
        }

        private string RazorParse(string body, object model)
        {
            string emailStaticModel = "@model " + model.GetType().FullName + Environment.NewLine + body;

            return Razor.Parse(emailStaticModel, model);
        }

        /// <summary>
        /// Sends one mail and records the same outcome and reason on the detail row of every
        /// employee in employeeLst. With no attachment entries nothing is sent, and each of those
        /// employees is marked not sent with a fixed reason.
        /// </summary>
        private void SendMailWithEmbeddedImagesAsync(List<MailAddress> to, List<MailAddress> bcc, List<MailAddress> cc, List<Attachment> attachments, string subject, string mailBody,
            string userName, string from, string password, string displyName, string portNo, string serverName, List<EmployeeModel> employeeLst, int emailPaySlipCode, bool enableSsl)
        {
            string reasonError = string.Empty;
            bool issent = false;
            if (attachments == null || attachments.Count == 0)
            {
                reasonError = "cant send paySlip because paySlip attachement empty";
            }
            else
            {
                issent = to.SendMailWithEmbeddedImages(bcc, cc, attachments, subject, mailBody, this.ImagePath, userName, from, password, displyName, portNo, serverName, ref reasonError, enableSsl);
            }
            if (issent)
            {
                foreach (EmployeeModel employee in employeeLst)
                {
                    this.UpdateEmailPaySlipDetail(employee, emailPaySlipCode, true, reasonError);
                }
            }
            else
            {
                // A failed send that gives no reason falls back to a generic message.
                reasonError = string.IsNullOrEmpty(reasonError) ? "There are error in send mail......" : reasonError;
                foreach (EmployeeModel employee in employeeLst)
                {
                    this.UpdateEmailPaySlipDetail(employee, emailPaySlipCode, false, reasonError);
                }
            }
        }

        /// <summary>
        /// Updates only an existing detail row. If no row matches the employee and batch, nothing
        /// is stored, which is why every send route writes or resets the rows first. SentDate takes
        /// the server's getdate() whether or not the send succeeded, and the stored address is the
        /// e-mail unless an SMS body is given, in which case it is FullMobile.
        /// </summary>
        private void UpdateEmailPaySlipDetail(EmployeeModel employee, int emailPaySlipCode, bool issent, string reasonError, string smsBody = "")
        {
            using (IDbConnection dbConnection = new SqlConnection(this.ConnectionString))
            {
                dbConnection.Execute("update [dbo].[EmailPaySlipDetail] set EMail=@email,IsSent=@IsSent,SentDate=getdate(),Reason=@reasonError, MessageBody=@messageBody where EmployeeCode = @employeeCode and EmailPaySlipCode = @emailPaySlipCode",
                   new
                   {
                       emailPaySlipCode = emailPaySlipCode,
                       employeeCode = employee.EmployeeCode,
                       email = string.IsNullOrEmpty(smsBody) ? employee.EMail : employee.FullMobile,
                       messageBody = smsBody,
                       issent = issent,
                       reasonError = reasonError
                   });
            }
        }
        #endregion
        #region IDisposable

        /// <summary>
        /// Standard dispose pattern. The context is released only on the first explicit call, and
        /// the flag is set in every case.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.dbContext.Dispose();
                }
            }
            this.disposed = true;
        }

        /// <summary>
        /// Releases the context and tells the garbage collector that no finalization is needed for
        /// this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        #endregion IDisposable
    }
}
