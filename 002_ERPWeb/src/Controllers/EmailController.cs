/*
 * Lets a user list employee email records and set one new email address for several employees at
 * once. Index renders the page, and Email_Read feeds the grid, both behind PvViewEmail. Edit is
 * behind PvEditEmail, writes through EmailRepository and always answers with JSON holding
 * isSuccess and responseText.
 */
using BLL.Common;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Personal;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    using Models = global::Models;
    public class EmailController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)CommonPrivileges.PvViewEmail))
            {
                return View(UnAuthorized);
            }
            return View();
        }

        [HttpPost]
        public ActionResult Email_Read([DataSourceRequest] DataSourceRequest request, string srcsection)
        {
            if (!CheckAuthorization((int)CommonPrivileges.PvViewEmail))
            {
                return View(UnAuthorized);
            }
            var repo = new EmailRepository(ConnectionString, CurrentLanguage);
            var model = repo.GetAll(srcsection);
            // ToDataSourceResult applies the grid's paging, sorting and filtering from request to
            // the list that GetAll returns for srcsection.
            return Json(model.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [JsonFilter(Param = "lstEmployeeCode", JsonDataType = typeof(List<int>))]
        public ActionResult Edit(List<int> lstEmployeeCode, string newemail)
        {
            if (!CheckAuthorization((int)CommonPrivileges.PvEditEmail))
            {
                return View(UnAuthorized);
            }

            var repo = new EmailRepository(ConnectionString, CurrentLanguage);
            try
            {

                // The same newemail is written to every code in the list, with one Editmail call
                // per employee.
                foreach (var employeeCode in lstEmployeeCode)
                {
                    repo.Editmail(employeeCode, newemail);
                }


                bool isSuccess;
                string responseText;
                // The outcome is read from repo.OperationResult once, after the loop, so it
                // reflects the repository's state after the last Editmail call. Any positive value
                // counts as saved.
                if (repo.OperationResult > 0)
                {
                    isSuccess = true;
                    responseText = Models.Base.Resources.ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    isSuccess = false;
                    responseText = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }

                return Json(new { isSuccess, responseText });
            }
            catch (Exception ex)
            {

                bool isSuccess = false;
                string responseText = Models.Base.Resources.ValidationMessageRes.GeneralError;

                // The exception is logged under the Exception category, and the client gets the
                // same JSON shape with isSuccess false and GeneralError.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Save Email Error");
                return Json(new { isSuccess, responseText });
            }

        }
    }
}
