/*
 * Manages vacation-due email runs: one EmailVactionDue header per year and period, one
 * EmailVactionDueDetail row per targeted employee, and a per-employee PDF report sent by mail.
 * Reads go through the Entity Framework context, while sending uses Dapper on fresh SqlConnections
 * opened with the same connection string. SendVactionDue picks the employees by section, by email
 * group or from all active staff, and writes or resets their detail rows to unsent. It then hands
 * them to SendNotification or SendNotificationGroup, which render a Crystal Reports PDF through
 * GetVacationDueAttachment and GetLogo and fill the mail body with RazorEngine. After each send
 * attempt, UpdateEmailVactionDueDetail records the outcome on the existing detail row, so that row
 * has to be written before the mail goes out. Every path that picks employees to mail, and every
 * candidate list, keeps only employees whose EmployeesFlags row has
 * HeHasNoRightToReceiveVacationsBalancesReport set to false.
 */
using System;
using System.IO;
using System.Linq;
using System.Data;
using System.Net.Mail;
using System.Text;
using System.Drawing;
using System.Collections.Generic;

using Dapper;
using AutoMapper;
using System.Data.SqlClient;
using NotificationServiceDAL;
using CrystalDecisions.Shared;
using System.Drawing.Imaging;
using System.Configuration;
using System.Data.Entity;
using NotificationServiceModels;
using CrystalDecisions.CrystalReports.Engine;
using RazorEngine;


namespace NotificationServiceBLL
{
    /// <summary>
    /// Repository for vacation-due runs with int keys. Each instance owns one NotificationEntities
    /// context and must be disposed to release it.
    /// </summary>
    public   class EmailVactionDueRepository : BaseRepository, IRepository<EmailVactionDueModel, int>, IDisposable
    {
        #region Constructor
        /// <summary>
        /// Set by the first Dispose call, so the context is released at most once even if Dispose
        /// is called again.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// db context
        /// </summary>
        private readonly NotificationEntities dbContext;

        /// <summary>
        /// Folder from the imagePhysicalPath setting. GetLogo uses it for logo files, the mail
        /// sender receives it as its image folder, and the error logs are written there too. Paths
        /// are joined by plain concatenation, so the setting needs a trailing separator.
        /// </summary>
        private string ImagePath => ConfigurationManager.AppSettings["imagePhysicalPath"];
        /// <summary>
        /// Root folder of the report files. GetVacationDueAttachment appends the Database setting
        /// and a backslash to it.
        /// </summary>
        private string ReportPath => ConfigurationManager.AppSettings["reportPhysicalPath"];

        /// <summary>
        /// Both arguments go to the base class, whose ConnectionString and LanguageId members the
        /// methods below read. The EF context is opened on the same connection string, so the EF
        /// queries and the Dapper queries reach one database.
        /// </summary>
        public EmailVactionDueRepository(string connectionString,Languages languageId)
            : base(connectionString, languageId)
        {
            dbContext = new NotificationEntities(connectionString);
        }

