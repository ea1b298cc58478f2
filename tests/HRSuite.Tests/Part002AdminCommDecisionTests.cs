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
    /// 002's AdminComm decisions on the SQL Server replacement, through DecisionController with admin holding an authority of the
    /// run's location: an issued decision takes the next serial of its type and year, is listed with its encode, a second one with
    /// the same serial is refused, and it is deleted.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002AdminCommDecisionTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);
        private static readonly int Loc = Sql("SELECT ISNULL(MAX(LocationCode), 0) + 1 FROM Location");
        private static readonly int Office, Type;

        static Part002AdminCommDecisionTests()
        {
            Sql("INSERT INTO Location (LocationCode, Name, Arabic_Name) VALUES (@Loc, @Run, @Run)", new { Loc, Run });
            Office = Sql("INSERT INTO Authority (Name, Arabic_Name, LocationCode, AuthorityKind) VALUES (@Run, @Run, @Loc, 3); SELECT CAST(SCOPE_IDENTITY() AS int)", new { Run, Loc });
            Type = Sql("INSERT INTO AC_DecisionType (Name, Arabic_Name, DecisionTypeSerial) VALUES (@Run, @Run, 'T'); SELECT CAST(SCOPE_IDENTITY() AS int)", new { Run });
        }

        private static int Sql(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<int>(sql, parameters);
        }

        private static DecisionController Open()
        {
            var user = new LoggedUser
            {
                UserCode = 1, UserName = "admin", EmployeeCode = 1, LocationCode = Loc, UserPrivileges = Enumerable.Range(1, 60000).ToList(), Client = new ClientModel { ClientCode = 1 },
                SelectedBranch = new BranchModel { BranchId = 1, BranchAppConnection = Branch, AdminCommDecisionFolder = "decisions-" + Run },
                UserAuthorities = new List<UserAuthorityModel> { new UserAuthorityModel { AuthorityCode = Office, AuthorityKind = 3, LocationCode = Loc } },
                UserAuthorityCode = Office
            };
            SignedIn.Begin("decision", user, Branch);
            var controller = new DecisionController();
            return SignedIn.Open(controller, new RouteCollection(), new Hosted(HttpContext.Current));
        }

        private static DecisionModel Issued(string serial) => new DecisionModel
        {
            DecisionTypeCode = Type, DecisionSerial = serial, DecisionYear = 26, Subject = "decision " + Run, DecisionDate = DateTime.Today, LocationCode = Loc,
            AuthorityCode = Office, CreatedBy = 1, CreationDate = DateTime.Today, DecisionLocations = { new DecisionLocationModel { LocationCode = Loc } },
            DecisionAuthorities = { new DecisionAuthorityModel { AuthorityCode = Office } }
        };

        [Fact]
        public void AnIssuedDecisionIsListedWithItsSerialAndItsSerialIsNotGivenTwice()
        {
            string serial = (string)Assert.IsType<JsonResult>(Open().GetDecisionSerial(Type, 26)).Data;
            Assert.Equal("1", serial);
            Assert.Equal(true, Field(Open().Save(Issued(serial)), "success"));
            var listed = ((IEnumerable<DecisionModel>)((DataSourceResult)Assert.IsType<JsonResult>(Open().Decision_Read(new DataSourceRequest { Page = 1, PageSize = 100 }, null)).Data).Data).Single();
            Assert.Equal("T-1/26", listed.DecisionEncode);
            Assert.Equal(false, Field(Open().Save(Issued(serial)), "success"));
            Assert.Equal(true, Field(Open().Delete(listed.DecisionCode.Value), "success"));
            Assert.Equal(0, Sql("SELECT COUNT(1) FROM AC_Decision WHERE DecisionCode = @code", new { code = listed.DecisionCode }) + Sql("SELECT COUNT(1) FROM AC_DecisionAuthority WHERE DecisionCode = @code", new { code = listed.DecisionCode }));
        }
    }
}
