/*
 * Serves the recruitment job (position) screens: the grid, the edit form, saving with an optional
 * job-description attachment, job lookups and the conditions attached to each position. Grid
 * reads, edits and lookups go through the injected job service, GetJobs asks the recruitment API
 * service, and the condition actions build repositories per request from the connection string and
 * current language. After a successful save, the attachment is copied from the user's temp folder
 * into a per-position folder, but only after path containment checks.
 */
using BLL.Recruitment.Services;
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Recruitment;
using Models.Base;
using Models.Recruitment.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Mvc;
using Models.Common;
using BLL.Common;
using Models.Base.Resources;
using System.Threading.Tasks;
using Models.BasicData;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class JobController : BaseController
    {
        private readonly IJobService _jobService;
        private readonly IApiRecruitmentService _recruitmentService;
        public JobController(IJobService jobService, IApiRecruitmentService apiRecruitmentService)
        {
            _jobService = jobService;
            _recruitmentService = apiRecruitmentService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Job_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The Kendo request is turned into the service's paging request, and the paged result
            // is turned back into the shape the Kendo grid reads.
            var jobModels = _jobService.GetAll(CurrentLanguage, ConvertDataSourceRequestToPagingRequest(request), search);
            return Json(ConvertPagingResultToDataSourceResult(jobModels), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Edit(string id)
        {
            var data = _jobService.GetById(id, CurrentLanguage);
            return PartialView(data);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Edit(JobModel model)
        {
            if (ModelState.IsValid)
            {
                var result = ManageLogForSave(_jobService, model, model.PositionCode, SystemMenus.RecruitmentOfferedPositions, "Save Job  Error");
                // The attachment is copied only when the save result reports Success, so a
                // rejected save never moves a file.
                if (((dynamic)((JsonResult)result).Data).Success)
                    SaveAttachementFile(model);
                return result;
            }
            else
                return Json(new { Success = false, Message = GetModelError() });
        }

        private void SaveAttachementFile(JobModel model)
        {
            var positionsDir = Server.MapPath(CommonHelper.SelectedBranch.RecruitmentFolder + "Positions");
            // The folder name is the position code with "0000" in front, so code "15" gives a
            // folder named "000015" under Positions.
            var destFileDir = Path.Combine(positionsDir, "0000" + model.PositionCode);
            if (!string.IsNullOrEmpty(model.JobDescriptionFileName))
            {
                var tempDir = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
                var sourceFile = Path.Combine(tempDir, model.JobDescriptionFileName);
                // Three checks: the source stays inside the user's temp folder, the destination
                // stays under Positions, and the file name cannot leave the destination folder.
                // For example, a name like "..\x.pdf" resolves outside tempDir. If any check
                // fails, the copy is skipped silently while the save result still reports success.
                if (!IsWithinFolder(tempDir, sourceFile)
                    || !IsWithinFolder(positionsDir, destFileDir)
                    || !IsWithinFolder(destFileDir, Path.Combine(destFileDir, model.JobDescriptionFileName)))
                    return;
                ERPWeb.Helper.AttachmentHelper.SaveRequestFile(destFileDir, sourceFile, model.JobDescriptionFileName, true, false);
            }
        }

        private static bool IsWithinFolder(string folder, string path)
        {
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The output is cached for 60 seconds, so job changes can take up to a minute to show up
        /// here; the same holds for GetJobs and GetNotOnlineJobs.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetJobsByCategory(int jobCategoryCode)
        {
            var jobs = _jobService.GetJobsByCategory(jobCategoryCode);
            return Json(jobs, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetJobs()
        {
            WebApiResponse<IList<JobModel>> response = await _recruitmentService.GetAllJobsList();
            // Both outcomes return JSON with the same status: the job list on success, otherwise
            // the API message, so callers must tell them apart by shape.
            if (response.IsSucceded)
                return Json(response.Response, JsonRequestBehavior.AllowGet);
            else
                return Json(response.Message, JsonRequestBehavior.AllowGet);
        }

        #region Job Condition

        public ActionResult SaveJobCondition(int? id)
        {
            // This action has no authorization attribute, so the read-write privilege is checked
            // here and unauthorized users get the UnAuthorized view.
            if (!CheckAuthorization((int)RecruitmentPrivileges.JobConditionReadWrite))
                return View(UnAuthorized);

            ConditionModel model;
            ConditionRepository _db = new ConditionRepository(ConnectionString, CurrentLanguage);
            // With no id, an empty model is returned to create a new condition.
            if (id.HasValue)
                model = _db.GetById(id.Value);
            else
                model = new ConditionModel();
            // Ajax calls get a partial view for a dialog; direct navigation gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        public ActionResult JobConditionGrid_Read([DataSourceRequest] DataSourceRequest request, string positionCode)
        {
            ConditionRepository _db = new ConditionRepository(ConnectionString, CurrentLanguage);
            var data = _db.GetPositionConditionToJob(positionCode);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult JobCondition(string id)
        {
            ConditionRepository _db = new ConditionRepository(ConnectionString, CurrentLanguage);

            // The position's condition category ids are read first, then those categories are
            // loaded and handed to the view with the position code.
            List<int> catIds = _db.GetConditionCategoryForPosition(id);

            ConditionCategoryRepository conCategoryRepo = new ConditionCategoryRepository(ConnectionString, CurrentLanguage);
            List<ConditionCategoryModel> data = conCategoryRepo.GetByConditionCategoryIdz(catIds);

            ViewBag.ConditionCategories = data;
            ViewBag.PositionCod = id;
            return PartialView();
        }

        [AcceptVerbs(HttpVerbs.Post)]
        [JsonFilter(Param = "lstPositionCondition", JsonDataType = typeof(List<PositionConditionModel>))]
        public ActionResult SaveJobCondition(List<PositionConditionModel> lstPositionCondition)
        {
            if (!CheckAuthorization((int)RecruitmentPrivileges.JobConditionReadWrite))
                return View(UnAuthorized);

            ConditionRepository _db = new ConditionRepository(ConnectionString, CurrentLanguage);
            var operationSucceded = _db.SavePositionCondition(lstPositionCondition);
            // There are three outcomes. If the save returns true and the operation did not fail,
            // the message says related data was deleted. If it returns false without failing, a
            // plain success message is sent. Only a Failed OperationResult reports failure.
            if (operationSucceded && _db.OperationResult != (int)OperationResult.Failed)
                return Json(new { Success = true, Message = JobRes.SaveSuccessWithDeletedItemRelatedData });
            else if (_db.OperationResult != (int)OperationResult.Failed)
                return Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess });
            else
                return Json(new { Success = false, Message = ValidationMessageRes.SaveFailed });
        }
        #endregion

        [OutputCache(Duration = 60)]
        public JsonResult GetNotOnlineJobs()
        {
            // Only jobs that are not online are returned, with names in the current language.
            var jobs = _jobService.GetNotOnlineJobs(CurrentLanguage);
            return Json(jobs, JsonRequestBehavior.AllowGet);
        }

    }
}
