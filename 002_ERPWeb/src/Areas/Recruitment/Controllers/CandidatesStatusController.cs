/*
 * Serves the recruitment pages that follow a candidate through a job posting, acting as a thin
 * layer between Kendo grids or views and the injected recruitment API service. Index and the
 * profile pages put the job and candidate codes into ViewBag for their views. The grids on those
 * pages call back into the _Read actions with the same codes. Two paged reads turn the Kendo
 * request into a paging request for the API, while the profile-section reads fetch whole lists and
 * let Kendo page them in memory. Archived files are streamed from per-code folders, and two POST
 * actions edit a candidate's names and reset their password.
 */
using BLL.Base;
using ERPWeb.Areas.Recruitment.IServices;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.Common;
using Models.Recruitment;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class CandidatesStatusController : ERPWeb.Controllers.BaseController
    {
        /// <summary>
        /// Every data read and write in this controller goes through this client, and the
        /// controller keeps no other state between requests.
        /// </summary>
        private readonly IApiRecruitmentService _apiRecruitmentService;

        public CandidatesStatusController(IApiRecruitmentService apiRecruitmentService)
        {
            _apiRecruitmentService = apiRecruitmentService;
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index(int? recruitJobCode,int? foreignerUserCode)
        {
            // Missing codes become 0 so the view always has a number to pass back;
            // CandidatesAppliedJobs_Read treats 0 in both as nothing selected.
            ViewBag.RecruitJobCode = recruitJobCode ?? 0;
            ViewBag.ForeignerUserCode = foreignerUserCode ?? 0;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CandidatesAppliedJobs_Read(
     [DataSourceRequest] DataSourceRequest request, int? recruitJobCode, int? foreignerUserCode)
        {
            // Only the case where both codes are 0 returns a null JSON body. If only one is 0, or
            // either is null, the search is still sent with those values as given, so a single
            // code can filter the list on its own.
            if (recruitJobCode == 0 && foreignerUserCode == 0)
                return Json(null, JsonRequestBehavior.AllowGet);
            var search = new RecruitJobCandidatesSearch()
            {
                PagingRequest = ConvertDataSourceRequestToPagingRequest(request),
                SrchForeignerUserCode = foreignerUserCode,
                SrchRecruitJobCode = recruitJobCode
            };

            // The API does the paging, sorting and filtering from PagingRequest, so the result
            // already holds one page plus the total count for the grid.
            var responseCandidatesAppliedJobsByRecJob = await _apiRecruitmentService.GetCandidatesAppliedJobsByRecJob(search);

            return GetJsonResultFromResponsePagingResult(responseCandidatesAppliedJobsByRecJob);
        }

        public async Task<ActionResult> InterviewResult_Read(
    [DataSourceRequest] DataSourceRequest request, int? recruitJobCode, int? foreignerUserCode)
        {
            // This read needs both codes to be present, but a 0 passes the check and is sent to
            // the API unchanged.
            if (recruitJobCode == null || foreignerUserCode == null)
                return Json(null, JsonRequestBehavior.AllowGet);

            var search = new CandidateApplyingStagesSearch()
            {
                PagingRequest = ConvertDataSourceRequestToPagingRequest(request),
                SrchForeignerUserCode = foreignerUserCode,
                SrchRecruitJobCode = recruitJobCode
            };

            var responseCandidatesAppliedJobsByRecJob = await _apiRecruitmentService.GetCandidateApplyingStages(search);

            return GetJsonResultFromResponsePagingResult(responseCandidatesAppliedJobsByRecJob);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> QuestionAnswer(int foreignerUserCode, int recruitJobCode)
        {
             // A failed question lookup yields an empty list so the view can still render. The
             // answers become the view model, and the questions travel beside them in ViewBag.
             var responseLstRecruitJobQuestion = await _apiRecruitmentService.GetLstRecruitJobQuestion(recruitJobCode);
             ViewBag.LstRecruitJobQuestion = responseLstRecruitJobQuestion.IsSucceded ? responseLstRecruitJobQuestion.Response : new List<RecruitJobQuestionModel>();

            var responseLstRecruitJobAnswer = await _apiRecruitmentService.GetLstRecruitJobAnswer(foreignerUserCode,recruitJobCode);
            // The header values for the page, the position name and the candidate name, come from
            // the job-offer data for this job and candidate pair.
            var responseCandidateJobOfferData = await _apiRecruitmentService.GetCandidateJobOfferData(recruitJobCode,foreignerUserCode);
            ViewBag.PositionName = responseCandidateJobOfferData.Response.RecruitJobName;
            ViewBag.CandidateName = responseCandidateJobOfferData.Response.CandidateName;
            ViewBag.RecruitJobCode = recruitJobCode;
            // When the answers call fails, the view gets an empty list and shows the questions
            // with no answers instead of an error page.
            if (responseLstRecruitJobAnswer.IsSucceded)
                return View(responseLstRecruitJobAnswer.Response);
            return View(new List<JobQuestionAnswerModel>());
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CandidateProfileDetails(int foreignerUserCode, int recruitJobCode)
        {
            // The candidate details become the view model, while the code pair and header names
            // are kept in ViewBag for the view.
            var responseCandidateDetails = await _apiRecruitmentService.GetCandidateDetails(foreignerUserCode);
            var model = responseCandidateDetails.Response;

            var responseCandidateJobOfferData = await _apiRecruitmentService.GetCandidateJobOfferData(recruitJobCode,foreignerUserCode);
            ViewBag.RecruitJobCode = recruitJobCode;
            ViewBag.ForeignerUserCode = foreignerUserCode;
            ViewBag.PositionName = responseCandidateJobOfferData.Response.RecruitJobName;
            ViewBag.CandidateName = responseCandidateJobOfferData.Response.CandidateName;

            return View(model);
        }

        public async Task<ActionResult> RecruitEmployeeContact_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            // Fetches the whole contact list for the employee code, and a failed call becomes an
            // empty list. ToDataSourceResult then applies the grid's paging, sorting and filtering
            // in memory, so the API is never asked for a single page.
            var response = await _apiRecruitmentService.GetRecruitEmployeeContacts(employeeCode);
            var result = response.IsSucceded ? response.Response : new List<RecruitEmployeeContactModel>();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> RecruitEmployeeReference_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            // Same in-memory pattern as the contact read, for references.
            var response = await _apiRecruitmentService.GetRecruitEmployeeReferences(employeeCode);
            var result = response.IsSucceded ? response.Response : new List<RecruitEmployeeReferenceModel>();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> RecruitEmployeeExperiance_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            // Same in-memory pattern, for work experience.
            var response = await _apiRecruitmentService.GetRecruitEmployeeExperiances(employeeCode);
            var result = response.IsSucceded ? response.Response : new List<RecruitEmployeeExperianceModel>();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> RecruitEmployeeEducation_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            // Same in-memory pattern, for education.
            var response = await _apiRecruitmentService.GetRecruitEmployeeEducations(employeeCode);
            var result = response.IsSucceded ? response.Response : new List<RecruitEmployeeEducationModel>();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> RecruitEmployeeSkill_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            // Same in-memory pattern, for skills.
            var response = await _apiRecruitmentService.GetRecruitEmployeeSkills(employeeCode);
            var result = response.IsSucceded ? response.Response : new List<RecruitEmployeeSkillModel>();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> RecruitEmployeeTraining_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            // Same in-memory pattern, for training.
            var response = await _apiRecruitmentService.GetRecruitEmployeeTrainings(employeeCode);
            var result = response.IsSucceded ? response.Response : new List<RecruitEmployeeTrainingModel>();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> RecruitEmployeeCertificate_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            // Same in-memory pattern, for certificates.
            var response = await _apiRecruitmentService.GetRecruitEmployeeCertificates(employeeCode);
            var result = response.IsSucceded ? response.Response : new List<RecruitEmployeeCertificateModel>();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult ShowCvFile(int code, string filePath)
        {
            try
            {
                // Files sit under a folder named by the code padded to seven digits, so code 42
                // gives ~/Archive/RecruitEmployee/PersonalData/0000042. A null from the resolver
                // means filePath resolved outside that folder, and the response is empty content.
                var imgPath = ResolveArchiveFile("~/Archive/RecruitEmployee/PersonalData/", code, filePath);
                if (imgPath == null)
                    return Content(string.Empty);
                // The content type is chosen from the extension of filePath, and the same filePath
                // is used as the download name.
                string contentType = MimeMapping.GetMimeMapping(filePath);

                return File(imgPath, contentType, filePath);
            }
            catch (Exception ex)
            {
                // An exception while resolving the path, such as one caused by invalid characters
                // in filePath, is logged, and the caller gets the same empty content as for a
                // rejected path.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Show CV File Error", false);
            }

            return Content(string.Empty);
        }

        public ActionResult ShowEducationFile(int code, string filePath)
        {
            try
            {
                // Same flow as ShowCvFile, with files taken from the Education archive folder.
                var imgPath = ResolveArchiveFile("~/Archive/RecruitEmployee/Education/", code, filePath);
                if (imgPath == null)
                    return Content(string.Empty);
                string contentType = MimeMapping.GetMimeMapping(filePath);

                return File(imgPath, contentType, filePath);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Show Education File Error", false);
            }

            return Content(string.Empty);
        }

        public ActionResult ShowTrainingFile(int code, string filePath)
        {
            try
            {
                // Same flow as ShowCvFile, with files taken from the Training archive folder.
                var imgPath = ResolveArchiveFile("~/Archive/RecruitEmployee/Training/", code, filePath);
                if (imgPath == null)
                    return Content(string.Empty);
                string contentType = MimeMapping.GetMimeMapping(filePath);
                return File(imgPath, contentType, filePath);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Show Training File Error", false);
            }

            return Content(string.Empty);
        }

        public ActionResult ShowCertificateFile(int code, string filePath)
        {
            try
            {
                // Same flow as ShowCvFile, with files taken from the Certificate archive folder.
                var imgPath = ResolveArchiveFile("~/Archive/RecruitEmployee/Certificate/", code, filePath);
                if (imgPath == null)
                    return Content(string.Empty);
                string contentType = MimeMapping.GetMimeMapping(filePath);
                return File(imgPath, contentType, filePath);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Show Certificate File Error", false);
            }
            return Content(string.Empty);
        }

        private string ResolveArchiveFile(string baseVirtualPath, int code, string filePath)
        {
            // The folder is made absolute and its trailing separators are removed so the prefix
            // test below adds exactly one separator. Without the trim, a mapped path ending in a
            // separator would be compared against a doubled separator, and every file would be
            // rejected.
            var folder = System.IO.Path.GetFullPath(Server.MapPath(baseVirtualPath + code.ToString("0000000")))
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            // GetFullPath collapses ".." segments, and Combine returns filePath unchanged when it
            // is rooted. Relative escapes and absolute paths therefore both reach the test below
            // as full paths.
            var fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(folder, filePath));
            // Requiring the folder plus a separator as the prefix accepts only paths strictly
            // inside the folder. For folder ...\0000042, both the folder itself and a sibling such
            // as ...\00000421 fail the test, and letter case is ignored in the comparison.
            if (!fullPath.StartsWith(folder + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                return null;
            return fullPath;
        }

        [HttpPost]
        public async Task<ActionResult> EditForeignerUser(int foreignerUserCode, string name, string arabic_Name)
        {
            try
            {
                // Only the English and Arabic names are sent, and the code tells the API which
                // user to update. The API's reply is turned into the JSON result.
                var response = await _apiRecruitmentService.EditForeignerUser(new ForeignerUserModel { Arabic_Name = arabic_Name, Name = name }, foreignerUserCode);
                return GetJsonResultFromResponse(response);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Error Edit Foreigner User", true);
            }
            // Reached only after an exception, where the client gets result false with the general
            // error message.
            return Json(new { result = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        public async Task<ActionResult> ForgotPassword(int foreignerUserCode)
        {
            try
            {
                ForgotPasswordApiModel model = new ForgotPasswordApiModel()
                {
                    ForeignerUserCode = foreignerUserCode,
                    PasswordPlain = Membership.GeneratePassword(10, 3)
                };
                // The plain password and its EncryptionManager form go to the API in one model.
                // The plain one must be set first because the encrypted value is derived from it.
                model.PasswordHashed = BLL.Base.EncryptionManager.Encrypt(model.PasswordPlain);

                // The API's reply becomes the JSON result, while an exception is logged and the
                // client gets result false with the general error.
                var response = await _apiRecruitmentService.ForgotPassword(model);
                return GetJsonResultFromResponse(response);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Forgot Password", true);
            }
            return Json(new { result = false, message = ValidationMessageRes.GeneralError });
        }
    }
}
