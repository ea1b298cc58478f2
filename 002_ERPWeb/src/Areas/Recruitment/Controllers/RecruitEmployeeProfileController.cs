/*
 * Serves recruitment candidate profile pages. Candidate details come from an external recruitment
 * API through one shared helper and are returned either as a partial view or as JSON. Contact and
 * reference rows for an employee code are read from services in the current language and shaped
 * for Kendo grids. A CV file is streamed from a per-candidate folder under the selected branch's
 * recruitment folder, after a check that the resolved path stays inside that folder.
 */
using BLL.Base;
using BLL.Recruitment.Services;
using ERPWeb.Areas.Payroll.Controllers;
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.Recruitment;
using Models.Recruitment.Resources;
using SST.Integration.Dto;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class RecruitEmployeeProfileController : BaseController
    {
        private readonly IRecruitJobCandidatesService _jobCandidatesService;
        private readonly IRecruitEmployeeContactService _employeeContactService;
        private readonly IRecruitEmployeeReferenceService _employeeReferenceService;
        /// <summary>
        /// Supplies candidate details to both detail actions; the other three services feed the
        /// grid reads.
        /// </summary>
        private readonly IApiRecruitmentService apiRecruitmentService; 
        public RecruitEmployeeProfileController(IRecruitJobCandidatesService jobCandidatesService,
            IRecruitEmployeeContactService employeeContactService, IRecruitEmployeeReferenceService employeeReferenceService,
            IApiRecruitmentService apiRecruitmentService)

        {
            _jobCandidatesService = jobCandidatesService;
            _employeeContactService = employeeContactService;
            _employeeReferenceService = employeeReferenceService;
            this.apiRecruitmentService = apiRecruitmentService;
        }

        #region Employee Profile
        /// <summary>
        /// Unwraps the API reply and returns only its Response payload, so the view and JSON
        /// actions expose the same model.
        /// </summary>
        private async Task<RecruitEmployeeModel> GetCandidateDetailsFromApi(int foreignerUserCode)
        {
            var response = await apiRecruitmentService.GetCandidateDetails(foreignerUserCode);
            return response.Response;
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CandidateDetails(int id)
        {
            // The route id is passed on as the foreigner user code.
            var response = await GetCandidateDetailsFromApi(id);
            return PartialView(response);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<JsonResult> GetCandidateDetails(int foreignerUserCode)
        {
            var response = await GetCandidateDetailsFromApi(foreignerUserCode);
            // AllowGet is required because MVC refuses JSON responses to GET requests by default.
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion
        #region Index
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }
        #endregion

        #region EmployeeContact
        [SSTAuthorizationActionFilterBefore]
        public ActionResult RecruitEmployeeContact_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            var result = _employeeContactService.GetAll(CurrentLanguage, employeeCode);
            // ToDataSourceResult applies the grid request's paging, sorting, filtering and
            // grouping to the service result.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region EmployeeReference
        [SSTAuthorizationActionFilterBefore]
        public ActionResult RecruitEmployeeReference_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            var result = _employeeReferenceService.GetAll(CurrentLanguage, employeeCode);
            // Same shape as the contact read, so both grids can bind the same way.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Show CV File
        /// <summary>
        /// Retrieves and returns the CV file from the server based on the specified code and file path.
        /// </summary>
        /// <param name="code">The unique code used to identify the candidate's CV folder.</param>
        /// <param name="filePath">The name of the CV file to be retrieved.</param>
        /// <returns>An instance of ActionResult, containing the requested file stream, 
        /// or an empty string if the file is not found or an error occurs.</returns>
        [SSTAuthorizationActionFilterBefore]
        public ActionResult ShowCvFile(int code, string filePath)
        {
            try
            {
                //create file path
                var candidateFolder = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.RecruitmentFolder + "PersonalData/"), code.ToString("0000000"));
                // The folder name pads code to seven digits, so code 42 maps to folder 0000042.
                // Path.Combine returns filePath itself if it is rooted.
                var candidateFilePath = Path.Combine(candidateFolder, filePath);
                // A single trailing separator is forced so the prefix test cannot match a sibling
                // folder. Without it, ...\0000042 would also prefix ...\00000421\cv.pdf.
                var candidateFolderFull = Path.GetFullPath(candidateFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // GetFullPath resolves segments such as "..", so a filePath like ..\0000043\cv.pdf
                // ends up outside the folder and gets empty content. The comparison ignores case.
                if (!Path.GetFullPath(candidateFilePath).StartsWith(candidateFolderFull, StringComparison.OrdinalIgnoreCase))
                    return Content(string.Empty);
                // The MIME type is chosen from the extension of filePath, and filePath is also
                // sent as the download file name.
                return File(candidateFilePath, System.Web.MimeMapping.GetMimeMapping(filePath), filePath);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Show CV File Error");
            }
            // Reached only when an exception was caught and logged.
            return Content(string.Empty);
        }

        #endregion
    }
}
