/*
 * Maintains the personnel penalties list through IApiPersonalService. Index returns the page after
 * a privilege check, and PenaltiesList_Read pages rows for the grid. Save (GET) prepares a new
 * record pre-filled with the next serial from the service, or loads an existing one. Save (POST)
 * adds or edits according to PenaltyCode, and Delete removes one record. GetPenaltiesLists returns
 * every entry, cached for sixty seconds. Write actions answer with Result and ErrMsg JSON and log
 * unexpected exceptions.
 */
using System;
using System.Web.Mvc;
using ERPWeb.Controllers;
using System.Threading.Tasks;
using SST.Integration.Dto;
using Models.Personal;
using PenaltiesListModel = Models.WorkFlow.PenaltiesListModel;
using Models.Personal.Resources;
using Models.Base;
using Models.Base.Resources;
using SSTArchitectureBase.Paging;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using ERPWeb.Helper;
using ERPWeb.Areas.Personal.IServices;
using System.Collections.Generic;

namespace ERPWeb.Areas.Personal.Controllers
{
    /// <summary>
    /// التعريف بقائمة الجزاءات في شؤون الموظفين
    /// </summary>
    public class PenaltiesListController : BaseController
    {
        #region Injections
        /// <summary>
        /// The injected service is the only path to penalties data. It is assigned once in the
        /// constructor.
        /// </summary>
        private readonly IApiPersonalService _apiPersonalService;
        public PenaltiesListController(IApiPersonalService apiPersonalService)
        {
            _apiPersonalService = apiPersonalService;
        }
        #endregion

        #region PenaltiesList
        /// <summary>
        /// شاشة التعريف بقائمة الجزاءات في شؤون الموظفين
        /// </summary>
        /// <returns>الواجهة الرسومية</returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            if (!CheckAuthorization(4037))
                return View(UnAuthorized);
            return View();
        }
        /// <summary>
        /// ريد بيانات شاشة التعريف بقائمة الجزاءات في شؤون الموظفين
        /// </summary>
        /// <param name="request"></param>
        /// <param name="searchModel"></param>
        /// <returns>بيانات شاشة التعريف بقائمة الجزاءات في شؤون الموظفين</returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PenaltiesList_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid's paging and sorting state is converted into the service's PagingRequest,
            // so only one page travels back.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<PenaltiesListModel>> pagedResult = await _apiPersonalService.GetPenaltiesList_Read(searchModel);
            PagingResult<PenaltiesListModel> result = pagedResult.Response;
            // A null result becomes an empty page that still goes through the conversion. The grid
            // therefore always receives the same data source result shape, just with no rows.
            if (result == null)
            {
                result = new PagingResult<PenaltiesListModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        ///  اضافة او تعديل سجل قائمة الجزاءات في شؤون الموظفين
        /// </summary>
        /// <param name="id">تعديل - رقم الجزاء</param>
        /// <returns></returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // A supplied id selects the edit privilege and a missing id selects the add privilege.
            PersonalPrivileges privilegeCode = id.HasValue ? PersonalPrivileges.EditPenaltiesList : PersonalPrivileges.AddPenaltiesList;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);
            // For a new record, the next serial is fetched first as a string and placed in
            // PenaltiesListSerial, so the form opens with it already set. PenaltyCode stays empty,
            // which later makes Save (POST) add rather than edit.
            if (!id.HasValue)
            {
                WebApiResponse<string> Serial = await _apiPersonalService.GetPenaltiesListNextSerial();
                PenaltiesListModel model = new PenaltiesListModel();
                model.PenaltiesListSerial = Serial.Response;
                return PartialView(model);
            }

            // Edit mode loads the record by id. On failure, the reply goes through
            // ResponseFailedMessage typed with CommonRes instead of returning the form.
            var response = await _apiPersonalService.GetPenaltiesList(id);

            return response.IsSucceded ? PartialView(response.Response) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
        }

        /// <summary>
        /// حفظ سجل قائمة الجزاءات في شؤون الموظفين
        /// </summary>
        /// <param name="model"></param>
        /// <returns>رسالة النجاح</returns>
        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(PenaltiesListModel model)
        {
            // One fixed privilege code guards this post for both add and edit.
            if (!CommonHelper.CheckAuthorization(4041))
                return View(UnAuthorized);

            // Invalid input returns Result false with the model errors before any service call.
            if (!ModelState.IsValid)
                return Json(new { Result = false, ErrMsg = GetModelError() });

            try
            {
                // A PenaltyCode with a value means the record exists. It is edited under that
                // code, with the model passed before the code, and the method returns here.
                if (model.PenaltyCode.HasValue)

                {
                    WebApiResponse<PenaltiesListModel> response = await _apiPersonalService.EditPenaltiesList(model, model.PenaltyCode);
                    return response.IsSucceded ? Json(new { Result = true, ErrMsg = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage(response.Message, response.StatusCode);

                }

                // With no PenaltyCode, the record is sent as new.
                WebApiResponse<PenaltiesListModel> addResponse = await _apiPersonalService.AddPenaltiesList(model);
                return addResponse.IsSucceded ? Json(new { Result = true, ErrMsg = ValidationMessageRes.SaveSuccess })
                     : ResponseFailedMessage(addResponse.Message, addResponse.StatusCode);

            }
            catch (Exception e)
            {
                // The full exception is logged under the Web category, and control reaches the
                // general error reply below.
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Save Penalties List Error");
            }
            return Json(new { Result = false, ErrMsg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// حذف سجل قائمة الجزاءات في شؤون الموظفين
        /// </summary>
        /// <param name="id">رقم الجزاء</param>
        /// <returns>رسالة النجاح</returns>
        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization(4040))
                return View(UnAuthorized);

            try
            {
                // Only IsSucceded decides between DeleteSuccess and the service's failure message.
                // The returned bool is not read.
                WebApiResponse<bool> response = await _apiPersonalService.RemovePenaltiesList(id);
                return response.IsSucceded ? Json(new { Result = true, ErrMsg = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Delete Penalties List Error");
            }
            return Json(new { Result = false, ErrMsg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// ارجاع قائمة الجزاءات في شؤون الموظفين
        /// </summary>
        /// <returns>قائمة الجزاءات في شؤون الموظفين</returns>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetPenaltiesLists()
        {
            // Returns every entry without paging. OutputCache serves the same JSON to repeat
            // requests for sixty seconds.
            WebApiResponse<IList<PenaltiesListModel>> response = await _apiPersonalService.GetPenaltiesLists();

            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
