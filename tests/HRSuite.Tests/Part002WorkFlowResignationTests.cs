using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using BLL.Recruitment.Services;
using Dapper;
using Models.Recruitment;
using SST.Integration;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>
    /// The workflow resignation, new-employees and manpower budget request screens of 002, called as MVC calls them with a
    /// signed-in user in the session; the ERP and workflow web APIs are a listener on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowResignationTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static readonly int Run = 10000 + new Random().Next(20000);

        private static T Open<T>(T controller, string apiUrl) where T : Controller
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>() };
            user.Client = new ClientModel();
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.ERP, ApiUrl = apiUrl, IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = apiUrl, IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Personal, ApiUrl = apiUrl, IsActive = true });
            context.Session["LoggedUser"] = user;
            context.Session["BranchAppConnection"] = Branch;
            context.Application["AppSettings"] = new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc };
            HttpContext.Current = context;
            controller.ControllerContext = new ControllerContext(new RequestContext(new HttpContextWrapper(context), new RouteData()), controller);
            return controller;
        }

        private static object Member(object data, string name)
        {
            return data.GetType().GetProperty(name).GetValue(data);
        }

        private static JobOfferRequestSignatureController JobOfferSignatures() => new JobOfferRequestSignatureController(
            new ApiWorkFlowService(new IntegrationManager(), null), new JobOfferService(), new RecruitJobCandidatesService(), new RecruitJobService());

        private static int Insert(string sql, object values)
        {
            using (var connection = new SqlConnection(Branch))
                return connection.ExecuteScalar<int>(sql + "; SELECT CAST(SCOPE_IDENTITY() AS INT)", values);
        }

        [Fact]
        public void AResignationEditIsPutUnderItsCodeAndAnInvalidFormIsRefusedFirst()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var service = new ApiWorkFlowService(new IntegrationManager(), null);

                var invalid = Open(new ResignationRequestApiController(service, new IntegrationManager()), prefix);
                invalid.ModelState.AddModelError("ResignationDate", "The resignation date is required");
                var refused = Assert.IsType<JsonResultModel<bool, string>>(Assert.IsType<JsonResult>(invalid.Save(new ApiResignationRequestModel()).Result).Data);
                Assert.False(refused.Status);

                var served = LocalApi.ServeOnce(listener, 200, "{\"ResignationRequestCode\":5}");
                var saved = Open(new ResignationRequestApiController(service, new IntegrationManager()), prefix)
                    .Save(new ApiResignationRequestModel { ResignationRequestCode = 5, EmployeeCode = 12 }).Result;
                Assert.Equal("PUT /ResignationRequest/5", served.Result.Method + " " + served.Result.Path);
                Assert.True(Assert.IsType<JsonResultModel<bool, string>>(Assert.IsType<JsonResult>(saved).Data).Status);
            }
        }

        [Fact]
        public void ANewEmployeesRequestReplacingSomeoneWithoutASeparationDateIsRefused()
        {
            var controller = Open(new NewEmployeesRequestController(new ApiWorkFlowService(new IntegrationManager(), null)), "http://127.0.0.1:9/");
            var result = controller.Save(new NewEmployeesRequestModel
            {
                StaffReplacements = new List<StaffReplacementModel> { new StaffReplacementModel { EmployeeCode = 3 } }
            }).Result;
            var data = Assert.IsType<JsonResult>(result).Data;
            Assert.Equal(false, Member(data, "status"));
            Assert.Equal(NewEmployeesRequestRes.SeparationDateRequired, Member(data, "message"));
        }

        [Fact]
        public void AManpowerBudgetRequestWithAnApprovalCannotBeEdited()
        {
            var controller = Open(new ManpowerBudgetRequestController(new ApiWorkFlowService(new IntegrationManager(), null)), "http://127.0.0.1:9/");
            var result = controller.Save(new ApiMasterRequestsModel { MasterRequestCode = 4, HaveAnyApproval = true, CreatedBy = 7 }).Result;
            var data = Assert.IsType<JsonResult>(result).Data;
            Assert.Equal(false, Member(data, "success"));
            Assert.Equal(WFCommonRes.MsgCantEditRequestHaveAction, Member(data, "message"));
        }
        [Fact]
        public void TheJobOfferSignatureListAsksTheRequestTypeThenRefusesAUserWithoutItsPrivilege()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"RequestTypeId\":58,\"SignatureRefusedComentMandatory\":true}");
                var controller = Open(new JobOfferRequestSignatureController(new ApiWorkFlowService(new IntegrationManager(), null),
                    new JobOfferService(), new RecruitJobCandidatesService(), new RecruitJobService()), prefix);
                var result = Assert.IsType<ViewResult>(controller.Index(null).Result);

                Assert.Equal("GET /RequestType/58", served.Result.Method + " " + served.Result.Path);
                Assert.Equal("Security/UnAuthorized", result.ViewName);
                Assert.Equal(true, controller.ViewBag.SignatureRefusedComentMandatory);
            }
        }

        [Fact]
        public void TheJobOfferSignatureListIsEmptyWhenTheApiAnswersNoPage()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "null");
                var result = Open(JobOfferSignatures(), prefix).JobOfferRequestSignature_Read(new Kendo.Mvc.UI.DataSourceRequest(), new RequestSearch()).Result;

                Assert.Equal("POST /MasterRequestsSignatures/GetRequestSignaturesByUser", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(0, Assert.IsType<Kendo.Mvc.UI.DataSourceResult>(Assert.IsType<JsonResult>(result).Data).Total);
            }
        }

        [Fact]
        public void ARefusedFollowUpJobOfferRequestCancelsTheOfferHeldOnItsParent()
        {
            int offer = Insert("INSERT INTO Rec_JobOffer (ForeignerUserCode, RecruitJobCode, OfferStatus) VALUES (0, 0, @status)", new { status = (byte)JobOfferStatus.Published });
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // the signature is saved, then the request is read back: a follow-up (MainType 1) whose offer is on its parent
                var read = System.Threading.Tasks.Task.Run(async () => { await LocalApi.ServeOnce(listener, 200, "0");
                    return await LocalApi.ServeOnce(listener, 200, "{\"MasterRequestCode\":9,\"MainType\":1,\"DepartmentApproval\":2,\"ParentRequestNavigation\":" +
                        "{\"JobOfferRequest\":{\"JobOfferCode\":" + offer + ",\"ForeignerUserCode\":0}}}"); });
                var controller = Open(JobOfferSignatures(), prefix);
                var saved = OnRequest.OnSite(() => controller.Save(new List<ApiMasterRequestsSignatureModel>
                    { new ApiMasterRequestsSignatureModel { MasterRequestSignatureCode = 3, MasterRequestCode = 9, Approved = (byte)RequestSignatureReply.Rejected } }));
                Assert.Equal(ValidationMessageRes.SaveSuccessWithSendingEmail, Member(Assert.IsType<JsonResult>(saved).Data, "message"));
                Assert.Equal("GET /JobOfferRequest/GetByMasterCode/9", read.Result.Method + " " + read.Result.Path);
            }
            using (var connection = new SqlConnection(Branch))
                Assert.Equal((byte)JobOfferStatus.CandidateRefuse, connection.ExecuteScalar<byte>("SELECT OfferStatus FROM Rec_JobOffer WHERE JobOfferCode = @offer", new { offer }));
        }

        [Fact]
        public void AnOfferMailsMoneyFieldShowsTheAmountAndItsCurrency()
        {
            Insert("INSERT INTO Currency (CurrencyCode, Name, Arabic_Name) VALUES (@Run, @name, @name)", new { Run, name = "Riyal" + Run });
            Insert("INSERT INTO Position (PositionCode, Name, Arabic_Name) VALUES (@code, 'Clerk', 'Clerk')", new { code = "P" + Run });
            int job = Insert("INSERT INTO RecruitJob (PositionCode) VALUES (@code)", new { code = "P" + Run });
            int salary = Insert("INSERT INTO RecruitJobOfferParameter (RecruitJobCode, Name, Arabic_Name, ParameterType, StepNumber) VALUES (@job, 'Salary', 'Salary', @money, 1)",
                new { job, money = (int)JobOfferParametersField.Money });
            int offer = Insert("INSERT INTO Rec_JobOffer (ForeignerUserCode, RecruitJobCode, OfferStatus) VALUES (0, @job, 1)", new { job });
            Insert("INSERT INTO Rec_JobOfferDetail (JobOfferCode, JobOfferParameterCode, ParameterValue, ParameterValue2) VALUES (@offer, @salary, '5000', @Run)", new { offer, salary, Run });
            int candidate = Insert("INSERT INTO ForeignerUser (UserName, Name, Arabic_Name) VALUES (@name, @name, @name)", new { name = "candidate" + Run });

            var body = typeof(JobOfferRequestSignatureController).GetMethod("GetEmailBody", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Open(JobOfferSignatures(), "http://127.0.0.1:9/"),
                new object[] { new JobOfferModel { JobOfferCode = offer, RecruitJobCode = job, ForeignerUserCode = candidate, EmailContent = "Your salary: @Model.Salary" } });
            Assert.Equal("Your salary: 5000 Riyal" + Run, body);
        }
    }
}
