/*
 * Handles the appraisal element screens: an index view, grid and lookup reads, and add, edit and
 * delete actions. Read actions add the current user's context and the posted filters, call
 * IApiAppraisalService, and return its responses as JSON. The position and employee reads depend
 * on earlier choices: positions need selected sections, and employees need selected positions. The
 * GET Save loads an existing element when an id is given, and the POST Save chooses edit or add
 * from whether AppraisalElementCode is set. Save and Delete log any exception and answer with a
 * general error JSON.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Areas.Appraisal.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Base;
using Models.Base.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Unity.Interception.Utilities;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class AppraisalElementApiController : BaseController
    {
        #region Objects

        /// <summary>
        /// Set once by the constructor. Apart from the lookup and security repositories created
        /// inline, every read and write goes through this service.
        /// </summary>
        private readonly IApiAppraisalService _apiAppraisalService;

        #endregion Objects

        #region Constructor

        public AppraisalElementApiController(IApiAppraisalService apiAppraisalService)
        {
            _apiAppraisalService = apiAppraisalService;
        }

        #endregion Constructor

        #region Index

        [Audit]
        public ActionResult Index()
        {
            // Without the SearchByElement privilege the UnAuthorized view is rendered in place of
            // the index.
            if (!CheckAuthorization((int)AppraisalPrivileges.SearchByElement))
                return View(UnAuthorized);

            return View();
        }

        #endregion Index

        #region Methods
        public async Task<ActionResult> AppraisalElement_Read([DataSourceRequest] DataSourceRequest request, AppraisalElementSearch search)
        {
            // The user code and employee list always come from the signed-in user, replacing any
            // values the client posted. The Kendo paging, sorting and filter state is then
            // converted into the service's paging request.
            search.UserCode = CurrentUser.UserCode;
            search.UserEmployees = CurrentUser.UserEmployees;
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiAppraisalService.GetAppraisalElementesSearch(search);

            return GetJsonResultFromResponsePagingResult(response);

        }
        public async Task<ActionResult> AppraisalElementCategories_Read([DataSourceRequest] DataSourceRequest request, int elementTypeCode, int? appraisalElementCode)
        {
            // True only when the current user's privilege list holds WorkingByElementForManager.
            // The service uses this flag together with the element code to build the category
            // list.
            var elementForManager = CurrentUser.UserPrivileges.Any(p => p == (int)AppraisalPrivileges.WorkingByElementForManager);

            var response = await _apiAppraisalService.GetAppraisalElementCategories(appraisalElementCode, elementForManager);

            return GetJsonResultFromResponseList(response);

        }
        public async Task<ActionResult> AppraisalElementSections_Read([DataSourceRequest] DataSourceRequest request, int? appraisalElementCode)
        {
            // The user's section codes are sent as one comma-separated string. For example,
            // sections 3 and 7 become "3,7".
            var sections = string.Join(",", CurrentUser.UserSections);

            var response = await _apiAppraisalService.GetAppraisalElementSections(appraisalElementCode, sections);

            return GetJsonResultFromResponseList(response);
        }
        public async Task<ActionResult> AppraisalElementLevels_Read([DataSourceRequest] DataSourceRequest request, int? appraisalElementCode)
        {

            LookupRepository lookupRepo = new LookupRepository(ConnectionString, CurrentLanguage);
            var levels = lookupRepo.GetLevels(CurrentLanguage, DropDownTextKinds.FullName);

            // The result is the service's level list for the element, or for no element when
            // appraisalElementCode is null.
            var response = await _apiAppraisalService.GetAppraisalElementLevels(appraisalElementCode);

            return GetJsonResultFromResponseList(response);
        }
        public async Task<ActionResult> AppraisalElementEmployees_Read([DataSourceRequest] DataSourceRequest request, int? appraisalElementCode, List<AppraisalElementPositionModel> lstPositions, List<AppraisalElementSectionModel> lstSections)
        {
            var result = new List<AppraisalElementEmployeeModel>();
            // Employees are fetched only when at least one position was posted. For example,
            // positions 12 and 15 with section 4 reach the service as "12,15" and "4".
            if (lstPositions != null && lstPositions.Any())
            {
                var positions = lstPositions.Select(p => p.PositionCode).ToList();
                // A request with positions but no sections sends an empty section list to the
                // service.
                var sectionCodes = (lstSections ?? new List<AppraisalElementSectionModel>()).Select(p => p.SectionCode).ToList();
                var response = await _apiAppraisalService.GetAppraisalElementEmployees(appraisalElementCode, positions.JoinStrings(","), sectionCodes.JoinStrings(","));

                return GetJsonResultFromResponseList(response);
            }

            // With no positions, an empty list is wrapped by ToDataSourceResult so the grid gets
            // its usual result shape with zero rows.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

        }
        public async Task<ActionResult> AppraisalElementPositions_Read([DataSourceRequest] DataSourceRequest request, int? appraisalElementCode, List<AppraisalElementSectionModel> lstSections)
        {
            var result = new List<AppraisalElementPositionModel>();
            // Positions are fetched only when at least one section was posted. Otherwise the grid
            // gets an empty result, as with employees.
            if (lstSections != null && lstSections.Any())
            {
                var sections = lstSections.Select(p => p.SectionCode).ToList();
                var response = await _apiAppraisalService.GetAppraisalElementPositions(appraisalElementCode, sections.JoinStrings(","));

                return GetJsonResultFromResponseList(response);
            }

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        public async Task<ActionResult> Save(int? id)
        {
            // A null id means a new element and needs the add privilege. Any id means editing and
            // needs the edit privilege.
            var privilegeCode = id == null ? AppraisalPrivileges.AddAppraisalElement : AppraisalPrivileges.EditAppraisalElement;

            if (!CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            var model = new AppraisalElementModel();
            if (id != null)
            {

                var response = await _apiAppraisalService.GetAppraisalElement(id.GetValueOrDefault());
                // If the service call fails, the form falls back to an empty model rather than
                // showing an error.
                model = response.IsSucceded ? response.Response : new AppraisalElementModel();

            }

            var userRepo = new SecurityUserRepository(ConnectionString, Languages.English);
            // The view reads this flag, which the security repository's CheckPrivilageExist
            // returns for the WorkingByElementForManager code.
            ViewBag.WorkingByElementForManager = userRepo.CheckPrivilageExist((int)AppraisalPrivileges.WorkingByElementForManager);

            // Ajax requests get the partial view. Normal requests get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        [HttpPost]
        public async Task<ActionResult> Save(AppraisalElementModel model)
        {
            // The POST checks SaveAppraisalElement, which is a different privilege from the add
            // and edit privileges checked by the GET Save.
            if (!CheckAuthorization((int)AppraisalPrivileges.SaveAppraisalElement))
                return View(UnAuthorized);

            // An invalid model never reaches the service; the model errors go back as a failed
            // JSON result.
            if (!ModelState.IsValid)
                return Json(new { IsSucceded = false, Exception = GetModelError() });

            try
            {
                // The manager flag is always recomputed from the user's own privileges, so a
                // posted value is overwritten.
                model.IsElementForManager = CurrentUser.UserPrivileges.Any(p => p == (int)AppraisalPrivileges.WorkingByElementForManager);
                
                // A set AppraisalElementCode means the element exists and is edited. A null code
                // means it is added.
                if (model.AppraisalElementCode != null)
                {
                    var response = await _apiAppraisalService.EditAppraisalElement(model, model.AppraisalElementCode);

                    return GetJsonResultFromResponse(response, false);
                }
                else
                {
                    var response = await _apiAppraisalService.AddAppraisalElement(model);

                    return GetJsonResultFromResponse(response, false);

                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and execution falls through to the general error
                // response below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Appraisal Element Error", false);
            }

            return Json(new { IsSucceded = false, Exception = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.DeleteAppraisalElement))
                return View(UnAuthorized);

            try
            {
                // Needs DeleteAppraisalElement. Any exception is logged and answered with the
                // general error JSON.
                var response = await _apiAppraisalService.RemoveAppraisalElement(id);

                return GetJsonResultFromResponse(response, true);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Appraisal Element Error", false);
            }

            return Json(new { IsSucceded = false, Exception = ValidationMessageRes.GeneralError });
        }

        #endregion Methods

    }
}
