using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using System.Web.Mvc;
using Dapper;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// The workflow permission, fingerprint and monthly effects screens of 002, called as MVC calls them with a signed-in user in
    /// the session; a permission's signatures are read from the branch database of the SQL Server replacement.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowPermissionTests
    {
        private static T Open<T>(T controller, params int[] privileges) where T : Controller => SignedIn.Open(controller, new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges), Client = new ClientModel() }, SignedIn.Utc);

        [Fact]
        public void MonthlyEffectsApprovalNeedsItsPrivilegeForTheListTheFormAndTheSave()
        {
            var index = Open(new MonthlyEffectsRequestSignatureController()).Index(null);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(index).ViewName);

            var form = Open(new MonthlyEffectsRequestSignatureController(), 3479, 3481).Save("x", "y").Result;
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(form).ViewName);

            var rows = new List<MonthlyEffectsRequestSignatureSaveModel> { new MonthlyEffectsRequestSignatureSaveModel { MasterRequestSignatureCode = 3, MasterRequestCode = 9, Approved = 1 } };
            var save = Open(new MonthlyEffectsRequestSignatureController(), 3479, 3480).Save(rows, true);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(save).ViewName);
        }

        [Fact]
        public void APermissionsDetailsAndSignaturesShowToTheUserWhoAddedItAndNotToAnother()
        {
            const string branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";
            long id;
            using (var connection = new SqlConnection(branch))
                id = connection.ExecuteScalar<long>("INSERT INTO WF_PermissionRequest (EmployeeId, TimePermissionCode, PermissionsDate, TotalMinutes, MainType, DepartmentApproval, TrackCode, AddBy, AddDate) " +
                    "VALUES (1, 1, GETDATE(), 45, 0, 0, 1, 1, GETDATE()); SELECT CAST(SCOPE_IDENTITY() AS BIGINT)");
            // Added by user 1; user 2 is neither its employee nor has him among his employees.
            foreach (var (user, view) in new[] { (1, ""), (2, "Security/UnAuthorized") })
            {
                SignedIn.Begin("permission", new LoggedUser { UserCode = user, UserPrivileges = new List<int> { (int)WorkFlowPrivileges.TimePermissionRequestList }, Client = new ClientModel() }, branch);
                Assert.Equal(view, Assert.IsType<ViewResult>(SignedIn.Open(new PermissionRequestController()).PermissionRequestSignatures(id)).ViewName);
                Assert.Equal(view, Assert.IsType<ViewResult>(SignedIn.Open(new PermissionRequestController()).Details(id)).ViewName);
            }
        }
    }
}
