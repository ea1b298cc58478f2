/*
 * ASP.NET MVC controller through which the logged-in user reviews and signs scholarship requests
 * routed to them. The constructor stamps the scholarship request type on the workflow service's
 * integration header, so every later API call from the controller carries it. Index loads the
 * request type's mandatory-comment settings and checks the menu privilege, and the grid then pages
 * through this user's pending signatures. The GET Save builds the signing screen for one
 * signature: the request, its applicant employee and the comment rules. The POST Save stores a
 * batch of signatures one at a time and reports one combined outcome.
 */
using BLL.Base;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.ERP;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ScholarshipRequestSignatureController : WorkFlowBaseController
    {
        #region Constructor

        /// <summary>
        /// The same request type is kept as an enum and as an int, because the API calls and header
        /// data take the int form.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.ScholarshipRequest;
        private const int RequestTypeInt = (int)RequestType.ScholarshipRequest;

        private readonly IApiWorkFlowService _apiWorkFlowService;

        public ScholarshipRequestSignatureController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;

            // This is set once per controller instance, before any action runs, so Index, the grid
            // read and both Save actions all send the scholarship request type header.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #endregion

        #region TrackIsOrdered 

        /// <summary>
        /// The flag is backed by TempData, and Peek reads it without marking it for removal, so it
        /// survives later requests; when it was never set it reads as false.
        /// </summary>
        private bool ScholarshipRequestTrackIsOrdered
        {
            get { return (bool)(TempData.Peek("ScholarshipRequestTrackIsOrdered") ?? false); }
            set { TempData["ScholarshipRequestTrackIsOrdered"] = value; }
        }

        #endregion

        #region Index

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);

            // A null API response shows the failure view before any ViewBag value or the flag is
            // set.
            if (requestTypeResponse == null) return View(ApiResponseFailure);

            var requestType = requestTypeResponse.Response;

            // These tell the view whether a comment is required when refusing or approving.
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            // Opening the page always resets the ordered-track flag.
            ScholarshipRequestTrackIsOrdered = false;

            // The privilege check runs after the request type API call, so an unauthorized user
            // still causes that call but receives the UnAuthorized view.
            if (!CheckAuthorization((int)SecurityPrivilege.ScholarshipRequestSignaturesMenu))
                return View(UnAuthorized);
            return View();
        }

        /// <summary>
        /// عرض الطلبات التي يجب توقيعها
        /// </summary>
        /// <param name="request"></param>
        /// <param name="searchModel"></param>
        /// <returns></returns>
        public async Task<ActionResult> ScholarshipRequestSignature_Read([DataSourceRequest] DataSourceRequest request,
            RequestSearch searchModel)
        {
            // User and request type are overwritten on the posted search model, so the grid lists
            // only the current user's scholarship signatures whatever filters the client sends.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // The Kendo grid's page, size and sort are translated into the API's paging request,
            // so paging is done by the API.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            // A null Response becomes an empty paging result, so the grid shows zero rows instead
            // of failing.
            var ScholarshipRequestSignaturesList = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<ApiMasterRequestsSignatureModel>();
            return Json(ConvertPagingResultToDataSourceResult(ScholarshipRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Save

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL; Convert.ToInt32 throws when the decrypted text
            // is not a number.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);
            // The request is fetched by the MasterRequestCode the factory set on the model.
            var getScholarshipRequestresponse = await _apiWorkFlowService.GetScholarshipRequest(model.MasterRequestCode);
            var request = getScholarshipRequestresponse.Response;

            // When MainType is above zero, the scholarship details belong to the parent request;
            // they are copied onto this request and the parent link is dropped, so the view always
            // reads request.ScholarshipRequest.
            if (request != null && request.MainType > 0)
            {
                request.ScholarshipRequest = request.ParentRequestNavigation.ScholarshipRequest;
                request.ParentRequestNavigation = null;
            }

            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            // The step number comes from the signature whose code matches the decrypted id, or 0
            // when none matches.
            model.StepNumber = signature?.StepNumber ?? 0;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // A null EmployeeCode is passed as 0.
            var employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode ?? 0);
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);

            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.RequestModel = request;

            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            var requestType = requestTypeResponse.Response;

            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            return View(model);
        }

        /// <summary>
        /// حفظ قيم التواقيع
        /// </summary>
        /// <param name="lstRequestSignatureModel"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            // Approved == 0 means no decision was picked; one such row rejects the whole batch
            // before anything is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0)) return Json(new { IsRedirect = false, ex = ValidationMessageRes.SelectAnotherOption });

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

                    var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);

                    var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);

                    var requestTypes = requestTypeRepository.GetById(RequestTypeInt);

                    // The completion-email check runs only when the request type has email
                    // notifications enabled.
                    if (requestTypes.SendEmailNotification)
                    {
                        var getScholarshipRequestresponse = await _apiWorkFlowService.GetScholarshipRequest(model.MasterRequestCode);
                        var request = getScholarshipRequestresponse.Response;

                        // A row completes an ordered track when its step equals the highest step
                        // on the request, e.g. steps 1, 2, 3 with this row on step 3.
                        var maxStepNumber = request.WfMasterRequestsSignatures.Select(x => x.StepNumber).Max();
                        var stepNumber = request.WfMasterRequestsSignatures.FirstOrDefault(x => x.MasterRequestSignatureCode == model.MasterRequestSignatureCode).StepNumber;

                        var track = trackRepo.GetById(request.TrackCode);

                        if (track.IsOrdered && maxStepNumber == stepNumber)
                        {
                            //// تفقد البريد الالكتروني عند اكتمال جميع التواقيع لارسال اشعار للمستخدم المستهدف 
                            if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                            {
                                var currentEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.User, CurrentUser.UserCode);

                                // The setting is a comma-separated list of user type numbers, e.g.
                                // "2,5" gives [2, 5]; a non-numeric entry makes int.Parse throw,
                                // which the catch below records as a failed row.
                                List<int> SendEmailToUserTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                                foreach (var userType in SendEmailToUserTypes)
                                {
                                    var targetEmployee = empRepository.GetEmployeeByUserType(request.EmployeeCode ?? 0, userType);
                                    // If the applicant has no employee for a listed user type and
                                    // the track does not allow skipping, the action returns at
                                    // once; rows saved earlier in this loop stay saved and later
                                    // rows are not attempted.
                                    if (targetEmployee == null && !track.SkippSendEmailAfterTrack)
                                    {
                                        return Json(new { IsRedirect = false, ex = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist });
                                    }
                                }
                            }
                        }
                    }

                    var userId = 0;
                    var status = false;
                    // The signature is stamped with the client's local time, its Hijri equivalent
                    // and the current user before it is sent.
                    var now = GetClientDateTime(DateTime.UtcNow);

                    model.SetFactorBeforeSaveSig(now, DateUtilities.ConvertDateToHijri(now), CurrentUser.UserCode, RequestTypeInt);

                    var response = await _apiWorkFlowService.SaveSignature(model);

                    userId = response.Response;
                    status = response.IsSucceded;

                    // A failed save only marks the batch and moves on to the next row.
                    if (!status)
                    {
                        anyException = true;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and the loop goes on, so one bad row does not stop the
                    // others.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save  ScholarshipRequest Request Signature Error");
                }
            }

            // A single-row batch that failed returns SaveFailed without starting the hub; a larger
            // batch with some failures still counts as saved.
            if (anyException && lstRequestSignatureModel.Count() == 1)
            {
                return Json(new { IsRedirect = false, ex = ValidationMessageRes.SaveFailed });
            }

            // The hub is started once, after every row has been tried.
            StartWorkFlowHub((RequestType)RequestTypeInt);

            if (anyException)
                return Json(new { IsRedirect = true, ex = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            return Json(new { IsRedirect = true, ex = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }

        #endregion
    }
}
