using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using ERPWeb.Areas.Personal.Controllers;
using Kendo.Mvc.UI;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.SignedIn;

namespace HRSuite.Tests
{
    /// <summary>
    /// The other workflow request screens of 002 (medical insurance, maintenance signature, targets), called as MVC calls them with
    /// a signed-in user in the session; the performance web API is a listener on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowOtherTests
    {
        private static LoggedUser User(string apiUrl, params int[] privileges)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(privileges) };
            user.Client = new ClientModel();
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.PMS, ApiUrl = apiUrl, IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = apiUrl, IsActive = true });
            return user;
        }

        private static object Member(object data, string name)
        {
            return data.GetType().GetProperty(name).GetValue(data);
        }

        private static MedicalInsuranceRequestFamilyMemberModel Member(string idNumber)
        {
            return new MedicalInsuranceRequestFamilyMemberModel { Name = "Sara", Arabic_Name = "سارة", IdNumber = idNumber };
        }

        [Fact]
        public void MedicalInsuranceRequestRefusesAMemberWithoutIdAndTwoMembersWithOneId()
        {
            var controller = Open(new MedicalInsuranceRegisterRequestController(new ApiWorkFlowService(new IntegrationManager(), null)), User("http://127.0.0.1:1/"));
            var model = new ApiMasterRequestsModel { MedicalInsuranceRequest = new MedicalInsuranceRegisterRequestModel() };

            model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers = new List<MedicalInsuranceRequestFamilyMemberModel> { Member(null) };
            var noId = Assert.IsType<JsonResult>(controller.Save(model).Result).Data;
            Assert.Equal(false, Member(noId, "status"));
            Assert.Equal(Models.WorkFlow.Resources.MedicalInsuranceRegisterRequestRes.IdNumberRequired, Member(noId, "message"));

            model.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode = 3;
            model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers = new List<MedicalInsuranceRequestFamilyMemberModel> { Member("29001"), Member("29001") };
            var sameId = Assert.IsType<JsonResult>(controller.Save(model).Result).Data;
            Assert.Equal(false, Member(sameId, "status"));
            Assert.Equal(Models.WorkFlow.Resources.MedicalInsuranceRegisterRequestRes.MsgCantAddMoreThanFamilyMembersBysameIdNumber, Member(sameId, "message"));
        }

        [Fact]
        public void MaintenanceSignatureSaveNeedsItsPrivilegeAndADecisionOnEveryRow()
        {
            var service = new ApiWorkFlowService(new IntegrationManager(), null);
            var rows = new List<ApiMasterRequestsSignatureModel> { new ApiMasterRequestsSignatureModel { MasterRequestCode = 5, Approved = 0 } };

            var refused = Open(new MaintenanceRequestSignatureController(service), User("http://127.0.0.1:1/")).Save(rows).Result;
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);

            var user = User("http://127.0.0.1:1/", ScreenCode.MaintenanceRequestSignatureSaveDone);
            var undecided = Assert.IsType<JsonResult>(Open(new MaintenanceRequestSignatureController(service), user).Save(rows).Result).Data;
            Assert.Equal(false, Member(undecided, "Success"));
            Assert.Equal(Models.Base.Resources.ValidationMessageRes.SelectAnotherOption, Member(undecided, "Msg"));
        }

        [Fact]
        public void EmployeeTargetsComeFromThePerformanceApiInTheirSequence()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200,
                    "[{\"MeasureSettingAssignationCode\":21,\"Sequence\":2,\"TargetValueTypeCode\":2,\"NumericTargetValue\":90,\"MeasureSettingNameEn\":\"Sales\"}," +
                    "{\"MeasureSettingAssignationCode\":20,\"Sequence\":1,\"TargetValueTypeCode\":2,\"NumericTargetValue\":5,\"MeasureSettingNameEn\":\"Visits\"}]");
                var controller = Open(new TargetRequestController(new ApiWorkFlowService(new IntegrationManager(), null), new ApiPMSService(new IntegrationManager())), User(prefix));

                var result = Assert.IsType<JsonResult>(controller.EmployeeTarget_Read(new DataSourceRequest(), 12, 3, null).Result);
                Assert.Equal("GET /MeasureCategory/GetEmployeeTarget", served.Result.Method + " " + served.Result.Path);
                Assert.Contains("employeeCode=12", served.Result.Url);
                Assert.Contains("measureCategoryCode=3", served.Result.Url);

                var targets = ((System.Collections.IEnumerable)((DataSourceResult)result.Data).Data).Cast<EmployeeTargetModel>().ToList();
                Assert.Equal(new[] { 20, 21 }, targets.Select(t => t.MeasureSettingAssignationCode));
                Assert.Equal("5", targets[0].TargetValue);
            }
        }

        [Fact]
        public void PersonalScreensSaveOnlyWithTheirOwnPrivilege()
        {
            var controller = Open(new UpdateEmployeeDataController(), User("http://127.0.0.1:1/", 2234));
            var refused = controller.Save(new List<Models.Personal.EmployeeModel> { new Models.Personal.EmployeeModel { EmployeeCode = 4, AttendWorkingHours = 8 } });
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(refused).ViewName);

            var delegation = Open(new EmployeeDelegationController(new ApiWorkFlowService(new IntegrationManager(), null)), User("http://127.0.0.1:1/", (int)Models.Base.PersonalPrivileges.ViewEmployeeDelegation));
            var notManaged = delegation.Save(new Models.Personal.EmpDelegationModel { EmployeeId = 4, DelegatorId = 5 }).Result;
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(notManaged).ViewName);
        }
    }
}
