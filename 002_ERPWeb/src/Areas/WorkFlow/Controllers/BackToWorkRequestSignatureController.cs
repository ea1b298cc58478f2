/*
 * Serves the signature inbox for back-to-work requests: an index page, a paged grid read limited
 * to the current user, a partial form for signing one request, and a batch post that saves
 * replies. Each workflow call goes through the API service, whose integration header the
 * constructor sets to the back-to-work request type; employee and request-type lookups use
 * repositories on the connection string. The index page resets a TempData flag and loads the
 * comment-mandatory settings. The signing form rereads the request and moves a child request's
 * back-to-work data up from its parent, and the batch post starts the workflow hub unless no row
 * was saved.
 */
using BLL.Base;
using BLL.WorkFlow;
using BLL.Personal;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using static BLL.Base.LogInterface;
using EmployeeModel = Models.Personal.EmployeeModel;
using RequestTypeModel = Models.WorkFlow.RequestTypeModel;
using TrackModel = Models.WorkFlow.TrackModel;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class BackToWorkRequestSignatureController : WorkFlowBaseController
    {
        const RequestType RequestTypeEnum = RequestType.BackToWorkRequest;
        const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWorkFlowService;
        /// <summary>
        /// Kept in TempData and read with Peek, so the value is not marked for removal when read;
        /// an absent entry reads as false.
        /// </summary>
        private bool BackToWorkRequestTrackIsOrdered
        {
            get { return TempData.Peek("BackToWorkRequestTrackIsOrdered") == null ? false : (bool)TempData.Peek("BackToWorkRequestTrackIsOrdered"); }
            set { TempData["BackToWorkRequestTrackIsOrdered"] = value; }
        }

        public BackToWorkRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Set once per controller instance, so every later call on this service carries the
            // back-to-work request type in its header.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            WebApiResponse<ApiRequestTypeModel> requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // A null wrapper returns the ApiResponseFailure view before the authorization check
            // below is reached.
            if (requestTypeResponse == null) return View(ApiResponseFailure);
            ApiRequestTypeModel result = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;

            // Each visit to the index page resets the ordered-track flag to false.
            BackToWorkRequestTrackIsOrdered = false;
            if (requestId != null)
                ViewBag.RequestId = requestId;

            // The ViewBag values above are set first; an unauthorized user still gets the
            // UnAuthorized view instead of the page.
            if (!CheckAuthorization(BackToWorkRequestSignaturePages.SignatureRequest)) return View(UnAuthorized);

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> BackToWorkRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are overwritten on the server, so the grid only lists the
            // current user's back-to-work signatures whatever the client sent.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            var BackToWorkSignaturesList = response.Response;
            // A null page is replaced with an empty paging result, so the grid receives an empty
            // data set.
            if (BackToWorkSignaturesList == null)
                BackToWorkSignaturesList = new SSTArchitectureBase.Paging.PagingResult<ApiMasterRequestsSignatureModel>();
            return Json(ConvertPagingResultToDataSourceResult(BackToWorkSignaturesList), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            // The factory builds the form model from the signature id and request id; its
            // MasterRequestCode picks the request loaded next.
            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);
            WebApiResponse<ApiMasterRequestsModel> getBackToWorkresponse = await _apiWorkFlowService.GetBackToWorkRequest(model.MasterRequestCode);
            ApiMasterRequestsModel request = getBackToWorkresponse.Response;
            // When MainType is positive, the back-to-work data is read from the parent request and
            // copied onto this request, and the parent link is then cleared so the view sees one
            // object.
            if (request != null && request.MainType > 0)
            {
                request.BackToWorkRequest = request.ParentRequestNavigation.BackToWorkRequest;
                request.ParentRequestNavigation = null;
            }
            ApiMasterRequestsSignatureModel signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            // The step comes from the signature whose code equals id; if no signature matches, the
            // step is 0.
            model.StepNumber = signature?.StepNumber ?? 0;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            ViewBag.RequestModel = request;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // GetValueOrDefault turns a missing employee code into 0 before the lookup.
            EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);

            // These flags come from the repository here, while Index reads the same settings
            // through the API.
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            bool anySaved = false;
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            // One row still set to None rejects the whole batch before any row is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == (int)RequestSignatureReply.None)) return Json(new Tuple<bool, string>(false, ValidationMessageRes.SelectAnotherOption));
            foreach (ApiMasterRequestsSignatureModel model in lstRequestSignatureModel)
            {
                try
                {
                    int userId = 0;
                    // Stamps the row with the client's local time, its Hijri date, the current
                    // user and the request type before sending it.
                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);
                    WebApiResponse<int> response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    bool status = response.IsSucceded;
                    // Becomes true once any row saves and stays true for the rest of the loop.
                    anySaved |= status;

                    if (status)
                    {
                        EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType((int)UserTypes.User, (int)UserTypes.Employee, CurrentUser.UserCode);
                        WebApiResponse<ApiMasterRequestsModel> getRequestResponse = await _apiWorkFlowService.GetBackToWorkRequest(model.MasterRequestCode);
                        ApiMasterRequestsModel request = getRequestResponse.Response;
                        if (request != null && request.MainType > 0)
                        {
                            request.BackToWorkRequest = request.ParentRequestNavigation.BackToWorkRequest;
                            request.ParentRequestNavigation = null;
                        }
                    }
                    else
                    {
                        // A failed reply counts as an error without throwing, so the loop moves on
                        // to the next row.
                        anyException = true;
                    }
                }
                catch (Exception ex)
                {
                    // A thrown exception is logged and the loop continues, so one bad row does not
                    // stop the others.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save  Back To Work Request Signature Error");
                }
            }
            // Outcomes: with 3 rows where 1 saves and 2 fail, the hub starts and (true,
            // partial-error message) is returned; if none save and any fail, (false, SaveFailed)
            // is returned; an empty list has no errors and returns full success.
            if (anyException && !anySaved)
            {
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SaveFailed));
            }
            // Reached only when at least one row saved or no row failed.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            if (anyException)
            {
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));
            }
            return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail));
        }
    }
}
