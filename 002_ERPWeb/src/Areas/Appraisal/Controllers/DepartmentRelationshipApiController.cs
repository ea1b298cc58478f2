/*
 * Edits the section-level relationships between a department and a related department through the
 * remote appraisal API service. The grid read fetches existing relationships only when the
 * department, the related department and the section are all chosen. The save wraps the posted
 * section list and both department codes into one model and sends it in a single call. A helper
 * action lists the departments related to a given one for the selection lists.
 */
using ERPWeb.Areas.Appraisal.IServices;
using Models.Appraisal;
using Models.Base;
using Models.Base.Resources;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.UI;
using BLL.Base;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class DepartmentRelationshipApiController : ERPWeb.Controllers.BaseController
    {
        private readonly IApiAppraisalService _apiAppraisalService;
        public DepartmentRelationshipApiController(IApiAppraisalService apiAppraisalService)
        {
            _apiAppraisalService = apiAppraisalService;
        }
        
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.DepartmentRelationship))
                return View(UnAuthorized);
            return View();
        }


        public async Task<ActionResult> SectionRelationship_Read([DataSourceRequest] DataSourceRequest request, string departmentCode, string relatedDepartmentCode, string sectionCode)
        {
            List<SectionRelationshipModel> result = new List<SectionRelationshipModel>();
            // All three codes must be non-empty; otherwise an empty grid is returned without
            // calling the service.
            if (!string.IsNullOrEmpty(departmentCode) && !string.IsNullOrEmpty(relatedDepartmentCode) && !string.IsNullOrEmpty(sectionCode))
            {
                // The current user's location code is cast to a byte and passed as the first
                // lookup key, ahead of the section and department codes.
                var response = await _apiAppraisalService.GetByDepartment((byte)CurrentUser.LocationCode, sectionCode, departmentCode, relatedDepartmentCode);
                return GetJsonResultFromResponseList(response);
            }
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [JsonFilter(Param = "sectionRelationshipLst", JsonDataType = typeof(List<SectionRelationshipModel>))]
        public async Task<ActionResult> Save(List<SectionRelationshipModel> sectionRelationshipLst, string departmentCode,string relatedDepartmentCode)
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.CreateDepartmentRelationship))
                return View(UnAuthorized);

            try
            {
                // The whole posted list is saved as one department-relationship model, so a single
                // call covers every section row sent for this department pair.
                DepartmentRelationshipModel model = new DepartmentRelationshipModel();
                model.DepartmentCode = departmentCode;
                model.RelatedDepartmentCode = relatedDepartmentCode;
                model.SectionRelationships = sectionRelationshipLst;
                var response = await _apiAppraisalService.SaveDepartmentRelationship(model);
                return GetJsonResultFromResponse(response);

            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Application, "Save Department Relationships Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        public async Task<JsonResult> GetRelatedDepartment(string departmentCode)
        {
            var response = await _apiAppraisalService.GetRelatedDepartmentLst(departmentCode);
            // A failed lookup is returned as JSON null.
            return Json(response.IsSucceded ? response.Response : null, JsonRequestBehavior.AllowGet);
        }
    }
}
