/*
 * Serves the recruitment job screens. It lists jobs in a paged grid, opens a job for adding or
 * editing, saves, deletes and publishes jobs, and chooses which fields are shown online. It also
 * returns lookup lists of online jobs and foreigner users as JSON. Nearly every action sends its
 * work to the injected recruitment service and checks IsSucceded. Failures go through
 * ResponseFailedMessage, and caught exceptions are logged and answered with a generic error JSON.
 * The GET Save gives the edit view its flags and option lists through ViewBag, and the POST Save
 * sends the edited model back to the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using BLL.Base;
using SSTWebClients;
using Models.Recruitment;
using ERPWeb.Helper;
using BLL.Common;
using Kendo.Mvc.Extensions;
using Models.Base;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    /// <summary>
    /// Controller for the recruitment job area. It gets identity, language, connection string and
    /// client time helpers from BaseController.
    /// </summary>
    public class RecruitJobController : BaseController
    {
        /// <summary>
        /// The only service this controller uses for job data. Only the user lookup in Save and
        /// GetForeignerUserActive read repositories directly.
        /// </summary>
        private readonly IServices.IApiRecruitmentService _recruitmentService;
        public RecruitJobController(IServices.IApiRecruitmentService recruitmentService)
        {
            _recruitmentService = recruitmentService;
        }
        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }
        [SSTAuthorizationActionFilterBefore]

        public async Task<ActionResult> RecruitJob_Read([DataSourceRequest] DataSourceRequest request, RecruitJobSearch search)
        {
            if (search is null) search = new RecruitJobSearch();
            // The Kendo grid's paging, sorting and filter request becomes the search's
            // PagingRequest, so the service pages the data itself and the result is converted back
            // for the grid.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _recruitmentService.GetRecruitJobDetialSearch(search);
            if (!response.IsSucceded) return ResponseFailedMessage<global::Models.Base.Resources.CommonRes>(response.Message, response.StatusCode);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);

        }
        public async Task<ActionResult> gridInterviewStages_Read([DataSourceRequest] DataSourceRequest request, int recruitJobCode)
        {

            // Takes all stages for the job. Kendo then applies the grid request to that list in
            // memory.
            var response = await _recruitmentService.GetPersonalInterviewStagesRecJob(recruitJobCode);

            var resultStages = response.Response;
            return Json(resultStages.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        [Audit, SSTAuthorizationActionFilterBefore]

        public async Task<ActionResult> Save(string strId)
        {
            // One client-time value is used for both the Gregorian and Hijri stamps, so the two
            // dates on a record always agree.
            var clientDateTime = GetClientDateTime(System.DateTime.UtcNow);

            //  لوعاوز متطلبات مخصصة للوظيفة  لابد من تعريف المتطلبات افتراضية في أدخال العناصر الافتراضيه
            var responsejobOfferParameters = (await _recruitmentService.GetActiveJobOfferParameters());
            // A null response becomes an empty list, so the filtering and ViewBag assignments
            // below still work when no active parameters come back.
            IList<JobOfferParameterModel> jobOfferParameters = responsejobOfferParameters.Response ?? new List<JobOfferParameterModel>();

            // intId stays null for an empty strId, for decrypted text that is not a number, or for
            // the value 0. Each of these opens the form in create mode. For example, a token that
            // decrypts to "0" gives a new blank job.
            int? intId = null;
            if (!string.IsNullOrEmpty(strId))
            {
                try
                {
                    var decryptedStr = EncryptionManager.DecryptUrl(System.Web.HttpUtility.UrlDecode(strId));
                    // Convert to int using TryParse to avoid exceptions
                    if (int.TryParse(decryptedStr, out var parsedId) && parsedId != 0)
                    {
                        intId = parsedId;
                    }
                }
                catch (Exception ex)
                {
                    // If decoding or decryption throws, the error is logged and the caller gets a
                    // failure JSON instead of the view.
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Invalid job ID provided Error");
                    return Json(new { success = false, message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
                }
            }

            RecruitJobModel model;
            if (intId.HasValue)
            {
                var responserecruitJob = (await _recruitmentService.GetRecruitJob(intId));
                model = responserecruitJob.Response;
                var responseApplyForJobList = await _recruitmentService.GetApplyForJobListByRecruitJobCode(intId.Value);
                IList<ApplyForJobModel> applyForJobList = responseApplyForJobList.Response ?? new List<ApplyForJobModel>();
                // These three flags are true when the job has applications, when any application
                // has EvaluationStatus 1, and when any application has an offer.
                ViewBag.IsRecJobInApplyForJob = applyForJobList.Count > 0 ? true : false;
                ViewBag.IsRecJobInApplyStages = applyForJobList.Any(x => x.EvaluationStatus == 1) ? true : false;
                ViewBag.IsRecJobInHaveOffer = applyForJobList.Any(x => x.HaveOffers == true) ? true : false;
                //جلب الشروط الاضافية للوضيفة لو كانت موجودة
                var existParameters = model.RecruitJobOfferParameters?.Select(p => p.JobOfferParameterCode);
                // Offers only the active parameters not already on the job. For example, active
                // codes {1,2,3} with {2} already attached give {1,3}. With no attached list, all
                // active parameters are offered.
                ViewBag.OfferParameters = jobOfferParameters.Where(p => existParameters == null || !existParameters.Contains(p.JobOfferParameterCode.Value));
                // Editing stamps the current user and time as modifier. Creator fields are left as
                // loaded.
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri = ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime);
                // Turns the stored comma-separated user codes into a list for the view's
                // multi-select. For example, "5,7" becomes [5,7].
                if (model.UserCodeResponsibleEvaluation != null) model.UserCodeResponsibleEvaluationList = model.UserCodeResponsibleEvaluation.Split(',').Select(int.Parse).ToList();
            }
            else
            {
                ViewBag.IsRecJobInApplyForJob = false;
                ViewBag.IsRecJobInApplyStages = false;
                ViewBag.IsRecJobInHaveOffer = false;
                ViewBag.OfferParameters = jobOfferParameters;
                // A new job starts at zero experience and is stamped with the current user and
                // time as creator.
                model = new RecruitJobModel
                {
                    FromExperience = 0,
                    CreatedBy = CurrentUser.UserCode,
                    CreationDate = clientDateTime,
                    CreationDateHijri = ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime)
                };
            }
            SecurityUserRepository repositoryUser = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            // The user choices are limited to the current user's location.
            ViewBag.Users = repositoryUser.GetUsersForRecruitMent(CurrentUser.LocationCode);
            return View(model);
        }
        [Audit, HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(RecruitJobModel model)
        {
            try
            {
                // When FilePath is set, the attachment is read from the user's temp archive folder
                // into Content before the job is sent to the service.
                if (!string.IsNullOrEmpty(model.FilePath))
                {
                    // Get the full path of the source file
                    string tempFolder = System.IO.Path.GetFullPath(Server.MapPath((CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName)));
                    // A trailing separator is added so the prefix test below matches only paths
                    // inside this folder. Without it, a sibling folder whose name starts with the
                    // same text would also match.
                    string tempFolderPrefix = tempFolder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? tempFolder : tempFolder + System.IO.Path.DirectorySeparatorChar;
                    string sourceFile = System.IO.Path.GetFullPath(System.IO.Path.Combine(tempFolder, model.FilePath));
                    // The file is read only when the combined, fully resolved path still starts
                    // with the temp folder and the file exists. For example, a FilePath of
                    // "..\x.pdf" resolves outside the folder, so Content stays unset.
                    if (sourceFile.StartsWith(tempFolderPrefix, StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(sourceFile))
                        model.Content = System.IO.File.ReadAllBytes(sourceFile);
                }

                // A null RecruitJobCode means a new job and calls Add. Any value calls Edit with
                // that code.
                var response = model.RecruitJobCode != null ? await _recruitmentService.EditRecruitJob(model, model.RecruitJobCode) : await _recruitmentService.AddRecruitJob(model);
                return response.IsSucceded ? Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<global::Models.Base.Resources.CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and fall through to the generic failure JSON below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Save Recruit Job Error");
            }
            return Json(new { success = false, message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
        }
        [Audit, HttpPost]
        public async Task<ActionResult> PublishOnline(int id)
        {

            // On success the JSON message is empty. On failure the service's message and status
            // code are returned.
            var response = await _recruitmentService.RecruitJobPublishOnline(id);
            return response.IsSucceded ? Json(new { success = true, message = "" }) : ResponseFailedMessage<global::Models.Base.Resources.CommonRes>(response.Message, response.StatusCode);
        }
        [Audit, HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _recruitmentService.RemoveRecruitJob(id);
                // The service decides whether the delete succeeds. A failed response returns its
                // own message, while a thrown exception gets the generic error.
                return response.IsSucceded ? Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<global::Models.Base.Resources.CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Delete Recruit Job Error");
            }
            return Json(new { success = false, message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
        }
        public async Task<ActionResult> FieldsDisplayOnline(int id)
        {
            // The permission check runs before any service call. If it fails, the UnAuthorized
            // view is rendered instead of the partial.
            if (CheckAuthorization(5133) == false) return View(UnAuthorized);
            var recruitJobPositionNameResponse = await _recruitmentService.GetRecruitJobPositionName(id);
            // The job code and position name go into ViewBag so the partial can load
            // JobOnlineColumn_Read for this job.
            ViewBag.RecruitJobCode = id;
            ViewBag.PositionName = recruitJobPositionNameResponse.Response;
            return PartialView();

        }

        public async Task<ActionResult> JobOnlineColumn_Read([DataSourceRequest] DataSourceRequest request, int recruitJobCode)
        {
            // The column list for the job is paged and filtered in memory by the grid request.
            var response = await _recruitmentService.GetRecruitJobOnlineColumns(recruitJobCode);
            var result = response.Response;
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// The JsonFilter attribute names the parameter and the list type for the posted column
        /// list.
        /// </summary>
        [Audit, HttpPost, JsonFilter(Param = "lstRecruitJobOnlineColumn", JsonDataType = typeof(IList<RecruitJobOnlineColumnModel>))]
        public async Task<ActionResult> FieldsDisplayOnline(IList<RecruitJobOnlineColumnModel> lstRecruitJobOnlineColumn)
        {
            // This uses a different permission code from the GET action, so a user can be allowed
            // to view the fields but not to save them.
            if (CheckAuthorization(5134) == false) return View(UnAuthorized);
            try
            {
                var response = await _recruitmentService.SaveFieldsDisplayOnline(lstRecruitJobOnlineColumn);
                return response.IsSucceded ? Json(new { success = true, message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<global::Models.Base.Resources.CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Save Recruit Job Online Column  Error");
            }
            return Json(new { success = false, message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// OutputCache keeps this response for 60 seconds, so a job published or changed online can
        /// take up to a minute to show here.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> OnlineJobs()
        {
            var response = await _recruitmentService.GetOnlineJobs();
            IList<RecruitJobModel> onlineJobs = response.Response;
            return Json(onlineJobs, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Also cached for 60 seconds, so changes to foreigner users show up after a short delay.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetForeignerUser()
        {

            var response = await _recruitmentService.GetForeignerUser();
            IList<global::Models.Common.ForeignerUserModel> foreignerUsers = response.Response;
            return Json(foreignerUsers, JsonRequestBehavior.AllowGet);
        }
        public async Task<JsonResult> GetForeignerUserByrecruitJobCode(int recruitJobCode)
        {

            // Returns the foreigner users linked to one job, with no caching, so the list is
            // always current.
            var response = await _recruitmentService.GetForeignerUserByRecruitJobCode(recruitJobCode);
            IList<global::Models.Common.ForeignerUserModel> foreignerUsers = response.Response;
            return Json(foreignerUsers, JsonRequestBehavior.AllowGet);

        }
        public async Task<JsonResult> GetForeignerJobStage(int recruitJobCode, int foreignerUserCode)
        {
            // Returns the stages of one foreigner user for one job. Both codes are needed to pick
            // the record.
            var response = await _recruitmentService.GetForeignerJobStage(recruitJobCode, foreignerUserCode);
            IList<ForeignerJobStagesModel> ForeignerJobStages = response.Response;
            return Json(ForeignerJobStages, JsonRequestBehavior.AllowGet);

        }
        public JsonResult GetForeignerUserActive()
        {
            // Reads the active foreigner users straight from the repository, using the
            // controller's connection string and language, without going through the recruitment
            // service.
            ForeignerUserRepository repository = new(ConnectionString, CurrentLanguage);
            var foreignerUsers = repository.GetForeignerUserActive();
            return Json(foreignerUsers, JsonRequestBehavior.AllowGet);

        }



    }
}
