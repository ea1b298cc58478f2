/*
 * Forwards requests about employee tracks to IApiWorkFlowService and turns each service response
 * into a view or a JSON reply. The grid search and the track check first overwrite the
 * user-scoping fields of the query with values from CurrentUser, so the service only sees the
 * caller's sections, employees and locations. The Save GET loads open tracks and the record's
 * related track lists into ViewBag for the view. The Save POST sends all posted rows in one model
 * and folds the per-row results into one Status and Message pair, which Delete also returns. The
 * injected service is the only state the actions share.
 */
using BLL.Base;
using Kendo.Mvc.UI;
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

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class OtherEmployeeTrackApiController : ERPWeb.Controllers.BaseController
    {
        #region Fields
        /// <summary>
        /// Every action awaits one or two calls on this service and reads the payload from the
        /// Response property of what it returns.
        /// </summary>
        private readonly IApiWorkFlowService _apiWFService;
        #endregion

        #region Constructors

        public OtherEmployeeTrackApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
        }

        #endregion

        #region Actions

        #region Index

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index() => View();

        #endregion

        #region Search

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> EmployeeTrack_Read([DataSourceRequest] DataSourceRequest request, SerchEmpTrackModel employeeSearch)
        {
            // Model binding can leave this null when no filter fields are posted, so an empty
            // model is created and the scoping fields below can still be set.
            if (employeeSearch == null)
            {
                employeeSearch = new SerchEmpTrackModel();
            }
            // These values always replace whatever the client posted, so the search is limited to
            // the current user's sections and employees.
            employeeSearch.CurrentEmpSectionCode = CurrentUser.UserSections;
            employeeSearch.CurrentEmployeeCode = CurrentUser.EmployeeCode;
            employeeSearch.CurrentEmpUserEmployees = CurrentUser.UserEmployees;
            // Kendo's paging and sorting request is converted for the service, and the paged
            // result is converted back below so the grid can bind to it.
            employeeSearch.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFService.GetOtherEmployeeTrackSearch(employeeSearch);
            var result = response.Response;

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Save

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            var trackResponse = await _apiWFService.GetTracks();

            // Closed tracks are filtered out, so the view only offers open tracks.
            ViewBag.TrackLst = trackResponse.Response.Where(x => !x.IsClosed).ToList();

            // The id is passed through unchanged, including null.
            var response = await _apiWFService.GetForSaveOtherEmployeeTrack(id);
            var result = response.Response;

            ViewBag.SectionCode = result.SectionCode;
            ViewBag.OverloadNewHire = result.OverloadNewHire;
            ViewBag.OverloadPromotion = result.OverloadPromotion;
            ViewBag.OverTimeHoursTrack = result.OverTimeHoursTrack;
            ViewBag.FinalOverTimeHoursTrack = result.FinalOverTimeHoursTrack;

            ViewBag.employeeTrackDetails = result.EmployeeTrackDetails;
            ViewBag.generalRequestTrackList = result.GeneralRequestTrackList;
            ViewBag.residenceTrackList = result.ResidenceTrackList;

            ViewBag.fingerPrintTrackList = result.FingerPrintTrackList;
            ViewBag.financialPaymentTrackList = result.FinancialPaymentTrackList;
            ViewBag.permissionEmployeeTrackDetails = result.PermissionEmployeeTrackDetails;
            ViewBag.MonthlyEffectTrackDetails = result.MonthlyEffectTrackDetails;
            ViewBag.TimeSheetTrackDetails = result.TimeSheetTrackDetails;
            ViewBag.EmployeeName = result.EmployeeName;
            ViewBag.IntroductionLetterDetails = result.IntroductionLetterDetails;
            ViewBag.IntroductionLetterTracks = result.IntroductionLetterTracks;

            var empTrack = result.EmpTrack;

            // An Ajax load gets a partial view without the layout, while direct navigation gets
            // the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(empTrack);
            }
            return View(empTrack);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(List<ApiOtherEmployeeTrackModel> employeeTrack, int statusId, bool isAdd, string sectionCodes, int? employeeId)
        {
            try
            {
                // Groups the posted rows with the save options into one model; note that
                // employeeId is stored in employeeCode.
                var customModel = new CustomSaveOtherEmployeeTrackModel();
                customModel.employeeCode = employeeId;
                customModel.isAdd = isAdd;
                customModel.sectionCodes = sectionCodes;
                customModel.statusId = statusId;
                customModel.OtherEmployeeTrackList = employeeTrack;

                var response = await _apiWFService.AddWfOtherEmployeeTrack(customModel);

                var lstResults = response.Response;
                bool status = response.IsSucceded;
                string message = response.Message;
                // A failed call that carries a message is returned at once, before the per-row
                // results are read.
                if (!status && !string.IsNullOrEmpty(response.Message))
                {
                    return Json(new { Status = status, Message = message });

                }

                // lstResults holds one flag per row. For example, [true, true] gives SaveSuccess,
                // [true, false] still gives status true with SaveSuccessWithErrorinSomeRows, and
                // [false, false] gives SaveFailed. An empty list counts as full success because
                // All is true on an empty list. A message from the service replaces the resource
                // text in each case. A null list throws inside the try and ends in GeneralError.
                if (lstResults.All(p => p))
                {
                    status = true;
                    message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.SaveSuccess : response.Message;
                }
                else
                    if (lstResults.Any(p => p))
                {
                    status = true;
                    message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.SaveSuccessWithErrorinSomeRows : response.Message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.SaveFailed : response.Message;
                }

                return Json(new { Status = status, Message = message });
            }
            catch (Exception ex)
            {
                // The exception is logged and control falls through to the generic reply, so the
                // client always receives the same Status and Message shape.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Employee Tracks Error", false);
            }
            return Json(new { Status = false, Message = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region Delete

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWFService.RemoveOtherEmployeeTrack(id);

                var result = response.Response;
                bool status = response.IsSucceded;
                string message = response.Message;
                // Status comes only from IsSucceded. The service's message wins, and the resource
                // text is used only when that message is empty.
                if (status)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteFailed : message;
                }
                return Json(new { Status = status, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Employee Tracks Error", false);
            }
            return Json(new { Status = false, Message = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region CheckEmployeesHaveTrack

        [HttpPost]
        public async Task<ActionResult> CheckEmployeesHaveTrack(string sectionCodes)
        {
            // The comma-separated codes are split without trimming. For example, "A,B" becomes
            // ["A", "B"], and "A, B" keeps the leading space on " B".
            var sectionCodeLst = sectionCodes.Split(',').ToList();

            var employeeSearch = new EmployeeSearch(true);
            employeeSearch.SectionCode = sectionCodeLst;
            employeeSearch.UserEmployees = CurrentUser.UserEmployees;
            employeeSearch.LocationCode = CurrentUser.LocationCode;
            // Besides the requested sections, the check is narrowed to the user's employees, the
            // user's own location and every location assigned to the user.
            employeeSearch.SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList();

            var response = await _apiWFService.CheckEmployeesHaveTrack(employeeSearch);
            return Json(new { result = response.Response });
        }

        public async Task<JsonResult> GetVacationEmployeeTrack(int employeeId, int requestTypeId, byte vacationCode)
        {
            // The setting is read on every call. Convert.ToBoolean accepts "True" or "False" in
            // any case, and a null value counts as false.
            ConfigParameterModel isWorkByVataionsTrack = Helper.CommonHelper.GetConfigParameter("WFWorkByVacationTracks");

            if (Convert.ToBoolean(isWorkByVataionsTrack.ConfigValue))
            {
                var response = await _apiWFService.GetVacationEmployeeTrack(employeeId, requestTypeId, vacationCode);
                var result = response.Response;

                return Json(result, JsonRequestBehavior.AllowGet);
            }
            // When vacation tracks are turned off, an empty model is returned so the client always
            // gets an object of the same shape.
            return Json(new ApiOtherEmployeeTrackModel(), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// otherCode and isOverloadBudget fall back to 0 and false when the request leaves them
        /// out.
        /// </summary>
        public async Task<JsonResult> GetOtherEmployeeTrack(int employeeId, int requestTypeCode, int otherCode = 0, bool isOverloadBudget = false)
        {
            var response = await _apiWFService.GetOtherEmployeeTrackFromOtherEmp(employeeId, requestTypeCode, otherCode, isOverloadBudget);
            var result = response.Response;

            var empTrackModel = result.EmployeeTrackDto;

            // Only the track's id and name are sent to the client. When there is no track, both
            // are empty strings, so the caller can test for an empty Id.
            if (empTrackModel != null)
            {
                return Json(new
                {
                    Id = empTrackModel?.TrackId,
                    Name = empTrackModel?.TrackName
                }, JsonRequestBehavior.AllowGet);
            }

            return Json(new
            {
                Id = string.Empty,
                Name = string.Empty
            }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #endregion
    }
}
