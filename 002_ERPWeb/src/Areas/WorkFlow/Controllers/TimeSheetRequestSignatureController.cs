/*
 * Serves the signing (approval) screen for time sheet requests through the workflow API service.
 * Index loads the request type's comment rules and factor types, and the grid read action pages
 * through the current user's signatures for this type. The GET Save decrypts the ids and gathers
 * the request, the employee and lookup lists for the signing form. The POST Save sends each
 * signature row to the service and starts the workflow hub when the batch is not a total failure.
 * Both UpdateTimeSheetTotalAmount overloads fill the displayed total with the same salary rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.AdminComm;
using BLL.Personal;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Models.Common;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class TimeSheetRequestSignatureController : WorkFlowBaseController
    {
        #region Variable
        /// <summary>
        /// The one request type this controller handles; its int form is what the API calls and the
        /// header data take.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.TimeSheetRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWorkFlowService;
        #endregion

        #region Properties 

        /// <summary>
        /// Peek reads TempData without marking the entry for removal, so the flag survives later
        /// requests; an absent entry reads as false.
        /// </summary>
        private bool TimeSheetRequestTrackIsOrdered
        {
            get { return (bool?)TempData.Peek(nameof(TimeSheetRequestTrackIsOrdered)) ?? false; }
            set { TempData[nameof(TimeSheetRequestTrackIsOrdered)] = value; }
        }
        #endregion

        #region Constructor
        public TimeSheetRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Stamps the injected service's integration manager with this request type's header
            // data when the controller is built, before any action runs.
            _apiWorkFlowService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion

        #region Actions

        // GET: WorkFlow/TimeSheetRequestSignature
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            if (requestTypeResponse == null)
            {
                // Only a null wrapper is handled here; the failure view is returned before any
                // ViewBag value is set.
                return View(ApiResponseFailure);
            }

            var requestType = requestTypeResponse.Response;


            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            var response = await _apiWorkFlowService.GetFactorTypeAndBandSalary();
            // The null-conditional leaves FactorTypes null when the service returns no payload.
            ViewBag.FactorTypes = response.Response?.FactorType;
            // Index resets the ordered-track flag each time the page is opened.
            TimeSheetRequestTrackIsOrdered = false;
            if (requestId != null)
                ViewBag.RequestId = requestId;
            // All ViewBag data is loaded first, then the normal view is shown only if the user
            // holds this permission code.
            return CheckAuthorization(15275) ? View() : View(UnAuthorized);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> TimeSheetRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are overwritten on the server, so whatever the grid posted for
            // them is ignored.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            // A null payload becomes an empty paging result, so the grid receives an empty set
            // instead of failing.
            var TimeSheetSignaturesList = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<ApiMasterRequestsSignatureModel>();
            UpdateTimeSheetTotalAmount(TimeSheetSignaturesList);
            return Json(ConvertPagingResultToDataSourceResult(TimeSheetSignaturesList), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Sets TimeSheetTotalAmount on each row's master request. Example with TotalSalary 6000,
        /// 30 working days and 8 daily hours: daily salary 200, hourly 25; 120 minutes give 50.00,
        /// 3 hours give 75.00, 2 days give 400.00. A null TotalSalary gives a daily salary of 0.
        /// </summary>
        private void UpdateTimeSheetTotalAmount(SSTArchitectureBase.Paging.PagingResult<ApiMasterRequestsSignatureModel> TimeSheetSignaturesList)
        {
            // Both config values are read and converted on every call, once per grid page.
            var monthlyWorkingDays = Convert.ToInt32(CommonHelper.GetConfigParameter("WFMonthelyWorkingDays").ConfigValue);
            var dailyWorkingHours = Convert.ToInt32(CommonHelper.GetConfigParameter("WFDailyWorkingHours").ConfigValue);
            TimeSheetSignaturesList.Items.ToList().ForEach(x =>
            {
                // isMySelf is true when the request's employee is among the current user's
                // employees; a null employee code is tested as 0.
                bool isMySelf = CurrentUser.UserEmployeesFullOption.Contains(x.MasterRequestCodeNavigation.EmployeeCode.GetValueOrDefault());
                var dailySalary = x.MasterRequestCodeNavigation.EmployeeCodeNavigation.TotalSalary / monthlyWorkingDays ?? 0;
                var hourSalary = dailySalary / dailyWorkingHours;
                // The Amount type copies the entered amount for any user; the salary-based types
                // are computed only when isMySelf holds, and otherwise the total is left as the
                // service returned it.
                if (x.MasterRequestCodeNavigation.TimeSheetCalculatedByCode == (int)TimeSheetCalculated.Amount)
                {
                    x.MasterRequestCodeNavigation.TimeSheetTotalAmount = x.MasterRequestCodeNavigation.TimeSheetAmount;
                }
                else if (isMySelf && x.MasterRequestCodeNavigation.TimeSheetCalculatedByCode == (int)TimeSheetCalculated.Minute)
                    x.MasterRequestCodeNavigation.TimeSheetTotalAmount = Math.Round(
                        x.MasterRequestCodeNavigation.TimeSheetAmount * (hourSalary / 60), 2);
                else if (isMySelf && x.MasterRequestCodeNavigation.TimeSheetCalculatedByCode == (int)TimeSheetCalculated.Hour)

                    x.MasterRequestCodeNavigation.TimeSheetTotalAmount =
                        Math.Round(x.MasterRequestCodeNavigation.TimeSheetAmount * hourSalary, 2);

                else if (isMySelf && x.MasterRequestCodeNavigation.TimeSheetCalculatedByCode == (int)TimeSheetCalculated.Day)
                    x.MasterRequestCodeNavigation.TimeSheetTotalAmount =
                        Math.Round(x.MasterRequestCodeNavigation.TimeSheetAmount * dailySalary, 2);


            });
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL and are decrypted before conversion.
            int id = Convert.ToInt32(BLL.Base.EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(BLL.Base.EncryptionManager.DecryptUrl(strRequestId));

            // The factory builds the signature model from both ids, and its MasterRequestCode is
            // what the request lookup below uses.
            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getTimeSheetresponse = await _apiWorkFlowService.GetTimeSheetRequest(model.MasterRequestCode);
            var request = getTimeSheetresponse.Response;
            if (request == null)
                return View(ApiResponseFailure);

            // A request with MainType above zero takes its detail lines from the parent request,
            // and the parent navigation is then cleared so only those lines are kept from it.
            if (request != null && request.MainType > 0)
            {
                request.TimeSheetRequestDetail = request.ParentRequestNavigation.TimeSheetRequestDetail;
                request.ParentRequestNavigation = null;
            }
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            // Step number of the signature whose code matches the decrypted id, or 0 when the
            // request has no such signature.
            model.StepNumber = signature?.StepNumber ?? 0;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            // Applies the same total rules as the grid so the form shows the same amount.
            UpdateTimeSheetTotalAmount(request);
            ViewBag.RequestModel = request;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // A null employee code is looked up as 0.
            EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode ?? 0);

            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);

            ViewBag.EmployeeModel = employeeInfo;

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // Unlike Index, the comment rules are read here from the repository instead of the API
            // service.
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);

            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;


            // Currency and cost center lists are fetched for the current user's employee code, 0
            // when the user has none.
            var getTimeSheetReqRelatedDataResponse = await _apiWorkFlowService.GetTimeSheetReqRelatedDataForSave(CurrentUser.EmployeeCode ?? 0);
            var timeSheetReqRelatedDataResult = getTimeSheetReqRelatedDataResponse.Response;

            ViewBag.CurrencyTypes = timeSheetReqRelatedDataResult.Curriences;
            ViewBag.CostCenterTypes = timeSheetReqRelatedDataResult.CostCenterTypes;
            return View(model);
        }

        /// <summary>
        /// Single-request form of the grid's total rules; same config values, same isMySelf test
        /// and same rounding to two places.
        /// </summary>
        void UpdateTimeSheetTotalAmount(ApiMasterRequestsModel masterRequestsModel)
        {
            var monthlyWorkingDays = Convert.ToInt32(CommonHelper.GetConfigParameter("WFMonthelyWorkingDays").ConfigValue);
            var dailyWorkingHours = Convert.ToInt32(CommonHelper.GetConfigParameter("WFDailyWorkingHours").ConfigValue);
            bool isMySelf = CurrentUser.UserEmployeesFullOption.Contains(masterRequestsModel.EmployeeCode.GetValueOrDefault());
            var dailySalary = masterRequestsModel.EmployeeCodeNavigation.TotalSalary / monthlyWorkingDays ?? 0;
            var hourSalary = dailySalary / dailyWorkingHours;
            if (masterRequestsModel.TimeSheetCalculatedByCode == (int)TimeSheetCalculated.Amount)
            {
                masterRequestsModel.TimeSheetTotalAmount = masterRequestsModel.TimeSheetAmount;
            }
            else if (isMySelf && masterRequestsModel.TimeSheetCalculatedByCode == (int)TimeSheetCalculated.Minute)
                masterRequestsModel.TimeSheetTotalAmount = Math.Round(
                    masterRequestsModel.TimeSheetAmount * (hourSalary / 60), 2);
            else if (isMySelf && masterRequestsModel.TimeSheetCalculatedByCode == (int)TimeSheetCalculated.Hour)

                masterRequestsModel.TimeSheetTotalAmount =
                    Math.Round(masterRequestsModel.TimeSheetAmount * hourSalary, 2);

            else if (isMySelf && masterRequestsModel.TimeSheetCalculatedByCode == (int)TimeSheetCalculated.Day)
                masterRequestsModel.TimeSheetTotalAmount =
                    Math.Round(masterRequestsModel.TimeSheetAmount * dailySalary, 2);
        }


        /// <summary>
        /// JsonFilter binds lstRequestSignatureModel from JSON as a list of signature models.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = nameof(lstRequestSignatureModel), JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel, List<ApiUpdateTimeSheetRequestDetailReqPropertyModel> lsttimeSheetRequestAmount)
        {

            bool anyException = false;
            bool anySaved = false;
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            bool status = false;
            string message = string.Empty;
            // One row with Approved equal to 0 rejects the whole batch before anything is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new
                {
                    status = false,
                    message = Models.Base.Resources.ValidationMessageRes.SelectAnotherOption
                });

            // Rows are saved one at a time; a failed or throwing row does not stop the rest, and
            // message and status hold only the last row's result.
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    int userId = 0;

                    // Client time and its Hijri form are computed per row and stamped on the model
                    // with the current user and request type.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);
                    // Every row gets a new extra-property holder, but all of them share the same
                    // list of detail amounts.
                    model.UpdateRequestExtraProperty = new ApiUpdateRequestExtraPropertyModel();
                    model.UpdateRequestExtraProperty.TimeSheetRequestDetailReqProperty = lsttimeSheetRequestAmount;
                    var response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    message = response.Message;
                    status = response.IsSucceded;
                    // anySaved records that at least one row succeeded; an unsuccessful response
                    // counts as an error just like an exception.
                    anySaved |= status;
                    if (!status)
                        anyException = true;

                }
                catch (Exception ex)
                {
                    anyException = true;

                    // The exception is logged as fatal and the loop goes on with the next row.
                    BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Fatal, "Save  TimeSheetRequest Signature Error", false);
                }
            }

            // A single failed row, or a batch whose every row failed, returns the failure message,
            // or a generic one when the service gave none. The workflow hub is not started in that case.
            if (anyException && !anySaved)
            {


                return Json(new
                {
                    status = false,
                    message = string.IsNullOrEmpty(message)
                        ? Models.Base.Resources.ValidationMessageRes.SaveFailed
                        : message
                });
            }

            // Reached when at least one row was saved, or when the list was empty, since neither
            // flag is then set.
            StartWorkFlowHub(RequestTypeEnum);
            // Some rows saved and some failed, so the reply reports success with errors in some
            // rows.
            if (anyException)
            {
                return Json(new
                {
                    status = true,
                    message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows
                });

            }

            // Every row was saved, so the plain success message is returned.
            return Json(new
            {
                status = true,
                message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail
            });

        }



        #endregion
    }
}
