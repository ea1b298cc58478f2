/*
 * Backs the bonus-type screens in the same way as bonus gifts: an index page, a grid read paged by
 * the API, a GET Save that renders the add or edit partial, POST Save and Delete returning
 * success/errors JSON, and a dropdown list cached for a minute. Every call goes through the
 * injected IApiPayrollService, which is the only state the controller keeps. The client first
 * requests the form with or without an id, then posts the model back. BonusTypeCode on that model
 * selects edit or add.
 */
using ERPWeb.Areas.Payroll.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.Base;
using Models.BasicData.Resources;
using Models.Payroll;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.Mvc.Filters;
using static Models.Base.Constants;

namespace ERPWeb.Areas.Payroll.Controllers
{
    public class BonusTypeController : BaseController
    {
        /// <summary>
        /// Injected once and shared by all actions of the controller.
        /// </summary>
        private readonly IApiPayrollService _apiPayrollService;
        public BonusTypeController(IApiPayrollService apiPersonlaService)
        {
            _apiPayrollService = apiPersonlaService;

        }

        #region Major Methods

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // The page is only rendered for users holding BonusType_Index.
            if (!CheckAuthorization((int)PersonalPrivileges.BonusType_Index))
                return View(UnAuthorized);
            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> BonusType_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Grid paging and sorting are passed to the API inside the search model, so only one
            // page of rows comes back.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiPayrollService.BonusType_Read(searchModel);

            // A missing Response is replaced with an empty PagingResult, giving the grid an empty
            // page.
            var result = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<BonusTypeModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);

        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Editing (id given, e.g. 12) checks BonusType_Update. Adding (id null) checks
            // BonusType_Add.
            var privilegeCode = (id.HasValue) ? PersonalPrivileges.BonusType_Update : PersonalPrivileges.BonusType_Add;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            if (!id.HasValue)
            {
                // add new Action
                var Serial = await _apiPayrollService.GetNextSerialBonusType();
                // The form for a new type is pre-filled with the next serial fetched from the API.
                var BonusTypeModel = new BonusTypeModel() { Serial = Serial.Response.ToString() };
                return PartialView(BonusTypeModel);
            }

            //Editing an existing Action
            var response = await _apiPayrollService.GetBonusType(id);
            // A failed lookup returns the API's message and status code rather than the form.
            return response.IsSucceded ? PartialView(response.Response)
                : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(BonusTypeModel model)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.BonusType_Save))
                return View(UnAuthorized);
            try
            {
                // An invalid model returns its errors as JSON without calling the API.
                if (!ModelState.IsValid)
                    return Json(new { success = false, errors = GetModelError() });

                var currentTime = GetClientDateTime(DateTime.UtcNow);

                // A non-null BonusTypeCode edits that existing type. A null one adds a new type.
                var response = (model.BonusTypeCode.HasValue)
                    ? await _apiPayrollService.EditBonusType(model, model.BonusTypeCode)
                    : await _apiPayrollService.AddBonusType(model);

                if (!response.IsSucceded)
                {
                    // The "priorityExist" message is translated through CommonRes and sent in the
                    // form's JSON shape. Any other failure is handled by ResponseFailedMessage.
                    if (response.Message == "priorityExist")
                        return Json(new { success = false, errors = this.ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }


                return response.IsSucceded ? Json(new { success = true, errors = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Exceptions are logged here and end in the general error JSON after the try
                // block.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, $"Save BonusType  Error");
            }

            return Json(new { success = false, errors = ValidationMessageRes.GeneralError });
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.BonusType_Delete))
                return View(UnAuthorized);
            try
            {
                // Delete success or failure follows the API's IsSucceded flag.
                var response = await _apiPayrollService.RemoveBonusType(id);

                return response.IsSucceded ? Json(new { success = true, errors = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, $"Delete BonusType   Error");
            }
            return Json(new { success = false, errors = ValidationMessageRes.GeneralError });
        }
        #endregion

        #region  Ajex  Methods

        /// <summary>
        /// Responses are cached for 60 seconds, so recent changes can take up to a minute to
        /// appear.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetBonusTypes()
        {
            var response = await _apiPayrollService.GetBonusTypeList();
            // Whatever the API returns, including null, is serialized directly.
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
