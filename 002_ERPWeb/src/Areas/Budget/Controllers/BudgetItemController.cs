/*
 * Controller behind the budget item screens. It renders pages and partials, feeds Kendo grids and
 * lookup lists, and passes the save, close, open, calculate and cancel actions on to the injected
 * budget API service. Each data action calls the service and checks IsSucceded. On failure it
 * returns ResponseFailedMessage with the service's message and status code. On success it returns
 * JSON: either a Kendo DataSourceResult or a LookupModel list whose names follow the current
 * language. The POST actions answer with a Tuple<bool, string> of success flag and resource
 * message, and they log any exception and turn it into the general-error tuple. When the
 * calculation way is 3, Save attaches an Excel file from the user's temp folder and deletes it
 * once the save succeeds.
 */
namespace ERPWeb.Areas.Budget.Controllers
{
    using Models = global::Models;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web.Mvc;
    using ERPWeb.Controllers;
    using Kendo.Mvc.Extensions;
    using Kendo.Mvc.UI;
    using SST.Integration.Dto;
    using BLL.Base;
    using global::Models.Budget;
    using global::Models.Budget.Resources;

    public class BudgetItemController : BaseController
    {
        /// <summary>
        /// The only dependency; every remote call in this controller goes through this service.
        /// </summary>
        private readonly IApiBudgetService _apiBudgetService;

        /// <summary>
        /// The service is received from whatever constructs the controller and kept for the
        /// controller's lifetime.
        /// </summary>
        public BudgetItemController(IApiBudgetService apiBudgetService)
        {
            _apiBudgetService = apiBudgetService;
        }

        [SSTAuthorizationActionFilterBefore]
        [Audit]
        public ActionResult Index(int? budgetHeadCode)
        {
            // A missing head code becomes 0, so the view always reads an int; a request with no
            // query string yields 0.
            ViewBag.BudgetHeadCode = budgetHeadCode ?? default(int);

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> BudgetItem_Read([DataSourceRequest] DataSourceRequest request, int? budgetHeadCode)
        {
            // Without a head code no service call is made, and the grid receives a JSON null body.
            if (!budgetHeadCode.HasValue) { return Json(null, JsonRequestBehavior.AllowGet); }

            // A null exclusion string asks for the head's items with nothing excluded;
            // GetBudgetItemByHeadCode uses the same service call but passes the caller's list.
            var options = new Dictionary<string, object>
            {
                { "budgetHeadCode", budgetHeadCode },
                { "excludedCodesCommaSep", null }
            };

            var response = await _apiBudgetService.GetBudgetItems(options);

            if (!response.IsSucceded)
                return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);

            // ToDataSourceResult applies the grid's paging, sorting and filtering from the request
            // to the full list returned by the service.
            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Save(int id)
        {
            return View(id);
        }

        public async Task<ActionResult> Configure1(int id)
        {
            // The client-local time is captured before the service call, so the audit stamp
            // reflects when the form was opened.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            var response = await _apiBudgetService.GetBudgetItem(id);

            if (!response.IsSucceded)
                return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);

            var model = response.Response;
            // The modification audit is pre-filled with client time, its Hijri form and the
            // current user, so the edit form carries these values back on save.
            model.Audit.ModificationDate = clientDateTime;
            model.Audit.ModificationDateHijri = Helper.DateUtilities.ConvertDateToHijri(clientDateTime);
            model.Audit.ModifiedBy = CurrentUser.UserCode;

            // The stored file name goes to the view separately from the model through ViewBag.
            ViewBag.ExcelFileName = model.FileName;
            return PartialView("_Configure1", model);
        }
        
