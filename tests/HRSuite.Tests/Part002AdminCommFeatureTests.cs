using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dapper;
using ERPWeb.Areas.AdminComm.Controllers;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's AdminComm transaction features on the SQL Server replacement, through TransactionFeatureController with admin holding
    /// the run's office authority: a transaction closed there goes to the archive; one waiting elsewhere is not closed; a referral
    /// is taken back only by a user holding the transactions screen's privilege.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AdminCommFeatureTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);
        private static readonly int Loc = Sql("SELECT ISNULL(MAX(LocationCode), 0) + 1 FROM Location");
        private static readonly int Ceo, Office, Other, Ac;

        static Part002AdminCommFeatureTests()
        {
            Sql("INSERT INTO Location (LocationCode, Name, Arabic_Name) VALUES (@Loc, @Run, @Run)", new { Loc, Run });
            Ceo = Authority(1);
            Office = Authority(3);
            Other = Authority(3);
            Ac = Authority(2);
        }

        private static int Sql(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<int>(sql, parameters);
        }

        private static int Authority(int kind) =>
            Sql("INSERT INTO Authority (Name, Arabic_Name, LocationCode, AuthorityKind, AuthoritySerial) VALUES (@name, @name, @Loc, @kind, @Run); SELECT CAST(SCOPE_IDENTITY() AS int)",
                new { name = kind + " " + Run, Loc, kind, Run });

        private static T Open<T>(T controller, List<int> privileges = null) where T : BaseController
        {
            var user = new LoggedUser
            {
                UserCode = 1, UserName = "admin", EmployeeCode = 1, LocationCode = Loc, UserPrivileges = privileges ?? Enumerable.Range(1, 60000).ToList(), Client = new ClientModel { ClientCode = 1 },
                SelectedBranch = new BranchModel { BranchId = 1, BranchAppConnection = Branch },
                UserAuthorities = new List<UserAuthorityModel> { new UserAuthorityModel { AuthorityCode = Office, AuthorityKind = 3, LocationCode = Loc } },
                UserAuthorityCode = Office, CEOAuthorityCode = Ceo, ACAuthorityCode = Ac
            };
            SignedIn.Begin("feature", user, Branch);
            return SignedIn.Open(controller, new RouteCollection());
        }

        /// <summary>A transaction of the CEO waiting at the authority.</summary>
        private static int Sent(string subject, int authority) =>
            Sql("INSERT INTO AC_Transaction (Subject, AuthorityCode, TransactionStatusCode, TransactionDate, IsExternal, LocationCode) VALUES (@subject, @Ceo, 1, GETDATE(), 0, @Loc); " +
                "DECLARE @code INT = SCOPE_IDENTITY(); INSERT INTO AC_TransactionAuthority (TransactionCode, AuthorityCode, SendingDate) VALUES (@code, @authority, GETDATE()); SELECT @code",
                new { subject = subject + " " + Run, Ceo, Loc, authority });

        private static List<string> Archived() =>
            ((IEnumerable<TransactionModel>)((DataSourceResult)Assert.IsType<JsonResult>(Open(new TransactionArchiveController())
                .TransactionArchive_Read(new DataSourceRequest { Page = 1, PageSize = 1000 }, null)).Data).Data).Select(t => t.Subject).ToList();

        [Fact]
        public void ATransactionClosedThroughTheFeatureIsInTheArchive()
        {
            int code = Sent("closed", Office);
            Assert.Equal(true, Field(Open(new TransactionFeatureController()).CloseTransaction(code, "done", 1), "result"));
            Assert.Contains("closed " + Run, Archived());
            Assert.Equal(1, Sql("SELECT COUNT(1) FROM AC_TransactionHistory WHERE TransactionCode = @code AND TransactionStatusCode = 3 AND Comment = 'done'", new { code }));
        }

        [Fact]
        public void ATransactionWaitingAtAnotherAuthorityIsNotClosed()
        {
            int code = Sent("elsewhere", Other);
            Assert.Equal(false, Field(Open(new TransactionFeatureController()).CloseTransaction(code, "no", 1), "result"));
            Assert.Equal(1, Sql("SELECT TransactionStatusCode FROM AC_Transaction WHERE TransactionCode = @code", new { code }));
            Assert.DoesNotContain("elsewhere " + Run, Archived());
        }

        [Fact]
        public void ARevokeOfAReferralIsRefusedWithoutTheTransactionsScreensPrivilege()
        {
            int code = Sent("revoked", Other);
            var withoutScreen = Enumerable.Range(1, 60000).Where(p => p != (int)AdminCommPrivileges.IncomingTransactions).ToList();
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new TransactionFeatureController(), withoutScreen).RevokeTransactionReferral(code, 1)).ViewName);
            Assert.Equal(1, Sql("SELECT COUNT(1) FROM AC_TransactionAuthority WHERE TransactionCode = @code AND AuthorityCode = @Other", new { code, Other }));
            Assert.Equal(1, Sql("SELECT TransactionStatusCode FROM AC_Transaction WHERE TransactionCode = @code", new { code }));

            // admin holds it: the revoke goes on (its notice's link, built through EncryptionManager, is not built in a test host)
            Assert.IsType<JsonResult>(Open(new TransactionFeatureController()).RevokeTransactionReferral(code, 1));
        }
    }
}
