using System;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Areas.WorkFlow.Controllers;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;
using Models.WorkFlow;
using SST.Integration;
using Xunit;
using static HRSuite.Tests.JsonAnswer;

namespace HRSuite.Tests
{
    /// <summary>002's WorkFlow set-up screens as the web API stand-in (127.0.0.1:8090) keeps them, through their controllers with admin in the session.</summary>
    [Collection("HttpContext")]
    public class Part002WorkFlowSetupTests
    {
        private const string Branch = "Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;MultipleActiveResultSets=true";

        private static T Open<T>(T controller) where T : Controller
        {
            var user = new LoggedUser { UserCode = 1, UserName = "admin", IsAdmin = 1, EmployeeCode = 1, LocationCode = 1, UserPrivileges = Enumerable.Range(1, 60000).ToList(),
                SelectedBranch = new BranchModel { BranchId = 1, BranchCode = 1, ClientCode = 1, ServerName = "127.0.0.1,1433", DatabaseName = "SSTBranch", BranchAppConnection = Branch }, Client = new ClientModel { ClientCode = 1 } };
            user.Client.ClientApis.Add(new ClientAPIModel { ApiId = (int)ClientApi.Workflow, ApiUrl = "http://127.0.0.1:8090/Workflow", IsActive = true });
            SignedIn.Begin("workflow-setup", user, Branch);
            return SignedIn.Open(controller, new RouteCollection());
        }

        [Fact]
        public void ACostCenterKeepsItsNames()
        {
            string name = "Cost center " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Answer(true, Open(new CostCenterController(new ApiWorkFlowService(new IntegrationManager(), null))).Save(new WFCostCenterModel { Name = name, Arabic_Name = "مركز تكلفة" }).Result);

            var saved = Rows<WFCostCenterModel>(Open(new CostCenterController(new ApiWorkFlowService(new IntegrationManager(), null))).CostCenter_Read(All, new QuickSearchModel()).Result)
                .Single(c => c.Name == name);
            var form = (WFCostCenterModel)Assert.IsType<ViewResult>(Open(new CostCenterController(new ApiWorkFlowService(new IntegrationManager(), null))).Save(saved.CostCenterCode).Result).Model;
            Assert.Equal("مركز تكلفة", form.Arabic_Name);
        }

        [Fact]
        public void AFingerPrintTypeSavedIsTheOneTheRequestReads()
        {
            string name = "Fingerprint type " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Answer(true, Open(new FingerPrintTypeController(new ApiWorkFlowService(new IntegrationManager(), null))).Save(
                new FingerPrintTypeModel { Name = name, Arabic_Name = "نوع بصمة", RequestMaxNumberInMonth = 2, RequestMaxNumberPeDay = 1, FingerPrintByProject = false }).Result);

            var saved = Rows<FingerPrintTypeModel>(Open(new FingerPrintTypeController(new ApiWorkFlowService(new IntegrationManager(), null))).FingerPrintType_Read(All, new QuickSearchModel()).Result)
                .Single(t => t.Name == name);
            var read = new BLL.WorkFlow.FingerPrintTypeRepository(Branch, Languages.English).GetById(saved.FingerPrintTypeCode.Value);
            Assert.Equal(name, read.Name);
            Assert.Equal(2, read.RequestMaxNumberInMonth);
        }
    }
}
