/*
 * Exposes housing lookup lists (housing types, buildings, staff rooms, room types) as JSON for the
 * housing screens. Each action passes straight through to the lookup service, and each is
 * output-cached for 60 seconds, so changes to the lookup data can take up to a minute to show.
 */
using BLL.Housing.Services;
using ERPWeb.Controllers;
using Models.Housing;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ERPWeb.Areas.Housing.Controllers
{
    public class HousingLookupController : BaseController
    {
        private readonly IHousingLookupService _lookupService;

        public HousingLookupController(IHousingLookupService lookupService)
        {
            _lookupService = lookupService;
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetHousingTypes()
        {
            IEnumerable<HousingTypeModel> housingTypes = _lookupService.GetHousingTypes();
            // AllowGet is required because MVC refuses to return JSON to GET requests by default.
            return Json(housingTypes, JsonRequestBehavior.AllowGet);
        }
     
        [OutputCache(Duration = 60)]
        public JsonResult GetHousingTypesWithCode()
        {
            IEnumerable<HousingTypeModel> housingTypes = _lookupService.GetHousingTypesWithCodes();
            return Json(housingTypes, JsonRequestBehavior.AllowGet);
        }
     
        [OutputCache(Duration = 60)]
        public JsonResult GetHousingBuildingsWithCode()
        {
            IEnumerable<HousingBuildingModel> housingBuildings = _lookupService.GetHousingBuildingsWithCodes();
            return Json(housingBuildings, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetHousingBuildings()
        {
            IEnumerable<HousingBuildingModel> housingBuildings = _lookupService.GetHousingBuildings();
            return Json(housingBuildings, JsonRequestBehavior.AllowGet);
        }
     
        [OutputCache(Duration = 60)]
        public JsonResult GetStaffRooms(string buildingCode)
        {
            IEnumerable<StaffRoomModel> housingRoomNumbers = _lookupService.GetStaffRooms(buildingCode, null);
            return Json(housingRoomNumbers, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetStaffRoomsWithCode()
        {
            IEnumerable<StaffRoomModel> housingRoomNumbers = _lookupService.GetStaffRoomsWithCode();
            return Json(housingRoomNumbers, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetStaffRoomsTypesWithCode()
        {
            IEnumerable<StaffRoomsTypesModel> housingRoomNumbers = _lookupService.GetStaffRoomsTypesWithCode();
            return Json(housingRoomNumbers, JsonRequestBehavior.AllowGet);
        }
    }
}
