/*
 * Maintains religions through an injected basic-data API service instead of a local repository. It
 * lists religions for a Kendo grid, loads the add and edit popup, and sends adds, edits and
 * deletes to the service. Each action checks the matching privilege first and then awaits the
 * service. A failed response becomes an error result through ResponseFailedMessage, which receives
 * the API message and status code.
 */
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.BasicData;
using Models.BasicData.Resources;
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class ReligionController : BaseController
    {
        private readonly IApiBasicDataService _apiBasicDataService;
        public ReligionController(IApiBasicDataService apiBasicDataService)
        {
            _apiBasicDataService = apiBasicDataService;
            // MVC builds a new controller for each request, so every action here marks the
            // religions menu as the current one in session. This needs a live HttpContext.
            System.Web.HttpContext.Current.Session["CurrentMenuCode"] = ((int)MenuCodes.Religions).ToString();
        }

        [Audit]
        public ActionResult Index()
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.ViewReligion))
                return View(UnAuthorized);
            return View();
        }

        #region On command Events
        public async Task<ActionResult> Religion_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _apiBasicDataService.GetReligion();
            if (!response.IsSucceded)
                return ResponseFailedMessage<ReligionRes>(response.Message, response.StatusCode);

            // The service returns the whole list, and Kendo pages, sorts and filters it in memory.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        public async Task<ActionResult> Save(int? id)
        {
            var privilegeCode = id.HasValue ? CommonPrivileges.EditReligion : CommonPrivileges.AddReligion;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);
            // A new religion needs no API call, so an empty model is shown at once.
            if (!id.HasValue)
                return PartialView(new ReligionModel());
            var response = await _apiBasicDataService.GetReligion(id);
            if (!response.IsSucceded)
                return ResponseFailedMessage<ReligionRes>(response.Message, response.StatusCode);
            return PartialView(response.Response);
        }

        [HttpPost]
        public async Task<ActionResult> Save(ReligionModel model)
        {
            // Whether ReligionCode is set decides both the privilege that is checked and whether
            // the service edits or adds.
            var privilegeCode = model.ReligionCode.HasValue ? CommonPrivileges.EditReligion : CommonPrivileges.AddReligion;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);
            try
            {
                if (!ModelState.IsValid)
                    return Json(new { success = false, message = GetModelError() });
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                var response = model.ReligionCode.HasValue ? await _apiBasicDataService.EditReligion(model, model.ReligionCode)
                    : await _apiBasicDataService.AddReligion(model);
                // A "priorityExist" rejection is shown as a localized message from the religion
                // resources, instead of going through the generic failure path.
                if (!response.IsSucceded && response.Message == "priorityExist")
                {
                    return Json(new { success = false, message = ResourceMessage<ReligionRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }
                return response.IsSucceded == true ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess }) 
                    : ResponseFailedMessage<ReligionRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Exceptions, including failed service calls, are logged and end in the
                // general-error reply.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Religion Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.DeleteReligion))
                return View(UnAuthorized);

            try
            {
                var response = await _apiBasicDataService.RemoveReligion(id);
                return response.IsSucceded ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Religion Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion
    }
}
