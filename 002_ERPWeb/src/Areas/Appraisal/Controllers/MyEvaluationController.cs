/*
 * Shows the signed-in employee their own evaluation. The category read looks up the employee
 * evaluation code for the chosen type and period, then lists that evaluation's categories.
 * CommentDetails lists the comments of one category for display. Both pass the current user's
 * employee code rather than accepting one from the request.
 */
using BLL.Base;
using BLL.Common;
using BLL.Appraisal;
using ERPWeb.Controllers;
using Models.Appraisal;
using Models.Base;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class MyEvaluationController : BaseController
    {
        #region Fields
        private readonly IEmployeeEvaluationAppService _employeeEvaluationAppService;
        private readonly IEmployeeEvaluationItemAppService _employeeEvaluationItemAppService;
        #endregion

        #region Constructor
        public MyEvaluationController(IEmployeeEvaluationAppService employeeEvaluationAppService, IEmployeeEvaluationItemAppService employeeEvaluationItemAppService)
        {
            _employeeEvaluationAppService = employeeEvaluationAppService;
            _employeeEvaluationItemAppService = employeeEvaluationItemAppService;
        }
        #endregion

        #region Index
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.MyEvaluation))
                return View(UnAuthorized);
            return View();
        }
        #endregion

        #region Reads
        public ActionResult EvaluationCategory_Read([DataSourceRequest] DataSourceRequest request, int? evaluationTypeCode, int? evaluationPeriodCode)
        {
            // Both type and period are required; otherwise the grid gets an empty list.
            if (evaluationPeriodCode == null || evaluationTypeCode == null)
                return Json(new List<EmployeeEvaluationCategoryModel>(), JsonRequestBehavior.AllowGet);

            // A user without an employee code is looked up with 0 because of GetValueOrDefault.
            var employeeEvaluationCode = _employeeEvaluationAppService.GetEmployeeEvaluationCode
                                                                      (evaluationTypeCode.GetValueOrDefault(),
                                                                       evaluationPeriodCode.GetValueOrDefault(),
                                                                       CurrentUser.EmployeeCode.GetValueOrDefault());

            List<EmployeeEvaluationCategoryModel> evaluationCategoryList = _employeeEvaluationAppService.
                                                                           GetemployeeEvaluationCategory(employeeEvaluationCode,
                                                                                                         CurrentLanguage,
                                                                                                         CurrentUser.EmployeeCode.GetValueOrDefault());

            return Json(evaluationCategoryList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion


        public ActionResult CommentDetails(int employeeEvaluationCategoryCode)
        {
            
            // The comment service takes a list of category codes, so the single code is wrapped in
            // a one-item list.
            List<int> employeeEvaluationCategory = new List<int> { employeeEvaluationCategoryCode };

            var employeeShowCommentLst = _employeeEvaluationItemAppService.GetEmployeeShowCommentLst(employeeEvaluationCategory,
                                                                           CurrentUser.EmployeeCode.GetValueOrDefault());

            // Ajax requests get the partial view for a popup. Direct navigation gets the full
            // view.
            if (Request.IsAjaxRequest())
                return PartialView(employeeShowCommentLst);

            return View(employeeShowCommentLst);

        }
        #region Helper
        #endregion
    }
}
