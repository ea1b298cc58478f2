/*
 * Serves the appraisal element screens: a paged list, an edit form, posted saves and deletes, and
 * grid reads that build the categories, sections, levels, positions and employees that can be
 * picked for one element. Every action except the grid reads checks a privilege first and returns
 * the UnAuthorized view on failure. A posted save checks category limits for managers, then
 * duplicate sort numbers, then (when configured) element weights, and stops at the first failure
 * with a JSON message. When auditing is on, the element's log snapshot is read before and after
 * the write and passed to a background thread that builds audit entries and calls LogAsync. The
 * grid reads chain: the positions read takes the sections chosen on the client, and the employees
 * read takes the chosen positions and sections.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using BLL.Appraisal;
using BLL.Common;
using BLL.Personal;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Appraisal;
using Models.Appraisal.Resources;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using SSTArchitectureBase.CustomExceptions.ForController;

#endregion

namespace ERPWeb.Areas.Appraisal.Controllers
{
    using Models = global::Models;
    public class AppraisalElementController : BaseController
    {
        /// <summary>
        /// Services arrive through the constructor and are kept for the controller's lifetime; the
        /// repositories used in some actions are built per call instead.
        /// </summary>
        private readonly IAppraisalElementAppService _appraisalElementAppService;
        private readonly IAppraisalCategoryAppService _appraisalCategoryAppService;
        private readonly IEvaluationTypeElementCategoryAppService _evaluationTypeElementCategoryAppService;
        private readonly IEvaluationTypeEmployeeElementAppService _evaluationTypeEmployeeElementAppService;

        #region Constructors

        public AppraisalElementController(
            IAppraisalElementAppService appraisalElementAppService,
            IAppraisalCategoryAppService appraisalCategoryAppService,
            IEvaluationTypeElementCategoryAppService evaluationTypeElementCategoryAppService,
            IEvaluationTypeEmployeeElementAppService evaluationTypeEmployeeElementAppService)
        {
            _appraisalElementAppService = appraisalElementAppService;
            _appraisalCategoryAppService = appraisalCategoryAppService;
            _evaluationTypeElementCategoryAppService = evaluationTypeElementCategoryAppService;
            _evaluationTypeEmployeeElementAppService = evaluationTypeEmployeeElementAppService;
        }

        #endregion

        #region Index

        /// <summary>
        /// Only the View privilege is checked here; the grid data comes from AppraisalElement_Read.
        /// </summary>
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AppraisalPrivileges.View))
            {
                return View(UnAuthorized);
            }
            return View();
        }

        /// <summary>
        /// UserCode and UserEmployees are overwritten from the signed-in user, so any values the
        /// client posts for them are ignored. The Kendo request is turned into a paging request for
        /// the service, and the paged result is turned back into a DataSourceResult.
        /// </summary>
        public ActionResult AppraisalElement_Read([DataSourceRequest] DataSourceRequest request, AppraisalElementSearch search)
        {
            search.UserCode = CurrentUser.UserCode;
            search.UserEmployees = CurrentUser.UserEmployees;
            var data = _appraisalElementAppService.GetAppraisalElement(search, ConvertDataSourceRequestToPagingRequest(request));
            return Json(ConvertPagingResultToDataSourceResult(data), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Save/Delete Item

        /// <summary>
        /// The id picks the privilege that is checked: id 5 needs Update, no id needs Create.
        /// </summary>
        public ActionResult Save(int? id)
        {
            AppraisalPrivileges privilege = id != null ? AppraisalPrivileges.Update : AppraisalPrivileges.Create;

            if (!CheckAuthorization((int)privilege))
            {
                return View(UnAuthorized);
            }
            AppraisalElementModel model;

            // One client-local timestamp feeds both the Gregorian and Hijri stamps, so the two
            // always describe the same moment.
            var currentClientDate = GetClientDateTime(DateTime.UtcNow);
            if (id != null)
            {
                model = _appraisalElementAppService.GetById(id.Value);
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = currentClientDate;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(currentClientDate, 0);
                // CantEdit starts as the result of the existence check and is narrowed by the
                // approval check: not found gives false; found with
                // GetCheckApraisalElementNotApproved true gives false; found with it false gives
                // true.
                var evaluationYear = _evaluationTypeElementCategoryAppService.CheckAppraisalElementExist(model.AppraisalElementCode.GetValueOrDefault());
                model.CantEdit = evaluationYear;
                if (model.CantEdit)
                {
                    model.CantEdit = !_evaluationTypeEmployeeElementAppService.GetCheckApraisalElementNotApproved(model.AppraisalElementCode.GetValueOrDefault());
                }
            }
            else
            {
                // A new element only carries its creator stamp; all other fields keep their
                // defaults for the form.
                model = new AppraisalElementModel();
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = currentClientDate;
                model.CreationDateHijri = DateUtilities.ConvertDateToHijri(currentClientDate, 0);
            }

            // The repository is built with Arabic whatever the current language; the view only
            // reads the privilege flag it returns.
            var securityRepository = new SecurityUserRepository(ConnectionString, Languages.Arabic);

            ViewBag.WorkingByElementForManager = securityRepository.CheckPrivilageExist((int)AppraisalPrivileges.WorkingByElementForManager);

            // Ajax calls get the form as a partial, so it can be shown inside the list page, while
            // a direct request gets the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);

        }

        /// <summary>
        /// Request, user code and both connection strings are copied into locals on the request
        /// thread, and the delegate uses those copies instead of reading controller properties. A
        /// null oldEntity means an insert and gives one Create entry; otherwise one Update entry
        /// for the element's own fields is followed by Delete entries for every old child and
        /// Create entries for every new child.
        /// </summary>
        private void LogDataSave(AppraisalElementModel oldEntity, AppraisalElementModel newEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new System.Threading.Thread(delegate (object t)
            {

                var logList = new List<Models.Base.LoggingModel>();
                if (oldEntity == null)
                {
                    logList.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = "Inserting Appraisal Element",
                        RemarksAr = "إضافة عنصر تقييم",
                        AuditType = AuditTypes.Create
                    });
                }
                else
                {
                    var remarks = "Updating Appraisal Element";
                    var remarksAr = "تعديل عنصر تقييم";

                    // Each of the four child collections is copied before being set to null on
                    // both entities, so the children remain available for their own entries. Both
                    // entities must carry non-null collections here, because constructing a List
                    // from null throws.
                    var oldEntityCategories = new List<AppraisalElementCategoryModel>(oldEntity.AppraisalElementCategories);
                    var newEntityCategories = new List<AppraisalElementCategoryModel>(newEntity.AppraisalElementCategories);
                    // Nulling the collections keeps the Update entry to scalar fields only. The
                    // passed objects are changed in place, so callers should not rely on their
                    // collections after this runs.
                    oldEntity.AppraisalElementCategories = null;
                    newEntity.AppraisalElementCategories = null;

                    var oldEntitySections = new List<AppraisalElementSectionModel>(oldEntity.AppraisalElementSections);
                    var newEntitySections = new List<AppraisalElementSectionModel>(newEntity.AppraisalElementSections);
                    oldEntity.AppraisalElementSections = null;
                    newEntity.AppraisalElementSections = null;

                    var oldEntityLevels = new List<AppraisalElementLevelModel>(oldEntity.AppraisalElementLevels);
                    var newEntityLevels = new List<AppraisalElementLevelModel>(newEntity.AppraisalElementLevels);
                    oldEntity.AppraisalElementLevels = null;
                    newEntity.AppraisalElementLevels = null;

                    var oldEntityPositions = new List<AppraisalElementPositionModel>(oldEntity.AppraisalElementPositions);
                    var newEntityPositions = new List<AppraisalElementPositionModel>(newEntity.AppraisalElementPositions);
                    oldEntity.AppraisalElementPositions = null;
                    newEntity.AppraisalElementPositions = null;

                    logList.Add(new Models.Base.LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update
                    });

                    // Children are not compared: an update with 2 old and 3 new categories yields
                    // 2 Delete and 3 Create entries, even when a category is kept unchanged.
                    foreach (var itemOldCategory in oldEntityCategories)
                    {
                        logList.Add(new LoggingModel
                        {
                            OldEntity = itemOldCategory,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Delete
                        });
                    }
                    foreach (var itemNewCategory in newEntityCategories)
                    {
                        logList.Add(new LoggingModel
                        {
                            NewEntity = itemNewCategory,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Create
                        });
                    }

                    foreach (var itemOldSection in oldEntitySections)
                    {
                        logList.Add(new LoggingModel
                        {
                            OldEntity = itemOldSection,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Delete
                        });
                    }
                    foreach (var itemNewSection in newEntitySections)
                    {
                        logList.Add(new LoggingModel
                        {
                            NewEntity = itemNewSection,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Create
                        });
                    }

                    foreach (var itemOldLevel in oldEntityLevels)
                    {
                        logList.Add(new LoggingModel
                        {
                            OldEntity = itemOldLevel,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Delete
                        });
                    }
                    foreach (var itemNewLevel in newEntityLevels)
                    {
                        logList.Add(new LoggingModel
                        {
                            NewEntity = itemNewLevel,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Create
                        });
                    }

                    foreach (var itemOldPosition in oldEntityPositions)
                    {
                        logList.Add(new LoggingModel
                        {
                            OldEntity = itemOldPosition,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Delete
                        });
                    }
                    foreach (var itemNewPosition in newEntityPositions)
                    {
                        logList.Add(new LoggingModel
                        {
                            NewEntity = itemNewPosition,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Create
                        });
                    }
                }

                // All entries for one save go to LogAsync in a single list under the
                // AppraisalElement menu.
                LogAsync(request, userCode, SystemMenus.AppraisalElement, logList, connectionString, loggingConnectionString);
            });
            // As a background thread it does not keep the process alive, and Save returns its JSON
            // without waiting for logging to finish.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Posted saves check AddOrEdit rather than Create or Update, and an invalid model returns
        /// a JSON failure carrying GetModelError instead of a view.
        /// </summary>
        [HttpPost]
        public ActionResult Save(AppraisalElementModel model)
        {
            #region Validation

            if (!CheckAuthorization((int)AppraisalPrivileges.AddOrEdit))
            {
                return View(UnAuthorized);
            }
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, message = GetModelError() });
            }

            #endregion

            try
            {
                #region Check Total Element Values For Each Appraisal Category

                // The limits below apply only to users holding WorkingByElementForManager, and
                // only the first entry of AppraisalElementCategories is checked, so that list must
                // not be empty for these users.
                var lstPrivileges = CurrentUser.UserPrivileges.ToList();
                if (lstPrivileges.Any(p => p == (int)AppraisalPrivileges.WorkingByElementForManager))
                {
                    var appraisalCategoryCode = model.AppraisalElementCategories[0].AppraisalCategoryCode;
                    var appraisalCategory = _appraisalCategoryAppService.GetById(appraisalCategoryCode);
                    if (appraisalCategory.MaxElementsCount != null)
                    {
                        // The count is scoped to this category and user. It is rejected when the
                        // count already reaches the maximum: with a maximum of 5 and 5 existing
                        // elements, the save is refused.
                        var elementCount = _appraisalElementAppService.GetAppraisalElementCountByCategoryCode(appraisalCategoryCode, CurrentUser.UserCode);

                        if (elementCount >= appraisalCategory.MaxElementsCount.GetValueOrDefault())
                        {
                            return Json(new
                            {
                                success = false,
                                message = string.Format(AppraisalCategoryRes.MaxElementsCountForAppraisalCategory, appraisalCategory.MaxElementsCount.GetValueOrDefault())
                            });
                        }
                    }

                    // A null TargetValue makes the lifted comparison false, so an element without
                    // a target passes. With a maximum of 100, a target of 120 is refused.
                    if (appraisalCategory.MaxTargetValueElement != null && (double?)model.TargetValue > appraisalCategory.MaxTargetValueElement && appraisalCategory.MaxTargetValueElement != null)
                    {
                        return Json(new
                        {
                            success = false,
                            message = string.Format(AppraisalCategoryRes.MaxTargetValueElementForAppraisalCategory, appraisalCategory.MaxTargetValueElement.GetValueOrDefault())
                        });
                    }

                    // Same rule for the lower bound: with a minimum of 10, a target of 8 is
                    // refused.
                    if (appraisalCategory.MinTargetValueElement != null && (double?)model.TargetValue < appraisalCategory.MinTargetValueElement && appraisalCategory.MinTargetValueElement != null)
                    {
                        return Json(new
                        {
                            success = false,
                            message = string.Format(AppraisalCategoryRes.MinTargetValueElementForAppraisalCategory, appraisalCategory.MinTargetValueElement.GetValueOrDefault())
                        });
                    }
                }
                #endregion

                #region Interception
                // The old snapshot is read only when editing an existing code with auditing on,
                // and before Save, so it holds the stored state. For inserts it stays null, which
                // LogDataSave reads as a Create.
                AppraisalElementModel oldModel = null;

                if (model.AppraisalElementCode.HasValue && AppSettings.AuditingDataEnabled)
                {
                    oldModel = _appraisalElementAppService.GetEntityLog(model.AppraisalElementCode.GetValueOrDefault());
                }
                #endregion

                // result is reused as the out value of both checks below and, on failure, holds
                // the code of the category to name in the message.
                var result = 0;

                // On a duplicate sort number the offending category is named in the current
                // language and nothing is saved.
                if (_appraisalElementAppService.CheckDuplicateForSortNumber(model.AppraisalElementCategories, (int)model.ElementTypeCode, out result))
                {
                    var category = _appraisalCategoryAppService.GetById(result);
                    var categoryName = CurrentLanguage == Languages.Arabic ? category.Arabic_Name : category.Name;

                    return Json(new
                    {
                        success = false,
                        message = string.Format(AppraisalElementRes.MsgAppraisalCategoryHaveSameSortNumberWithAnotherAppraisalElement, categoryName)
                    });
                }

                #region Check if MaxElementValue <= Check in the application Settings

                var employeeCodeIfError = 0;
                string positionCodeIfError = "";
                // Convert.ToBoolean accepts only "True" or "False" (any case); other config text
                // throws and ends in the catch block's general error.
                var checkMaxElementWeight = Convert.ToBoolean(CommonHelper.GetConfigParameter("APPrCalcEvaluationByWeightElements").ConfigValue);

                if (checkMaxElementWeight)
                {
                    // The weight basis is read only when the weight check is on. It is passed to
                    // the service and also decides which message is shown.
                    var elementWeightDependOn = Convert.ToInt32(CommonHelper.GetConfigParameter("APPEvaluationElementWeightDependOn").ConfigValue);

                    if (_appraisalElementAppService.CheckExceedMaxElementWeight(model, elementWeightDependOn, out result, out positionCodeIfError, out employeeCodeIfError))
                    {
                        var category = _appraisalCategoryAppService.GetById(result);
                        var categoryName = CurrentLanguage == Languages.Arabic ? category.Arabic_Name : category.Name;

                        // The message is chosen in order: company-wide first, then position when
                        // the basis is Position, and employee for any other basis.
                        if (model.ForAllCompany)
                        {
                            return Json(new
                            {
                                success = false,
                                message = string.Format(AppraisalElementRes.MsgAppraisalCategoryExceedMaxElementWeightForAllCompany, categoryName)
                            });
                        }
                        else if (elementWeightDependOn == (int)ElementWeightDependOn.Position)
                        {
                            PositionRepository positionRepository = new PositionRepository(ConnectionString, CurrentLanguage);
                            // Only one branch of the conditional runs, so the position is looked
                            // up once and named in the current language.
                            var positionName = CurrentLanguage == Languages.Arabic ? positionRepository.GetById(positionCodeIfError).Arabic_Name : positionRepository.GetById(positionCodeIfError).Name;

                            return Json(new
                            {
                                success = false,
                                message = string.Format(AppraisalElementRes.MsgAppraisalCategoryExceedMaxElementWeightForPosition, categoryName, positionName)
                            });
                        }
                        else
                        {
                            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                            var employeeName = CurrentLanguage == Languages.Arabic ? employeeRepository.GetEmployeeName(employeeCodeIfError).Arabic_Name : employeeRepository.GetEmployeeName(employeeCodeIfError).Name;

                            return Json(new
                            {
                                success = false,
                                message = string.Format(AppraisalElementRes.MsgAppraisalCategoryExceedMaxElementWeightForEmployee, categoryName, employeeName)
                            });
                        }
                    }
                }
                #endregion

                // Save returns the element code, and only a positive value counts as success; zero
                // or a negative value reports SaveFailed.
                var newModelCode = _appraisalElementAppService.Save(model);

                var saveResult = newModelCode > 0;
                var saveMessage = saveResult ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;
                if (saveResult && AppSettings.AuditingDataEnabled)
                {
                    // The new snapshot is read after the save so the audit pairs the stored state
                    // before and after, and it is logged only when the save succeeded.
                    var newEntity = _appraisalElementAppService.GetEntityLog(model.AppraisalElementCode.GetValueOrDefault());
                    LogDataSave(oldModel, newEntity);
                }
                return Json(new { success = saveResult, message = saveMessage });
            }
            catch (Exception ex)
            {
                // The exception is written to the error log and execution falls through to the
                // general error JSON below, so the client never sees exception details.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Appraisal Element Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Add a new log of delete
        /// </summary>
        private void LogDataDelete(AppraisalElementModel oldEntity)
        {
            // Same capture pattern as LogDataSave: values are copied before the thread starts, and
            // a single Delete entry holds the snapshot taken before removal.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new System.Threading.Thread(delegate (object t)
            {
                var remarks = "Removing Appraisal Element";
                var remarksAr = "حذف عنصر تقييم";

                var logModel = new List<Models.Base.LoggingModel>();
                logModel.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });
                LogAsync(request, userCode, SystemMenus.AppraisalElement, logModel, connectionString, loggingConnectionString);

            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// A failed privilege check returns a view even though this action otherwise answers with
        /// JSON.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Validation.
            if (!CheckAuthorization((int)AppraisalPrivileges.Delete))
            {
                return View(UnAuthorized);
            }
            try
            {
                var success = false;
                string message;

                #region Interception

                // The snapshot is read before Remove so the log records the element as it was;
                // with auditing off it is never read.
                AppraisalElementModel oldModel = null;

                if (AppSettings.AuditingDataEnabled)
                {
                    oldModel = _appraisalElementAppService.GetEntityLog(id);
                }

                #endregion

                // Zero affected rows reports DeleteFailed and skips logging; any positive count is
                // a success.
                var affectedRows = _appraisalElementAppService.Remove(id);

                if (affectedRows > 0)
                {
                    success = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    message = ValidationMessageRes.DeleteFailed;
                }

                #region Logging

                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldModel);
                }

                #endregion
                return Json(new { success, message });
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Appraisal Element Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region Sub Grid

        /// <summary>
        /// One row is built for every category returned for the manager flag, and IsSelected marks
        /// the ones already linked to the element. For an existing element, SortNumber and
        /// ElementWeight come from its stored link and fall back to the type's default for unlinked
        /// categories. For a new element, each category gets GetNextSortNumber and a weight of 0.
        /// </summary>
        public ActionResult AppraisalElementCategories_Read([DataSourceRequest] DataSourceRequest request, int elementTypeCode, int? appraisalElementCode)
        {
            var lstPrivileges = CurrentUser.UserPrivileges.ToList();
            var workingByElementForManager = lstPrivileges.Any(p => p == (int)AppraisalPrivileges.WorkingByElementForManager);
            var lstCategories = _appraisalCategoryAppService.GetAppraisalCategoriesByElementType(workingByElementForManager);
            var lstElementCategories = _appraisalElementAppService.GetAppraisalElementCategoriesLst(appraisalElementCode);

            var lstModel = new List<AppraisalElementCategoryModel>();

            foreach (var itemCategory in lstCategories)
            {
                lstModel.Add(new AppraisalElementCategoryModel
                {
                    AppraisalCategoryCode = itemCategory.AppraisalCategoryCode.GetValueOrDefault(),
                    AppraisalElementCode = appraisalElementCode.GetValueOrDefault(),
                    SortNumber = appraisalElementCode != null ? lstElementCategories.Where(p => p.AppraisalCategoryCode == itemCategory.AppraisalCategoryCode).Select(p => p.SortNumber).FirstOrDefault() : _appraisalElementAppService.GetNextSortNumber(itemCategory.AppraisalCategoryCode.GetValueOrDefault()),
                    ElementWeight = appraisalElementCode != null ? lstElementCategories.Where(p => p.AppraisalCategoryCode == itemCategory.AppraisalCategoryCode).Select(p => p.ElementWeight).FirstOrDefault() : 0,
                    AppraisalCategoryName = CurrentLanguage == Languages.Arabic ? itemCategory.Arabic_Name : itemCategory.Name,
                    IsSelected = lstElementCategories.Any(p => p.AppraisalCategoryCode == itemCategory.AppraisalCategoryCode)
                });
            }

            // Sorting, filtering and paging from the grid request are applied in memory to the
            // full list.
            var result = lstModel.ToDataSourceResult(request);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Only the user's own sections are offered. The display name is the section code, a
        /// hyphen, then the name, so code 12 shows as "12-" followed by the name.
        /// </summary>
        public ActionResult AppraisalElementSections_Read([DataSourceRequest] DataSourceRequest request, int? appraisalElementCode)
        {
            var lookupRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            var sections = lookupRepository.GetUserSections(CurrentUser.UserSections, null, DropDownTextKinds.NameOnly);

            var lstElementSection = _appraisalElementAppService.GetAppraisalElementSections(appraisalElementCode);

            var lstModel = new List<AppraisalElementSectionModel>();

            foreach (var section in sections)
            {
                lstModel.Add(new AppraisalElementSectionModel
                {
                    SectionCode = section.SectionCode,
                    AppraisalElementCode = appraisalElementCode.GetValueOrDefault(),
                    SectionName = section.SectionCode + "-" + (CurrentLanguage == Languages.Arabic ? section.Arabic_Name : section.Name),
                    IsSelected = lstElementSection.Any(p => p.SectionCode == section.SectionCode),
                    ForAllPosition = lstElementSection.Any(p => p.SectionCode == section.SectionCode) ? lstElementSection.FirstOrDefault(p => p.SectionCode == section.SectionCode).ForAllPosition : false
                });
            }
            var result = lstModel.ToDataSourceResult(request);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Every level is listed; the stored descriptions fill in only for linked levels and are
        /// empty strings otherwise.
        /// </summary>
        public ActionResult AppraisalElementLevels_Read([DataSourceRequest] DataSourceRequest request, int? appraisalElementCode)
        {
            var lookupRepository = new LookupRepository(ConnectionString, CurrentLanguage);
            var levels = lookupRepository.GetLevels(CurrentLanguage, DropDownTextKinds.NameOnly);

            var lstElementLevel = _appraisalElementAppService.GetAppraisalElementLevels(appraisalElementCode);

            var lstModel = new List<AppraisalElementLevelModel>();

            foreach (var level in levels)
            {
                lstModel.Add(new AppraisalElementLevelModel
                {
                    LevelCode = level.LevelCode,
                    AppraisalElementCode = appraisalElementCode.GetValueOrDefault(),
                    LevelName = CurrentLanguage == Languages.Arabic ? level.Arabic_Name : level.Name,
                    IsSelected = lstElementLevel.Any(p => p.LevelCode == level.LevelCode),
                    DescriptionAr = lstElementLevel.Any(p => p.LevelCode == level.LevelCode) ? lstElementLevel.FirstOrDefault(p => p.LevelCode == level.LevelCode).DescriptionAr : string.Empty,
                    DescriptionEn = lstElementLevel.Any(p => p.LevelCode == level.LevelCode) ? lstElementLevel.FirstOrDefault(p => p.LevelCode == level.LevelCode).DescriptionEn : string.Empty
                });
            }
            var result = lstModel.ToDataSourceResult(request);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// With no sections posted the grid is empty, so positions only appear after sections are
        /// chosen on the client.
        /// </summary>
        public ActionResult AppraisalElementPositions_Read([DataSourceRequest] DataSourceRequest request, int? appraisalElementCode, List<AppraisalElementSectionModel> lstSections)
        {
            var lstModel = new List<AppraisalElementPositionModel>();
            if (lstSections != null && lstSections.Any())
            {
                var lstSectionCodes = lstSections.Select(p => p.SectionCode).ToList();

                PositionRepository positionRepository = new PositionRepository(ConnectionString, CurrentLanguage);
                var lstPositions = positionRepository.GetPositionsBySections(lstSectionCodes);
                var lookupRepository = new LookupRepository(ConnectionString, CurrentLanguage);
                var lstLevel = lookupRepository.GetLevels(CurrentLanguage, DropDownTextKinds.IdAndName);
                var lstElementPosition = _appraisalElementAppService.GetAppraisalElementPositions(appraisalElementCode);
                foreach (var position in lstPositions)
                {
                    // The level is matched per position; when no level matches, the
                    // null-conditional leaves LevelName null instead of throwing.
                    var levelModel = lstLevel.FirstOrDefault(x => x.LevelCode == position.LevelCode);
                    lstModel.Add(new AppraisalElementPositionModel
                    {
                        PositionCode = position.PositionCode,
                        AppraisalElementCode = appraisalElementCode.GetValueOrDefault(),
                        PositionName = CurrentLanguage == Languages.Arabic ? position.Arabic_Name : position.Name,
                        LevelName = CurrentLanguage == Languages.Arabic ? levelModel?.Arabic_Name : levelModel?.Name,
                        IsSelected = lstElementPosition.Any(p => p == position.PositionCode)
                    });
                }

            }
            var result = lstModel.ToDataSourceResult(request);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Positions are required and sections are optional: null sections become an empty list
        /// before the repository call. Employees are also filtered by the current country.
        /// </summary>
        public ActionResult AppraisalElementEmployees_Read([DataSourceRequest] DataSourceRequest request, int? appraisalElementCode, List<AppraisalElementPositionModel> lstPositions, List<AppraisalElementSectionModel> lstSections)
        {
            var lstModel = new List<AppraisalElementEmployeeModel>();

            if (lstPositions != null && lstPositions.Any())
            {
                var lstPositionCodes = lstPositions.Select(p => p.PositionCode).ToList();
                var lstSectionCodes = (lstSections ?? new List<AppraisalElementSectionModel>()).Select(p => p.SectionCode).ToList();
                var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var lstEmployees = employeeRepository.GetEmployeesByPositionsAndSections(lstPositionCodes, lstSectionCodes, CurrentCountry);
                var lstElementEmployee = _appraisalElementAppService.GetAppraisalElementEmployees(appraisalElementCode);

                foreach (var employee in lstEmployees)
                {
                    lstModel.Add(new AppraisalElementEmployeeModel
                    {
                        EmployeeCode = employee.EmployeeCode,
                        AppraisalElementCode = appraisalElementCode.GetValueOrDefault(),
                        EmployeeName = employee.EmployeeCode + "-" + (CurrentLanguage == Languages.Arabic ? employee.Arabic_Name : employee.Name),
                        IsSelected = lstElementEmployee.Any(p => p == employee.EmployeeCode)
                    });
                }

            }

            var result = lstModel.ToDataSourceResult(request);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
