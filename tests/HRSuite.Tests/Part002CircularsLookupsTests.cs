using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dapper;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>
    /// 002's circulars and business trip requests as the web API stand-in (127.0.0.1:8090) keeps them, and the drop-down
    /// lists of CommonController on the SQL Server replacement (database SSTBranch), through their controllers with admin
    /// in the session.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002CircularsLookupsTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, EmployeeCode = 1, LocationCode = 1, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                SelectedBranch = new BranchModel { BranchId = 1, BranchCode = 1, ClientCode = 1, BranchAppConnection = Branch }, Client = new ClientModel { ClientCode = 1 } };
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.ERP, ApiUrl = "http://127.0.0.1:8090/ERP", IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = "http://127.0.0.1:8090/Workflow", IsActive = true });
            SignedIn.Begin("circulars", user, Branch);
            return SignedIn.Open(controller, new RouteCollection());
        }

        private static ApiWorkFlowService Service() => new ApiWorkFlowService(new IntegrationManager(), null);

        [Fact]
        public void ACircularKeepsItsNameTextTypeAndReceivers()
        {
            Assert.Equal(true, Field(Open(new CircularsDecisionTypeController(Service())).Save(new CircularsDecisionTypeModel { Name = "Notice " + Run, Arabic_Name = "تعميم" }).Result, "success"));
            var type = ((IEnumerable<CircularsDecisionTypeModel>)Assert.IsType<JsonResult>(Open(new CircularsDecisionTypeController(Service())).GetCircularsDecisionTypes().Result).Data)
                .Single(t => t.Name == "Notice " + Run);

            var circular = new CircularsDecisionModel { Name = "Hours " + Run, Text = "Work starts at ten.", CircularsDecisionTypeCode = type.CircularsDecisionTypeCode, EventDate = DateTime.Today,
                LocationCodeList = new List<byte?> { 1 }, SectionCodeList = new List<string> { "1" } };
            Assert.Equal(true, Field(Open(new CircularsDecisionController(Service())).Save(circular).Result, "success"));

            var rows = ((DataSourceResult)Assert.IsType<JsonResult>(Open(new CircularsDecisionController(Service())).CircularsDecision_Read(All, new QuickSearchModel()).Result).Data)
                .Data.Cast<CircularsDecisionModel>();
            var stored = rows.Single(c => c.Name == "Hours " + Run);
            Assert.Equal("Work starts at ten.", stored.Text);
            Assert.Equal(type.CircularsDecisionTypeCode, stored.CircularsDecisionTypeCode);
            Assert.Equal(new byte?[] { 1 }, stored.LocationCodeList);
            Assert.Equal(new[] { "1" }, stored.SectionCodeList);
        }

        [Fact]
        public void ABusinessTripRequestIsSavedWithItsTrip()
        {
            var request = new ApiMasterRequestsModel { EmployeeCode = 1, CreatedBy = 1, RequestDate = DateTime.Today,
                TaskForceRequestNavigations = new TaskForceRequestModel { Destination = "Jeddah " + Run, FromDate = DateTime.Today.AddDays(7), ToDate = DateTime.Today.AddDays(9), Reason = "Client visit" } };
            var saved = Open(new TaskForceRequestController(Service())).Save(request).Result;
            Assert.True(true.Equals(Field(saved, "Status")), (string)Field(saved, "Message"));

            var rows = ((DataSourceResult)Assert.IsType<JsonResult>(Open(new TaskForceRequestController(Service())).TaskForceRequest_Read(All, new RequestSearch()).Result).Data)
                .Data.Cast<TaskForceRequestOutPutGridModel>();
            var stored = rows.Single(r => r.TaskForceRequestNavigations?.Destination == "Jeddah " + Run);
            Assert.Equal(1, stored.TaskForceRequestNavigations.CurrentBranchCode);
            Assert.Equal(DateTime.Today.AddDays(9), stored.TaskForceRequestNavigations.ToDate);
        }

        [Fact]
        public void CommonLookupsReadTheirTablesAndTheYearListStartsAtSyncYear()
        {
            int code;
            using (var connection = new SqlConnection(Branch))
            {
                code = connection.ExecuteScalar<int>("SELECT ISNULL(MAX(BankCode), 0) + 1 FROM Bank");
                connection.Execute("INSERT INTO Bank (BankCode, Name, Arabic_Name) VALUES (@code, @name, N'بنك')", new { code, name = "Bank " + Run });
            }
            Assert.Contains("Bank " + Run, Newtonsoft.Json.JsonConvert.SerializeObject(Assert.IsType<JsonResult>(Open(new CommonController()).GetBank()).Data));

            foreach (var lookup in new[] { "GetGrades", "GetEmployeeGrade", "GetMaritalStatus", "GetMilitary", "GetAirlinesCompanies", "GetAirlines", "GetAirTicketConditions",
                "GetVacationCalculationWays", "GetPassportIdType", "GetInsuranceTypes", "GetInsurers", "GetInsuranceWithCodes", "GetSetupType", "GetTrainingCourses",
                "GetFieldsDataSource", "GetInsteadTimeSign", "GetPartShift", "GetFaculties", "GetLanguages", "GetAllBandSalary", "GetAllBandSalaryWithoutFilter",
                "GetAllDeductionsBandSalary", "GetOrg5", "GetOrg6", "GetConsolidatedReport", "GetVacationTypeNotClosedDisplayinMovements", "GetPermissionTypesByPayrollConfig" })
                Assert.IsType<JsonResult>(typeof(CommonController).GetMethod(lookup, Type.EmptyTypes).Invoke(Open(new CommonController()), null));

            var years = ((IEnumerable<LookupModel>)Assert.IsType<JsonResult>(Open(new CommonController()).GetYears()).Data).Select(y => y.LookupCode).ToList();
            Assert.Equal(2020, years.Min());
        }
    }
}
