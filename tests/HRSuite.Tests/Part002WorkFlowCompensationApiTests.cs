using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;
using static HRSuite.Tests.OnRequest;

namespace HRSuite.Tests
{
    /// <summary>
    /// The compensation request for a day of rest (API) on the web API stand-in (127.0.0.1:8090), signed in as admin
    /// (employee 1): filed through its controller on its type's default track of the first data (21, one step signed by admin),
    /// listed, approved on its signature screen, then on its final signature screen (type 22's default track).
    /// </summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowCompensationApiTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", EmployeeCode = 1, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                SelectedBranch = new BranchModel { BranchId = 1, ClientCode = 1, ServerName = "127.0.0.1,1433", DatabaseName = "SSTBranch", BranchAppConnection = Branch },
                Client = new ClientModel { ClientCode = 1 } };
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = "http://127.0.0.1:8090/Workflow", IsActive = true });
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.ERP, ApiUrl = "http://127.0.0.1:8090/ERP", IsActive = true });
            SignedIn.Begin("compensationapi", user, Branch);
            return SignedIn.Open(controller);
        }

        private static ApiWorkFlowService Service() => new ApiWorkFlowService(new IntegrationManager(), null);

        [Fact]
        public void ARequestFiledIsListedSignedAndThenFinallySigned()
        {
            var day = DateTime.Today.AddDays(10000 + new Random().Next(50000));
            var filed = Open(new CompensationRequestForADayOfRestApiController(Service())).Save(new CompensationRequestForADayOfRestApiModel
                { EmployeeCode = 1, CreatedBy = 1, RequestDate = day, TrackCode = 0, CompensationAllowanceTypeCode = 1, Reason = "worked the day off" }).Result;
            Assert.Equal(true, Field(filed, "success"));
            var request = Rows<CompensationRequestForADayOfRestGridModel>(Open(new CompensationRequestForADayOfRestApiController(Service()))
                .CompensationRequestForADayOfRest_Read(All, new RequestSearch()).Result).Single(p => p.RequestDate == day).CompensationRequestForADayOfRestId.Value;

            var waiting = Rows<CompensationRequestForADayOfRestSignatureGridModel>(Open(new CompensationDayOfRestRequestSignatureApiController(Service()))
                .CompensationRequestForADayOfRest_Read(All, new RequestSearch(), null).Result).Single(p => p.CompensationRequestForADayOfRestId == request);
            var signer = Open(new CompensationDayOfRestRequestSignatureApiController(Service()));
            Assert.Equal(true, Field(OnSite(() => signer.Save(new List<CompensationRequestForADayOfRestSignatureApiModel> { new CompensationRequestForADayOfRestSignatureApiModel
                { CompensationRequestForADayOfRestSignatureId = (int)waiting.CompensationRequestForADayOfRestSignatureId, CompensationRequestForADayOfRestId = request, Approved = 1 } })), "success"));

            var final = Rows<CompensationRequestFinalDayRestSignatureGridModel>(Open(new CompensationReqFinalDayRestSignatureApiController(Service()))
                .CompensationRequestFinal_Read(All, new RequestSearch(), null).Result).Single(p => p.CompensationRequestForADayOfRestId == request);
            var finalSigner = Open(new CompensationReqFinalDayRestSignatureApiController(Service()));
            Assert.Equal(true, Field(OnSite(() => finalSigner.Save(new List<CompensationRequestFinalDayRestSignatureApiModel> { new CompensationRequestFinalDayRestSignatureApiModel
                { CompensationRequestFinalDayRestSignatureId = (int)final.CompensationRequestFinalDayRestSignatureId, CompensationRequestForADayOfRestId = request, Approved = 1 } }, false)), "Result"));

            var rows = (List<CompensationRequestFinalDayRestSignatureApiModel>)Assert.IsType<PartialViewResult>(Open(new CompensationRequestForADayOfRestApiController(Service()))
                .CompensationRequestFinalForADayOfRestSignatures(request).Result).Model;
            Assert.Equal((byte)1, Assert.Single(rows).Approved);
            var details = (CompensationRequestForADayOfRestApiModel)Assert.IsType<ViewResult>(Open(new CompensationRequestForADayOfRestApiController(Service())).Details(request).Result).Model;
            Assert.Equal(new byte[] { 1, 1 }, new[] { details.DepartmentApproval, details.FinalApproval });
        }
    }
}
