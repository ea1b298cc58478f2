using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dapper;
using ERPWeb.Areas.AdminComm.Controllers;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.AdminComm.Resources;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's AdminComm employees' transactions on the SQL Server replacement, through EmpTransactionController: admin (signed
    /// in as the run's employee) sends a transaction along a one-step track (the employee's own user type) or to a user type;
    /// the employee's user receives it, asks for an update, gets it back and closes it.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AdminCommEmpTransactionTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
        private const int EmployeeUserType = 1, PlainUserType = 15;
        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);
        private static readonly int Loc = Sql("SELECT ISNULL(MAX(LocationCode), 0) + 1 FROM Location");
        private static readonly int Emp = Sql("SELECT ISNULL(MAX(EmployeeCode), 0) + 1 FROM Employee");
        private static readonly int EmpUser, Type, Track;

        static Part002AdminCommEmpTransactionTests()
        {
            Sql("INSERT INTO Location (LocationCode, Name, Arabic_Name) VALUES (@Loc, @Run, @Run)", new { Loc, Run });
            Sql("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, LocationCode) VALUES (@Emp, @Run, @Run, @Loc)", new { Emp, Run, Loc });
            EmpUser = Sql("INSERT INTO SecurityUser (UserName, EmployeeCode, LocationCode) VALUES (@Run, @Emp, @Loc); SELECT CAST(SCOPE_IDENTITY() AS int)", new { Run, Emp, Loc });
            Type = Sql("INSERT INTO AC_TransactionType (Name, Arabic_Name) VALUES (@Run, @Run); SELECT CAST(SCOPE_IDENTITY() AS int)", new { Run });
            Track = Sql("INSERT INTO AC_Track (Name, Arabic_Name) VALUES (@Run, @Run); SELECT CAST(SCOPE_IDENTITY() AS int)", new { Run });
            Sql("INSERT INTO AC_TrackDetail (TrackCode, UserTypeCode, StepNumber) VALUES (@Track, @EmployeeUserType, 1)", new { Track, EmployeeUserType });
        }

        private static int Sql(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<int>(sql, parameters);
        }

        private static EmpTransactionController Open(int userCode)
        {
            var user = new LoggedUser
            {
                UserCode = userCode, UserName = userCode == 1 ? "admin" : Run, EmployeeCode = Emp, LocationCode = Loc, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                Client = new ClientModel { ClientCode = 1 },
                SelectedBranch = new BranchModel { BranchId = 1, BranchAppConnection = Branch, AdminCommEmpTransactionFolder = "emptransactions-" + Run, TempArchiveFolder = "emptransactions-temp-" + Run }
            };
            SignedIn.Begin("emptransaction", user, Branch);
            var controller = new EmpTransactionController();
            return SignedIn.Open(controller, new RouteCollection(), new Hosted(HttpContext.Current));
        }

        private static EmpTransactionModel Transaction(string subject, EmpTransactionStatus status, RoutingType routing, int? userType = null) => new EmpTransactionModel
        {
            EmployeeCode = Emp, TransactionTypeCode = Type, Subject = subject, Body = "content " + Run, TransactionDate = DateTime.Today, LocationCode = Loc, CreatedBy = 1,
            CreationDate = DateTime.Today, EmpTransactionStatusCode = (int)status, RoutingType = routing, TrackCode = routing == RoutingType.Notification ? Track : (int?)null, UserTypeCode = userType
        };

        private static int CodeOf(string subject) => Sql("SELECT EmpTransactionCode FROM AC_EmpTransaction WHERE Subject = @subject", new { subject });

        private static int StatusOf(int code) => Sql("SELECT TransactionStatusCode FROM AC_EmpTransaction WHERE EmpTransactionCode = @code", new { code });

        private static List<EmpTransactionModel> Listed(int userCode) =>
            ((IEnumerable<EmpTransactionModel>)((DataSourceResult)Assert.IsType<JsonResult>(Open(userCode).EmpTransaction_Read(new DataSourceRequest { Page = 1, PageSize = 500 }, null)).Data).Data).ToList();

        [Fact]
        public void ASentTransactionReachesTheTracksUserWhoReceivesAndClosesIt_AndAClosedOneIsNotDeleted()
        {
            string subject = "track " + Run;
            Assert.Equal(true, Field(Open(1).Save(Transaction(subject, EmpTransactionStatus.Notified, RoutingType.Notification)), "result"));
            int code = CodeOf(subject);
            Assert.Equal((int)EmpTransactionStatus.Notified, StatusOf(code));
            Assert.Contains(Listed(EmpUser), t => t.EmpTransactionCode == code);

            var details = Assert.IsType<ViewResult>(Open(EmpUser).Details(code, true));
            Assert.Equal(true, details.ViewData["IsLastStepInTrack"]);
            Assert.Equal(1, Sql("SELECT COUNT(1) FROM AC_EmpTransactionHistory WHERE EmpTransactionCode = @code AND ToUserCode = @EmpUser AND IsRecieved = 1", new { code, EmpUser }));

            Assert.Equal(true, Field(Open(EmpUser).CloseTransaction(code, "done"), "result"));
            Assert.Equal((int)EmpTransactionStatus.Closed, StatusOf(code));
            var deleted = Open(1).Delete(code);
            Assert.Equal(false, Field(deleted, "result"));
            Assert.Equal(EmpTransactionRes.MsgTransactionAlreadyClosed, Field(deleted, "message"));
        }

        [Fact]
        public void AnUpdateAskedGoesBackToTheSenderWhoSendsTheNewContentOn()
        {
            string subject = "update " + Run;
            Assert.Equal(true, Field(Open(1).Save(Transaction(subject, EmpTransactionStatus.Notified, RoutingType.UserType, EmployeeUserType)), "result"));
            int code = CodeOf(subject);
            var received = Transaction(subject, EmpTransactionStatus.Notified, RoutingType.UserType);
            received.EmpTransactionCode = code;

            Assert.Equal(EmpTransactionRes.CommentRequired, Field(Open(EmpUser).UpdateTransaction(received), "message"));
            received.Comment = "please add the date";
            Assert.Equal(true, Field(Open(EmpUser).UpdateTransaction(received), "result"));
            Assert.Equal((int)EmpTransactionStatus.UpdateRequest, StatusOf(code));

            received.Body = "the date is today";
            received.Comment = "added";
            Assert.Equal(true, Field(Open(1).RequestUpdate(received), "result"));
            Assert.Equal((int)EmpTransactionStatus.Notified, StatusOf(code));
            Assert.Equal("the date is today", Assert.IsType<EmpTransactionModel>(Assert.IsType<ViewResult>(Open(EmpUser).Details(code, true)).Model).Body);
            using (var connection = new SqlConnection(Branch))
                Assert.Equal(new[] { EmpUser, 1, EmpUser }, connection.Query<int>("SELECT ToUserCode FROM AC_EmpTransactionHistory WHERE EmpTransactionCode = @code ORDER BY EmpTransactionHistoryCode", new { code }));
        }

        [Fact]
        public void ADraftIsDeleted_ASentOneIsNot_AndNoneIsSentWhereNoUserHoldsTheType()
        {
            string draft = "draft " + Run, sent = "sent " + Run;
            Assert.Equal(true, Field(Open(1).Save(Transaction(draft, EmpTransactionStatus.New, RoutingType.UserType)), "result"));
            Assert.Equal(true, Field(Open(1).Delete(CodeOf(draft)), "result"));
            Assert.Equal(0, CodeOf(draft));

            var refused = Open(1).Save(Transaction("nobody " + Run, EmpTransactionStatus.Notified, RoutingType.UserType, PlainUserType));
            Assert.Equal(false, Field(refused, "result"));
            Assert.Equal(EmpTransactionRes.MsgNotifiedUserNotExist, Field(refused, "message"));

            Assert.Equal(true, Field(Open(1).Save(Transaction(sent, EmpTransactionStatus.Notified, RoutingType.Notification)), "result"));
            Assert.Equal(EmpTransactionRes.MsgTransactionAlreadyRunning, Field(Open(1).Delete(CodeOf(sent)), "message"));
        }
    }
}
