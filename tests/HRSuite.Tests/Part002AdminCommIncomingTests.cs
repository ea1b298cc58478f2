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
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's AdminComm incoming transactions on the SQL Server replacement, through IncomingTransactionController with admin holding
    /// the run's office authority: the list and figures of the transactions sent to it, and the referrals it refuses. (A referral
    /// saved encrypts its notices' links with the site's key, which only a hosted site reads: tried from the browser.)
    /// Each run works in a location and authorities of its own.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AdminCommIncomingTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);
        private static readonly int Loc = Sql("SELECT ISNULL(MAX(LocationCode), 0) + 1 FROM Location");
        private static readonly int Ceo, Ac, Office;

        static Part002AdminCommIncomingTests()
        {
            Sql("INSERT INTO Location (LocationCode, Name, Arabic_Name) VALUES (@Loc, @Run, @Run)", new { Loc, Run });
            Ceo = Authority(1);
            Ac = Authority(2);
            Office = Authority(3);
        }

        private static int Sql(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<int>(sql, parameters);
        }

        private static int Authority(int kind) =>
            Sql("INSERT INTO Authority (Name, Arabic_Name, LocationCode, AuthorityKind, AuthoritySerial) VALUES (@name, @name, @Loc, @kind, @Run); SELECT CAST(SCOPE_IDENTITY() AS int)",
                new { name = kind + " " + Run, Loc, kind, Run });

        private static IncomingTransactionController Open()
        {
            var controller = new IncomingTransactionController();
            var user = new LoggedUser
            {
                UserCode = 1, UserName = "admin", EmployeeCode = 1, LocationCode = Loc, UserPrivileges = Enumerable.Range(1, 60000).ToList(), Client = new ClientModel { ClientCode = 1 },
                SelectedBranch = new BranchModel { BranchId = 1, BranchAppConnection = Branch },
                UserAuthorities = new List<UserAuthorityModel> { new UserAuthorityModel { AuthorityCode = Office, AuthorityKind = 3, LocationCode = Loc } },
                UserAuthorityCode = Office, CEOAuthorityCode = Ceo, ACAuthorityCode = Ac
            };
            SignedIn.Begin("incoming", user, Branch);
            return SignedIn.Open(controller, new RouteCollection());
        }

        /// <summary>A transaction of the CEO sent to the office (answered there or not), with its serial of the year 26.</summary>
        private static int Sent(string subject, bool replied, int status = 1) =>
            Sql("INSERT INTO AC_Transaction (Subject, AuthorityCode, TransactionStatusCode, TransactionDate, IsExternal, LocationCode, TransactionSerial, TransactionYear) " +
                "VALUES (@subject, @Ceo, @status, GETDATE(), 0, @Loc, 7, 26); DECLARE @code INT = SCOPE_IDENTITY(); " +
                "INSERT INTO AC_TransactionAuthority (TransactionCode, AuthorityCode, SendingDate, IsReplied) VALUES (@code, @Office, GETDATE(), @replied); SELECT @code",
                new { subject = subject + " " + Run, Ceo, status, Loc, Office, replied });

        [Fact]
        public void TheTransactionsWaitingAtTheOfficeAreListedAndCounted()
        {
            Sent("waiting", false);
            Sent("answered", true);
            Sent("closed", false, (int)TransactionStatus.Closed);

            var listed = ((List<TransactionModel>)((DataSourceResult)Assert.IsType<JsonResult>(Open().IncomingTransaction_Read(new DataSourceRequest { Page = 1, PageSize = 1000 }, null)).Data).Data)
                .Where(t => t.LocationCode == Loc).ToList();
            Assert.Equal(new[] { "waiting " + Run + ": Released" }, listed.Select(t => t.Subject + ": " + t.TransactionStatusName));
            var figures = Assert.IsType<JsonResult>(Open().GetStatistics()).Data;
            Assert.Equal(1, (int)Member(figures, "all"));
            Assert.Equal(1, (int)Member(figures, "pending"));
        }

        [Fact]
        public void AReferralIsRefusedForASerialTakenOrAReturnWithoutComment()
        {
            int taken = Sent("taken", false);
            var again = new TransactionModel
            {
                TransactionCode = Sent("again", false), Subject = "again", TransactionDate = DateTime.Today, LocationCode = Loc, AuthorityCode = Ceo,
                TransactionStatusCode = (int)TransactionStatus.Released, TransactionSerial = 7, TransactionYear = 26
            };
            Assert.Equal(false, Field(Open().ReferralTransaction(again), "Result"));

            again.TransactionStatusCode = (int)TransactionStatus.ReturnedToSender;
            Assert.Equal(false, Field(Open().ReferralTransaction(again), "Result"));
            Assert.Equal(1, Sql("SELECT TransactionStatusCode FROM AC_Transaction WHERE TransactionCode = @taken", new { taken }));
        }
    }
}
