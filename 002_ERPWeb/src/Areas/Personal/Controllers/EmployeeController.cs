/*
 * Serves the employee screens and the JSON lookups that other pages use to fill employee lists. It
 * also turns uploaded images into stored employee thumbnails. Every action builds a fresh
 * EmployeeRepository from the controller's connection string and current language. Most actions
 * narrow the query with the signed-in user's location, country, sections, departments or permitted
 * employees taken from CurrentUser. The page and image actions first call CheckAuthorization with
 * a numeric permission and return the UnAuthorized view when it fails, while the lookup actions go
 * straight to the repository. Image saving reads files already placed in the user's temporary
 * folder, shrinks each one and writes it either to Azure storage or to the branch folder,
 * depending on a configuration flag.
 */
using ERPWeb.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Personal;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.Personal.Resources;
using System.IO;
using ERPWeb.Helper;
using BLL.Base;
using Models.Base.Resources;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class EmployeeController : BaseController
    {
        /// <summary>
        /// Requires permission 4008; the grid on this page loads its rows through Employee_Read.
        /// </summary>
        public ActionResult Index()
        {
            if (!CheckAuthorization(4008))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        #region Json Requests

        /// <summary>
        /// Backs the Kendo grid: the grid's paging, sorting and filter request is converted to the
        /// repository's paging form and the result converted back, with rows limited to what
        /// CurrentUser.UserCode may see at the user's location and country.
        /// </summary>
        public ActionResult Employee_Read([DataSourceRequest] DataSourceRequest request, string SrchSectionCode, string SrchDepartmentCode, int? EmpCode, bool? isQuickSearch, string srchQuickSearch)
        {
            // IsQuickSearch is set whenever the isQuickSearch parameter is present, whatever its
            // value, so sending false still turns quick search on; only a missing parameter turns
            // it off.
            EmployeeSearch search = new EmployeeSearch(true)
            {
                LocationCode = CurrentUser.LocationCode,
                SrchSectionCode = SrchSectionCode,
                SrchDepartmentCode = SrchDepartmentCode,
                EmpCode = EmpCode,
                IsQuickSearch = isQuickSearch.HasValue,
                SrchQuickSearch = srchQuickSearch,
                SrcCountry = CurrentCountry
            };

            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var pagingResult = repository.GetAllEmployeesBySecUser(search, CurrentUser.UserCode, ConvertDataSourceRequestToPagingRequest(request));

            return Json(ConvertPagingResultToDataSourceResult(pagingResult), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads the employee and its image, then returns the partial view for AJAX requests so the
        /// page can embed it, or the full view otherwise.
        /// </summary>
        public async Task<ActionResult> Details(int id)
        {
            if (!CheckAuthorization(4008))
            {
                return View(UnAuthorized);
            }

            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            EmployeeModel model = repository.GetDetails(id);

            // The image result is handed to the view through ViewBag.EmployeeImage rather than
            // through the model.
            string empImage = await GetEmployeeImage(model.EmployeeCode);

            ViewBag.EmployeeImage = empImage;

            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        /// <summary>
        /// A null locationCode falls back to the user's own location, so callers can omit it to
        /// list the current location's employees.
        /// </summary>
        public JsonResult GetEmployeesByLocation(byte? locationCode)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> lstEmployees = repository.GetEmployeesByLocation(locationCode ?? CurrentUser.LocationCode, CurrentCountry);

            return Json(lstEmployees, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeesByFilter(string filter)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> lstEmployees = repository.GetEmployeesByFilter(CurrentUser.LocationCode, CurrentCountry, filter);

            return Json(lstEmployees, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Unlike GetEmployeesByFilter, this also restricts the search to
        /// CurrentUser.UserEmployees.
        /// </summary>
        public JsonResult GetEmployeesBySecEmpAndFilter(string filter)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> lstEmployees = repository.GetEmployeesBySecEmpAndFilter(CurrentUser.UserEmployees, CurrentUser.LocationCode, CurrentCountry, filter);

            return Json(lstEmployees, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeesBySecEmp()
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> lstEmployees = repository.GetEmployeesBySecEmp(CurrentUser.UserEmployees, CurrentUser.LocationCode, CurrentCountry);

            return Json(lstEmployees, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Only location and department go to the repository here; country is not passed.
        /// </summary>
        public JsonResult GetEmployeesByDepartmentCode(string departmentCode)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> lstEmployees = repository.GetEmployeesByDepartmentCode(CurrentUser.LocationCode, departmentCode);

            return Json(lstEmployees, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeesByDepartments(List<string> departments)
        {
            // A null or empty departments list falls back to the user's own departments, so an
            // empty selection still returns only those; user employees, location and all of the
            // user's locations are always added.
            EmployeeSearch search = new EmployeeSearch(true)
            {
                DepartmentCode = (departments != null && departments.Any()) ? departments : CurrentUser.UserDepartments,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x =>
                    x.LocationCode).ToList()
            };

            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> lstEmployees = repository.GetEmployeesByDepartments(search);

            return Json(lstEmployees, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeesBySection(string sectionCode)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> lstEmployees = repository.GetEmployeesBySection(CurrentUser.LocationCode, sectionCode);

            return Json(lstEmployees, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeeAndSectionEmployees(string sectionCode)
        {
            // Combines the user's own employee code with sections: a null or empty sectionCode
            // means all of the user's sections, otherwise only that one section.
            EmployeeSearch search = new EmployeeSearch(true)
            {
                EmpCode = CurrentUser.EmployeeCode,
                SectionCode = string.IsNullOrEmpty(sectionCode) ? CurrentUser.UserSections : new List<string> { sectionCode },
                LocationCode = CurrentUser.LocationCode
            };
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // NameAndCode selects the text form each employee gets in drop-downs.
            List<EmployeeModel> lstEmployees = repository.GetEmployeeAndSectionEmployees(search, DropDownTextKinds.NameAndCode);

            return Json(lstEmployees, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns every employee with no location, country or user restriction.
        /// </summary>
        public JsonResult GetEmployeesWithoutLocation()
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> lstEmployees = repository.GetAll();

            return Json(lstEmployees, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Drops the location restriction but still limits results to the user's permitted
        /// employees and the text filter.
        /// </summary>
        public JsonResult GetEmployeesWithoutLocationFilter(string filter)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> lstEmployees = repository.GetAllFilter(CurrentUser.UserEmployees, filter);

            return Json(lstEmployees, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the whole record as JSON; GetEmployeeInfo uses the same lookup but sends only a
        /// few display fields.
        /// </summary>
        public JsonResult GetEmployeeById(int employeeCode)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employee = repository.GetById(employeeCode);
            
            return Json(employee, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeesBySectionAndFilter(string sectionCode, string filter)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // Passes the user code along with location, section and filter to the repository.
            List<EmployeeModel> lstEmployees = repository.GetEmployeesBySectionAndFilter(CurrentUser.LocationCode, sectionCode, CurrentUser.UserCode, filter);

            return Json(lstEmployees, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeeInfo(int employeeCode)
        {
            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employee = repository.GetById(employeeCode);
            
            // Missing dates become DateTime.MinValue through GetValueOrDefault, so an employee
            // with no hiring date shows "01/01/0001"; the "/" in the format is replaced by the
            // current culture's date separator.
            return Json(new
            {
                Position = employee.PositionName,
                HireDate = employee.HiringDate.GetValueOrDefault().ToString("dd/MM/yyyy"),
                HireDateHijri = employee.HiringDateHijri,
                NationalityName = employee.NationalityName,
                CostCenter = employee.CostCenter,
                ContractDate = employee.ContractDate.GetValueOrDefault().ToString("dd/MM/yyyy"),
                ContractExpireDate = employee.ContractExpireDate.GetValueOrDefault().ToString("dd/MM/yyyy")
            }, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Employee Image

        /// <summary>
        /// The GET returns the upload dialog as a partial view; the POST overload of the same name
        /// does the saving, both under permission 4009.
        /// </summary>
        [HttpGet]
        public ActionResult SaveEmployeeImage()
        {
            if (!CheckAuthorization(4009))
            {
                return View(UnAuthorized);
            }

            return PartialView();
        }

        /// <summary>
        /// Takes names of images already uploaded to the user's temporary folder and treats each
        /// name without its extension as the employee code, e.g. "1234.jpg" is stored as 0.Png for
        /// employee 1234. Returns Result true after the loop even when names were skipped or the
        /// list was empty; any exception, including one from a null list, is logged and yields
        /// Result false with the general error.
        /// </summary>
        [HttpPost]
        public ActionResult SaveEmployeeImage(List<string> imagesList)
        {
            if (!CheckAuthorization(4009))
            {
                return View(UnAuthorized);
            }

            try
            {
                // Text other than "true" or "false" in the WFWorkedAzure parameter makes
                // Convert.ToBoolean throw, which ends in the general error response.
                bool saveInAzure = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFWorkedAzure").ConfigValue);

                // Each user has their own folder under the branch's temporary archive folder.
                string tempFolder = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
                string tempFolderFull = Path.GetFullPath(tempFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

                foreach (string fileName in imagesList)
                {
                    // Combining and then normalising resolves ".." segments and rooted names in
                    // fileName, so the prefix test compares the real target location.
                    string filePath = Path.GetFullPath(Path.Combine(tempFolder, fileName));
                    if (!filePath.StartsWith(tempFolderFull, StringComparison.OrdinalIgnoreCase))
                    {
                        // Names that resolve outside the user's temporary folder are skipped
                        // without any error.
                        continue;
                    }

                    // Missing files are skipped silently and do not affect the success result.
                    if (System.IO.File.Exists(filePath))
                    {
                        LocalStorageManagement storageManager = new LocalStorageManagement();
                        Byte[] btImage = null;
                        byte[] fileBuffer = storageManager.ReadFile(filePath);

                        using (MemoryStream memStream = new MemoryStream(fileBuffer))
                        {
                            System.Drawing.Image image = System.Drawing.Image.FromStream(memStream);

                            #region Resize Image

                            // This Bitmap constructor stretches the image to exactly 50 by 50
                            // pixels without keeping the aspect ratio.
                            System.Drawing.Bitmap result = new System.Drawing.Bitmap(image, new System.Drawing.Size(50, 50));
                            System.Drawing.ImageConverter converter = new System.Drawing.ImageConverter();

                            // ImageConverter turns the resized bitmap into the byte array that
                            // both storage branches write.
                            btImage = (Byte[])converter.ConvertTo(result, typeof(Byte[]));

                            #endregion


                            result.Dispose();
                            memStream.Close();
                        }

                        // Uses the client-supplied name, not the resolved path, so the employee
                        // code is the bare file name without extension.
                        string employeeCode = Path.GetFileNameWithoutExtension(fileName);

                        if (saveInAzure)
                        {
                            string endPath = employeeCode;

                            // Targets the "EmployeesImage" area with the employee code as end
                            // path, the same layout as the local EmployeesImage/{code}/0.Png.
                            AzureStorageManagement storageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, "EmployeesImage", endPath);

                            using (MemoryStream ms = new MemoryStream(btImage))
                            {
                                // Always named 0.Png, so a new upload for the same employee uses
                                // the same name as the previous one.
                                storageManagement.UploadFile("", "0.Png", ms);
                            }
                        }
                        else
                        {
                            // Makes sure the branch's EmployeesImage folder and then the
                            // per-employee folder exist before writing.
                            string pathToSave = Server.MapPath(CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage");

                            if (!Directory.Exists(pathToSave))
                            {
                                Directory.CreateDirectory(pathToSave);
                            }

                            string dirPath = Server.MapPath(CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage/" + employeeCode);

                            if (!Directory.Exists(dirPath))
                            {
                                Directory.CreateDirectory(dirPath);
                            }

                            string fileNameEmp = "0.Png";
                            string path = Path.Combine(dirPath, fileNameEmp);

                            // Any existing picture is deleted first, so each employee keeps a
                            // single current image.
                            if (System.IO.File.Exists(path))
                            {
                                System.IO.File.Delete(path);
                            }

                            System.IO.File.WriteAllBytes(path, btImage);
                        }

                        // The temporary upload is removed only after its image has been stored, so
                        // a failure midway leaves it in place, while images stored earlier in the
                        // loop stay stored.
                        System.IO.File.Delete(filePath);
                    }
                }

                return Json(new
                {
                    Result = true,
                    Msg = EmployeeRes.MsgUploadEmpImageDon
                }, JsonRequestBehavior.AllowGet);


            }
            catch (Exception exp)
            {
                // After logging the full exception text, control falls through to the failure
                // response below.
                LogInterface.WriteLog(exp.ToString(), LogInterface.LogCategory.Error, "Save Employee Image Error");
            }

            return Json(new
            {
                Result = false,
                Msg = ValidationMessageRes.GeneralError
            }, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
