/*
 * Lets users browse employees in a grid and save edited attendance working hours for a batch of
 * them. Reading uses the same user-scoped employee search as the main employee screen, with extra
 * level and position filters. Saving takes the edited rows as posted JSON and reports success from
 * the count the repository returns.
 */
using BLL.Personal;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Helper;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class UpdateEmployeeDataController : BaseController
    {
        /// <summary>
        /// Opening the page needs permission 2234, while saving checks the separate permission
        /// 2236.
        /// </summary>
        public ActionResult Index()
        {
            if (!CheckAuthorization(2234))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        public ActionResult Employee_Read([DataSourceRequest] DataSourceRequest request, string SrchSectionCode, string SrchDepartmentCode, int? EmpCode, int? LevelCode, string PositionCode, bool? isQuickSearch, string srchQuickSearch)
        {
            // IsQuickSearch is true whenever isQuickSearch is sent, even as false.
            EmployeeSearch search = new EmployeeSearch(true)
            {
                LocationCode = CurrentUser.LocationCode,
                SrchSectionCode = SrchSectionCode,
                SrchDepartmentCode = SrchDepartmentCode,
                EmpCode = EmpCode,
                SrchLevelCode = LevelCode,
                SrcPositionCode = PositionCode,
                IsQuickSearch = isQuickSearch.HasValue,
                SrchQuickSearch = srchQuickSearch,
                SrcCountry = CurrentCountry
            };

            EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var pagingResult = repository.GetAllEmployeesBySecUser(search, CurrentUser.UserCode,
                ConvertDataSourceRequestToPagingRequest(request));

            return Json(ConvertPagingResultToDataSourceResult(pagingResult), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// JsonFilter is set to read the lstEmployees parameter as a List&lt;EmployeeModel&gt; from
        /// the posted JSON.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstEmployees", JsonDataType = typeof(List<EmployeeModel>))]
        public ActionResult Save(List<EmployeeModel> lstEmployees)
        {
            if (!CheckAuthorization(2236))
            {
                return View(UnAuthorized);
            }

            try
            {
                EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);

                // The returned count decides the outcome: any positive value is reported as saved
                // and zero as a save failure, e.g. 3 updated rows gives Result true with
                // SaveSuccess.
                int saveRslt = repository.UpdateAttendWorkingHours(lstEmployees);

                bool isSuccess = saveRslt > 0;
                string message = isSuccess ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;
                return Json(new
                {
                    Result = isSuccess,
                    Msg = message
                });
            }
            catch (Exception exp)
            {
                // After logging, control falls through to the general error response below.
                LogInterface.WriteLog(exp.ToString(), LogInterface.LogCategory.Error, "Save Update Attend Working Hours Data Error");
            }

            return Json(new
            {
                Result = false,
                Msg = ValidationMessageRes.GeneralError
            });
        }
    }
}
