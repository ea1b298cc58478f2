/*
 * Serves the qualification maintenance screens over MVC and forwards every data operation to the
 * injected IApiPersonalService. Index renders the page, and Qualification_Read feeds a Kendo grid
 * through the base paging conversions. The GET Save opens a form in a partial view: a new
 * qualification gets the next serial number fetched from the service, and an existing one is
 * loaded by id. The POST Save adds or edits depending on whether the model carries a
 * QualificationCode. Delete removes by id, and GetQualifications returns the full list as cached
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
    public class QualificationController : BaseController
    {

        /// <summary>
        /// Service client injected once per controller instance; every action except Index goes
        /// through it.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;

        public QualificationController(IApiPersonalService apiPersonlaService)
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
            // Requires the view privilege; without it the UnAuthorized view is rendered in place
            // of the page.
            if (!CheckAuthorization((int)PersonalPrivileges.QualificationView))
                return View(UnAuthorized);

            return View();
        }
        #endregion


        #region Qualification_Read

        /// <summary>
        /// Get Data from Qualification to display 
        /// </summary>
        /// <param name="request"></param>
        /// <param name="searchModel"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Qualification_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid request must be converted onto the search model before the service call,
            // because the service reads paging only from the PagingRequest.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.Qualification_Read(searchModel);
            var listOfRecords = response.Response;
            // If the service returns no payload, an empty PagingResult takes its place, so the
            // grid shows no rows instead of receiving null.
            listOfRecords ??= new PagingResult<QualificationModel>();
            return Json(ConvertPagingResultToDataSourceResult(listOfRecords), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Edit
        /// <summary>
        /// Get Qualification Model By Id to Edit
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // An id selects the edit privilege and its absence the add privilege; for example,
            // Save(7) needs QualificationEdit.
            var privilegeCode = id.HasValue ? PersonalPrivileges.QualificationEdit : PersonalPrivileges.QualificationAdd;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

           
            if (id == null)
            {
                // A new form is pre-filled with the next serial from the service, so the user sees
                // the number before saving; this adds one service call for each blank form.
                WebApiResponse<string> Serial = await _apiPersonlaService.GetNextSerialQualification();
                QualificationModel qualificationModel = new QualificationModel();
                qualificationModel.Serial = Serial.Response.ToString();
                return PartialView(qualificationModel);
            }

            // An existing record is loaded by its int id; a failed load returns the service
            // message and status instead of the form.
            WebApiResponse<QualificationModel> response = await _apiPersonlaService.GetQualification(id);
            if (!response.IsSucceded)
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            return PartialView(response.Response);
        }

        #endregion

        #region Save
        /// <summary>
        /// Add or Edit Qualification Model 
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(QualificationModel model)
        {
           
            // Saving needs QualificationSave for both add and edit; the add and edit privileges
            // are checked only when the form is opened.
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.QualificationSave))
                return View(UnAuthorized);
            try
            {
                // An invalid model is rejected as JSON before the service is called.
                if (!ModelState.IsValid)
                    return Json(new { Success = false, message = GetModelError() });
                DateTime todayUTC = DateTime.UtcNow;
                DateTime clientDateTime = GetClientDateTime(todayUTC);
                WebApiResponse<QualificationModel> response = new WebApiResponse<QualificationModel>();

                // A non-null QualificationCode means edit: a code of 12 sends
                // EditQualification(model, 12), and a null code sends AddQualification.
                if (model.QualificationCode!=null)
                {
                    response = await _apiPersonlaService.EditQualification(model, model.QualificationCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddQualification(model);
                }
                // A priorityExist failure is answered with its CommonRes translation; other
                // failures pass the status code on through ResponseFailedMessage.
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
                // Exceptions are logged here and fall through to the general error JSON below, so
                // the client always gets a Success flag.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Qualification  Error", false);
            }

            return Json(new { Success = false, message = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region Delete
        /// <summary>
        /// Delete Qualification Model 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.QualificationDelete))
                return View(UnAuthorized);
            try
            {
                WebApiResponse<bool> response = await _apiPersonlaService.RemoveQualification(id);
                // Failure messages for delete are resolved against OrganizationCategoryRes.
                return response.IsSucceded ? Json(new { Success = true, message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Qualification   Error", false);
            }

            return Json(new { Success = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion
        #region GetQualification
        /// <summary>
        /// Get Qualification Types List
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetQualifications()
        {
            // Cached for 60 seconds, so qualifications saved or deleted above may take up to a
            // minute to appear in this list.
            WebApiResponse<IList<QualificationModel>> response = await _apiPersonlaService.GetQualificationList();
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #endregion

    }
}
