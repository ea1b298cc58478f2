/*
 * Serves the contract screens of the Personal area. It provides an authorization-checked index
 * page, a paged grid read, an add/edit form, save and delete endpoints, and a cached list for
 * lookups. All data access is delegated to the injected IApiPersonalService, and each
 * WebApiResponse becomes a view, a partial view or a JSON object with success and msg fields. On
 * add, the form is prefilled with the next serial fetched from the service. The POST Save then
 * adds or edits depending only on whether the model carries a ContractCode.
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
    public class ContractController : ERPWeb.Controllers.BaseController
    {
        /// <summary>
        /// The only dependency, supplied through the constructor; every read and write goes through
        /// it.
        /// </summary>
        private readonly IApiPersonalService _apiPersonlaService;

        public ContractController(IApiPersonalService apiPersonlaService)
        {
            _apiPersonlaService = apiPersonlaService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // Uses the inherited check, while the other actions call
            // Helper.CommonHelper.CheckAuthorization with specific privilege codes.
            if (!CheckAuthorization((int)PersonalPrivileges.Contract))
                return View(UnAuthorized);
            return View();
        }


        #region Contract

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Contract_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Grid paging, sorting and filtering are copied into the search model so the service
            // receives a single request object.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiPersonlaService.Contract_Read(searchModel);

            // A null payload is replaced by an empty page so the grid renders zero rows rather
            // than failing.
            var result = response.Response ?? new PagingResult<ContractModel>();
            // AllowGet is required because the grid reads with GET, and MVC blocks JSON on GET
            // otherwise.
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // No id selects the add privilege and any id the edit privilege, so one action guards
            // both form modes.
            PersonalPrivileges privilegeCode = id == null ? PersonalPrivileges.Contract_Add : PersonalPrivileges.Contract_Edit;
            if (!Helper.CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            // Return Next Serial For Add  
            if (id == null)
            {
                // Adding needs a server round trip so the form opens with the next serial already
                // filled in; the payload is taken without checking IsSucceded.
                var Contract = await _apiPersonlaService.GetContractNextSerial();
                ContractModel contractModel = new ContractModel();
                contractModel.Serial = Contract.Response;
                return PartialView(contractModel);
            }

            // With an id such as 12, record 12 is loaded; a failed call is answered through
            // ResponseFailedMessage with CommonRes texts.
            var response = await _apiPersonlaService.GetContract(id);
            return response.IsSucceded ? PartialView(response.Response) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ContractModel model)
        {
            // Submitting needs the save privilege regardless of which privilege opened the form.
            if (!Helper.CommonHelper.CheckAuthorization((int)PersonalPrivileges.Contract_Save))
                return View(UnAuthorized);

            try
            {
                // Invalid input is reported as JSON before the service is contacted.
                if (ModelState.IsValid == false)
                    return Json(new { success = false, msg = GetModelError() });

                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                WebApiResponse<ContractModel> response;

                // A non-null ContractCode means the record exists and is edited under that code;
                // null means a new contract is added.
                if (model.ContractCode != null)
                {
                    response = await _apiPersonlaService.EditContract(model, model.ContractCode);
                }
                else
                {
                    response = await _apiPersonlaService.AddContract(model);
                }
                // The failure message "priorityExist" is looked up as a CommonRes resource and
                // returned directly, skipping ResponseFailedMessage.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, msg = this.ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);

                }


                return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                // Any exception from the service calls is logged in full and answered by the
                // generic error JSON below.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.General, "Save Contract  Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!Helper.CommonHelper.CheckAuthorization((int)PersonalPrivileges.Contract_Delete))
                return View(UnAuthorized);

            try
            {
                var response = await _apiPersonlaService.RemoveContract(id);

                // Failure text is resolved with OrganizationCategoryRes as the resource class.
                return response.IsSucceded ? Json(new { success = true, msg = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.General, "Delete Contract   Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Output caching holds this list for 60 seconds, so new or removed contracts can take up
        /// to a minute to appear.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetContracts()
        {
            var response = await _apiPersonlaService.GetContractList();
            var result = response.Response;
            // The payload is returned unchanged; a null Response produces a result with no list.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion


    }
}