        /// <summary>
        /// Dispose pattern: disposing is true when called from Dispose(), and only then is the
        /// managed context released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    dbContext.Dispose();
                }
            }
            this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime that finalization is not needed for this object once it has been
            // disposed explicitly.
            GC.SuppressFinalize(this);
        }
        #endregion Constructor
        /// <summary>
        /// Lists every header with creator and modifier names in the current language: Arabic_Name
        /// when LanguageId is Arabic, otherwise Name.
        /// </summary>
        public List<EmailVactionDueModel> GetAll()
        {

          return dbContext.EmailVactionDue
                .Include(p => p.CreatedByUser)
                .Include(p => p.ModifiedByUser)
                .Select(p => new EmailVactionDueModel
                {
                    EmailVactionDueCode = p.EmailVactionDueCode,
                    PYear = p.PYear,
                    Period = p.Period,
                    ConPeriod = p.ConPeriod,
                    CreatedByName = LanguageId == Languages.Arabic ? p.CreatedByUser.Arabic_Name : p.CreatedByUser.Name,
                    CreationDate = p.CreationDate,
                    ModifiedByName = LanguageId == Languages.Arabic ? p.ModifiedByUser.Arabic_Name : p.ModifiedByUser.Name,
                    ModificationDate = p.ModificationDate,
                    SectionCode = p.SectionCode,
                    Status = p.Status
                }).ToList();
        }

        /// <summary>
        /// Returns one header carrying the raw CreatedBy and ModifiedBy ids rather than names,
        /// which suits editing.
        /// </summary>
        public EmailVactionDueModel GetById(int id)
        {
            // Single throws InvalidOperationException when no header has this code.
            return dbContext.EmailVactionDue.Where(p => p.EmailVactionDueCode == id)
                .Select(p => new EmailVactionDueModel
                {
                    EmailVactionDueCode = p.EmailVactionDueCode,
                    PYear = p.PYear,
                    Period = p.Period,
                    ConPeriod = p.ConPeriod,
                    CreatedBy = p.CreatedBy,
                    CreationDate = p.CreationDate,
                    ModifiedBy = p.ModifiedBy,
                    ModificationDate = p.ModificationDate,
                    SectionCode = p.SectionCode,
                    Status = p.Status,
                }).Single();
        }

        /// <summary>
        /// Lists the detail rows of one header together with each employee's localized name and
        /// section.
        /// </summary>
        public List<EmailVactionDueDetailModel> GetEmailVactionDueDetails(int id)
        {
            // The rows are loaded into memory first because the indexed Select overload below runs
            // on the list, not on the database.
            var list = dbContext.EmailVactionDueDetail.Where(p => p.EmailVactionDueCode == id).Include(p => p.Employees).ToList();

            // AutoSerial numbers rows from 1 in load order; for example, the third row loaded gets
            // 3. SectionCode comes from the employee record, not from the detail row.
            return list.Select((p, i) => new EmailVactionDueDetailModel
            {
                EmailVactionDueDetailCode = p.EmailVactionDueDetailCode,
                EmailVactionDueCode = p.EmailVactionDueCode,
                EmployeeCode = p.EmployeeCode,
                EmployeeName = LanguageId == Languages.Arabic ? p.Employees.Arabic_Name : p.Employees.Name,
                EMail = p.EMail,
                IsSent = p.IsSent,
                SentDate = p.SentDate,
                AutoSerial = i + 1,
                SectionCode = p.Employees.SectionCode,
                Reason=p.Reason

            }).ToList();

        }

        /// <summary>
        /// Builds the candidate list for a run, using the first case that applies. A non-zero
        /// emailVactionDueCode shows the employees of that saved run with their send state.
        /// Otherwise, a non-null emailEmployeesGroupId lists the members of each group, addressed
        /// to the group's mailbox. Otherwise, sectionCode together with employeeType lists
        /// employees by section. Every case keeps only allowed employees whose Active value is 1 or
        /// 3, and a non-null sectionCode narrows all three cases.
        /// </summary>
        public List<EmailVactionDueDetailModel> GetEmployeeEmailVactionDueDetails(List<string> sectionCode, int? emailVactionDueCode
                                                                           ,List<int> emailEmployeesGroupId, byte employeeType)
        {
            // The query is composed lazily: each filter below adds a WHERE condition, and nothing
            // runs until a ToList call.
            IQueryable<Employee> employees = dbContext.Employees.Include(p => p.EmailVactionDueDetail);
            // Allowed employees are those with an EmployeesFlags row whose flag is false; an
            // employee without such a row is never listed. The codes are loaded now and sent back
            // as an IN list by the later Contains calls.
            List<int> lstEmpVactionDues = dbContext.EmployeesFlags.Where(p => p.HeHasNoRightToReceiveVacationsBalancesReport.Value == false).Select(s => s.EmployeeCode).ToList();
            if (sectionCode!=null)
            {
                employees = employees.Where(p => sectionCode.Contains(p.SectionCode));
            }
            // Both tests are needed because null and 0 each mean "no run" and fall through to the
            // group and section cases.
            if (emailVactionDueCode != 0 && emailVactionDueCode != null)
            {
                // The header must exist. If none matches, emailVactionDue is null and reading
                // Status throws NullReferenceException.
                var emailVactionDue = dbContext.EmailVactionDue.FirstOrDefault(p => p.EmailVactionDueCode == emailVactionDueCode);
                int? status = emailVactionDue.Status;
                // For a header with status 3, SectionCode is parsed as comma-separated email-group
                // ids. For example, "4,7" selects the members of groups 4 and 7.
                if (status == 3)
                {
                    List<int> emailEmployeesGroupCodes = new List<int>();
                    string[] groupCodes = emailVactionDue.SectionCode.Split(',');
                    foreach (var item in groupCodes)
                    {
                        // Convert.ToInt32 throws FormatException when a part is not a number.
                        int code = Convert.ToInt32(item);
                        emailEmployeesGroupCodes.Add(code);
                    }
                    // Member codes of all listed groups are loaded at once and applied to the lazy
                    // employee query as an IN list.
                    var employeeIdz = dbContext.EmailEmployeesGroupDetails.Where(p => emailEmployeesGroupCodes.Contains(p.EmailEmployeeGroupId))
                                                                     .Select(p => p.EmployeeCode).ToList();
                    employees = employees.Where(p => employeeIdz.Contains(p.EmployeeCode));

                }
                // EMail uses the employee's own address and falls back to the one stored on this
                // run's detail row when the employee's is empty. IsSent is false when the employee
                // has no detail row for the run.
                return employees.Where(w => lstEmpVactionDues.Contains(w.EmployeeCode) && (w.Active == 1 || w.Active == 3)).Select(p => new EmailVactionDueDetailModel
                {
                    EmployeeCode = p.EmployeeCode,
                    EmployeeName = LanguageId == Languages.Arabic ? p.Arabic_Name : p.Name,
                    EMail = p.EMail == "" ? p.EmailVactionDueDetail.FirstOrDefault(x => x.EmailVactionDueCode == emailVactionDueCode.Value).EMail : p.EMail,
                    IsSent = (p.EmailVactionDueDetail.FirstOrDefault(x => x.EmailVactionDueCode == emailVactionDueCode.Value) != null ? p.EmailVactionDueDetail.FirstOrDefault(x => x.EmailVactionDueCode == emailVactionDueCode.Value).IsSent : false),
                    SentDate = p.EmailVactionDueDetail.FirstOrDefault(x => x.EmailVactionDueCode == emailVactionDueCode.Value).SentDate
                }).ToList();
            }
            else if (emailEmployeesGroupId != null)
            {
                // Results from all groups are concatenated, so an employee in two selected groups
                // appears twice, once under each group's address.
                List<EmailVactionDueDetailModel> result = new List<EmailVactionDueDetailModel>();
                foreach (int emailEmployeeGroupCode in emailEmployeesGroupId)
                {
                    // Loaded only for its EMail: every member listed for this group is addressed
                    // to that shared mailbox, not to the employee.
                    EmailEmployeesGroup employeeGroup = dbContext.EmailEmployeesGroup
                                                               .FirstOrDefault(p => emailEmployeeGroupCode == p.EmailEmployeesGroupId);



                    // Codes of this group's members, used as an IN list in the filter below.
                    var employeeIdz = dbContext.EmailEmployeesGroupDetails.Where(p => emailEmployeeGroupCode == p.EmailEmployeeGroupId)
                                                                             .Select(p => p.EmployeeCode).ToList();

                    // employeeType is ignored in this case. IsSent starts as false and SentDate as
                    // null because no run exists yet.
                    List<EmailVactionDueDetailModel> groupDetails = employees.Where(w => lstEmpVactionDues.Contains(w.EmployeeCode) && employeeIdz.Contains(w.EmployeeCode) &&( w.Active == 1 || w.Active == 3)).Select(p => new EmailVactionDueDetailModel
                    {
                        EmployeeCode = p.EmployeeCode,
                        EmployeeName = LanguageId == Languages.Arabic ? p.Arabic_Name : p.Name,
                        EMail = employeeGroup.EMail,
                        IsSent = false,
                        SentDate = null
                    }).ToList();

                    result.AddRange(groupDetails);

                }
                return result;
            }
            else
            {
                // employeeType 1 or 0 restricts the list to that type. Any other value, such as 2,
                // leaves employeesTypes empty, and the Count == 0 test below then turns the type
                // filter off.
                List<byte> employeesTypes = new List<byte>();
                if (employeeType == 1)
                {
                    employeesTypes.Add(1);
                }
                else if (employeeType == 0)
                {
                    employeesTypes.Add(0);
                }
                if (sectionCode != null)
                {
                    // When the type filter is active, each row needs a non-null EmployeeType,
                    // because Value is read.
                    return employees.Where(w => lstEmpVactionDues.Contains(w.EmployeeCode) && (w.Active == 1 || w.Active == 3)).Where(p => employeesTypes.Count == 0 || employeesTypes.Contains(p.EmployeeType.Value))
                                                               .Select(p => new EmailVactionDueDetailModel
                                                               {
                                                                   EmployeeCode = p.EmployeeCode,
                                                                   EmployeeName = LanguageId == Languages.Arabic ? p.Arabic_Name : p.Name,
                                                                   EMail = p.EMail,
                                                                   IsSent = false,
                                                                   SentDate = null
                                                               }).ToList();
                }
                else
                {
                    // With no run, no groups and no sections, nothing is selected, so the caller
                    // gets an empty list rather than every employee.
                    return new List<EmailVactionDueDetailModel>();
                }
            }
        }

        /// <summary>
        /// Inserts a new header and returns its code.
        /// </summary>
        public int Add(EmailVactionDueModel model)
        {

            // AutoMapper builds the entity from the model; the mapping setup decides which fields
            // carry over.
            EmailVactionDue entity = Mapper.Map<EmailVactionDueModel, EmailVactionDue>(model);
            dbContext.EmailVactionDue.Add(entity);
            var entityValidationErrors = dbContext.GetValidationErrors();
            // OperationResult receives SaveChanges' count of written rows.
            OperationResult = dbContext.SaveChanges();

            // The key is read after SaveChanges, so a database-generated code is available here.
            return entity.EmailVactionDueCode;
        }

        public void Edit(EmailVactionDueModel model)
        {
            OperationResult = 1;
        }

        public void Delete(int id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns true when another header, with a different code, already covers the same PYear,
        /// Period and ConPeriod. Excluding the model's own code lets an existing header be checked
        /// without matching itself.
        /// </summary>
        public bool CheckVactionDueDuplicate(EmailVactionDueModel model)
        {
            return dbContext.EmailVactionDue.Any(p => p.EmailVactionDueCode != model.EmailVactionDueCode && p.PYear == model.PYear
                                                     && p.Period == model.Period && p.ConPeriod == model.ConPeriod);
        }

        /// <summary>
        /// Month lookup list, with Arabic_Name or Name chosen by the current language.
        /// </summary>
        public List<EmailMonthModel> GetEmailMonths()
        {
            return dbContext.EmailMonths.Select(s => new EmailMonthModel
            {
                EmailMonthCode = s.EmailMonthCode,
                Name = LanguageId == Languages.Arabic ? s.Arabic_Name : s.Name
            }).ToList();
        }

        /// <summary>
        /// Targets a run by one of three routes. A non-empty SectionCode takes priority, then a
        /// non-empty GroupCodes list, then all active employees. model.EmailVactionDueCode must
        /// already name a saved header, because the detail rows are keyed on it. GroupCodes must be
        /// non-null when SectionCode is empty, because its Count is read.
        /// </summary>
        public void SendVactionDue(EmailVactionDueModel model)
        {
            // The allowed-employee codes are loaded once and applied in memory below.
            List<int> lstEmpVactionDues = dbContext.EmployeesFlags.Where(p => p.HeHasNoRightToReceiveVacationsBalancesReport.Value == false).Select(s => s.EmployeeCode).ToList();
            List<byte> employeesTypes = new List<byte>();

            // 1 or 0 restricts to that employee type; any other value leaves employeesTypes empty,
            // which turns the type filter off.
            if (model.EmployeeType == 1)
            {
                employeesTypes.Add(1);
            }
            else if (model.EmployeeType == 0)
            {
                employeesTypes.Add(0);
            }

            List<EmployeeModel> lstEmployees;

            // Section route: SectionCode holds comma-separated section codes.
            if (!string.IsNullOrEmpty(model.SectionCode))
            {
                // On resend, everyone in the listed sections is taken again. Otherwise, only the
                // employees the caller put in LstEmployees are taken. Both sets are narrowed by
                // employee type.
                if (model.Resend)
                {
                    string[] sectionCodes = model.SectionCode.Split(',');
                    lstEmployees = dbContext.Employees.Where(p => sectionCodes.Contains(p.SectionCode))
                        .Where(p => employeesTypes.Count == 0 || employeesTypes.Contains(p.EmployeeType.Value)).Select(p => new EmployeeModel
                        {
                            EmployeeCode = p.EmployeeCode,
                            EMail = p.EMail,
                            Name = p.Name,
                            Arabic_Name = p.Arabic_Name,
                            CurrencyCode = p.CurrencyCode,
                            BirthDate = p.BirthDate
                        }).ToList();
                }
                else
                {
                    // LstEmployees must be non-null here; only its codes are used, and the rest of
                    // each record is reloaded from the database.
                    List<int> lstIds = model.LstEmployees.Select(x => x.EmployeeCode).ToList();
                    lstEmployees = dbContext.Employees.Where(p => lstIds.Contains(p.EmployeeCode))
                        .Where(p => employeesTypes.Count == 0 || employeesTypes.Contains(p.EmployeeType.Value)).Select(p => new EmployeeModel
                        {
                            EmployeeCode = p.EmployeeCode,
                            EMail = p.EMail,
                            Name = p.Name,
                            Arabic_Name = p.Arabic_Name,
                            CurrencyCode = p.CurrencyCode,
                            BirthDate = p.BirthDate
                        }).ToList();
                }

                // One connection serves the whole upsert loop; Dapper opens and closes it around
                // each call when it is not already open.
                using (IDbConnection cn = new SqlConnection(ConnectionString))
                {
                    // Only allowed employees get a detail row. The same filter is applied again
                    // when mailing, so the stored rows and the mailed employees match.
                    foreach (var item in lstEmployees.Where(p => lstEmpVactionDues.Contains(p.EmployeeCode)))
                    {
                        try
                        {
                            // Counts existing detail rows for this run and employee to choose
                            // between insert and update.
                            int result = cn.Query<int>("SELECT Count(EmailVactionDueDetailCode) from [dbo].[EmailVactionDueDetail] where EmailVactionDueCode = @emailVactionDueCode and EmployeeCode = @employeeCode", new
                            {
                                emailVactionDueCode = model.EmailVactionDueCode,
                                employeeCode = item.EmployeeCode
                            }).FirstOrDefault();
                            // No row yet means insert. Otherwise, the existing row is reset to
                            // unsent with SentDate cleared, so a resend starts from a clean state.
                            // The row must exist before mailing because
                            // UpdateEmailVactionDueDetail only updates.
                            string query = result == 0 ? "insert into [dbo].[EmailVactionDueDetail] (EmailVactionDueCode,EmployeeCode,EMail,IsSent) values(@emailVactionDueCode, @employeeCode, @email, 0)"
                                                       : "update [dbo].[EmailVactionDueDetail] set EMail=@email,IsSent=0,SentDate=NULL where EmployeeCode = @employeeCode and EmailVactionDueCode = @emailVactionDueCode";

                            // The row stores the employee's own address as loaded above.
                            cn.Execute(query, new
                            {
                                emailVactionDueCode = model.EmailVactionDueCode,
                                employeeCode = item.EmployeeCode,
                                email = item.EMail
                            });
                        }
                        catch (Exception)
                        {
                            throw;
                        }

                    }

                }
                // Mails each employee individually; each send result is written back to the row
                // created above.
                SendNotification(lstEmployees.Where(p => lstEmpVactionDues.Contains(p.EmployeeCode)).ToList(), model);
            }
            else if (model.GroupCodes.Count > 0)
            {
                // Group route: each group is handled on its own, and each gets one combined email.
                EmailEmployeesGroupRepository employeesGroupRepository = new EmailEmployeesGroupRepository(ConnectionString,LanguageId);
                var lstEmployeeGroups = employeesGroupRepository.GetByIdz(model.GroupCodes);
                foreach (EmailEmployeesGroupModel employeesGroup in lstEmployeeGroups)
                {
                    List<int> lstIds = model.LstEmployees.Select(x => x.EmployeeCode).ToList();
                    // GetEmailGroupEmployees receives the group id and the codes from
                    // LstEmployees, and returns the codes to mail for this group.
                    List<int> employeeIdz = employeesGroupRepository.GetEmailGroupEmployees(employeesGroup.EmailEmployeesGroupId.GetValueOrDefault(), lstIds);
                    // Writes the detail rows addressed to the group's mailbox and returns the
                    // employees that passed its filters.
                    List<EmployeeModel> lstEmployeesByGroup = SendEmailVactionDueGroup(model, employeeIdz, employeesGroup.EMail);
                    // A group with no remaining employees gets no email at all.
                    if (lstEmployeesByGroup.Count > 0)
                    {
                        SendNotificationGroup(lstEmployeesByGroup, model, employeesGroup);
                    }
                }
            }
            else
            {
                string query;
                // Both queries skip employees with an empty email; the resend query also skips
                // anyone whose detail row for this run is already marked sent.
                if (model.Resend)    //Only employees who didn't receive email
                {
                    query = "SELECT EmployeeCode, CurrencyCode, EMail, BirthDate,Name,Arabic_Name,EmployeeType from [dbo].[Employees] where Active = 1 and email !='' " +
                                  "and [EmployeeCode] not in (select EmployeeCode from dbo.[EmailVactionDueDetail] where EmailVactionDueCode = @emailVactionDueCode and IsSent = 1)";
                }
                else
                {
                    query = "SELECT EmployeeCode, CurrencyCode, EMail, BirthDate,Name,Arabic_Name,EmployeeType from [dbo].[Employees] where Active = 1 and email !='' ";
                }

                // First pass: mails the employees who have an address. Each detail row is updated
                // right after its send attempt, so by the second pass the successful sends are
                // already IsSent = 1.
                lstEmployees = SendEmailVactionDue(model, query);

                // Second pass: every active employee not yet marked sent for this run, including
                // those with an empty email. They get a detail row reset to unsent, and only those
                // with an address are mailed, so employees whose first attempt failed are tried
                // once more. Example: with three active employees, one sent, one failed and one
                // without an address, this pass writes rows for the last two and mails only the
                // failed one again.
                string unsentQuery= "SELECT EmployeeCode, CurrencyCode, EMail, BirthDate,Name,Arabic_Name,EmployeeType from [dbo].[Employees] where Active = 1 " +
                           "and [EmployeeCode] not in (select EmployeeCode from dbo.[EmailVactionDueDetail] where EmailVactionDueCode = @emailVactionDueCode and IsSent = 1)";

                // The returned list replaces lstEmployees from the first pass.
                lstEmployees = SendEmailVactionDue(model, unsentQuery);
            }
        }

        /// <summary>
        /// Loads active employees (leaving out already-sent ones on resend) and keeps those in
        /// empCodes that are allowed. It then upserts each detail row with the group's address
        /// instead of the employee's. No employee-type filter is applied on this route.
        /// </summary>
        private List<EmployeeModel> SendEmailVactionDueGroup(EmailVactionDueModel model, List<int> empCodes, String groupEmail)
        {
            // Same allowed-employee list as in the other routes.
            List<int> lstEmpVactionDues = dbContext.EmployeesFlags.Where(p => p.HeHasNoRightToReceiveVacationsBalancesReport.Value == false).Select(s => s.EmployeeCode).ToList();
            
            // No EmployeeType column is selected here, and no type filter reads it below.
            string query = model.Resend ? "SELECT EmployeeCode, CurrencyCode, EMail, BirthDate,Name,Arabic_Name from [dbo].[Employees] where Active = 1  " +
                                        "and [EmployeeCode] not in (select EmployeeCode from dbo.[EmailVactionDueDetail] where EmailVactionDueCode = @emailVactionDueCode and IsSent = 1)"
                                      : "SELECT EmployeeCode, CurrencyCode, EMail, BirthDate,Name,Arabic_Name from [dbo].[Employees] where Active = 1  ";
            List<EmployeeModel> lstEmployees;
            using (IDbConnection cn = new SqlConnection(ConnectionString))
            {
                // The whole active staff is loaded and narrowed in memory, so one query serves any
                // group.
                lstEmployees = cn.Query<EmployeeModel>(query, new
                {
                    emailVactionDueCode = model.EmailVactionDueCode
                }).ToList();
                // Keeps only members of this group, then only allowed employees.
                lstEmployees = lstEmployees.Where(p =>  empCodes.Contains(p.EmployeeCode)).ToList();  
                lstEmployees = lstEmployees.Where(p => lstEmpVactionDues.Contains(p.EmployeeCode)).ToList();  

                foreach (var item in lstEmployees)
                {
                    try
                    {
                        // Same insert-or-reset upsert as in the section route, keyed on run and
                        // employee.
                        int result = cn.Query<int>("SELECT Count(EmailVactionDueDetailCode) from [dbo].[EmailVactionDueDetail] where EmailVactionDueCode = @emailVactionDueCode and EmployeeCode = @employeeCode", new
                        {
                            emailVactionDueCode = model.EmailVactionDueCode,
                            employeeCode = item.EmployeeCode
                        }).FirstOrDefault();
                        string detailQuery = result == 0 ? "insert into [dbo].[EmailVactionDueDetail] (EmailVactionDueCode,EmployeeCode,EMail,IsSent) values(@emailVactionDueCode, @employeeCode, @email, 0)"
                                                   : "update [dbo].[EmailVactionDueDetail] set EMail=@email,IsSent=0,SentDate=NULL where EmployeeCode = @employeeCode and EmailVactionDueCode = @emailVactionDueCode";

                        // The row stores the group mailbox, matching where SendNotificationGroup
                        // sends the report.
                        cn.Execute(detailQuery, new
                        {
                            emailVactionDueCode = model.EmailVactionDueCode,
                            employeeCode = item.EmployeeCode,
                            email = groupEmail
                        });
                    }
                    catch (Exception ex)
                    {
                        // A failed upsert for one employee is logged and the loop continues. That
                        // employee stays in the returned list and is still included in the group's
                        // mail.
                        var physicalPath = ConfigurationManager.AppSettings["imagePhysicalPath"].ToString();
                        // One log file per day in the imagePhysicalPath folder, named "Error" plus
                        // the date as yyyy-MM-dd plus ".txt". It is created on first use and
                        // appended to afterwards; each entry is the exception text followed by the
                        // current time.
                        var logFile = "Error" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
                        if (!File.Exists(physicalPath + logFile))
                        {
                            var app = File.CreateText(physicalPath + logFile);
                            app.Write("\r\n" + ex + DateTime.Now.ToString() + "\r\n");
                            app.Close();
                        }
                        else
                        {
                            var app = new StreamWriter(physicalPath + logFile, true);
                            app.Write("\r\n" + ex + DateTime.Now.ToString() + "\r\n");
                            app.Close();
                        }
                    }
                }
            }
            return lstEmployees;
        }

        /// <summary>
        /// Sends one email to the group's mailbox with one PDF per employee. It then records the
        /// same outcome on every employee's detail row, except for employees whose own report
        /// failed.
        /// </summary>
        private void SendNotificationGroup(List<EmployeeModel> lstEmployees, EmailVactionDueModel model, EmailEmployeesGroupModel employeesGroup)
        {
            // AsNoTracking keeps the entity out of the context, so replacing SenderPassword with
            // its decrypted value cannot be saved back by a later SaveChanges, such as the one in
            // Add. Single throws unless exactly one template type has this code.
            EmailTemplateType emailTemplateType = dbContext.EmailTemplateTypes.AsNoTracking()
                                                           .Include(p => p.EmailTemplates)
                                                           .Include(p => p.EmailRecieverDetails)
                                                           .Single(p => p.EmailTemplateTypeCode == (int)EmailTemplateTypes.EmailVactionDue);

            // First throws when the type has no templates; only the first template's subject and
            // body are used.
            EmailTemplate emailTemplate = emailTemplateType.EmailTemplates.First();
            if (emailTemplateType.HaveUserAccount)
            {
                // Decryption happens only when the template type uses a sender account; the plain
                // value lives only on this untracked object.
                emailTemplateType.SenderPassword = EncryptAndDecrypt.Decrypt(emailTemplateType.SenderPassword);
            }

            string companyName;
            using (IDbConnection cn = new SqlConnection(ConnectionString))
            {
                // Only the first Company row's name is used, and companyName is null when the
                // table is empty.
                companyName = cn.Query<string>("Select CompanyName from [dbo].[Company]", new
                {
                    type = LanguageId == Languages.Arabic ? 1 : 2
                }).FirstOrDefault();
            }
            List<System.Net.Mail.MailAddress> toAddresses = new List<MailAddress>();
            List<System.Net.Mail.MailAddress> bccAddresses = new List<MailAddress>();
            List<System.Net.Mail.MailAddress> ccAddresses = new List<MailAddress>();

            // The group mailbox is the only recipient; bcc and cc stay empty on this route, unlike
            // in SendNotification.
            toAddresses.Add(new System.Net.Mail.MailAddress(employeesGroup.EMail, employeesGroup.GroupArabic_Name));

            // Collects the PDFs for every employee into the single message.
            List<Attachment> attachments = new List<Attachment>();
            // Maps an employee code to the message of the exception that stopped that employee's
            // report, so the mail can still go out with the other attachments.
            Dictionary<int, string> reportErrors = new Dictionary<int, string>();
            foreach (EmployeeModel employee in lstEmployees)
            {
                try
                {
                    int locationCode;
                    using (IDbConnection cn = new SqlConnection(ConnectionString))
                    {
                        // An employee with no row yields location 0 from FirstOrDefault.
                        locationCode = cn.Query<int>("SELECT LocationCode  from Employees where  EmployeeCode=@employeeCode",
                                               new { employeeCode = employee.EmployeeCode }
                                               ).FirstOrDefault();
                    }

                    DataTable logo = GetLogo(locationCode);
                    // A null result means there is no VacationDue row for that employee and year.
                    // It adds no attachment and records no error, so that employee's row later
                    // follows the mail outcome.
                    var attachment = GetVacationDueAttachment(employee, logo, model, companyName);
                    if (attachment != null)
                    {
                        attachments.Add(attachment);
                    }
                }
                catch(Exception ex) { reportErrors[employee.EmployeeCode] = ex.Message; }
            }
            
            VactionDueFields vactionDueFields = new VactionDueFields();
            // Written as year, a spaced dash, then the period; for example, Period 3 gives the
            // year followed by " - 3".
            vactionDueFields.VactionDueMonth = $"{model.PYear} - {model.Period}";
            vactionDueFields.EmployeeName = employeesGroup.GroupName;
            vactionDueFields.EmployeeArabicName = employeesGroup.GroupArabic_Name;
            // EmployeeCode is blank because the body addresses the group, not one employee.
            vactionDueFields.EmployeeCode = string.Empty;

            // The body is rendered once, since every employee in the group shares the same
            // message.
            string body = RazorParse(emailTemplate.Body, vactionDueFields);

            string errorMessage = string.Empty;

            // SendMailWithEmbeddedImages is called on the To list, and errorMessage receives its
            // failure text through ref.
            bool isEmailSent = toAddresses.SendMailWithEmbeddedImages(bccAddresses, ccAddresses,attachments, emailTemplate.Subject, body, ImagePath, emailTemplateType.SenderUserName, emailTemplateType.SenderFrom, emailTemplateType.SenderPassword, emailTemplateType.SenderName, emailTemplateType.SenderPort.ToString(), emailTemplateType.SenderHostName,ref errorMessage,
                                                                   emailTemplateType.EnableSsl);


            bool issent = true;
            if (isEmailSent == false)
            {
                // A failed send without text still gets a generic message, so Reason is not left
                // empty on a row that was not sent.
                errorMessage = string.IsNullOrEmpty(errorMessage) ? "There are error in send mail......" : errorMessage;
                issent = false;
            }
            //Update
            foreach (var item in lstEmployees)
            {
                // The row is stamped with the group address, matching what
                // SendEmailVactionDueGroup stored.
                item.EMail = employeesGroup.EMail;
                bool reportFailed = reportErrors.ContainsKey(item.EmployeeCode);
                // Example: the mail is sent but employee 12's report threw. Employee 12 is saved
                // as unsent with the report message, while the others are saved as sent with an
                // empty Reason.
                UpdateEmailVactionDueDetail(item, model.EmailVactionDueCode.GetValueOrDefault(), issent && !reportFailed, reportFailed ? reportErrors[item.EmployeeCode] : errorMessage);
            }
        }

        private List<EmployeeModel> SendEmailVactionDue(EmailVactionDueModel model, string query)
        {
            // Same allowed-employee list as in the other routes.
            List<int> lstEmpVactionDues = dbContext.EmployeesFlags.Where(p => p.HeHasNoRightToReceiveVacationsBalancesReport.Value == false).Select(s => s.EmployeeCode).ToList();
            List<byte> employeesTypes = new List<byte>();
            // 1 or 0 restricts to that employee type; any other value leaves the list empty and
            // disables the filter.
            if (model.EmployeeType == 1)
            {
                employeesTypes.Add(1);
            }
            else if (model.EmployeeType == 0)
            {
                employeesTypes.Add(0);
            }



            List<EmployeeModel> lstEmployees;
            using (IDbConnection cn = new SqlConnection(ConnectionString))
            {
                lstEmployees = cn.Query<EmployeeModel>(query, new
                {
                    emailVactionDueCode = model.EmailVactionDueCode
                }).ToList();
                // Allowed-employee filter applied in memory after loading.
                lstEmployees = lstEmployees.Where(p => lstEmpVactionDues.Contains(p.EmployeeCode)).ToList();   
                // With a filter active, every row needs a non-null EmployeeType or Value throws.
                // With no filter, the Count == 0 test short-circuits and the value is not read.
                lstEmployees = lstEmployees.Where(p => employeesTypes.Count == 0 || employeesTypes.Contains(p.EmployeeType.Value)).ToList();

                foreach (var item in lstEmployees)
                {
                    try
                    {
                        // Insert-or-reset upsert: no row means insert; otherwise, IsSent goes back
                        // to 0 and SentDate is cleared.
                        int result = cn.Query<int>("SELECT Count(EmailVactionDueDetailCode) from [dbo].[EmailVactionDueDetail] where EmailVactionDueCode = @emailVactionDueCode and EmployeeCode = @employeeCode", new
                        {
                            emailVactionDueCode = model.EmailVactionDueCode,
                            employeeCode = item.EmployeeCode
                        }).FirstOrDefault();
                        string detailQuery = result == 0 ? "insert into [dbo].[EmailVactionDueDetail] (EmailVactionDueCode,EmployeeCode,EMail,IsSent) values(@emailVactionDueCode, @employeeCode, @email, 0)"
                                                   : "update [dbo].[EmailVactionDueDetail] set EMail=@email,IsSent=0,SentDate=NULL where EmployeeCode = @employeeCode and EmailVactionDueCode = @emailVactionDueCode";

                        // Stores the employee's own address on the row.
                        cn.Execute(detailQuery, new
                        {
                            emailVactionDueCode = model.EmailVactionDueCode,
                            employeeCode = item.EmployeeCode,
                            email = item.EMail
                        });
                    }
                    catch (Exception ex)
                    {
                        // A failed upsert is logged to the daily file and the loop continues with
                        // the next employee.
                        var physicalPath = ConfigurationManager.AppSettings["imagePhysicalPath"].ToString();
                        var logFile = "Error" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
                        if (!File.Exists(physicalPath + logFile))
                        {
                            var app = File.CreateText(physicalPath + logFile);
                            app.Write("\r\n" + ex + DateTime.Now.ToString() + "\r\n");
                            app.Close();
                        }
                        else
                        {
                            var app = new StreamWriter(physicalPath + logFile, true);
                            app.Write("\r\n" + ex + DateTime.Now.ToString() + "\r\n");
                            app.Close();
                        }
                    }
                }
            }

            // Mailing starts after the connection is closed. The returned list is the filtered
            // set, including employees whose upsert failed.
            SendNotification(lstEmployees, model);
            return lstEmployees;
        }
        /// <summary>
        /// Mails each employee who has a non-empty address their own PDF. Recipients come from the
        /// template's receiver settings through FillAddressesList; the employee's own address only
        /// decides whether they are mailed.
        /// </summary>
        private void SendNotification(List<EmployeeModel> lstEmployees, EmailVactionDueModel model)
        {
            // Untracked load, so the decrypted password set below is never saved back.
            EmailTemplateType emailTemplateType = dbContext.EmailTemplateTypes.AsNoTracking()
                                                            .Include(p => p.EmailTemplates)
                                                            .Include(p => p.EmailRecieverDetails)
                                                            .Single(p => p.EmailTemplateTypeCode == (int)EmailTemplateTypes.EmailVactionDue);

            EmailTemplate emailTemplate = emailTemplateType.EmailTemplates.First();
            if (emailTemplateType.HaveUserAccount)
            {
                emailTemplateType.SenderPassword = EncryptAndDecrypt.Decrypt(emailTemplateType.SenderPassword);
            }
            string companyName;
            using (IDbConnection cn = new SqlConnection(ConnectionString))
            {
                companyName = cn.Query<string>("Select CompanyName from [dbo].[Company]", new
                {
                    type = LanguageId == Languages.Arabic ? 1 : 2
                }).FirstOrDefault();
            }
            // Employees with an empty address are skipped here, but their detail rows were already
            // written as unsent.
            foreach (var employee in lstEmployees.Where(p => !string.IsNullOrEmpty(p.EMail)))
            {
                try
                {
                    List<System.Net.Mail.MailAddress> toAddresses = new List<System.Net.Mail.MailAddress>();
                    List<System.Net.Mail.MailAddress> bccAddresses = new List<MailAddress>();
                    List<System.Net.Mail.MailAddress> ccAddresses = new List<MailAddress>();

                    // Resolves To, Bcc and Cc recipients for this employee from the template's
                    // receiver details.
                    FillAddressesList(toAddresses, emailTemplateType, employee.EmployeeCode, bccAddresses, ccAddresses);
                    // When no To recipient resolves for this employee, nothing is sent and the
                    // detail row keeps the unsent state from the upsert.
                    if (toAddresses.Count > 0)
                    {

                        // Template fields for one employee; the month text is year, a spaced dash,
                        // then the period.
                        VactionDueFields vactionDueFields = new VactionDueFields();
                        vactionDueFields.VactionDueMonth = $"{model.PYear} - {model.Period}";
                        vactionDueFields.EmployeeName = employee.Name;
                        vactionDueFields.EmployeeArabicName = employee.Arabic_Name;
                        vactionDueFields.EmployeeCode = employee.EmployeeCode.ToString();

                        // The body is rendered per employee because the name and code differ.
                        string body = RazorParse(emailTemplate.Body, vactionDueFields);

                        // Location decides which logo file GetLogo loads; an employee with no row
                        // yields 0.
                        int locationCode;
                        using (IDbConnection cn = new SqlConnection(ConnectionString))
                        {
                            locationCode = cn.Query<int>("SELECT LocationCode  from Employees where  EmployeeCode=@employeeCode",
                                                   new { employeeCode = employee.EmployeeCode }
                                                   ).FirstOrDefault();
                        }

                        DataTable logo = GetLogo(locationCode);

                        // Each message carries only this employee's report.
                        List<System.Net.Mail.Attachment> attachments = new List<System.Net.Mail.Attachment>();
                        System.Net.Mail.Attachment attachment = GetVacationDueAttachment(employee, logo, model, companyName);
                        attachments.Add(attachment);

                        // Sends and records the outcome before the next employee is processed.
                        SendMailWithEmbeddedImagesAsync(toAddresses, bccAddresses, ccAddresses, attachments, emailTemplate.Subject, body, emailTemplateType.SenderUserName, emailTemplateType.SenderFrom
                                                        , emailTemplateType.SenderPassword, emailTemplateType.SenderName, emailTemplateType.SenderPort.ToString()
                                                        , emailTemplateType.SenderHostName, employee, model.EmailVactionDueCode.GetValueOrDefault(), emailTemplateType.EnableSsl);
                    }
                }
                catch (Exception ex)
                {
                    // An exception raised before the send result is recorded is logged with its
                    // inner exception, and the loop moves on. The detail row stays as the upsert
                    // set it.
                    var physicalPath = ConfigurationManager.AppSettings["imagePhysicalPath"].ToString();
                    var logFile = "Error" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
                    if (!File.Exists(physicalPath + logFile))
                    {
                        var app = File.CreateText(physicalPath + logFile);
                        app.Write("\r\n" + ex.InnerException + DateTime.Now.ToString() + "\r\n");
                        app.Close();
                    }
                    else
                    {
                        var app = new StreamWriter(physicalPath + logFile, true);
                        app.Write("\r\n" + ex.InnerException + DateTime.Now.ToString() + "\r\n");
                        app.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the vacation-due PDF for one employee and year, or returns null when
        /// dbo.VacationDue has no row for them. The report is filled from one batch of sixteen
        /// statements plus the logo table, with the tables renamed to the names the report expects.
        /// </summary>
        private System.Net.Mail.Attachment GetVacationDueAttachment(EmployeeModel employee, DataTable logo, EmailVactionDueModel model, string companyName)
        {
            StringBuilder query = new StringBuilder();
            // Existence check only; the same rows are read again in the report batch.
            query.Append("select * from dbo.VacationDue where EmployeeCode = @employeeCode and PYear= @pYear ;");

            using (DataSet checkDataSet = new DataSet())
            {
                SqlDataAdapter checkAdapter = new SqlDataAdapter(query.ToString(), ConnectionString);
                checkAdapter.SelectCommand.Parameters.AddWithValue("@employeeCode", employee.EmployeeCode);
                // A null PYear is sent as DBNull; the SQL equality then matches no row, so the
                // method returns null.
                checkAdapter.SelectCommand.Parameters.AddWithValue("@pYear", (object)model.PYear ?? DBNull.Value);
                checkAdapter.Fill(checkDataSet);
                // No VacationDue row for this employee and year means there is no report to
                // attach.
                if (checkDataSet.Tables[0].Rows.Count > 0)
                {
                    // Statement order matters: Fill creates the tables in batch order, and the
                    // renaming below relies on the same index order.
                    StringBuilder reportQuery = new StringBuilder();
                    reportQuery.Append("select * from dbo.VacationDue  where EmployeeCode = @employeeCode and PYear= @pYear ;");
                    reportQuery.Append("select * from dbo.Location;");
                    reportQuery.Append("select * from dbo.EmployeesAndExtend where EmployeeCode = @employeeCode;");
                    reportQuery.Append("select * from dbo.Employees where EmployeeCode = @employeeCode;");
                    reportQuery.Append("select * from dbo.Positions;");
                    reportQuery.Append("select * from dbo.Religion;");
                    reportQuery.Append("select * from dbo.Divisions;");
                    reportQuery.Append("select * from dbo.Departments;");
                    reportQuery.Append("select * from dbo.Sections;");
                    reportQuery.Append("select * from dbo.GeneralTypes;");
                    reportQuery.Append("select * from dbo.Levels;");
                    reportQuery.Append("select * from dbo.CostCenter;");
                    reportQuery.Append("select * from dbo.VacationCalculationWays;");
                    // Leave records are limited to those whose FromDate falls in the report year.
                    reportQuery.Append("select * from dbo.LeaveTransaction where EmployeeCode = @employeeCode and Year(FromDate)=@pYear;");
                    reportQuery.Append("select * from dbo.VacationType;");
                    reportQuery.Append("select * from dbo.EmployeeEducationData where EmployeeCode = @employeeCode;");

                    using (DataSet ds = new DataSet())
                    {
                        // Same parameters as the existence check, bound to the whole batch.
                        SqlDataAdapter sda = new SqlDataAdapter(reportQuery.ToString(), ConnectionString);
                        sda.SelectCommand.Parameters.AddWithValue("@employeeCode", employee.EmployeeCode);
                        sda.SelectCommand.Parameters.AddWithValue("@pYear", (object)model.PYear ?? DBNull.Value);
                        sda.Fill(ds);

                        // Names the sixteen result tables, in batch order, to match the report's
                        // data sources.
                        ds.Tables[0].TableName = "VacationDue";
                        ds.Tables[1].TableName = "Location";
                        ds.Tables[2].TableName = "EmployeesAndExtend";
                        ds.Tables[3].TableName = "Employees";
                        ds.Tables[4].TableName = "Positions";
                        ds.Tables[5].TableName = "Religion";
                        ds.Tables[6].TableName = "Divisions";
                        ds.Tables[7].TableName = "Departments";
                        ds.Tables[8].TableName = "Sections";
                        ds.Tables[9].TableName = "GeneralTypes";
                        ds.Tables[10].TableName = "Levels";
                        ds.Tables[11].TableName = "CostCenter";
                        ds.Tables[12].TableName = "VacationCalculationWays";
                        ds.Tables[13].TableName = "LeaveTransaction";
                        ds.Tables[14].TableName = "VacationType";
                        ds.Tables[15].TableName = "EmployeeEducationData";
                        // A copy of the Logo table is added as the seventeenth table.
                        ds.Tables.Add(logo.Copy());

                        string filename = "690.rpt";
                        string physicalPath = ConfigurationManager.AppSettings["imagePhysicalPath"].ToString();

                        using (ReportDocument reportDoc = new ReportDocument())
                        {
                            // Report file path: ReportPath, then the Database setting as a
                            // subfolder, then the fixed report file name.
                            string fullpath = ReportPath + ConfigurationManager.AppSettings["Database"] + "\\";
                            reportDoc.Load(Path.Combine(fullpath, filename));
                            reportDoc.SetDataSource(ds);
                            // Company is set as a quoted string-literal formula; MyMonth and
                            // ConMonth get Period and ConPeriod as numeric formula text.
                            reportDoc.DataDefinition.FormulaFields["Company"].Text = "'" + companyName + "'";
                            reportDoc.DataDefinition.FormulaFields["MyMonth"].Text = model.Period.ToString();
                            reportDoc.DataDefinition.FormulaFields["ConMonth"].Text = model.ConPeriod.ToString();

                            // Renders the filled report as PDF into a stream that stays open after
                            // the report document is closed.
                            Stream stream = reportDoc.ExportToStream(ExportFormatType.PortableDocFormat);

                            // Rewinds so the attachment or ProtectPDF reads the PDF from its first
                            // byte.
                            stream.Seek(0, SeekOrigin.Begin);
                            reportDoc.Close();
                            reportDoc.Dispose();
                            // Period is padded to two digits (for example, 3 becomes "03") and
                            // followed directly by PYear.
                            string fileName = $"VactionDue{employee.Name}-{employee.EmployeeCode}-{model.Period.ToString("00")}{model.PYear}.pdf";
                            if (model.PasswordProtection)
                            {
                                // The password is the birth year followed by the employee code;
                                // for example, code 42 appended to a four-digit year gives six
                                // characters. BirthDate must have a value here, or Value throws.
                                string password = employee.BirthDate.Value.Year + employee.EmployeeCode.ToString();
                                byte[] file = stream.ProtectPDF(password);
                                // The protected bytes are wrapped in a new MemoryStream for the
                                // attachment.
                                return new System.Net.Mail.Attachment(new MemoryStream(file), fileName, "application/pdf");
                            }
                            else
                            {
                                // Unprotected case: the exported stream itself becomes the
                                // attachment content.
                                return new System.Net.Mail.Attachment(stream, fileName, "application/pdf");
                            }
                        }

                    }
                }
                else
                {
                    // Callers treat null as "no report for this employee".
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns a one-row table named Logo, holding ID 1 and the location's logo as PNG bytes.
        /// The file is ImagePath plus the Database setting, an underscore, the location code and
        /// ".png"; for example, location 5 gives "&lt;Database&gt;_5.png".
        /// </summary>
        private DataTable GetLogo(int locationCode)
        {
            DataTable dataTable = new DataTable("Logo");
            try
            {
                DataColumn PkCol = new DataColumn("ID");
                dataTable.Columns.Add(PkCol);
                DataColumn img = new DataColumn("Logo");
                // The byte-array column type lets the report read the logo as an image field.
                img.DataType = System.Type.GetType("System.Byte[]");
                img.AllowDBNull = true;
                dataTable.Columns.Add(img);
                // The row is added before the file is read, so it exists even when loading fails.
                DataRow newRow = dataTable.Rows.Add();
                newRow.SetField<int>("ID", 1);
                string dbName = ConfigurationManager.AppSettings["Database"];
                string imageName = dbName + "_" + locationCode.ToString();
                string fullImagePath = ImagePath + imageName + ".png";
                // Image.FromFile throws when the file is missing or not a readable image.
                Image i = Image.FromFile(fullImagePath);
                byte[] bytes = null;
                MemoryStream ms = new MemoryStream();
                i.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                bytes = ms.GetBuffer();
                newRow.SetField<byte[]>("Logo", bytes);
                return dataTable;
            }
            catch (Exception)
            {
                // Any failure returns the table as built so far, normally the row with ID 1 and a
                // null Logo, so the report still renders without a logo.
                return dataTable;
            }
        }

        /// <summary>
        /// Appends recipients for one employee from the template's receiver details. To entries
        /// resolve only through GeEmployeeReciever for their user type, while Bcc and Cc entries
        /// add both the resolved employee and any comma-separated SpecifiedEmails. Entries that
        /// resolve to null are skipped, and the lists are appended to, not cleared.
        /// </summary>
        private void FillAddressesList(List<MailAddress> toAddresses, EmailTemplateType emailTemplateType, int empCode, List<MailAddress> bccAddresses
                                        , List<MailAddress> ccAddresses)
        {
            CommonRepository commonRepository = new CommonRepository(ConnectionString, LanguageId);

            // One receiver detail can yield at most one To address, shown with the employee's
            // Arabic_Name.
            toAddresses.AddRange(emailTemplateType.EmailRecieverDetails.Where(w => w.RecieverType == (int)RecieverTypes.To)
                   .Select(item => commonRepository.GeEmployeeReciever(item.UserTypeCode, empCode))
                   .Where(employee => employee != null)
                   .Select(employee => new MailAddress(employee.EMail, employee.Arabic_Name)));

            foreach (var item in emailTemplateType.EmailRecieverDetails.Where(w => w.RecieverType == (int)RecieverTypes.Bcc))
            {
                EmployeeModel employee = commonRepository.GeEmployeeReciever(item.UserTypeCode, empCode);
                if (employee != null)
                {
                    bccAddresses.Add(new MailAddress(employee.EMail, employee.Arabic_Name));
                }
                // Fixed extra addresses are added whether or not an employee resolved for this
                // detail.
                if (string.IsNullOrEmpty(item.SpecifiedEmails) == false)
                {
                    // Each comma-separated entry becomes its own address, with the address itself
                    // as display name; two entries give two addresses.
                    string[] emails = item.SpecifiedEmails.Split(',');
                    bccAddresses.AddRange(emails.Select(email => new MailAddress(email, email)));
                }
            }

            // Same rules as Bcc, applied to the Cc receiver details.
            foreach (var item in emailTemplateType.EmailRecieverDetails.Where(w => w.RecieverType == (int)RecieverTypes.Cc))
            {
                EmployeeModel employee = commonRepository.GeEmployeeReciever(item.UserTypeCode, empCode);
                if (employee != null)
                {
                    ccAddresses.Add(new MailAddress(employee.EMail, employee.Arabic_Name));
                }

                if (string.IsNullOrEmpty(item.SpecifiedEmails) == false)
                {
                    string[] emails = item.SpecifiedEmails.Split(',');
                    ccAddresses.AddRange(emails.Select(email => new MailAddress(email, email)));
                }
            }
        }

        /// <summary>
        /// Renders an email template against a model with RazorEngine.
        /// </summary>
        private string RazorParse(string body, object model)
        {
            // Prepends an @model line naming the model's full type, so the template is compiled
            // against that type.
            String template = "@model " + model.GetType().FullName + Environment.NewLine + body;
            // Razor.Parse compiles and runs the template with the given model and returns the
            // output text.
            return Razor.Parse(template, model);
        }

        /// <summary>
        /// Runs synchronously: the send finishes and the detail row is updated before returning,
        /// which the two-pass route in SendVactionDue depends on.
        /// </summary>
        private void SendMailWithEmbeddedImagesAsync(List<System.Net.Mail.MailAddress> to, List<MailAddress> bcc, List<System.Net.Mail.MailAddress> cc
                                        , List<System.Net.Mail.Attachment> attachments
                                        , string subject
                                        , string mailBody, string userName, string from, string password, string displyName, string portNo, String serverName
                                        , EmployeeModel employee, int emailVactionDueCode, bool enableSsl)
        {
            string errorMessage = string.Empty;
            // errorMessage receives the sender's failure text through ref.
            bool issent = to.SendMailWithEmbeddedImages(bcc, cc, attachments, subject, mailBody, ImagePath, userName, from, password, displyName, portNo, serverName, ref errorMessage,
                                                          enableSsl);
            if (issent)
            {
                UpdateEmailVactionDueDetail(employee, emailVactionDueCode, true, errorMessage);
            }
            else
            {
                // Failed sends without text get a generic message, so Reason always explains an
                // unsent row.
                errorMessage = string.IsNullOrEmpty(errorMessage) ? "There are error in send mail......" : errorMessage;
                UpdateEmailVactionDueDetail(employee, emailVactionDueCode, false, errorMessage);
            }
        }

        /// <summary>
        /// Only updates, so a detail row for this employee and run must already exist; otherwise no
        /// row changes.
        /// </summary>
        private void UpdateEmailVactionDueDetail(EmployeeModel employee, int emailVactionDueCode, bool issent, string reasonError)
        {
            using (IDbConnection cn = new SqlConnection(ConnectionString))
            {
                // SentDate is set to the database server's current time on success and failure
                // alike, and EMail is overwritten with employee.EMail.
                cn.Execute("update [dbo].[EmailVactionDueDetail] set EMail=@email,IsSent=@IsSent,SentDate=getdate(),Reason=@reasonError where EmployeeCode = @employeeCode and EmailVactionDueCode = @emailVactionDueCode", new
                {
                    emailVactionDueCode = emailVactionDueCode,
                    employeeCode = employee.EmployeeCode,
                    email = employee.EMail,
                    IsSent = issent,
                    reasonError = reasonError
                });
            }
        }
    }
}