        public ActionResult Configure2(int id)
        {
            // Only the id is handed to the second configuration partial; it loads nothing here.
            return PartialView("_Configure2", id);
        }


        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Save(BudgetItemModel model)
        {
            try
            {
                // An invalid model returns (false, error text) without calling the service.
                if (!ModelState.IsValid)
                {
                    return Json(new Tuple<bool, string>(false, GetModelError()));
                }

                string uploadedFile = null;
                // Only calculation way 3 carries an Excel upload; for other codes
                // AttachedExcelFileBytes is left as posted.
                if (model.CalculatedWayCode == 3)
                {
                    // The base folder is the branch's temp archive folder plus the current user's
                    // folder name, mapped to a physical path.
                    var baseFolder = Server.MapPath(Helper.CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
                    // GetFullPath resolves any ".." in FileName first, so a name like
                    // "..\\other.xlsx" points at the parent folder and then fails the
                    // IsInsideFolder test.
                    var sourceFile = Path.GetFullPath(Path.Combine(baseFolder, model.FileName));

                    // If the file lies outside the folder or does not exist, no bytes are attached
                    // and the save still goes ahead.
                    if (IsInsideFolder(sourceFile, baseFolder) && System.IO.File.Exists(sourceFile))
                    {
                        byte[] archivedReport = System.IO.File.ReadAllBytes(sourceFile);
                        model.AttachedExcelFileBytes = archivedReport;
                        // The temp copy is deleted only after the service saves the item, so a
                        // failed save leaves the file to resubmit.
                        uploadedFile = sourceFile;
                    }
                }

                // The item code is passed alongside the model as the key of the record to edit.
                var response = await _apiBudgetService.EditBudgetItem(model, model.BudgetItemCode);

                if (response.IsSucceded && uploadedFile != null)
                    System.IO.File.Delete(uploadedFile);

                return response.IsSucceded ?
                    Json(new Tuple<bool, string>(true, Models.Base.Resources.ValidationMessageRes.SaveSuccess)) :
                    ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception err)
            {
                LogInterface.WriteLog(err.ToString(), LogInterface.LogCategory.General, "Save Budget Item Error", false);
            }

            // Reached only after a caught exception, because every other path returns inside the
            // try.
            return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));

        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CloseBudgetItem(int id)
        {
            try
            {
                // The service receives a bare model holding just the item code and an audit filled
                // by the base helper in Modify mode. The success message is SaveSuccess here too.
                var response = await _apiBudgetService.CloseBudgetItem(new BudgetItemModel { BudgetItemCode = id, Audit = FillAuditProperty(Models.Base.CreateModifyModel.FillOptions.Modify) });

                return response.IsSucceded ?
                    Json(new Tuple<bool, string>(true, Models.Base.Resources.ValidationMessageRes.SaveSuccess)) :
                    ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception err)
            {
                LogInterface.WriteLog(err.ToString(), LogInterface.LogCategory.General, "Close Budget Item Error", false);
            }

            return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> OpenBudgetItem(int id)
        {
            try
            {
                // Same shape as CloseBudgetItem; only the service call and the log label differ.
                var response = await _apiBudgetService.OpenBudgetItem(new BudgetItemModel { BudgetItemCode = id, Audit = FillAuditProperty(Models.Base.CreateModifyModel.FillOptions.Modify) });

                return response.IsSucceded ?
                    Json(new Tuple<bool, string>(true, Models.Base.Resources.ValidationMessageRes.SaveSuccess)) :
                    ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception err)
            {
                LogInterface.WriteLog(err.ToString(), LogInterface.LogCategory.General, "Open Budget Item Error", false);
            }

            return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CalculateBudgetItem(int id)
        {
            try
            {
                // Same shape as CloseBudgetItem, asking the service to calculate the item.
                var response = await _apiBudgetService
                    .CalculateBudgetItem(new BudgetItemModel { BudgetItemCode = id, Audit = FillAuditProperty(Models.Base.CreateModifyModel.FillOptions.Modify) });

                return response.IsSucceded ?
                    Json(new Tuple<bool, string>(true, Models.Base.Resources.ValidationMessageRes.SaveSuccess)) :
                    ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception err)
            {
                LogInterface.WriteLog(err.ToString(), LogInterface.LogCategory.General, "Calculate Item Error", false);
            }

            return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CancelBudgetItemCalculation(int id)
        {
            try
            {
                // Same shape as CloseBudgetItem, asking the service to cancel the item's
                // calculation.
                var response = await _apiBudgetService.CancelBudgetItemCalculation(new BudgetItemModel { BudgetItemCode = id, Audit = FillAuditProperty(Models.Base.CreateModifyModel.FillOptions.Modify) });

                return response.IsSucceded ?
                    Json(new Tuple<bool, string>(true, Models.Base.Resources.ValidationMessageRes.SaveSuccess)) :
                    ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception err)
            {
                LogInterface.WriteLog(err.ToString(), LogInterface.LogCategory.General, "Cancel Budget Item Calculation Error", false);
            }

            return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
        }


        [HttpGet]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ManualEditBudgetItems(int? id)
        {
            // A null id becomes 0 in ViewBag for the manual-edit partial.
            ViewBag.BudgetItemCode = id ?? default(int);

            return PartialView();
        }

        [HttpGet]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Details(int? id)
        {
            // A null id becomes 0 in ViewBag for the details partial.
            ViewBag.BudgetItemCode = id ?? default(int);

            return PartialView();
        }

        public async Task<ActionResult> BudgetEmployeeDetail_Read([DataSourceRequest] DataSourceRequest request, SearchManualEditBudgetItem model)
        {
            // The service's language id is 1 for Arabic and 0 for any other language.
            var langId = CurrentLanguage == Models.Base.Languages.Arabic ? 1 : 0;

            // Each search field goes to the service unchanged under its own key, nulls included;
            // "id" carries the budget item code.
            var options = new Dictionary<string, object>
            {
                { "id", model.BudgetItemCode },
                { "languageId", langId },
                { "sectionCode", model.SrchSection },
                { "positionCode", model.SrchPositionCode },
                { "employeeId", model.SrchEmployeeId },
                { "endEffectMonth", model.SrchEndEffectMonth },
                { "endEffectYear", model.SrchEndEffectYear },
                { "oldAmount", model.SrchOldAmount },
                { "month", model.SrchMonth }
            };

            var response = await _apiBudgetService.GetBudgetEmployeeDetail(options);

            if (!response.IsSucceded)
                return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);


            return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstBudgetEmployeeDetail", JsonDataType = typeof(List<BudgetEmployeeDetailModel>))]
        public async Task<ActionResult> SaveManualEditBudgetItems(List<BudgetEmployeeDetailModel> lstBudgetEmployeeDetail)
        {
            try
            {
                // A single timestamp is taken so every row in the batch gets the same modification
                // time.
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                // Each row's Audit must be non-null; a null one throws, and the catch turns that
                // into the general-error response.
                lstBudgetEmployeeDetail.ForEach(i => i.Audit.ModificationDate = clientDateTime);
                lstBudgetEmployeeDetail.ForEach(i => i.Audit.ModificationDateHijri = Helper.DateUtilities.ConvertDateToHijri(clientDateTime));
                lstBudgetEmployeeDetail.ForEach(i => i.Audit.ModifiedBy = CurrentUser.UserCode);
                // The whole list goes to the service in one call, so rows are not saved one at a
                // time here.
                var response = await _apiBudgetService.SaveBudgetEmployeeDetails(lstBudgetEmployeeDetail);

                return response.IsSucceded ?
                       Json(new Tuple<bool, string>(true, Models.Base.Resources.ValidationMessageRes.SaveSuccess)) :
                       ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);
            }
            catch (Exception err)
            {
                LogInterface.WriteLog(err.ToString(), LogInterface.LogCategory.General, "Save Manual Edit Budget Items Error", false);
            }

            return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
        }

        public async Task<ActionResult> GetCalculatedBudgetItems(int budgetHeadCode, int? excludedBudgetItemCode = null)
        {
            // A head code of 0 short-circuits to JSON null with no service call.
            if (budgetHeadCode == 0)
                return Json(null, JsonRequestBehavior.AllowGet);

            // Here the head code travels under the key "id", unlike GetBudgetItems, which uses
            // "budgetHeadCode". The exclusion is passed as is and may be null.
            var options = new Dictionary<string, object>
            {
                { "id", budgetHeadCode },
                { "excludedBudgetItemCode", excludedBudgetItemCode }
            };


            var response = await _apiBudgetService.GetCalculatedBudgetItems(options);

            if (!response.IsSucceded)
                return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);

            // A null BudgetItemCode maps to 0. The displayed name is the Arabic text when the UI
            // is Arabic and the English text otherwise.
            var lstLookupModel = response.Response.Select(p =>
                                    new Models.Base.LookupModel
                                    {
                                        LookupCode = p.BudgetItemCode ?? default,
                                        LookupName = CurrentLanguage == Models.Base.Languages.Arabic ? p.CodeNameAr : p.CodeNameEn
                                    }).ToList();


            return Json(lstLookupModel, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetClosedBudgetItems(int budgetHeadCode, int? excludedBudgetItemCode = null)
        {
            // Same guard and mapping as GetCalculatedBudgetItems; only the service call differs.
            if (budgetHeadCode == 0)
                return Json(null, JsonRequestBehavior.AllowGet);

            var options = new Dictionary<string, object>
            {
                { "id", budgetHeadCode },
                { "excludedBudgetItemCode", excludedBudgetItemCode }
            };


            var response = await _apiBudgetService.GetClosedBudgetItems(options);

            if (!response.IsSucceded)
                return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);

            var lstLookupModel = response.Response.Select(p =>
                                    new Models.Base.LookupModel
                                    {
                                        LookupCode = p.BudgetItemCode ?? default,
                                        LookupName = CurrentLanguage == Models.Base.Languages.Arabic ? p.CodeNameAr : p.CodeNameEn
                                    }).ToList();


            return Json(lstLookupModel, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetBudgetItemsNotBasedOnSalary(int budgetHeadCode)
        {
            // There is no zero guard here, so a head code of 0 is sent to the service as is.
            var response = await _apiBudgetService.GetBudgetItemsNotBasedOnSalary(budgetHeadCode);

            if (!response.IsSucceded)
                return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);

            var lstLookupModel = response.Response.Select(p =>
                                    new Models.Base.LookupModel
                                    {
                                        LookupCode = p.BudgetItemCode ?? default,
                                        LookupName = CurrentLanguage == Models.Base.Languages.Arabic ? p.CodeNameAr : p.CodeNameEn
                                    }).ToList();


            return Json(lstLookupModel, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetBudgetItemsComparedToActualCost(int budgetHeadCode, int budgetItemCategoryCode)
        {
            // Both codes are forwarded unchecked, including 0.
            var options = new Dictionary<string, object>
            {
                { "budgetHeadCode", budgetHeadCode },
                { "budgetItemCategoryCode", budgetItemCategoryCode }
            };

            var response = await _apiBudgetService.GetBudgetItemsComparedToActualCost(options);

            if (!response.IsSucceded)
                return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);

            var lstLookupModel = response.Response.Select(p =>
                                    new Models.Base.LookupModel
                                    {
                                        LookupCode = p.BudgetItemCode ?? default,
                                        LookupName = CurrentLanguage == Models.Base.Languages.Arabic ? p.CodeNameAr : p.CodeNameEn
                                    }).ToList();


            return Json(lstLookupModel, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetBudgetItemByHeadCode(int? budgetHeadCode, string excludingBudgetItemCodesCommaSep)
        {
            // A null head code returns JSON null. The caller's comma-separated exclusion string is
            // forwarded without parsing.
            if (!budgetHeadCode.HasValue) { return Json(null, JsonRequestBehavior.AllowGet); }

            var options = new Dictionary<string, object>
            {
                { "budgetHeadCode", budgetHeadCode },
                { "excludedCodesCommaSep", excludingBudgetItemCodesCommaSep }
            };

            var response = await _apiBudgetService.GetBudgetItems(options);

            if (!response.IsSucceded)
                return ResponseFailedMessage<BudgetHeadRes>(response.Message, response.StatusCode);


            // Same lookup mapping as the other list actions: a null code becomes 0 and the name
            // follows the current language.
            var lstLookupModel = response.Response.Select(p =>
                                    new Models.Base.LookupModel
                                    {
                                        LookupCode = p.BudgetItemCode ?? default,
                                        LookupName = CurrentLanguage == Models.Base.Languages.Arabic ? p.CodeNameAr : p.CodeNameEn
                                    }).ToList();

            return Json(lstLookupModel, JsonRequestBehavior.AllowGet);
        }

        public ActionResult ShowUploadFile()
        {
            try
            {
                // The template is a fixed file under the application root, not tied to the branch
                // or the user.
                var sourceFile = Server.MapPath("~/Template/Budget/BudgetTemplate.xlsx");
                // An inline disposition with a fixed file name lets the browser open the workbook
                // instead of forcing a save.
                Response.AppendHeader("content-disposition", "inline; filename=" + "BudgetTemplate.xlsx");
                // The MIME type is derived from the .xlsx extension.
                return new FileContentResult(System.IO.File.ReadAllBytes(sourceFile), System.Web.MimeMapping.GetMimeMapping("BudgetTemplate.xlsx"));
            }
            catch (Exception err)
            {
                LogInterface.WriteLog(err.ToString(), LogInterface.LogCategory.General, "Show Budget Template File Error", false);
            }
            // When anything fails, such as a missing template, the error is logged and an empty
            // body is returned.
            return Content(string.Empty);
        }

        private static bool IsInsideFolder(string fullPath, string folder)
        {
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // The comparison is ordinal and case-insensitive. fullPath must already be absolute,
            // and the folder path itself, lacking the trailing separator, does not count as
            // inside.
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
