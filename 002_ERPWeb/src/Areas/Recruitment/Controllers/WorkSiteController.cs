/*
 * Handles the work-site screens: a Kendo grid read, an add/edit form, save and delete posts, and a
 * cached list, with data going through the injected IApiRecruitmentService. Grid reads turn
 * Kendo's request into a PagingRequest and turn the PagingResult back into a DataSourceResult.
 * Every service reply is checked for IsSucceded, and a failure is returned through
 * ResponseFailedMessage with CommonRes. The edit form also fills its city choices from a
 * CityRepository built on each request. Saves stamp the current user's location onto the model
 * before it is sent.
 */
using BLL.Base;
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Controllers;
using BLL.Common;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Recruitment;
using Kendo.Mvc.UI;
using System;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.Recruitment.Resources;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class WorkSiteController : BaseController
    {
        private readonly IApiRecruitmentService _recruitmentService;
        /// <summary>
        /// The constructor does not set this field. The GET Save action creates a new repository
        /// just before its only use, so the field is null until then.
        /// </summary>
        private CityRepository _cityRepository;

        public WorkSiteController(IApiRecruitmentService recruitmentService)
        {
            _recruitmentService = recruitmentService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        // GET: Recruitment/WorkSite
        public ActionResult Index()
        {
            return View();
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> WorkSite_Read([DataSourceRequest]DataSourceRequest request, QuickSearchModel search)
        {
            // Copies Kendo's paging, sorting and filtering into the search model so one object
            // reaches the service.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _recruitmentService.GetWorkSites_Read(search);
            var result = response.Response;

            // The empty substitute is made before success is checked. On a failed reply the
            // ResponseFailedMessage branch is taken and the substitute is never used.
            if (result == null)
            {
                result = new PagingResult<WorkSiteModel>();
            }

            return
                !response.IsSucceded
                    ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode)
                    : Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            WorkSiteModel model;
            // A null id opens a blank form. Otherwise the existing site is loaded, and a failed
            // load returns the service's error without rendering the view.
            if (id != null)
            {
                var response = await _recruitmentService.GetWorkSites(id);

                if (!response.IsSucceded) return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
            {
                model = new WorkSiteModel();
            }

            // The repository is created with ConnectionString and CurrentLanguage, and cities are
            // looked up by the model's CountryCode. A new model is therefore matched on whatever
            // CountryCode it starts with.
            _cityRepository = new CityRepository(ConnectionString, CurrentLanguage);
            // A null result becomes an empty list, so the view can loop over ViewBag.Cities
            // without checking for null.
            ViewBag.Cities = _cityRepository.GetCitiesByCountry(model.CountryCode) ?? new List<CityModel>();

            return PartialView(model);
        }


        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(WorkSiteModel model)
        {
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, errors = GetModelError() });
            }

            try
            {
                // The posted LocationCode is overwritten with the signed-in user's before
                // branching. Both edit and add store the current user's location, whatever the
                // form sent.
                model.LocationCode = CurrentUser.LocationCode;

                // ویرایش
                if (model.WorkSiteCode != null)
                {
                    // A non-null WorkSiteCode means an existing site, edited under that code.
                    // Otherwise the braced add block below runs, and its braces only scope its own
                    // response variable.
                    var response = await _recruitmentService.EditWorkSite(model, model.WorkSiteCode);

                    return response.IsSucceded
                        ? Json(new
                        {
                            success = true,
                            SuccessMessage = ValidationMessageRes.SaveSuccess
                        })
                        : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }

                // افزودن
                {
                    var response = await _recruitmentService.AddWorkSite(model);

                    return response.IsSucceded
                         ? Json(new
                         {
                             success = true,
                             SuccessMessage = ValidationMessageRes.SaveSuccess
                         })
                         : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception e)
            {
                // An exception from either call is logged, and control then falls through to the
                // generic failure JSON.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.General, "Save Work Site Error", false);
            }

            return Json(new { success = false, errors = ValidationMessageRes.GeneralError });
        }


        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // A failed removal returns the service's message and status. An exception is
                // logged below and ends in the generic error.
                var response = await _recruitmentService.RemoveWorkSite(id);

                return response.IsSucceded
                    ? Json(new { success = true, SuccessMessage = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.General, "Delete  Work Site Error", false);
            }

            return Json(new { success = false, errors = ValidationMessageRes.GeneralError });
        }


        /// <summary>
        /// Output caching keeps the response for 60 seconds, so changes to work sites can take up
        /// to a minute to show in this list.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetWorkSites()
        {
            var response = await _recruitmentService.GetWorkSiteList();

            return !response.IsSucceded
                ? ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode)
                : Json(response.Response, JsonRequestBehavior.AllowGet);
        }

    }
}
