using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Common;
using Models.Personal;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.SignedIn;

namespace HRSuite.Tests
{
    /// <summary>
    /// The workflow set-up screens of 002 (maintenance types, resignation reasons, permission types) and their web API calls, called as MVC calls
    /// them with a signed-in user in the session; the workflow and ERP web APIs are a listener on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowTypesTests
    {
        private static LoggedUser User(string apiUrl)
        {
            var user = new LoggedUser { UserCode = 7, UserPrivileges = new List<int>() };
            user.Client = new ClientModel();
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.ERP, ApiUrl = apiUrl, IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = apiUrl, IsActive = true });
            return user;
        }

        private static object Member(object data, string name)
        {
            return data.GetType().GetProperty(name).GetValue(data);
        }

        [Fact]
        public void MaintenanceTypeSaveRefusesAnInvalidFormAndPostsANewType()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var service = new ApiWorkFlowService(new IntegrationManager(), null);

                var invalid = Open(new MaintenanceTypeController(service), User(prefix));
                invalid.ModelState.AddModelError("Name", "Name is required");
                var refused = Assert.IsType<JsonResult>(invalid.Save(new MaintenanceTypeModel()).Result).Data;
                Assert.Equal(false, Member(refused, "Success"));

                var served = LocalApi.ServeOnce(listener, 200, "{\"MaintenanceTypeCode\":4}");
                var saved = Assert.IsType<JsonResult>(Open(new MaintenanceTypeController(service), User(prefix)).Save(new MaintenanceTypeModel()).Result).Data;
                var asked = served.Result;
                Assert.Equal("POST /MaintenanceType", asked.Method + " " + asked.Path);
                Assert.Equal(true, Member(saved, "Success"));
            }
        }

        [Fact]
        public void OnlyResignationReasonsWithTheirOwnTrackAreListed()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var served = LocalApi.ServeOnce(listener, 200,
                    "[{\"ResignationReasonCode\":1,\"Name\":\"Study\",\"HaveDifferentTrack\":true},{\"ResignationReasonCode\":2,\"Name\":\"Other\",\"HaveDifferentTrack\":false}]");
                var controller = Open(new ResignationReasonController(new ApiWorkFlowService(new IntegrationManager(), null)), User(prefix));
                var result = Assert.IsType<JsonResult>(controller.GetResignationReasonsDifrrentTrack().Result);

                Assert.Equal("GET /ResignationReason", served.Result.Method + " " + served.Result.Path);
                var reasons = Assert.IsType<List<LookUpModel>>(result.Data);
                Assert.Equal(1, reasons.Single().LookupCode);
            }
        }

        [Fact]
        public void PermissionTypeEditIsAddressedByTheModelsCodeAndTrackCopyPostsItsIdInTheQuery()
        {
            var prefix = LocalApi.FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var service = new ApiWorkFlowService(new IntegrationManager(), null);
                Open(new PermissionsTypeConfigController(service), User(prefix));

                var served = LocalApi.ServeOnce(listener, 200, "{\"TimePermissionCode\":3}");
                var edited = service.EditTimePermissionsType(new TimePermissionsTypeModel { TimePermissionCode = 3 }, 99).Result;
                Assert.Equal("PUT /PermissionsTypeConfig/3", served.Result.Method + " " + served.Result.Path);
                Assert.True(edited.IsSucceded);

                served = LocalApi.ServeOnce(listener, 200, "12");
                var copy = service.CopyTrack(9).Result;
                Assert.Equal("POST /WfTrack/CopyTrack?trackId=9", served.Result.Method + " " + served.Result.Url);
                Assert.Equal(12, copy.Response);
            }
        }
    }
}
