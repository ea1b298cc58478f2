/*
 * Handles maintenance of academic committee types, which are linked to committee categories
 * through CommitteeCategoryCode. Index loads the category list into ViewBag for the page. The grid
 * read, the create/edit form and delete call the injected academic workflow service for types.
 * Each service response's IsSucceded flag selects between using the payload and returning the base
 * controller's failure result. The POST Save edits when a type code is present and adds otherwise.
 * GetAcademicCommitteeType serves the full list, or the types of one category, as JSON for other
 * pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using SST.Integration.Dto;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    public class CommitteeTypeController : BaseController
    {
        /// <summary>
        /// Injected service and the controller's only field. Types and categories are both fetched
        /// through it on each call.
        /// </summary>
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public CommitteeTypeController(IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
        }

        [Audit, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            // IsSucceded is not checked here. If the call fails and the payload is null, an empty
            // list is put in ViewBag so the page still renders.
            WebApiResponse<IList<AcademicCommitteeCategoryModel>> response = await _apiWorkFlowAcademicService.GetAcademicCommitteeCategory();
            ViewBag.CommitteeCategoryList = response.Response ?? new List<AcademicCommitteeCategoryModel>();

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AcademicCommitteeType_Read([DataSourceRequest] DataSourceRequest request)
        {
            // All types are loaded, and the grid request is applied to this complete list.
            WebApiResponse<IList<AcademicCommitteeTypeModel>> response = await _apiWorkFlowAcademicService.GetAcademicCommitteeType();

            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            // ToDataSourceResult performs the grid's paging, sorting and filtering in memory. For
            // example, 30 types with page size 10 and page 3 return rows 21 to 30 and a total of
            // 30.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            AcademicCommitteeTypeModel model = null;

            // An id loads the existing type for editing, and a failed load returns the failure
            // result. A null id gives a blank model for creating a type.
            if (id != null)
            {
                WebApiResponse<AcademicCommitteeTypeModel> response = await _apiWorkFlowAcademicService.GetAcademicCommitteeType(id);

                if (!response.IsSucceded)
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

                model = response.Response;

            }
            else
            {
                model = new AcademicCommitteeTypeModel();
            }

            // Ajax requests receive just the partial view for insertion into the current page;
            // others receive the full view.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);

        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(AcademicCommitteeTypeModel model)
        {
            // Validation failures return (false, error text) before any service call.
            if (!ModelState.IsValid)
                return Json(new Tuple<bool, string>(false, GetModelError()));

            try
            {
                // A type code on the posted model means an update keyed by that code. Without a
                // code, the model is added as a new type.
                if (model.CommitteeTypeCode != null)
                {
                    WebApiResponse<AcademicCommitteeTypeModel> response = await _apiWorkFlowAcademicService.EditAcademicCommitteeType(model, model.CommitteeTypeCode);
                    if (response.IsSucceded)
                        return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess));
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    WebApiResponse<AcademicCommitteeTypeModel> response = await _apiWorkFlowAcademicService.AddAcademicCommitteeType(model);
                    if (response.IsSucceded)
                        return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess));
                    return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the service calls is logged and suppressed, leading to the
                // general error reply below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Committee Type Error", false);
            }

            // Reached only through the catch, because both branches of the try return.
            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));

        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Only IsSucceded is inspected; the bool payload goes unused.
                WebApiResponse<bool> response = await _apiWorkFlowAcademicService.RemoveAcademicCommitteeType(id);

                if (response.IsSucceded)
                    return Json(new Tuple<bool, string>(true, ValidationMessageRes.DeleteSuccess));
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // An exception is logged and answered with the general error Tuple instead of
                // propagating.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Committee Type Error", false);
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }
        /// <summary>
        /// Output caching means a response up to 60 seconds old may be returned, so recent type
        /// changes might not appear yet.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicCommitteeType(int? categoryCode)
        {
            WebApiResponse<IList<AcademicCommitteeTypeModel>> response = await _apiWorkFlowAcademicService.GetAcademicCommitteeType();

            if (!response.IsSucceded)
                return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

            // The service always returns every type, so filtering happens here. With categoryCode
            // 3, only types whose CommitteeCategoryCode equals 3 are sent; a null categoryCode
            // sends all types unfiltered.
            if (categoryCode != null)
            {
                return Json(response.Response.Where(p => p.CommitteeCategoryCode == categoryCode).ToList(), JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(response.Response, JsonRequestBehavior.AllowGet);
            }
        }
    }
}
