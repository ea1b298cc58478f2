/*
 * Handles job position screens by forwarding every operation to a remote basic-data API through
 * the injected IApiBasicDataService instead of a local repository. Each call returns a
 * WebApiResponse. When IsSucceded is false, the action returns ResponseFailedMessage with the
 * API's message and status code; otherwise the payload becomes a Kendo grid result, a partial view
 * or a trimmed JSON list. Position conditions are read and saved per position and filtered by
 * condition categories, whose integer ids are joined into a comma-separated string before each
 * service call. Both condition-editing actions check the EditAcquisitionRequest recruitment
 * privilege.
 */
using BLL.Base;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using ERPWeb.Controllers;
using Models.BasicData;
using Models.Common;
using Models.BasicData.Resources;
using Models.Base.Resources;
using Models.Base;
using BLL.Recruitment;
using Models.Recruitment;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Threading.Tasks;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class PositionController : BaseController
    {
        /// <summary>
        /// Supplied only through the constructor, so MVC must be able to resolve
        /// IApiBasicDataService when it creates this controller.
        /// </summary>
        private readonly IApiBasicDataService _apiBasicDataService;

        public PositionController(IApiBasicDataService apiBasicDataService)
        {
            _apiBasicDataService = apiBasicDataService;
        }

        [Audit]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// The API returns the full list, and ToDataSourceResult then applies the grid's paging,
        /// sorting and filtering in memory on the web server.
        /// </summary>
        public async Task<ActionResult> Job_Read([DataSourceRequest] DataSourceRequest request)
        {
            WebApiResponse<IList<PositionModel>> response = await _apiBasicDataService.GetPosition();
            if (!response.IsSucceded)
                return ResponseFailedMessage<PositionRes>(response.Message, response.StatusCode);

            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Loads one position by its code and returns the partial edit form; an API failure returns
        /// ResponseFailedMessage instead of the form.
        /// </summary>
        public async Task<ActionResult> Edit(string id)
        {
            WebApiResponse<PositionModel> response = await _apiBasicDataService.GetPosition(id);
            if (!response.IsSucceded)
                return ResponseFailedMessage<PositionRes>(response.Message, response.StatusCode);

            PositionModel model = response.Response;
            return PartialView(model);
        }

        [HttpPost]
        public async Task<ActionResult> Edit(PositionModel model)
        {

            try
            {
                // The position code is sent separately alongside the model, taken from the model
                // itself.
                WebApiResponse<PositionModel> response =
                    await _apiBasicDataService.EditPosition(model, model.PositionCode);

                if (!response.IsSucceded)
                    return ResponseFailedMessage<PositionRes>(response.Message, response.StatusCode);

                return Json(new { success = true, message = ValidationMessageRes.SaveSuccess });
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the GeneralError reply below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Service, "Save Position Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Cached for 60 seconds. The projection keeps only the code, Name and Arabic_Name, so the
        /// dropdown payload leaves out every other position field.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetJobsByCategory(int jobCategoryCode)
        {
            WebApiResponse<IList<PositionModel>> response =
                await _apiBasicDataService.GetJobsByCategory(jobCategoryCode);
            if (!response.IsSucceded)
                return ResponseFailedMessage<PositionRes>(response.Message, response.StatusCode);
            
            var lstPositionModel = response.Response.Select(p => new PositionModel
                {
                    PositionCode = p.PositionCode,
                    Name = p.Name,
                    Arabic_Name = p.Arabic_Name
                })
                .ToList();
            
            return Json(lstPositionModel, JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Uses the same trimmed projection as GetJobsByCategory, but over all positions; it is
        /// also cached for 60 seconds.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetJobs()
        {
            WebApiResponse<IList<PositionModel>> response =
                await _apiBasicDataService.GetPosition();
            
            if (!response.IsSucceded)
                return ResponseFailedMessage<PositionRes>(response.Message, response.StatusCode);
            
            var lstPositionModel = response.Response.Select(p => new PositionModel
                {
                    PositionCode = p.PositionCode,
                    Name = p.Name,
                    Arabic_Name = p.Arabic_Name
                })
                .ToList();
            
            return Json(lstPositionModel, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// With an id, the condition is fetched from the API and any API failure short-circuits;
        /// without one, an empty ConditionModel opens the form for a new entry. Ajax callers get
        /// only the partial form.
        /// </summary>
        public async Task<ActionResult> SaveJobCondition(int? id)
        {
            RecruitmentPrivileges privilegeCode = RecruitmentPrivileges.EditAcquisitionRequest;
            if (!CheckAuthorization((int)privilegeCode))
            {
                return View(UnAuthorized);
            }

            ConditionModel model;
            if (id != null)
            {
                WebApiResponse<ConditionModel> response = await _apiBasicDataService.GetCondition(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PositionRes>(response.Message, response.StatusCode);
                
                model = response.Response;
            }
            else
            {
                model = new ConditionModel();
            }

            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }
        public async Task<ActionResult> JobConditionGrid_Read([DataSourceRequest] DataSourceRequest request, 
            string positionCode, List<int> conditionCategoryIdz)
        {
            // With the list [3, 7] the service receives "3,7". A null list sends null, and an
            // empty list sends an empty string.
            string strConditionCategoryIdz = null;
            if (conditionCategoryIdz!= null)
            {
                strConditionCategoryIdz = string.Join(",", conditionCategoryIdz);
            }
                
            WebApiResponse<IList<PositionConditionModel>> 
                response = await _apiBasicDataService.GetPositionCondition(positionCode, strConditionCategoryIdz);
            
            if (!response.IsSucceded)
                return ResponseFailedMessage<PositionRes>(response.Message, response.StatusCode);

            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Loads the condition categories for position id and copies only their code and both
        /// names. The list and the position code go into ViewBag, because the partial view is
        /// rendered without a model.
        /// </summary>
        public async Task<ActionResult> JobCondition(string id)
        {
            WebApiResponse<IList<ConditionCategoryModel>> conditionCategoryLst =
                await _apiBasicDataService.GetAllConditionCategoryByPositionCode(id);

            var lstConditionCategoryModel = conditionCategoryLst.Response
                .Select(p => new ConditionCategoryModel
                {
                    ConditioncategoryCode = p.ConditioncategoryCode,
                    Name = p.Name,
                    Arabic_Name = p.Arabic_Name,
                })
                .ToList();
            
            ViewBag.ConditionCategories = lstConditionCategoryModel;
            ViewBag.PositionCod = id;
                
            return PartialView();
            
        }
        
        /// <summary>
        /// The JsonFilter attribute is set up to bind lstPositionCondition as a List of
        /// PositionConditionModel from JSON.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [JsonFilter(Param = "lstPositionCondition",
            JsonDataType = typeof(List<PositionConditionModel>))]
        public async Task<ActionResult> SaveJobCondition(List<PositionConditionModel> lstPositionCondition,
            List<int> conditionCategoryIdz)
        {
            RecruitmentPrivileges privilegeCode = RecruitmentPrivileges.EditAcquisitionRequest;
            if (!CheckAuthorization((int)privilegeCode))
            {
                return View(UnAuthorized);
            }

            try
            {
                string strConditionCategoryIdz = conditionCategoryIdz != null
                    ? string.Join(",", conditionCategoryIdz)
                    : null;

                
                WebApiResponse<string> response
                    = await _apiBasicDataService.SavePositionCondition(lstPositionCondition, 
                        strConditionCategoryIdz);
                
                // The outcome comes from the API's reply text. "SaveSuccess" and
                // "SaveSuccessWithDeletedItemRelatedData" both count as success but show different
                // messages. Any other text, including null, falls to the default branch and is
                // reported as SaveFailed.
                switch (response.Response)
                {
                    case ("SaveSuccess"):
                        return Json(new { success = true, message = PositionRes.SaveSuccess });
                    case ("SaveSuccessWithDeletedItemRelatedData"):
                        return Json(new
                            { success = true, message = PositionRes.SaveSuccessWithDeletedItemRelatedData });
                    default:
                        return Json(new { success = false, message = ValidationMessageRes.SaveFailed });
                }
            }
            catch (Exception ex)
            {
                // Unlike the other actions, an exception here ends in SaveFailed rather than
                // GeneralError.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Service, "Save Position Condition Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.SaveFailed });
        }
    }
}
