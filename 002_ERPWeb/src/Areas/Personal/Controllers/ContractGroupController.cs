/*
 * Serves the contract-group screens of the Personal area, working on SubContractGroupsModel
 * records. It provides an authorization-checked index page, a paged grid read, an add/edit form,
 * save and delete endpoints, and an uncached list. All data access goes through the injected
 * IApiPersonalService, and each WebApiResponse becomes a view, a partial view or a JSON object
 * with success and msg fields. The POST Save adds or edits depending on SubContractGroupCode. Only
 * new records get their MDT stamped from the client date and time before being sent.
 */
using System;
using BLL.Base;
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using System.Web.Mvc;
using Models.Base.Resources;
using Models.Base;
using Models.BasicData;
using SSTArchitectureBase.Paging;
using Models.BasicData.Resources;
using System.Threading.Tasks;
using Models.Personal;
using ERPWeb.Areas.Personal.IServices;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class ContractGroupController : ERPWeb.Controllers.BaseController
    {
        /// <summary>
        /// The only dependency, supplied through the constructor; every operation is forwarded to
        /// it.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;

        public ContractGroupController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Uses the inherited check, while the other actions call
            // Helper.CommonHelper.CheckAuthorization with specific privilege codes.
            if (!CheckAuthorization((int)PersonalPrivileges.ContractGroup))
                return View(UnAuthorized);
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ContractGroup_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Grid paging, sorting and filtering are moved into the search model so the service
            // receives one request object.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.ContractGroup_Read(searchModel);

            // A null payload becomes an empty page so the grid shows no rows instead of erroring.
            var result = response.Response ?? new PagingResult<SubContractGroupsModel>();
            // AllowGet lets the grid's GET read receive JSON, which MVC refuses by default.
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // No id selects the add privilege; any id selects the edit privilege.
            PersonalPrivileges privilegeCode = id == null ? PersonalPrivileges.ContractGroup_Add : PersonalPrivileges.ContractGroup_Edit;
            if (!Helper.CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            // Adding starts from an empty model, while an id such as 3 loads group 3 below.
            if (id == null)
                return PartialView(new SubContractGroupsModel());

            var response = await _apiPersonlaService.GetContractGroup(id);
            // A failed load is answered by ResponseFailedMessage with CommonRes as the resource
            // class.
            return response.IsSucceded ? PartialView(response.Response) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(SubContractGroupsModel model)
        {
            // Submitting requires the save privilege, whichever privilege opened the form.
            if (!Helper.CommonHelper.CheckAuthorization((int)PersonalPrivileges.ContractGroup_Save))
                return View(UnAuthorized);

            try
            {
                // Validation errors are returned as JSON before any service call.
                if (ModelState.IsValid == false)
                    return Json(new { success = false, msg = GetModelError() });

                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<SubContractGroupsModel> response;

                // A non-null SubContractGroupCode edits the existing group with that code; null
                // adds a new one.
                if (model.SubContractGroupCode != null)
                {
                    response = await _apiPersonlaService.EditContractGroup(model, model.SubContractGroupCode);
                }
                else
                {
                    // MDT is set only on add, so edits leave whatever value the posted model
                    // carries.
                    model.MDT = clientDateTime;
                    response = await _apiPersonlaService.AddContractGroup(model);
                }
                // The failure message "priorityExist" is used as a CommonRes resource key and
                // returned directly, bypassing ResponseFailedMessage.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, msg = this.ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);

                }


                return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                // Exceptions from the service calls are logged in full and fall through to the
                // generic error JSON.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.General, "Save ContractGroup  Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!Helper.CommonHelper.CheckAuthorization((int)PersonalPrivileges.ContractGroup_Delete))
                return View(UnAuthorized);

            try
            {
                var response = await _apiPersonlaService.RemoveContractGroup(id);

                // Failure text is resolved with OrganizationCategoryRes as the resource class.
                return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.General, "Delete ContractGroup   Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Unlike the other lookup lists, this action carries no OutputCache attribute, so each
        /// call reaches the service.
        /// </summary>
        public async Task<JsonResult> GetContractGroups()
        {
            var response = await _apiPersonlaService.GetContractGroupList();
            var result = response.Response;
            // The payload is serialized unchanged; a null Response yields a result with no list.
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
