/*
 * Serves the add-organization-structure page and sends the save request to the basic data API
 * service. The constructor records this screen's menu code in session, and Index admits only SST
 * users. The save action passes the user code, the client date in Hijri and Gregorian form, the
 * location-mandatory setting and a ten-minute wait to the service. It then maps the outcome to a
 * JSON status and message.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Models.BasicData.Resources;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using static ERPWeb.Helper.CommonHelper;
using static ERPWeb.Helper.DateUtilities;
namespace ERPWeb.Areas.BasicData.Controllers
{
    using Models = global::Models;
    public class AddOrganizationStructureController : BaseController
    {
        private readonly IApiBasicDataService _apiBasicDataService;

        public AddOrganizationStructureController(IApiBasicDataService apiBasicDataService)
        {
            _apiBasicDataService = apiBasicDataService;
            // Runs on every construction and needs a live request session, because
            // HttpContext.Current is null outside a request and this line would throw there.
            System.Web.HttpContext.Current.Session["CurrentMenuCode"] = ((int)global::Models.WorkFlow.WorkFlowMenuIdsEnum.AddOrgStructureMenuId).ToString();
        }

        /// <returns>Page</returns>

        [Audit]
        public ActionResult Index()
        {
            return !CurrentUser.IsSST ? View(UnAuthorized) : View();
        }

        /// <summary>
        ///  This is for adding Organization Structure
        /// </summary>
        /// <returns>Json</returns>
        [HttpPost]
        [AsyncTimeout(1000 * 60 * 11)]
        public async Task<ActionResult> SaveAddOrgStructure()
        {

            try
            {
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                var isLocationManadatory = Convert.ToBoolean(GetConfigParameter("LocationManadatory").ConfigValue);
                // The ten-minute wait sits inside the eleven-minute AsyncTimeout on the action, so
                // the service call can end before the request does.
                TimeSpan waitTime = TimeSpan.FromMinutes(10);
                WebApiResponse<bool> response = await _apiBasicDataService.SaveAddOrgStructure(CurrentUser.UserCode,ConvertDateToHijri(clientDateTime,0), clientDateTime,isLocationManadatory, waitTime);
                
                return response.IsSucceded ? Json(new { status = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet) : ResponseFailedMessage<AddOrgStructureRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                // A cancelled task is reported as success, with a message that some operations are
                // still being added. It is not logged.
                if (e.Message == "A task was canceled.")
                    return Json(new { status = true, message = OrganizationStructureRes.SaveSuccessAndsomeOperationsUnderAddition }, JsonRequestBehavior.AllowGet);

                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Database, "Save Add Organization Structure Error");
            }

            return Json(new { status = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

    }
}
