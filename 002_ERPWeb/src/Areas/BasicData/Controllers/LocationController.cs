/*
 * Manages locations with a privilege-checked index page, a Kendo grid read limited to the
 * locations the current user may access, a save form, the storing of a location logo, and cached
 * lookup lists. Saving the logo depends on an earlier step that put the image in the user's temp
 * archive folder. The POST Save moves that file into the branch's logo folder under a name built
 * from the location code. It then records that name through the repository and reports the
 * repository's OperationResult to the client.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class LocationController : BaseController
    {
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)CommonPrivileges.ViewLocation))
            {
                return View(UnAuthorized);
            }
            return View();
        }
        #region Grid Action
        public ActionResult Location_Read([Kendo.Mvc.UI.DataSourceRequest]
             Kendo.Mvc.UI.DataSourceRequest request, QuickSearchModel quickSearch)
        {
            var locationRes = new LocationRepository(ConnectionString, CurrentLanguage);
            var locationIds = new List<int>();
            // The user's location rights become a list of codes that restricts the grid query.
            // Paging and sorting come from Kendo's request through the base controller's
            // converters.
            locationIds.AddRange(CurrentUser.UserLocations.Select(t => t.LocationCode));
            var locationGrid = locationRes.GetLocationsAccessWithLogo(quickSearch, ConvertDataSourceRequestToPagingRequest(request), locationIds);
            return Json(ConvertPagingResultToDataSourceResult(locationGrid), JsonRequestBehavior.AllowGet);
        }
        #endregion
        #region on command event
        public ActionResult Save(int? id)
        {
            // A missing id means a new location, so the add privilege is checked and an empty
            // model is shown; an id means an edit of the existing record.
            var privilegeCode = id.HasValue ? CommonPrivileges.EditLocation : CommonPrivileges.AddLocation;

            if (!CheckAuthorization((int)privilegeCode))
            {
                return View(UnAuthorized);
            }
            var locationRes = new LocationRepository(ConnectionString, CurrentLanguage);
            var model = id != null ? locationRes.GetById(id.GetValueOrDefault()) : new LocationModel();
            // Ajax calls get the form as a partial view, for example inside a popup, and plain
            // requests get the full view.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }
        [HttpPost]
        public ActionResult Save(LocationModel model)
        {
            // The POST checks the edit privilege whatever the model holds.
            if (!CheckAuthorization((int)CommonPrivileges.EditLocation))
            {
                return View(UnAuthorized);
            }
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });
            try
            {
                var locationRes = new LocationRepository(ConnectionString, CurrentLanguage);
                #region Save logo 
                // The logo name is fixed for each location, so location code 7 gives "7_Logo.png"
                // and a new upload replaces the old file.
                model.LocationLogo = model.LocationCode + "_Logo.png";
                MomeLogoToFileAndClearTempImage(model.LocationLogo);
                // Only the logo name is written to the repository here. The success flag below
                // comes from its OperationResult being above zero.
                locationRes.UpdateLocationLogo(model.LocationCode, model.LocationLogo);

                #endregion
                return Json(new
                {
                    success = locationRes.OperationResult > 0,
                    message = locationRes.OperationResult > 0 ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed,
                    iconPath = model.LocationLogo
                });
            }
            catch (Exception ex)
            {
                // The exception is logged, and the client then gets the general-error reply below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Location Logo");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Walks every file in the current user's temp folder; if that folder does not exist, the
        /// method does nothing.
        /// </summary>
        private void MomeLogoToFileAndClearTempImage(string newLogo)
        {
            var directory = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
            if (Directory.Exists(directory))
            {
                var dir = new DirectoryInfo(directory);
                foreach (var fi in dir.GetFiles())
                {
                    var tempLogoLocationPath = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName + "/" + fi.Name);
                    var newPath = Server.MapPath(CommonHelper.SelectedBranch.LocationLogoFolder ?? "");
                    // The logo folder is created on first use, before any file is moved into it.
                    if (!Directory.Exists(newPath))
                    {
                        Directory.CreateDirectory(newPath);
                    }
                    var newLogoPath = Server.MapPath(CommonHelper.SelectedBranch.LocationLogoFolder + newLogo);
                    // A new target is moved, and an existing logo is overwritten by a copy. Every
                    // temp file aims at the same name, so with several files the last one
                    // processed is the one kept.
                    if (!System.IO.File.Exists(newLogoPath))
                    {
                        System.IO.File.Move(tempLogoLocationPath, newLogoPath);
                    }
                    else
                    {
                        System.IO.File.Copy(tempLogoLocationPath, newLogoPath, true);
                    }

                    // After a move the temp file is already gone and FileInfo.Delete does nothing.
                    // After a copy it removes the temp original, so the temp folder ends up empty
                    // either way.
                    fi.Delete();
                }
            }
        }
        #endregion
        #region Common Action method
        /// <summary>
        /// These lookup lists do not depend on the user, so their JSON is cached for 60 seconds.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetLocations()
        {
            LocationRepository locationRepository = new LocationRepository(ConnectionString, CurrentLanguage);
            var location = locationRepository.GetLocations();
            return Json(location, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetLocationsWithCodes()
        {
            LocationRepository locationRepository = new LocationRepository(ConnectionString, CurrentLanguage);
            var location = locationRepository.GetLocationsWithCodes();
            return Json(location, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// The response is cached only in the requesting user's browser, since the list depends on
        /// that user's location rights.
        /// </summary>
        [OutputCache(Duration = 60, Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetLocationsAccess()
        {
            var locationIds = new List<int>();
            locationIds.AddRange(CurrentUser.UserLocations.Select(t => t.LocationCode));
            LocationRepository locationRepository = new LocationRepository(ConnectionString, CurrentLanguage);
            var location = locationRepository.GetLocationsAccess(locationIds, DropDownTextKinds.Codes);
            return Json(location, JsonRequestBehavior.AllowGet);
        }
        #endregion Common Action method
    }
}
