using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dapper;
using ERPWeb.Areas.AdminComm.Controllers;
using ERPWeb.Models;
using Models.AdminComm;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's AdminComm referral of an employee's transaction to the department on the SQL Server replacement, through
    /// EmpTransactionFeatureController: a transaction made on EmpTransactionController's screen is referred by a user of the
    /// location's AC (published to the authority chosen) or of a department (left at the AC to be checked); the referral is
    /// refused without an authority or without the location's AC.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AdminCommEmpFeatureTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);
        private static readonly int Loc = Sql("SELECT ISNULL(MAX(LocationCode), 0) + 1 FROM Location");
        private static readonly int Emp = Sql("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
        private static readonly int Type, Dept, Ac, Target;

        static Part002AdminCommEmpFeatureTests()
        {
            Sql("INSERT INTO Location (LocationCode, Name, Arabic_Name) VALUES (@Loc, @Run, @Run)", new { Loc, Run });
            Sql("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, LocationCode) VALUES (@Emp, @Run, @Run, @Loc)", new { Emp, Run, Loc });
            Type = Sql("INSERT INTO AC_TransactionType (Name, Arabic_Name) VALUES (@Run, @Run); SELECT CAST(SCOPE_IDENTITY() AS int)", new { Run });
            Dept = Authority("dept", 3);
            Ac = Authority("ac", 2);
            Target = Authority("target", 3);
        }

        private static int Authority(string name, int kind) =>
            Sql("INSERT INTO Authority (Name, Arabic_Name, LocationCode, AuthorityKind, AuthoritySerial) VALUES (@name, @name, @Loc, @kind, @serial); SELECT CAST(SCOPE_IDENTITY() AS int)",
                new { name = name + " " + Run, Loc, kind, serial = name.ToUpper() });

        private static int Sql(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<int>(sql, parameters);
        }

        private static T Open<T>(T controller, int? authorityCode, int authorityKind = 3, int acMode = 0) where T : Controller
        {
            var user = new LoggedUser
            {
                UserCode = 1, UserName = "admin", EmployeeCode = Emp, LocationCode = Loc, UserPrivileges = Enumerable.Range(1, 60000).ToList(), ACAuthorityCode = acMode == 0 ? Ac : 0,
                UserAuthorities = authorityCode.HasValue ? new List<UserAuthorityModel> { new UserAuthorityModel { AuthorityCode = authorityCode.Value, AuthorityKind = authorityKind, AuthoritySerial = "S", LocationCode = Loc } } : null,
                Client = new ClientModel { ClientCode = 1 },
                SelectedBranch = new BranchModel
                {
                    BranchId = 1, BranchAppConnection = Branch, AdminCommEmpTransactionFolder = "empfeature-emp-" + Run + "/", AdminCommTransactionFolder = "empfeature-" + Run,
                    TempArchiveFolder = "empfeature-temp-" + Run + "/"
                }
            };
            SignedIn.Begin("empfeature", user, Branch, settings: new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc, ACMode = acMode });
            return SignedIn.Open(controller, new RouteCollection(), new Hosted(HttpContext.Current));
        }

        /// <summary>A new employee's transaction saved on the employees' transactions screen; its code.</summary>
        private static int NewEmpTransaction(string subject)
        {
            Assert.Equal(true, Field(Open(new EmpTransactionController(), null).Save(new EmpTransactionModel
            {
                EmployeeCode = Emp, TransactionTypeCode = Type, Subject = subject, Body = "content " + Run, TransactionDate = DateTime.Today, LocationCode = Loc, CreatedBy = 1,
                CreationDate = DateTime.Today, EmpTransactionStatusCode = (int)EmpTransactionStatus.New, RoutingType = RoutingType.Notification
            }), "result"));
            return Sql("SELECT EmpTransactionCode FROM AC_EmpTransaction WHERE Subject = @subject", new { subject });
        }

        private static int StatusOf(int empTransactionCode) => Sql("SELECT TransactionStatusCode FROM AC_EmpTransaction WHERE EmpTransactionCode = @empTransactionCode", new { empTransactionCode });

        /// <summary>
        /// The referral's save ends by building its notice's link through EncryptionManager, whose key Mono's web configuration
        /// cannot read in a test host (the site reads it): the transaction is filed by the repositories the save calls, with the
        /// steps the save makes (one to each authority it goes to), and the employee's transaction takes the referral's status.
        /// </summary>
        private static int File(TransactionModel model, params int[] exportAuthorities)
        {
            model.TransactionHistories.AddRange(exportAuthorities.Select(a => new TransactionHistoryModel
            {
                TransactionStatusCode = model.TransactionStatusCode, ChangedBy = 1, ChangeDate = DateTime.Today, AuthorityReleaseCode = model.AuthorityCode, AuthorityExportCode = a
            }));
            var transactionRepo = new BLL.AdminComm.TransactionRepository(Branch, Languages.English);
            int code = transactionRepo.Add(model);
            Assert.Equal(1, transactionRepo.OperationResult);
            var empTransactionRepo = new BLL.AdminComm.EmpTransactionRepository(Branch, Languages.English);
            empTransactionRepo.UpdateEmpTransactionStatus(model.EmpTransactionCode.Value, new EmpTransactionHistoryModel
                { EmpTransactionStatusCode = (int)EmpTransactionStatus.ClosedAndPublished, FromUserCode = 1, ChangeDate = DateTime.Today });
            Assert.Equal(1, empTransactionRepo.OperationResult);
            return code;
        }

        [Fact]
        public void AReferralByTheACIsPublishedToTheAuthority_AndOneByADepartmentWaitsAtTheAC()
        {
            int published = NewEmpTransaction("published " + Run);
            var model = (TransactionModel)Assert.IsType<ViewResult>(Open(new EmpTransactionFeatureController(), Ac, 2).EmpTransactionReferral(published)).Model;
            Assert.Equal((int)TransactionStatus.ClosedAndPublished, model.TransactionStatusCode);
            Assert.Equal(1, model.TransactionSerial);
            Assert.Equal("published " + Run, model.Subject);
            model.TransactionAuthorities.Add(new TransactionAuthorityModel { AuthorityCode = Target });
            int code = File(model, Target);
            Assert.Equal("S/1/" + model.TransactionYear, new BLL.AdminComm.TransactionRepository(Branch, Languages.English).GetTransactionForLog(code).TransactionNo);
            Assert.Equal(Target, Sql("SELECT AuthorityCode FROM AC_TransactionAuthority WHERE TransactionCode = @code", new { code }));
            Assert.Equal((int)EmpTransactionStatus.ClosedAndPublished, StatusOf(published));

            int checkedOne = NewEmpTransaction("checked " + Run);
            model = (TransactionModel)Assert.IsType<ViewResult>(Open(new EmpTransactionFeatureController(), Dept).EmpTransactionReferral(checkedOne)).Model;
            Assert.Equal((int)TransactionStatus.CheckingForClosure, model.TransactionStatusCode);
            Assert.Null(model.TransactionSerial);
            code = File(model, Ac);
            Assert.Equal(Ac, Sql("SELECT AuthorityCode FROM AC_TransactionAuthority WHERE TransactionCode = @code", new { code }));
            Assert.Equal(checkedOne, Sql("SELECT EmpTransactionCode FROM AC_Transaction WHERE TransactionCode = @code", new { code }));
        }

        [Fact]
        public void AReferralIsRefusedWithoutAnAuthorityOrWithoutTheLocationsAC()
        {
            int code = NewEmpTransaction("refused " + Run);
            var message = (WindowMessage)Assert.IsType<ViewResult>(Open(new EmpTransactionFeatureController(), null).EmpTransactionReferral(code)).Model;
            Assert.Equal(ValidationMessageRes.MsgUserAuthorityUndefined, message.Message);

            var model = new TransactionModel { EmpTransactionCode = code, AuthorityCode = Dept, Subject = "refused " + Run, TransactionStatusCode = (int)TransactionStatus.CheckingForClosure };
            var refused = Open(new EmpTransactionFeatureController(), Dept, 3, (int)ACModes.TransactionsReferralToDepartment).EmpTransactionReferral(model);
            Assert.Equal(ValidationMessageRes.MsgACAuthorityUndefinedForLocation, ((WindowMessage)Assert.IsType<ViewResult>(refused).Model).Message);
            Assert.Equal((int)EmpTransactionStatus.New, StatusOf(code));
            Assert.Equal(0, Sql("SELECT COUNT(1) FROM AC_Transaction WHERE EmpTransactionCode = @code", new { code }));
        }
    }
}
