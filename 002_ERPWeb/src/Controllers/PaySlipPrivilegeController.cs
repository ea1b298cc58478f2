/*
 * Manages a per-security-user pay slip privilege, made up of one salary type plus a list of
 * allowed levels. Index loads the security groups for the page. Save creates or updates the single
 * privilege record for a user, choosing between the two by whether one already exists.
 * GetPaySlipPrivilegeSelect returns a user's saved salary type and level codes so the page can
 * preselect them, and GetSalaryTypes supplies the salary type list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BLL.Common;
using BLL.Common;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using BLL.Base;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using ERPWeb.Models;
using Models.Recruitment.Resources;
using Models.Logging;
using System.Web;
using ERPWeb.Helper;
using Models.Common.Resources;
using BLL.Common;


namespace ERPWeb.Controllers
{
    public class PaySlipPrivilegeController : BaseController
    {

        #region Index
        [Audit]
        public ActionResult Index()
        {
            // The same privilege code guards Save; denied users here get the UnAuthorized view.
            if (!CheckAuthorization(15305))
                return View(UnAuthorized);

            var _SecurityGroupRepository = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
            // Groups are fetched for the current user's code and handed to the view through
            // ViewBag.Groups.
            ViewBag.Groups = _SecurityGroupRepository.GetAll(CurrentUser.UserCode);
            return View();
        }

        #endregion

        #region Save

        [HttpPost]
        public ActionResult Save(int securityUserCode, int salaryTypeCode, List<PaySlipPrivilegeLevelsModel> levelsCodeList)
        {
            // Save denies with a JSON GeneralError instead of a view, matching the JSON replies
            // its caller reads.
            if (!CheckAuthorization(15305))
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));

            if (!ModelState.IsValid)
                return Json(new Tuple<bool, string>(false, GetModelError()));

            //Repository object
            PaySlipPrivilegeRepository _PaySlipPrivilegeRepository
                = new PaySlipPrivilegeRepository(ConnectionString, CurrentLanguage);

            try
            {
                //Add Logic ....
                PaySlipPrivilegeModel paySlipPrivilegeModel = new PaySlipPrivilegeModel();
                // The existing record for this security user decides the branch: if one is found
                // it is updated, otherwise a new one is inserted, so each user has at most one
                // record.
                PaySlipPrivilegeModel savedPaySlipPrivilege = _PaySlipPrivilegeRepository.GetByUserCode(securityUserCode);
                int Result;
                if (savedPaySlipPrivilege != null)
                {
                    paySlipPrivilegeModel.SecurityUserCode = securityUserCode;
                    paySlipPrivilegeModel.SalaryTypeCode = salaryTypeCode;
                    paySlipPrivilegeModel.PaySlipPrivilegeLevels = levelsCodeList;


                    paySlipPrivilegeModel.ModifyDate = GetClientDateTime(DateTime.UtcNow);
                    paySlipPrivilegeModel.ModifyBy = CurrentUser.UserCode;

                    // An update keeps the stored id and the original creation stamp, and replaces
                    // the salary type and level list with the posted values.
                    paySlipPrivilegeModel.PaySlipPrivilegeId = savedPaySlipPrivilege.PaySlipPrivilegeId;
                    paySlipPrivilegeModel.CreationDate = savedPaySlipPrivilege.CreationDate;
                    paySlipPrivilegeModel.CreatedBy = savedPaySlipPrivilege.CreatedBy;

                    Result = _PaySlipPrivilegeRepository.EditPaySlipPrivilege(paySlipPrivilegeModel);
                }
                else
                {
                    paySlipPrivilegeModel.SecurityUserCode = securityUserCode;
                    paySlipPrivilegeModel.SalaryTypeCode = salaryTypeCode;
                    paySlipPrivilegeModel.PaySlipPrivilegeLevels = levelsCodeList;
                    paySlipPrivilegeModel.CreationDate = GetClientDateTime(DateTime.UtcNow);
                    paySlipPrivilegeModel.CreatedBy = CurrentUser.UserCode;


                    // An insert passes the level list separately alongside the model that also
                    // holds it.
                    Result = _PaySlipPrivilegeRepository.SavePaySlipPrivilege(paySlipPrivilegeModel.PaySlipPrivilegeLevels, paySlipPrivilegeModel);
                }
                // Any positive repository result counts as success; zero or negative reports
                // SaveFailed.
                if (Result > 0)
                {
                    bool SaveSuccess = true;
                    String SaveMessage;
                    SaveMessage = ValidationMessageRes.SaveSuccess;
                    return Json(new Tuple<bool, string>(SaveSuccess, SaveMessage));
                }

                else
                {
                    bool SaveSuccess = false;
                    String SaveMessage;
                    SaveMessage = ValidationMessageRes.SaveFailed;

                    return Json(new Tuple<bool, string>(SaveSuccess, SaveMessage));
                }



            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save    PaySlip Privilege Error", false);
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
            }


        }

        public ActionResult GetPaySlipPrivilegeSelect(int? securityUserCode)
        {
            PaySlipPrivilegeRepository _PaySlipPrivilegeRepository
                   = new PaySlipPrivilegeRepository(ConnectionString, CurrentLanguage);

            // A null securityUserCode is looked up as 0. A missing record returns JSON null.
            // Otherwise Item1 is the salary type and Item2 holds the level codes; for example,
            // type 2 with levels 1 and 3 gives {"Item1":2,"Item2":[1,3]}.
            PaySlipPrivilegeModel paySlipPrivilegeModel = _PaySlipPrivilegeRepository.GetByUserCode(securityUserCode.GetValueOrDefault());
            if (paySlipPrivilegeModel == null)
                return Json(null, JsonRequestBehavior.AllowGet);
            else
                return Json(new Tuple<int, List<byte>>(paySlipPrivilegeModel.SalaryTypeCode, paySlipPrivilegeModel.PaySlipPrivilegeLevels.Select(x => x.LevelCode).ToList()), JsonRequestBehavior.AllowGet);

        }

        public JsonResult GetSalaryTypes()
        {
            // Salary types come from a static repository method, so no repository instance or
            // connection string is created here.
            var list = PaySlipPrivilegeRepository.GetSalaryTypes();
            return Json(list, JsonRequestBehavior.AllowGet);
        }
        #endregion

    }//End Class
}//End Namespace
