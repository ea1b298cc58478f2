using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using Dapper;
using ERPWeb.Controllers;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.SSTWebClients;
using Models.WorkFlow;
using Newtonsoft.Json.Linq;
using SST.Integration;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// The workflow screens (loan types, fingerprint request signatures), called as MVC calls them with a
    /// signed-in user in the session; the workflow web API is a listener on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowLoanTypeFingerPrintTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static T Open<T>(T controller, LoggedUser user) where T : Controller => SignedIn.Open(controller, user, SignedIn.Utc);

        private static string Sql(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<string>(sql, parameters);
        }

        private static LoggedUser User(string workflowApi = null)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(), Client = new ClientModel() };
            if (workflowApi != null)
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = workflowApi, IsActive = true });
            return user;
        }

        [Fact]
        public void LoanTypeDetailsComeFromTheLoanTypesFirstDetailRow()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200,
                    "{\"LoanTypeCode\":4,\"LoanCategoryCode\":3,\"IsSplitLoan\":true,\"LoanTypeDetialsNavigation\":[" +
                    "{\"CanEditLoanDate\":true,\"DisplayMonthToStartLoanDeduct\":false,\"HasGuarantor\":true,\"IsAttachmentRequired\":true}," +
                    "{\"CanEditLoanDate\":false,\"DisplayMonthToStartLoanDeduct\":true,\"HasGuarantor\":false,\"IsAttachmentRequired\":false}]}");
                var controller = Open(new LoanTypeController(new ApiWorkFlowService(new IntegrationManager(), null)), User(prefix));

                var result = controller.GetLoanTypeDetails(4).Result;
                var asked = served.Result;

                Assert.Equal("GET", asked.Method);
                Assert.StartsWith("/LoanType/GetByLoanTypeById", asked.Path);
                var data = JObject.FromObject(result.Data);
                Assert.Equal(3, (int)data["loanCategoryCode"]);
                Assert.True((bool)data["canEditLoanDate"]);
                Assert.False((bool)data["displayMonthToStartLoanDeduct"]);
                Assert.True((bool)data["hasGuarantor"]);
                Assert.True((bool)data["isSplitLoan"]);
            }
        }

        [Fact]
        public void FingerPrintSignaturesWithARowWithoutAReplyAreRefusedBeforeAnySave()
        {
            // No workflow API is set for the user: the batch must be refused before any call is made.
            var controller = Open(new FingerPrintRequestSignatureApiController(new ApiWorkFlowService(new IntegrationManager(), null)), User());

            var rows = new List<ApiFingerPrintRequestSignatureModel>
            {
                new ApiFingerPrintRequestSignatureModel { FingerPrintRequestSignatureId = 1, FingerPrintRequestId = 10, Approved = 1 },
                new ApiFingerPrintRequestSignatureModel { FingerPrintRequestSignatureId = 2, FingerPrintRequestId = 11, Approved = 0 }
            };
            var result = (JsonResult)controller.Save(rows).Result;

            var data = JObject.FromObject(result.Data);
            Assert.False((bool)data["IsSuccess"]);
            Assert.Equal(ValidationMessageRes.SelectAnotherOption, (string)data["Message"]);
        }

        [Fact]
        public void AGuarantorIsOfferedFromTheEmployeesOwnDivision()
        {
            // Employees 1 and 2 of a division of their own; employee 3 of another division, in a section whose code is the same.
            int first = new Random().Next(100000, 900000);
            string division = "G" + first, other = "H" + first;
            foreach (var (employee, divisionCode, sectionCode) in new[] { (first, division, other), (first + 1, division, other), (first + 2, other, division) })
                Sql("INSERT INTO Employee (EmployeeCode, English_Name, Arabic_Name, LocationCode, DivisionCode, SectionCode) VALUES (@employee, 'Guarantor', 'Guarantor', 1, @divisionCode, @sectionCode)",
                    new { employee, divisionCode, sectionCode });
            string setting = Sql("SELECT ConfigValue FROM ConfigParameter WHERE ConfigKey = 'WFGuarantor'");
            try
            {
                Sql("UPDATE ConfigParameter SET ConfigValue = '56' WHERE ConfigKey = 'WFGuarantor'");
                SignedIn.Begin("guarantor", new LoggedUser { UserCode = 1, EmployeeCode = 1, LocationCode = 1, UserPrivileges = new List<int>(), Client = new ClientModel() }, Branch);
                var offered = (List<EmployeeModel>)SignedIn.Open(new CommonController()).GetEmployeesGuarantor(first, null).Data;
                Assert.Equal(new[] { first, first + 1 }, offered.Select(e => e.EmployeeCode));
            }
            finally
            {
                Sql("UPDATE ConfigParameter SET ConfigValue = @setting WHERE ConfigKey = 'WFGuarantor'", new { setting });
            }
        }
    }
}
