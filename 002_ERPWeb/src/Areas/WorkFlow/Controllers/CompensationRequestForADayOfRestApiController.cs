/*
 * Handles the web side of compensation requests for a day of rest. Almost every action forwards to
 * IApiWorkFlowService and unwraps the returned WebApiResponse. Read and detail actions return a
 * partial view for AJAX calls and a full view otherwise. Save, delete, cancel and final-signature
 * posts return JSON with a flag and a message, and they notify the workflow hub only when the
 * service reports success. The constructor sets header data on the service's integration manager
 * before any action runs. A few lookup actions skip the service and query repositories directly
 * through ConnectionString.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.WorkFlow;
using DateUtilities = ERPWeb.Helper.DateUtilities;
using Resources = Models.WorkFlow.Resources;
using Models.Base.Resources;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using SST.Integration.Dto;
using Models.Personal;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Every action works with the single request type held in the constants below, so searches,
    /// header data and hub notifications all target compensation-for-a-day-of-rest requests.
    /// </summary>
    public class CompensationRequestForADayOfRestApiController : WorkFlowBaseController
    {
        #region Constructor
        private const global::Models.Base.RequestType RequestTypeEnum = RequestType.CompensationRequestForADayOfRest;
        /// <summary>
        /// The integer form is what the search model, the track lookup and the header data take,
        /// which is why both forms are kept.
        /// </summary>
        private const int RequestTypeInt = (int)RequestType.CompensationRequestForADayOfRest;
        private readonly IApiWorkFlowService _apiWFService;
        public CompensationRequestForADayOfRestApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // The header is built once per controller instance. It sits on the service's
            // integration manager, so every service call made by this controller's actions runs
            // after it is set.
            _apiWFService._integrationManager.HeaderData =
                HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion

        #region Index

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            // The index view reads the allowance types from ViewBag, so this has to be filled
            // before View() is returned.
            ViewBag.AllowanceType = ERPWeb.Helper.CommonHelper.GetAllowanceType();

            return View();
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CompensationRequestForADayOfRest_Read
            ([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The client's search model is overwritten here, so a user can never query another
            // user's requests or other request types through this grid.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // The Kendo grid request is turned into the service's paging format, and the paged
            // result is turned back by ConvertPagingResultToDataSourceResult below.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CompensationRequestForADayOfRestGridModel>> response =
                await _apiWFService.GetSearchCompensationRequestForADayOfRest(searchModel);

            // When the service returns no payload, an empty paging result is used, so the grid
            // receives zero rows instead of a null.
            var result = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<CompensationRequestForADayOfRestGridModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        #endregion
        #region Details
        public async Task<ActionResult> Details(long id)
        {
            WebApiResponse<CompensationRequestForADayOfRestApiModel> response = await _apiWFService.GetCompensationRequestForADayOfRestDetails(id);

            CompensationRequestForADayOfRestApiModel requestDetails = response.Response;
            CompensationRequestForADayOfRestApiModel model = requestDetails;
            // The same view name is used both ways: AJAX callers get it without the layout, and
            // direct navigation gets the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        public async Task<ActionResult> CompensationRequestForADayOfRestSignatures(long id)
        {
            // Returns the list of signatures for one request, rendered by the view of the same
            // name.
            WebApiResponse<List<CompensationRequestForADayOfRestSignatureApiModel>> response =
                await _apiWFService.GetCompensationDayOfRequestSignatures(id);

            List<CompensationRequestForADayOfRestSignatureApiModel>
                compensationRequestForADayOfRest = response.Response;

            if (Request.IsAjaxRequest())
            {
                return PartialView(compensationRequestForADayOfRest);
            }
            return View(compensationRequestForADayOfRest);
        }

        public async Task<ActionResult> CompensationRequestFinalForADayOfRestSignatures(long id)
        {
            WebApiResponse<List<CompensationRequestFinalDayRestSignatureApiModel>> response =
                await _apiWFService.GetCompensationRequestFinalDayRestSignature(id);

            var compensationForADayOfRestFinal = response.Response;
            if (Request.IsAjaxRequest())
            {
                // Both branches return the same named partial, so this action always renders
                // without a layout, whatever kind of request it is.
                return PartialView("CompensationRequestFinalForADayOfRestSignatures", compensationForADayOfRestFinal);
            }
            return PartialView("CompensationRequestFinalForADayOfRestSignatures", compensationForADayOfRestFinal);
        }

        #endregion
        #region Save

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(long? id)
        {
            // Both the edit and create paths stamp the model with the client's local time derived
            // from UtcNow, plus its Hijri equivalent.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            CompensationRequestForADayOfRestApiModel compensationRequestForADayOfRest;
            // With an id this is an edit: the stored request is loaded, then SetFactoryBeforeEdit
            // stamps it with the current user, dates and language.
            if (id != null)
            {
                WebApiResponse<
                    CompensationRequestForADayOfRestApiModel> requestResponse =
                    await _apiWFService.GetCompensationRequestForADayOfRest(id.GetValueOrDefault());

                compensationRequestForADayOfRest = requestResponse.Response;
                compensationRequestForADayOfRest.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime,
                    DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                // Without an id a new model is built for the signed-in user, with their employee
                // code as the requester.
                compensationRequestForADayOfRest = CompensationRequestForADayOfRestApiModel.CreateFactory(CurrentUser.UserCode,
                    CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                // A user with no employee code gets the blank form straight away, because the
                // track and cost center lookup needs an employee code.
                if (!CurrentUser.EmployeeCode.HasValue)
                    return PartialView(compensationRequestForADayOfRest);

                var employeetrack =
                    await _apiWFService.GetEmployeeTrackAndCostCenter(compensationRequestForADayOfRest.EmployeeCode,
                        RequestTypeInt);
                var result = employeetrack.Response;
                // If the lookup returns nothing, the track fields keep whatever values
                // CreateFactory gave them.
                if (result != null)
                {
                    // The track name shown follows the UI language: the Arabic name under Arabic,
                    // the English name under any other language.
                    compensationRequestForADayOfRest.TrackName = CurrentLanguage == Languages.Arabic
                        ? result.TrackName
                        : result.TrackNameEn;
                    // A missing track id becomes 0.
                    compensationRequestForADayOfRest.TrackCode = result.TrackId.GetValueOrDefault();
                    compensationRequestForADayOfRest.CostCenter = result.CostCenter;
                }
            }

            if (Request.IsAjaxRequest())
            {
                return PartialView(compensationRequestForADayOfRest);
            }
            return View(compensationRequestForADayOfRest);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(
            CompensationRequestForADayOfRestApiModel compensationRequestForADayOfRest)
        {
            string message = string.Empty;

            WebApiResponse<CompensationRequestForADayOfRestApiModel> response;
            // The presence of the request id is the only thing that decides between editing an
            // existing request and adding a new one.
            if (compensationRequestForADayOfRest.CompensationRequestForADayOfRestId.HasValue)
            {
                response = await
                    _apiWFService.EditCompensationRequestForADayOfRest(compensationRequestForADayOfRest,
                        compensationRequestForADayOfRest.CompensationRequestForADayOfRestId);
            }
            else
            {
                response = await
                    _apiWFService.AddCompensationRequestForADayOfRest(compensationRequestForADayOfRest);
            }

            // A failed save returns at once with the service's message as given, even if it is
            // empty, and the workflow hub is not notified. Note that this action returns the key
            // "success", while Delete, Cancel and TrySaveFinalSignature return "status".
            if (!response.IsSucceded)
                return Json(new { success = false, message = response.Message });

            bool success = response.IsSucceded;
            // When the service succeeds without a message, the generic save-success text is used.
            if (success)
                message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.SaveSuccess : response.Message;
            if (!success)
                message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.SaveFailed : response.Message;

            // The hub is notified only after a successful add or edit.
            StartWorkFlowHub((global::Models.Base.RequestType)RequestTypeInt);
            return Json(new { success, message });

        }
        #endregion
        #region Delete

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(long id)
        {
            bool status;
            string message;
            // Any exception from the service call is caught and logged with the full exception
            // text. The caller then gets status false and the general error message instead of an
            // error page.
            try
            {
                WebApiResponse<bool> response = await _apiWFService.RemoveCompensationRequestForADayOfRest(id);
                // If the service succeeds without a message, the default delete-success text is
                // used; if it fails without one, the default delete-failed text is used.
                if (response.IsSucceded)
                {
                    status = true;
    message = string.IsNullOrEmpty(response.Message)
        ? ValidationMessageRes.DeleteSuccess
        : response.Message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(response.Message)
                        ? ValidationMessageRes.DeleteFailed
                        : response.Message;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Compensation Request For A Day Of Rest Error");
            }

            // The workflow hub is notified only when the delete succeeded.
            if (status)
                StartWorkFlowHub((global::Models.Base.RequestType)RequestTypeInt);
            return Json(new { status, message });
        }
        #endregion
        #region Cancel

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(long id)
        {
            List<int> userIdz = new List<int>();
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            bool status;
            try
            {
                WebApiResponse<bool> response =await _apiWFService.CancelCompensationRequestForADayOfRest(id);
                // The default success text for a cancel is the resource that mentions email
                // sending; a message from the service replaces it.
                if (response.IsSucceded)
                {
                    status = true;
                    message = string.IsNullOrEmpty(response.Message)
               ? Resources.WFCommonRes.RequestCancelSaveSuccessWithSendingEmail
               : response.Message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(response.Message)
               ? Resources.WFCommonRes.CancelRequestFailed
               : response.Message;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Compensation Request For A Day Of Rest Error");
            }

            if (status)
                StartWorkFlowHub((global::Models.Base.RequestType)RequestTypeInt);
            return Json(new { status, message });
        }
        #endregion

        /// <summary>
        /// Returns one allowance type as JSON for client-side scripts. GET is allowed, and the
        /// payload is whatever the service returned, including null.
        /// </summary>
        public async Task<JsonResult> GetCompensationType(int id)
        {
            WebApiResponse<CompensationAllowanceTypesModel> response =
                await _apiWFService.GetCompensationAllowanceType(id);

            CompensationAllowanceTypesModel CompensationTypeDetails = response.Response;

            return Json(CompensationTypeDetails, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Unlike most actions, this reads the factor type straight from the repository using the
        /// controller's connection string and current language.
        /// </summary>
        public JsonResult GetFactorTypes(int id)
        {
            CompensationAllowanceTypeRepository compensationAllowanceTypeRepository =
                new CompensationAllowanceTypeRepository(ConnectionString, CurrentLanguage);
            FactorTypeModel factorType = compensationAllowanceTypeRepository.GetFactorTypeById(id);
            return Json(factorType, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the employee panel data from three repository reads: the cost center code, the
        /// employee record for the position title, and the employee's track for the given request
        /// type.
        /// </summary>
        public JsonResult GetEmployeeInfo(int employeeId, int requestTypeId)
        {
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            string costCenterCode = employeeRepository.GetEmployeeCostCenter(employeeId);
            EmployeeTrackRepository employeeTrackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
            EmployeeModel employee = employeeRepository.GetById(employeeId);
            EmployeeTrackModel employeeTrack = employeeTrackRepository.GetEmployeeTrack(employeeId, requestTypeId);
            // The JSON keys are camelCase except CostCenter, so client scripts must read it with
            // that exact casing.
            return Json(
                new
                {
                    trackName = employeeTrack.TrackName,
                    trackCode = employeeTrack.TrackId,
                    employeeTitle = employee.PositionName,
                    isOverloadBudget = employeeTrack.IsOverloadBudget,
                    CostCenter = costCenterCode

                },
                JsonRequestBehavior.AllowGet);
        }

        public ActionResult CompensationRequestReport(int id)
        {
            // The shared ReportForRowByFilter view receives a where clause that limits it to one
            // request row. For example, id 42 gives "...CompensationRequestForADayOfRestId=42".
            ViewBag.Filter = string.Format("where [WF_CompensationRequestForADayOfRest].CompensationRequestForADayOfRestId={0}", id);
            if (Request.IsAjaxRequest())

                return PartialView("ReportForRowByFilter");
            else
                return View("ReportForRowByFilter");
        }

        /// <summary>
        /// Asks the service to record the final signature for the request. It uses the same status
        /// and message pattern as Cancel, with SaveSignature as the default success text.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> TrySaveFinalSignature(long id)
        {
            List<int> userIdz = new List<int>();
            string message = string.Empty;
            bool status;
            try
            {
                WebApiResponse<bool> response = await _apiWFService.TrySaveFinalSignature(id);
                if (response.IsSucceded)
                {
                    status = true;
                    message = string.IsNullOrEmpty(response.Message)
               ? Resources.WFCommonRes.SaveSignature
               : response.Message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(response.Message)
               ? ValidationMessageRes.SaveFailed
               : response.Message;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Try Save Final Signature Compensation Request For A Day Of Rest Error");
            }
            // As with the other posts, only a successful final signature triggers the workflow hub
            // notification.
            if (status)
                StartWorkFlowHub((global::Models.Base.RequestType)RequestTypeInt);
            return Json(new { status, message });
        }
    }
}
