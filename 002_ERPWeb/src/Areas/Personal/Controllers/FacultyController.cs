/*
 * Serves the faculty maintenance screens over MVC and forwards every data operation to the
 * injected IApiPersonalService, turning its WebApiResponse results into views or JSON. Index
 * renders the page. Faculty_Read feeds a Kendo grid by converting the grid request into a paging
 * request and converting the paging result back. The two Save overloads work as a pair: the GET
 * one opens a blank or existing model in a partial view, and the POST one sends it back to be
 * added or edited. Delete removes a faculty by id, and GetFacultys returns the full list as cached
 * JSON.
 */
using Models.Base.Resources;
using Models.BasicData.Resources;
using Models.Personal;
using SST.Integration.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using Models.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using System;
using SSTArchitectureBase.Paging;
using Kendo.Mvc.UI;
using ERPWeb.Areas.Personal.IServices;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class FacultyController : BaseController
    {

        /// <summary>
        /// Service client injected once per controller instance; every action except Index reads or
        /// writes through it.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;

        public FacultyController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        #region Action

        #region Index
        /// <summary>
        /// Index Action
        /// </summary>
        /// <returns></returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // The view privilege is checked before the page renders; if it fails, the UnAuthorized
            // view is returned rather than an HTTP error status.
            if (!CheckAuthorization((int)PersonalPrivileges.FacultyView))
                return View(UnAuthorized);

            return View();
        }
        #endregion


        #region Faculty_Read

        /// <summary>
        /// Get Data from Faculty to display 
        /// </summary>
        /// <param name="request"></param>
        /// <param name="searchModel"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Faculty_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid request is converted into the PagingRequest carried by the search model, so
            // the service receives paging and search terms as one object; this must run before the
            // service call.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<FacultyModel>> response = await _apiPersonlaService.Faculty_Read(searchModel);
            PagingResult<FacultyModel> listOfRecords = response.Response;
            // If the service returns no payload, an empty PagingResult takes its place, so the
            // grid gets an empty page instead of null.
            listOfRecords ??= new PagingResult<FacultyModel>();
            return Json(ConvertPagingResultToDataSourceResult(listOfRecords), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Edit
        /// <summary>
        /// Get Faculty Model By Id to Edit
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(short? id)
        {
            // The presence of an id picks the privilege: Save(3) is checked against FacultyEdit,
            // and Save() with no id is checked against FacultyAdd.
            PersonalPrivileges privilegeCode = id.HasValue ? PersonalPrivileges.FacultyEdit : PersonalPrivileges.FacultyAdd;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            // No id means a new record, so an empty model is rendered without calling the service.
            if (id == null)
                return PartialView(new FacultyModel());

            WebApiResponse<FacultyModel> response = await _apiPersonlaService.GetFaculty(id);
            // A failed lookup returns the service's message and status through
            // ResponseFailedMessage, resolved against CommonRes.
            if (!response.IsSucceded)
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            return PartialView(response.Response);
        }

        #endregion

        #region Save
        /// <summary>
        /// Add or Edit Faculty Model 
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(FacultyModel model)
        {
           
            // Posting requires FacultySave whether the record is new or existing; the add and edit
            // privileges are only checked when the form is opened.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.FacultySave))
                return View(UnAuthorized);
            try
            {
                // Validation errors are returned as JSON before any service call; Json without
                // AllowGet works here because the action accepts POST only.
                if (!ModelState.IsValid)
                    return Json(new { Success = false, message = GetModelError() });
                DateTime todayUTC = DateTime.UtcNow;
                DateTime clientDateTime = GetClientDateTime(todayUTC);
                WebApiResponse<FacultyModel> response = new WebApiResponse<FacultyModel>();

                // A FacultyCode marks an existing record: a code of 5 calls EditFaculty(model, 5),
                // while a null code calls AddFaculty.
                if (model.FacultyCode != null)
                {
                    response = await _apiPersonlaService.EditFaculty(model, model.FacultyCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddFaculty(model);
                }
                // The priorityExist message is translated through the CommonRes resources and
                // returned as a plain failure object; any other failure goes through
                // ResponseFailedMessage with the service's status code.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new
                    {
                        Success = false,
                        message = ResourceMessage<CommonRes>(response.Message)
                    }, JsonRequestBehavior.AllowGet);
                }
                return response.IsSucceded ? Json(new { Success = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // An exception from validation or the service is logged here and falls through to
                // the general error response below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Faculty  Error", false);
            }
            
            return Json(new { Success = false, message = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region Delete
        /// <summary>
        /// Delete Faculty Model 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(short id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.FacultyDelete))
                return View(UnAuthorized);
            try
            {
                WebApiResponse<bool> response = await _apiPersonlaService.RemoveFaculty(id);
                // On failure, the service message is resolved against OrganizationCategoryRes
                // rather than CommonRes.
                return response.IsSucceded ? Json(new { Success = true, message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Faculty   Error", false);
            }

            return Json(new { Success = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion
        #region GetFaculty
        /// <summary>
        /// Get Faculty Types List
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetFacultys()
        {
            // The output is cached for 60 seconds, so records changed by Save or Delete may not
            // show in this list for up to a minute. Response is serialised as is, without checking
            // IsSucceded.
            WebApiResponse<IList<FacultyModel>> response = await _apiPersonlaService.GetFacultyList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #endregion

    }
}
