using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.Recruitment.Controllers;
using ERPWeb.Areas.Recruitment.Services;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Recruitment;
using Models.SSTWebClients;
using SST.Integration;
using BLL.Recruitment.Services;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.SignedIn;

namespace HRSuite.Tests
{
    /// <summary>
    /// The recruitment area's back-office screens of 002, called as MVC calls them with a signed-in user in the session
    /// (the recruitment web API is a listener on 127.0.0.1; no SQL Server here).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002RecruitmentTests
    {
        private static LoggedUser User(string recruitmentApi = null)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>(), Client = new ClientModel() };
            if (recruitmentApi != null)
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Recruitment, ApiUrl = recruitmentApi, IsActive = true });
            return user;
        }

        [Fact]
        public void CompanySizesAreReadPageByPageFromTheClientsRecruitmentApi()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "{\"Items\":[{\"CompanySizeCode\":1},{\"CompanySizeCode\":2}],\"Count\":12}");

                var service = new ApiRecruitmentService(new IntegrationManager());
                var controller = Open(new CompanySizeController(service), User(prefix));
                var result = controller.CompanySize_Read(new DataSourceRequest { Page = 2, PageSize = 2 }, new QuickSearchModel()).Result;

                Assert.Equal("POST /CompanySize/GetCompanySizeSearch", served.Result.Method + " " + served.Result.Path);
                var grid = Assert.IsType<DataSourceResult>(Assert.IsType<JsonResult>(result).Data);
                Assert.Equal(12, grid.Total);
            }
        }

        [Fact]
        public void TheMaxOrderNumberOfAParameterGroupIsAskedOfTheApiByGroup()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200, "4");

                var controller = Open(new JobOfferParameterController(new ApiRecruitmentService(new IntegrationManager())), User(prefix));
                var result = controller.GetMaxOrderNo(3).Result;

                Assert.Equal("GET /JobOfferParameter/GetMaxOrderNo", served.Result.Method + " " + served.Result.Path);
                Assert.Contains("jobOfferParameterGroupCode=3", served.Result.Url);
                Assert.Equal(4, result.Data);
            }
        }

        [Fact]
        public void SavesRefuseAnInvalidFormBeforeCallingTheApi()
        {
            // No recruitment API in the client: a call would fail, so the answers below come from the controllers' own rules.
            var service = new ApiRecruitmentService(new IntegrationManager());

            var sizes = Open(new CompanySizeController(service), User());
            sizes.ModelState.AddModelError("FromSize", "From size is required");
            var sizeResult = sizes.Save(new CompanySizeModel()).Result;
            Assert.Equal(false, Field(sizeResult, "Success"));
            Assert.Contains("From size is required", (string)Field(sizeResult, "Error"));

            var parameters = Open(new JobOfferParameterController(service), User());
            var parameterResult = parameters.Save(new JobOfferParameterModel { Name = "Housing", Arabic_Name = "سكن, نقل" }).Result;
            Assert.Equal(false, Field(parameterResult, "success"));
            Assert.Equal(Models.Recruitment.Resources.JobOfferParameterRes.CantUsingSpecialCharactersAndNum, Field(parameterResult, "msg"));
        }

        [Fact]
        public void AnInvitationTheRecruitmentApiRefusesIsReportedAsAFailure()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 500, "\"Error\"");

                var controller = Open(new CandidateInvitationController(new ApiRecruitmentService(new IntegrationManager()), null, null, null, null), User(prefix));
                controller.Url = new UrlHelper(controller.ControllerContext.RequestContext, new System.Web.Routing.RouteCollection());
                var result = controller.SendInvitation(new JobApplyingStageDetailModel()).Result;

                Assert.Equal("POST /CandidateInvitation/PostSendInvitation", served.Result.Method + " " + served.Result.Path);
                Assert.Equal(false, Field(result, "Success"));
            }
        }

        [Fact]
        public void AnInterviewResultWithoutInvitationNeedsAResultStatus()
        {
            var controller = Open(new InterviewResultController(new ApiRecruitmentService(new IntegrationManager())), User());
            var result = controller.InvitationResult(new JobApplyingStageDetailModel { ResultStatus = 0 }, new Dictionary<string, string>()).Result;
            Assert.Equal(false, Field(result, "Success"));
            Assert.Equal(Models.Recruitment.Resources.CandidateApplyingStagesRes.ResultStatusRequired, Field(result, "Errors"));
        }

        [Fact]
        public void RecruitmentSettingsOpenOnlyForASystemUser()
        {
            var user = User();
            user.UserPrivileges.Add(1234);
            Assert.Equal("Security/UnAuthorized", Assert.IsType<ViewResult>(Open(new SystemConfigController(), user).Index()).ViewName);
        }
    
        [Fact]
        public void ACandidatesContactIsCheckedAsAPhoneNumberOrAnEmailUnderTheRecruitmentLicence()
        {
            var controller = Open(new RecruitEmployeeContactController(new RecruitEmployeeContactService(), new RecruitmentLookupService(), new RecruitEmployeeService()), User());
            var settings = new AppSettings();
            settings.ModulesLicenses[SystemModules.Recruitment] = false;
            HttpContext.Current.Application["AppSettings"] = settings;
            Assert.Equal("Security/UnAuthorizedForeigner", Assert.IsType<ViewResult>(controller.Save(new RecruitEmployeeContactModel { ContactTypeCode = 1, ContactValue = "0501234567" })).ViewName);

            settings.ModulesLicenses[SystemModules.Recruitment] = true;
            Assert.Equal(Models.Base.Resources.ValidationMessageRes.NumberInvalid, Field(controller.Save(new RecruitEmployeeContactModel { ContactTypeCode = 1, ContactValue = "05-CALL-ME" }), "msg"));
            Assert.Equal(Models.Base.Resources.ValidationMessageRes.EmailInvalid, Field(controller.Save(new RecruitEmployeeContactModel { ContactTypeCode = 4, ContactValue = "candidate.example.com" }), "msg"));
            HttpContext.Current.Application.Remove("AppSettings");
        }
    
        [Fact]
        public void PaymentTermsAreReadFromTheClientsInventoryApiAndAFailureIsReported()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 500, "\"PaymentTermNotFound\"");

                var user = User();
                user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Inventory, ApiUrl = prefix, IsActive = true });
                var controller = Open(new ERPWeb.Areas.PUR.Controllers.PaymentTermController(new ERPWeb.Areas.PUR.Services.ApiServicePUR(new IntegrationManager())), user);
                var result = controller.PaymentTerm_Read(new DataSourceRequest { Page = 1, PageSize = 10 }, new QuickSearchModel()).Result;

                Assert.Equal("/PaymentTerm/GetPaymentTermPaged", served.Result.Path);
                Assert.Equal(false, Field(result, "Success"));
            }
        }
    }
}
