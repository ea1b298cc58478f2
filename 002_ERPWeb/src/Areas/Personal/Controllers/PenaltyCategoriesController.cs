/*
 * Maintains penalty categories for personnel actions through IApiPersonalService. Index checks a
 * privilege and returns the page, and PenaltyCategories_Read pages rows for the grid. Save (GET)
 * either builds a new model carrying the next serial from the service or loads the stored
 * category. Save (POST) edits when PenaltyCategoryCode is set and adds otherwise, and Delete
 * removes by code. GetPenaltyCategoriess returns the full list. Every write answers with Result
 * and ErrMsg JSON, and exceptions are logged and turned into a general error.
 */
using System;
using System.Web.Mvc;
using ERPWeb.Controllers;
using System.Threading.Tasks;
using SST.Integration.Dto;
using Models.Personal;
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
    /// التعريف بمُسبّبات الإجراءات في شؤون الموظفين
    /// </summary>
    public class PenaltyCategoriesController : BaseController
    {
        #region Injections
        /// <summary>
        /// The injected service that every action here calls. It is assigned once in the
        /// constructor.
        /// </summary>
        private readonly IApiPersonalService _apiPersonalService;
        public PenaltyCategoriesController(IApiPersonalService apiPersonalService)
        {
            _apiPersonalService = apiPersonalService;
        }
        #endregion

        #region PenaltyCategories
        /// <summary>
        /// شاشة التعريف بمُسبّبات الإجراءات في شؤون الموظفين
        /// </summary>
        /// <returns>الواجهة الرسومية</returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Without privilege 4031 the unauthorized view is returned instead of the page.
            if (!CheckAuthorization(4031))
                return View(UnAuthorized);
            return View();
        }
        /// <summary>
        /// ريد بيانات شاشة التعريف بمُسبّبات الإجراءات في شؤون الموظفين
        /// </summary>
        /// <param name="request"></param>
        /// <param name="searchModel"></param>
        /// <returns>بيانات شاشة التعريف بمُسبّبات الإجراءات في شؤون الموظفين</returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PenaltyCategories_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid request is converted into the service's PagingRequest, so filtering and
            // paging are done by the service.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<PenaltyCategoriesModel>> pagedResult = await _apiPersonalService.PenaltyCategories_Read(searchModel);
            PagingResult<PenaltyCategoriesModel> result = pagedResult.Response;
            // A missing result becomes an empty page, so the grid still receives a valid result
            // with no rows instead of null.
            if (result == null)
            {
                result = new PagingResult<PenaltyCategoriesModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        ///  اضافة او تعديل سجل مُسبّبات الإجراءات في شؤون الموظفين
        /// </summary>
        /// <param name="id">تعديل - رقم مُسبّب الجزاء</param>
        /// <returns></returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The privilege depends on the mode: edit when an id is given, add when it is not.
            PersonalPrivileges privilegeCode = id.HasValue ? PersonalPrivileges.EditPenaltyCategories : PersonalPrivileges.AddPenaltyCategories;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);
            // New categories get the next serial from the service before the form opens. The form
            // then shows a number while PenaltyCategoryCode stays empty, and that empty code is
            // what makes Save (POST) add.
            if (!id.HasValue)
            {
                WebApiResponse<string> Serial = await _apiPersonalService.GetPenaltyCategoriesNextSerial();
                PenaltyCategoriesModel model = new PenaltyCategoriesModel();
                model.PenaltyCategoriesSerial = Serial.Response;
                return PartialView(model);
            }

            // Edit mode fetches the category by id. A failed call returns ResponseFailedMessage
            // typed with CommonRes rather than the form.
            var response = await _apiPersonalService.GetPenaltyCategories(id);

            return response.IsSucceded ? PartialView(response.Response) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
        }

        /// <summary>
        /// حفظ سجل مُسبّبات الإجراءات في شؤون الموظفين
        /// </summary>
        /// <param name="model"></param>
        /// <returns>رسالة النجاح</returns>
        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(PenaltyCategoriesModel model)
        {
            // The post checks one fixed privilege code whether it is adding or editing.
            if (!CommonHelper.CheckAuthorization(4035))
                return View(UnAuthorized);

            // Model validation runs first. Invalid input gets Result false with the collected
            // errors and never reaches the service.
            if (!ModelState.IsValid)
                return Json(new { Result = false, ErrMsg = GetModelError() });

            try
            {
                // PenaltyCategoryCode having a value means an existing category. It is edited
                // under that code, with the model passed before the code, and the method returns
                // here.
                if (model.PenaltyCategoryCode.HasValue)

                {
                    WebApiResponse<PenaltyCategoriesModel> response = await _apiPersonalService.EditPenaltyCategories(model, model.PenaltyCategoryCode);
                    return response.IsSucceded ? Json(new { Result = true, ErrMsg = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage(response.Message, response.StatusCode);

                }

                // When the code is null, the model is added as a new category.
                WebApiResponse<PenaltyCategoriesModel> addResponse = await _apiPersonalService.AddPenaltyCategories(model);
                return addResponse.IsSucceded ? Json(new { Result = true, ErrMsg = ValidationMessageRes.SaveSuccess })
                     : ResponseFailedMessage(addResponse.Message, addResponse.StatusCode);

            }
            catch (Exception e)
            {
                // The exception is logged with the Web category, then the method falls through to
                // the general error reply.
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Save PenaltyCategories Error");
            }
            return Json(new { Result = false, ErrMsg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// حذف سجل مُسبّبات الإجراءات في شؤون الموظفين
        /// </summary>
        /// <param name="id">رقم مُسبّب الجزاء</param>
        /// <returns>رسالة النجاح</returns>
        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization(4034))
                return View(UnAuthorized);

            try
            {
                WebApiResponse<bool> response = await _apiPersonalService.RemovePenaltyCategories(id);
                // The reply depends only on IsSucceded. The bool returned by the service is not
                // examined.
                return response.IsSucceded ? Json(new { Result = true, ErrMsg = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Delete Penalty Categories Error");
            }
            return Json(new { Result = false, ErrMsg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// ارجاع قائمة مُسبّبات الإجراءات في شؤون الموظفين
        /// </summary>
        /// <returns>قائمة مُسبّبات الإجراءات في شؤون الموظفين</returns>
        public async Task<JsonResult> GetPenaltyCategoriess()
        {
            // Returns the unpaged list. Unlike the list actions in the other Personal controllers
            // here, this one has no OutputCache, so every call reaches the service.
            WebApiResponse<IList<PenaltyCategoriesModel>> response = await _apiPersonalService.GetPenaltyCategoriesList();

            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
