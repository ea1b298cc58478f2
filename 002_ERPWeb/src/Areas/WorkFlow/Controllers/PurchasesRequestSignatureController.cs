/*
 * Backs the purchases-request signature screens: it lists requests awaiting the current user's
 * signature, loads one request into a signing dialog, saves a batch of approve or refuse
 * decisions, and feeds a grid of the request's detail rows. The GET Save stores the enriched
 * detail rows in TempData, and PurchasesRequestDetails_Read reads them back, so the details grid
 * shows nothing until a GET Save has run in an earlier request. Workflow data comes from the
 * injected API service, whose integration header is fixed to the purchases-request type in the
 * constructor. Cost centers, employees and request types come from repositories created per call
 * with the connection string and current language.
 */
#region [ using ]
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR.Hubs;
using Models.Base;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using BLL.Common;
using BLL.Personal;
using ERPWeb.Helper;

#endregion [ using ]

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class PurchasesRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Every API call and TempData use in this controller is scoped to this one request type,
        /// and the int form is what the service and search model take.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.PurchasesRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        #region [ Private Property ]

        private readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// Peek reads the flag without marking it for removal, so it survives later requests, and
        /// it reads as false when nothing is stored.
        /// </summary>
        bool PurchasesRequestTrackIsOrdered
        {
            get { return (bool)(TempData.Peek(nameof(PurchasesRequestTrackIsOrdered)) ?? false); }
            set { TempData[nameof(PurchasesRequestTrackIsOrdered)] = value; }
        }

        /// <summary>
        /// Detail rows of the request last opened in the signing dialog, keyed by item card code;
        /// an empty dictionary is returned when nothing (or null) is stored.
        /// </summary>
        Dictionary<int, Models.WorkFlow.PurchasesRequestDetailsModel> PurchasesRequestsDetailsList
        {
            get { return (Dictionary<int, Models.WorkFlow.PurchasesRequestDetailsModel>)(TempData.Peek("PurchasesRequestsDetailsList") ?? new Dictionary<int, Models.WorkFlow.PurchasesRequestDetailsModel>()); }
            set { TempData["PurchasesRequestsDetailsList"] = value; }
        }
        #endregion [ Private Property ]

        #region [ Ctor ]
        public PurchasesRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Setting the header here means every call through this service instance identifies
            // itself as the purchases-request type.
            _apiWorkFlowService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion [ Ctor ]

        #region [ Main Actions ]
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            // Only a null response object is treated as failure here; the mandatory-comment flags
            // are then copied to the view before the authorization check runs.
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            if (requestTypeResponse is null)
                return View(ApiResponseFailure);
            var requestType = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            PurchasesRequestTrackIsOrdered = false;

            if (requestId != null)
                ViewBag.RequestId = requestId;

            if (!Helper.CommonHelper.CheckAuthorization((int)SecurityPrivilege.PurchasesRequestsSignature))
                return View(UnAuthorized);
            return View();
        }

        public async Task<ActionResult> PurchasesRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and type are overwritten on the incoming search, so a client cannot list
            // another user's or another type's signatures.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;

            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            var PurchasesRequestSignaturesList = response.Response;

            // A null page becomes an empty paging result, so the grid receives zero rows instead
            // of failing on null.
            if (PurchasesRequestSignaturesList is null)
                PurchasesRequestSignaturesList = new SSTArchitectureBase.Paging.PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(ConvertPagingResultToDataSourceResult(PurchasesRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            // Clearing first means that if this load throws partway, the details grid reads an
            // empty list rather than rows from a previously opened request.
            PurchasesRequestsDetailsList = null;
            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            LookupRepository chartOfAccountRepository = new LookupRepository(ConnectionString, CurrentLanguage);

            var getPurchasesRequest = await _apiWorkFlowService.GetPurchasesRequest(model.MasterRequestCode);
            ApiMasterRequestsModel request = getPurchasesRequest.Response;
            Models.Common.ChartOfCostCenterModel costCenter = chartOfAccountRepository.GetChartOfCostCentersByID(request.PurchasesRequest.CostCenterCode);
            ViewBag.CostCenterName = CurrentLanguage == Languages.English ? costCenter.Name : costCenter.Arabic_Name;

            // For a request with MainType above zero, the purchases data is taken from the parent
            // request and the parent link is then dropped from the model passed to the view.
            if (request != null && request.MainType > 0)
            {
                request.PurchasesRequest = request.ParentRequestNavigation.PurchasesRequest;
                request.ParentRequestNavigation = null;
            }
            List<Models.WorkFlow.PurchasesRequestDetailsModel> ListPurchasesRequest = request.PurchasesRequest.PurchasesRequestDetailNavigations;
            // Each detail row costs two API calls (item card and unit), and names are picked by
            // the current language.
            foreach (var item in ListPurchasesRequest)
            {
                var responseItemCard = await _apiWorkFlowService.GetItemCard(item.ItemCardCode);
                var itemCard = responseItemCard.Response;
                var responseUnit = await _apiWorkFlowService.GetItemUnit(item.ItemUnitCode.GetValueOrDefault());
                var itemUnit = responseUnit.Response;

                item.ItemName = CurrentLanguage == Languages.Arabic ? itemCard.Arabic_Name : itemCard.Name;
                item.UnitName = CurrentLanguage == Languages.Arabic ? itemUnit.Arabic_Name : itemUnit.Name;
                item.ItemCardCode = itemCard.ItemCardCode;
            }
            // Each row must have a non-null item card code, and no two rows may share one, or
            // building the dictionary throws.
            PurchasesRequestsDetailsList = ListPurchasesRequest.ToDictionary(p => p.ItemCardCode.Value, p => p);

            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            // Falls back to step 0 when the request has no signature with this id.
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            ViewBag.RequestModel = request;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // A creator with no employee code is looked up as employee 0.
            var employeeInfo = empRepository.GetEmployeeInfo(request.CreatedByNavigation.EmployeeCode.GetValueOrDefault());
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);

            ViewBag.EmployeeModel = employeeInfo;

            // Fetched again because this dialog does not pass through Index, and the view needs
            // the same mandatory-comment flags.
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            var requestType = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = nameof(lstRequestSignatureModel), JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            bool anySaved = false;
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            Models.WorkFlow.RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            bool status = false;
            string message = string.Empty;

            // Approved == 0 marks a row with no decision chosen; one such row rejects the whole
            // batch before anything is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { Result = false, Message = Models.Base.Resources.ValidationMessageRes.SelectAnotherOption });

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    int userId = 0;
                    // Client time is taken per row, and its Hijri form is passed alongside it,
                    // both stamped on the signature before saving.
                    DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SetFactorBeforeSaveSig(clientDateTime, Helper.DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);
                    var response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;
                    // anySaved stays true once any row succeeds; anyException records a failed
                    // response or a thrown exception, which is logged and does not stop the
                    // remaining rows.
                    anySaved |= status;

                    if (!status)
                    {
                        anyException = true;
                    }
                }
                catch (Exception ex)
                {
                    anyException = true;
                    BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Purchases Request Signature Error");
                }
            }
            // Outcome example: three rows, all failing, return Result false; one failing and two
            // saved return true with the partial-error message; all saved return plain success. An
            // empty list sets neither flag and reports success.
            if (anyException && !anySaved)
            {
                return Json(new { Result = false, Message = Models.Base.Resources.ValidationMessageRes.SaveFailed });
            }

            // The workflow hub is started once after the loop, only when the batch was not a total
            // failure.
            StartWorkFlowHub((RequestType)RequestTypeInt);

            if (anyException)
            {
                return Json(new { Result = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }

            return Json(new { Result = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail });
        }

        public ActionResult PurchasesRequestDetails_Read([DataSourceRequest] DataSourceRequest request)
        {
            // Rows come from TempData filled by the GET Save, and paging, sorting and filtering
            // are applied in memory by Kendo's ToDataSourceResult.
            return Json(PurchasesRequestsDetailsList.Select(p => p.Value).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion [ Main Actions ]
    }
}
