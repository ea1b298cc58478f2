/*
 * Serves the training course-plan screens: paging and CRUD go through the injected training API
 * service, while lookup grids for sections, levels, positions, employees and media are built from
 * local repositories. The plan being edited and its outline tree are kept in TempData between
 * requests. The GET Save action resets and seeds that state, the grid and tree actions read it to
 * mark selections, the outline actions change it, and the POST Save sends the collected outlines
 * to the API. Tree expand/collapse state is kept separately in the application cache, keyed per
 * outline node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using AutoMapper;
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.PMS.Resources;
using Models.Training;
using Models.Training.Enums;
using Models.Training.Resources;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using ERPWeb.Areas.Training.IServices;
using ERPWeb.Hubs;

namespace ERPWeb.Areas.Training.Controllers
{
    using Models = global::Models;
    public class CoursePlanController : BaseController
    {
        /// <summary>
        /// Remote service behind every course-plan, course and media call. Each call returns a
        /// wrapper whose IsSucceded flag decides between a JSON result and ResponseFailedMessage.
        /// </summary>
        private readonly IApiTrainingService _apiService;
        /// <summary>
        /// Outline nodes of the plan being edited, keyed by outline code. Peek reads the entry
        /// without marking it for removal, so it survives across the tree and save requests. When
        /// no entry exists, each get returns a new empty dictionary that is not stored, so changes
        /// to it are kept only after it is assigned back through the setter.
        /// </summary>
        private Dictionary<Guid, CoursePlanOutLineModel> CoursePlanOutLineList
        {
            get
            {
                return (Dictionary<Guid, CoursePlanOutLineModel>)TempData.Peek("CoursePlanOutLineList") ?? new Dictionary<Guid, CoursePlanOutLineModel>();
            }
            set
            {
                TempData["CoursePlanOutLineList"] = value;
            }
        }
        /// <summary>
        /// Plan loaded by the GET Save action, stored so the section, level, position, employee and
        /// media grids can mark its current selections. Like the outline list, a missing entry
        /// yields a fresh unsaved model.
        /// </summary>
        private CoursePlanModel CoursePlan
        {
            get
            {
                return (CoursePlanModel)TempData.Peek("CoursePlan") ?? new CoursePlanModel();
            }
            set
            {
                TempData["CoursePlan"] = value;
            }
        }
        /// <summary>
        /// Created once per controller instance. SaveCoursePlanOutLine uses it as the code of a new
        /// outline node, so the client keeps that code when it posts the node back to
        /// AddCoursePlanOutLine.
        /// </summary>
        Guid guid = System.Guid.NewGuid();
        public CoursePlanController(IApiTrainingService apiTrainingService)
        {
            _apiService = apiTrainingService;
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CoursePlan_Read([DataSourceRequest] DataSourceRequest request, SearchCoursePlanModel search)
        {
            // The paging built from the Kendo request is kept, but its sort is replaced below. The
            // grid is therefore always ordered by plan number, newest first, whatever column the
            // user sorted on.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            search.PagingRequest.Sort = new[]
            {
                new SortObject
                {
                    ColumnName = "CoursePlanNumber",
                    SortDirection = SortDirection.Descending
                }
            };
            WebApiResponse<PagingResult<CoursePlanModel>> response = await _apiService.CoursePlan_Read(search);
            return !response.IsSucceded ?
                            ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode) :
                            Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Resets both TempData entries first, so a plan or outline left from an earlier edit
            // does not leak into this one. Only an existing plan fills them again.
            CoursePlanModel model = new CoursePlanModel();
            CoursePlanOutLineList.Clear();
            CoursePlan = new CoursePlanModel();
            ViewBag.ShowDataDiv = false;
            if (id.HasValue)
            {
                int clientCode = CurrentUser.Client.ClientCode ?? 0;
                int branchId = CurrentUser.SelectedBranchId;
                string branchName = CurrentUser.SelectedBranch.Name;

                var response = await _apiService.GetCoursePlanById(id.Value, clientCode, branchId, branchName);
                if (!response.IsSucceded || response.Response == null)
                {
                    return ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode);
                }
                // Any positive internal trainer code marks the plan as internal-trainer. A code of
                // zero or less marks it as external, for example 0 becomes ExtranalTrainer.
                if (response.Response.InternalTrainerCode > 0)
                {
                    response.Response.IsTrainer = (Int32)TraineeType.InternalTrainer;
                }
                else
                {
                    response.Response.IsTrainer = (Int32)TraineeType.ExtranalTrainer;
                }
                if (response.IsSucceded)
                {
                    model = response.Response;
                    CoursePlan = model;
                    if(response.Response.CoursePlanOutLines.Count > 0)
                    {
                        // The tree is keyed by outline code, with a null code becoming Guid.Empty.
                        // ToDictionary throws if two outlines share a code, including two that
                        // have no code.
                        CoursePlanOutLineList = response.Response.CoursePlanOutLines.ToDictionary(p => p.CoursePlanOutLineCode.GetValueOrDefault(), p => p);
                    }
                    if(model.CoursePlanMedias.Count > 0)
                    {
                        // Media already attached to the plan are flagged as selected for the edit
                        // view.
                        foreach(var item in model.CoursePlanMedias)
                        {
                            item.IsSelected = true;
                        }
                    }
                }
                if (!response.IsSucceded)
                {
                    return ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode);
                }
            }
            else
            {
                // A new plan gets the next number from the API, and both dates start at the
                // current local time. The response's success flag is not checked here.
                WebApiResponse<int> responseCoursePlanNumber = await _apiService.GetNextCoursePlanNumber();
                model.CoursePlanNumber = responseCoursePlanNumber.Response;
                model.FromDate = System.DateTime.Now;
                model.ToDate = System.DateTime.Now;
            }
            return View(model);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(CoursePlanModel model)
        {
            try
            {
                // Outlines come from TempData rather than the posted form, so they reflect every
                // add and remove made through the tree actions since the GET Save.
                model.CoursePlanOutLines = CoursePlanOutLineList.Values.ToList();
                // A plan code marks an existing plan, which is edited. Without a code the plan is
                // added.
                if (model.CoursePlanCode.HasValue)
                {
                    var response = await _apiService.EditCoursePlan(model, model.CoursePlanCode);

                    return response.IsSucceded ? Json(new { result = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiService.AddCoursePlan(model);

                    return response.IsSucceded ? Json(new { result = true, message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the client gets a generic error JSON, not an exception
                // page.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save CoursePlan Error");
            }
            return Json(new { result = false, message = ValidationMessageRes.GeneralError });
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiService.RemoveCoursePlan(id);
                return response.IsSucceded ? Json(new { result = true, message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete CoursePlan Error");
            }
            return Json(new { result = false, message = ValidationMessageRes.GeneralError });
        }
        public async Task<ActionResult> GetCoursePlans()
        {
            var response = await _apiService.GetCoursePlans();

            return !response.IsSucceded ?
                           ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode) :
                           Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public async Task<ActionResult> ChangeCoursePlanStatus(int coursePlanCode, int coursePlanStatus)
        {
            try
            {
                CoursePlanModel model = new CoursePlanModel();
                string message = "";
                // Only the code and new status are filled in. The rest of the model is left at its
                // defaults for the status-change call.
                model.Status = coursePlanStatus;
                model.CoursePlanCode = coursePlanCode;
                var response = await _apiService.ChangeCoursePlanStatus(model);
                if(response.IsSucceded)
                {
                    // Status 0 reports the plan on hold, and 1 reports it published and also
                    // signals the training hub. Any other value reports it closed, for example 2
                    // becomes the closed message.
                    if (coursePlanStatus == 0)
                    {
                        message = CoursePlanRes.TheCourseStatusHasBeenChangedTheTrainingCourseplanisonHoldMsg;
                    }
                    else if (coursePlanStatus == 1)
                    {
                        message = CoursePlanRes.TheCourseStatusofTheTrainingCourseplanHasBeenChangedtoPublishedMsg;
                        StartWorkFlowHub();
                    }
                    else
                    {
                        message = CoursePlanRes.TheCourseStatusofTheTrainingCourseplanHasBeenChangedtoClosedMsg;
                    }
                }
                // On failure the empty message built above is not used, because the API's own
                // message is returned instead.
                return response.IsSucceded ? 
                    Json(new { result = true, message }) : 
                    ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Change Course Plan Status Error");
            }
            return Json(new { result = false, message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Output is cached for 60 seconds, so changes to the status list may take up to a minute
        /// to appear.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetStatusCoursePlan()
        {
            LookupRepository rep = new LookupRepository(ConnectionString, CurrentLanguage);
            List<LookupModel> list = CommonHelper.GetStatusCoursePlan();
            return Json(list, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Serves one level of the Kendo tree per call. id is the expanded node, and a null id
        /// returns nodes whose ParentCode is null.
        /// </summary>
        public ActionResult CoursePlanOutLineList_Read([DataSourceRequest] DataSourceRequest request, Guid? id, int? sortFoldersBy)
        {
            // With no outlines stored, an empty list is returned at once and the dictionary is not
            // queried.
            if (CoursePlanOutLineList.Count == 0)
            {
                return Json(new List<TreeViewFolderModelGuid>(), JsonRequestBehavior.AllowGet);
            }

            // hasChildren tells the tree whether to show an expand arrow, by checking whether any
            // stored node points to this one as parent. expanded is true only when a cache entry
            // exists for the node's key; the list inside that entry is not read.
            List<TreeViewFolderModelGuid> lst = CoursePlanOutLineList.Where(p => p.Value.ParentCode == id).Select(tree => new TreeViewFolderModelGuid
            {
                FolderName = CurrentLanguage == Languages.Arabic ? tree.Value.Arabic_Name : tree.Value.Name,
                ParentCode = tree.Value.ParentCode ?? null,
                id = tree.Value.CoursePlanOutLineCode.Value,
                hasChildren = CoursePlanOutLineList.Any(x => x.Value.ParentCode == tree.Value.CoursePlanOutLineCode),
                imageUrl = Url.Content("~/Content/treeview/TreeIcon.png"),
                expanded = HttpContext.Cache.Get($"CoursePlan{tree.Value.CoursePlanOutLineCode}") != null,
            }).ToList();
            // An unknown sort value leaves the list in dictionary order.
            if (sortFoldersBy != null)
            {
                switch (sortFoldersBy)
                {
                    case (int)SortFolderBy.AscendingOrder:
                        lst = lst.OrderBy(p => p.FolderName).ToList();
                        break;
                    case (int)SortFolderBy.DescendingOrder:
                        lst = lst.OrderByDescending(p => p.FolderName).ToList();
                        break;
                    case (int)SortFolderBy.ByModificationDateAscending:
                        lst = lst.OrderBy(p => p.ModificationDate).ToList();
                        break;
                    case (int)SortFolderBy.ByModificationDateDescending:
                        lst = lst.OrderByDescending(p => p.ModificationDate).ToList();
                        break;
                }
            }
            // Nodes whose parent is Guid.Empty are always shown expanded, whatever the cache says.
            foreach (TreeViewFolderModelGuid item in lst)
            {
                if (item.ParentCode == Guid.Empty)
                    item.expanded = true;
            }
            return Json(lst, JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Adds or replaces one outline node. A node whose code already exists is removed first,
        /// because Dictionary.Add throws on a duplicate key. A null code is stored under
        /// Guid.Empty.
        /// </summary>
        public JsonResult AddCoursePlanOutLine(CoursePlanOutLineModel coursePlanOutLine)
        {
            Dictionary<Guid, CoursePlanOutLineModel> _list = CoursePlanOutLineList;
            if (CoursePlanOutLineList.ContainsKey(coursePlanOutLine.CoursePlanOutLineCode.GetValueOrDefault()))
                CoursePlanOutLineList.Remove(coursePlanOutLine.CoursePlanOutLineCode.GetValueOrDefault());
            _list.Add(coursePlanOutLine.CoursePlanOutLineCode.GetValueOrDefault(), coursePlanOutLine);
            // Writing the dictionary back creates the TempData entry when none existed, so the
            // node is not lost.
            CoursePlanOutLineList = _list;
            ViewBag.ShowDataDiv = false;
            return Json(true, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Replaces the whole tree with a course's outlines. Each outline keeps its own code and
        /// parent, so the hierarchy carries over unchanged. Returns the tree partial rendered from
        /// the new dictionary.
        /// </summary>
        public Task<ActionResult> AddCoursePlanOutLineWithCourse(List<CourseOutLineModel> CourseOutLineList)
        {
            // Clear only affects a stored dictionary. When none exists, the entry is created by
            // the assignment after the loop.
            CoursePlanOutLineList.Clear();
            Dictionary<Guid, CoursePlanOutLineModel> _list = CoursePlanOutLineList;
            foreach (var item in CourseOutLineList)
            {
                CoursePlanOutLineModel coursePlanOutLineModel = new CoursePlanOutLineModel();
                coursePlanOutLineModel.Arabic_Name = item.Arabic_Name;
                coursePlanOutLineModel.Name = item.Name;
                coursePlanOutLineModel.ParentCode = item.ParentCode;
                coursePlanOutLineModel.CoursePlanOutLineCode = item.CourseOutLineCode;
                // If a code repeats within the input, the later outline overwrites the earlier one
                // instead of throwing.
                if (CoursePlanOutLineList.ContainsKey(coursePlanOutLineModel.CoursePlanOutLineCode.GetValueOrDefault()))
                    CoursePlanOutLineList.Remove(coursePlanOutLineModel.CoursePlanOutLineCode.GetValueOrDefault());
                _list.Add(coursePlanOutLineModel.CoursePlanOutLineCode.GetValueOrDefault(), coursePlanOutLineModel);
            }
            CoursePlanOutLineList = _list;
            ViewBag.ShowDataDiv = false;
            return Task.FromResult<ActionResult>(PartialView("_CoursePlanOutLineTree", CoursePlanOutLineList));
        }

        /// <summary>
        /// Loads a course and, when it is found, copies its outlines into the plan's tree. The
        /// course itself is returned as JSON. Failures are reported with the PMS resource set
        /// instead of the training one.
        /// </summary>
        public async Task<ActionResult> GetCoursesById(int id)
        {
            CoursePlanOutLineList.Clear();
            int clientCode = CurrentUser.Client.ClientCode ?? 0;
            int branchId = CurrentUser.SelectedBranchId;
            string branchName = CurrentUser.SelectedBranch.Name;

            var response = await _apiService.GetById(id, clientCode, branchId, branchName);
        
            if (response.IsSucceded && response.Response != null)
                await AddCoursePlanOutLineWithCourse(response.Response.CourseOutLines);
            return !response.IsSucceded ?
            ResponseFailedMessage<PMSCommonRes>(response.Message, response.StatusCode) :
            Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Removes a node and, recursively, every descendant. For a chain A→B→C, removing A deletes
        /// A, finds B, then the recursive call deletes B and finds C. A code that is not present is
        /// not an error, and its children are still searched.
        /// </summary>
        public JsonResult RemoveCoursePlanOutLine(Guid coursePlanOutLineCode)
        {
            if (CoursePlanOutLineList.ContainsKey(coursePlanOutLineCode))
                CoursePlanOutLineList.Remove(coursePlanOutLineCode);
            // ToList takes a snapshot of the child keys first, because removing entries while
            // enumerating the dictionary would throw InvalidOperationException.
            foreach (var child in CoursePlanOutLineList.Where(p => p.Value.ParentCode == coursePlanOutLineCode).Select(p => p.Key).ToList())
                RemoveCoursePlanOutLine(child);
            return Json(true, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Records whether a tree node is expanded. HttpContext.Cache is shared by the whole
        /// application, so this state is per node code, not per user.
        /// </summary>
        public ActionResult SaveTreeViewState(Guid id, bool isExpand)
        {
            string cacheKey = $"CoursePlan{id}";
            List<Guid> lstSelectedNodes = (HttpContext.Cache.Get(cacheKey) as List<Guid>) ?? new List<Guid>();

            if (isExpand)
            {
                if (!lstSelectedNodes.Contains(id))
                {
                    lstSelectedNodes.Add(id);
                }
            }
            else
            {
                if (lstSelectedNodes.Contains(id))
                    lstSelectedNodes.Remove(id);
            }

            // Removes the entry and inserts it again, which restarts the one-day absolute expiry
            // (UTC) on every toggle. After that the key drops out and the node loads collapsed.
            HttpContext.Cache.Remove(cacheKey);
            HttpContext.Cache.Insert(cacheKey, lstSelectedNodes, null, DateTime.UtcNow.AddDays(1), System.Web.Caching.Cache.NoSlidingExpiration);

            return Json(new { result = true }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the outline editor partial. An id loads a copy of the stored node, so edits in
        /// the view do not change the dictionary until AddCoursePlanOutLine posts them back. A
        /// missing id starts a new node.
        /// </summary>
        public Task<ActionResult> SaveCoursePlanOutLine(Guid? id, Guid? parentCode)
        {
            CoursePlanOutLineModel model;
            if (id != null)
            {
                // FirstOrDefault yields null when the id is not in the tree, and the partial then
                // receives a null model.
                model = CoursePlanOutLineList.Where(p => p.Value.CoursePlanOutLineCode == id).Select(coursePlanOutLine => new CoursePlanOutLineModel()
                {
                    Arabic_Name = coursePlanOutLine.Value.Arabic_Name,
                    Name = coursePlanOutLine.Value.Name,
                    ParentCode = coursePlanOutLine.Value.ParentCode,
                    CoursePlanOutLineCode = coursePlanOutLine.Value.CoursePlanOutLineCode,
                }).FirstOrDefault();
                if (id != null && (parentCode == Guid.Empty || parentCode == null))
                {
                    model = CoursePlanOutLineList.Where(p => p.Value.CoursePlanOutLineCode == id).Select(coursePlanOutLine => new CoursePlanOutLineModel()
                    {
                        Arabic_Name = coursePlanOutLine.Value.Arabic_Name,
                        Name = coursePlanOutLine.Value.Name,
                        ParentCode = coursePlanOutLine.Value.ParentCode,
                        CoursePlanOutLineCode = coursePlanOutLine.Value.CoursePlanOutLineCode,
                    }).FirstOrDefault();
                }
            }
            else
            {
                model = new CoursePlanOutLineModel();
                // The new node takes the per-controller guid, and its parent becomes Guid.Empty
                // when no parentCode is given, which makes it a root that the tree read shows
                // expanded.
                model.CoursePlanOutLineCode = guid;
                model.ParentCode = parentCode.GetValueOrDefault();
            }
            // Tells the view to show the editor panel. The add and load actions set the flag back
            // to false.
            ViewBag.ShowDataDiv = true;
            return Task.FromResult<ActionResult>(PartialView("_CoursePlanOutLine", model));
        }

        /// <summary>
        /// Lists every section from the repository and marks the ones already in the stored plan.
        /// Unselected sections get IsForAllPositions false. Names are "code-name", for example
        /// section 5 named Sales becomes "5-Sales". A missing coursePlanCode becomes 0 on each row.
        /// </summary>
        public ActionResult CoursePlanSections_Read([DataSourceRequest] DataSourceRequest request, int? coursePlanCode)
        {
            SectionRepository rep = new SectionRepository(ConnectionString, CurrentLanguage);
            List<Models.Common.SectionModel> lstSections = rep.GetAllSections();
            List<CoursePlanSectionModel> lstCoursePlanSections = new List<CoursePlanSectionModel>();
            if (CoursePlan.CoursePlanSections != null)
            {
                var lst = CoursePlan.CoursePlanSections.ToList();
                foreach (var item in lst)
                {
                    lstCoursePlanSections.Add(item);
                }
            }
            List<CoursePlanSectionModel> coursePlanSectionList = new List<CoursePlanSectionModel>();
            foreach (var section in lstSections)
            {
                coursePlanSectionList.Add(
                    new CoursePlanSectionModel
                    {
                        SectionCode = section.SectionCode,
                        CoursePlanCode = coursePlanCode.GetValueOrDefault(),
                        SectionName = section.SectionCode + "-" + ((CurrentLanguage == Languages.Arabic) ? section.Arabic_Name : section.Name),
                        IsSelected = lstCoursePlanSections.Any(p => p.SectionCode == section.SectionCode),
                        IsForAllPositions = lstCoursePlanSections.Any(p => p.SectionCode == section.SectionCode) ? lstCoursePlanSections.FirstOrDefault(p => p.SectionCode == section.SectionCode).IsForAllPositions : false
                    }
                    );
            }
            return Json(coursePlanSectionList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Lists every level and marks those in the stored plan. For selected levels both
        /// descriptions are copied from the plan, and unselected levels get empty descriptions.
        /// </summary>
        public ActionResult CoursePlanLevels_Read([DataSourceRequest] DataSourceRequest request, int? coursePlanCode)
        {
            LookupRepository rep = new LookupRepository(ConnectionString, CurrentLanguage);
            List<LevelModel> lstLevels = rep.GetLevels(CurrentLanguage, DropDownTextKinds.All);
            List<CoursePlanLevelModel> lstCoursePlanLevels = new List<CoursePlanLevelModel>();
            if (CoursePlan.CoursePlanLevels != null)
            {
                var lst = CoursePlan.CoursePlanLevels.ToList();
                foreach (var item in lst)
                {
                    lstCoursePlanLevels.Add(item);
                }
            }
            List<CoursePlanLevelModel> coursePlanLevelList = new List<CoursePlanLevelModel>();
            foreach (var level in lstLevels)
            {
                coursePlanLevelList.Add(
                    new CoursePlanLevelModel
                    {
                        LevelCode = level.LevelCode,
                        CoursePlanCode = coursePlanCode.GetValueOrDefault(),
                        LevelName = ((CurrentLanguage == Languages.Arabic) ? level.Arabic_Name : level.Name),
                        IsSelected = lstCoursePlanLevels.Any(p => p.LevelCode == level.LevelCode),
                        DescriptionAr = lstCoursePlanLevels.Any(p => p.LevelCode == level.LevelCode) ? lstCoursePlanLevels.FirstOrDefault(p => p.LevelCode == level.LevelCode).DescriptionAr : string.Empty,
                        DescriptionEn = lstCoursePlanLevels.Any(p => p.LevelCode == level.LevelCode) ? lstCoursePlanLevels.FirstOrDefault(p => p.LevelCode == level.LevelCode).DescriptionEn : string.Empty
                    }
                    );
            }
            return Json(coursePlanLevelList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Positions are fetched only for the sections the client posts. With no sections, an empty
        /// grid is returned without calling the repository.
        /// </summary>
        public ActionResult CoursePlanPositions_Read([DataSourceRequest] DataSourceRequest request, int? coursePlanCode, List<CoursePlanSectionModel> lstSections)
        {
            List<CoursePlanPositionModel> coursePlanPositionList = new List<CoursePlanPositionModel>();
            if (lstSections != null && lstSections.Any())
            {
                var sectionCodes = lstSections.Select(p => p.SectionCode).ToList();
                PositionRepository rep = new PositionRepository(ConnectionString, CurrentLanguage);
                List<Models.Personal.PositionModel> lstPositions = rep.GetPositionsBySections(sectionCodes);
                List<string> lstCoursePlanPositions = new List<string>();
                // Selection is matched by position code alone, against the positions saved on the
                // stored plan.
                if (CoursePlan.CoursePlanPositions != null)
                {
                    var lst = CoursePlan.CoursePlanPositions.ToList();
                    foreach (var item in lst)
                    {
                        lstCoursePlanPositions.Add(item.PositionCode);
                    }
                }


                foreach (var position in lstPositions)
                {
                    coursePlanPositionList.Add(
                        new CoursePlanPositionModel
                        {
                            PositionCode = position.PositionCode,
                            CoursePlanCode = coursePlanCode.GetValueOrDefault(),
                            PositionName = ((CurrentLanguage == Languages.Arabic) ? position.Arabic_Name : position.Name),
                            IsSelected = lstCoursePlanPositions.Any(p => p == position.PositionCode)
                        }
                        );
                }
            }
            return Json(coursePlanPositionList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Employees are filtered by the posted sections, which are required. Positions and levels
        /// are optional and are passed as empty lists when absent. No sections returns an empty
        /// grid.
        /// </summary>
        public ActionResult CoursePlanEmployees_Read([DataSourceRequest] DataSourceRequest request, int? coursePlanCode, List<CoursePlanSectionModel> lstSections, List<CoursePlanPositionModel> lstPositions, List<CoursePlanLevelModel> lstLevels)
        {
            List<CoursePlanEmployeeModel> coursePlanEmployeeList = new List<CoursePlanEmployeeModel>();
            List<byte> lstLevelCodes = new List<byte>();
            List<string> lstPositionCodes = new List<string>();
   
            if (lstSections != null && lstSections.Any())
            {
                var lstSectionCodes = lstSections.Select(p => p.SectionCode).ToList();
                if(lstPositions != null && lstPositions.Any())
                {
                    lstPositionCodes = lstPositions.Select(p => p.PositionCode).ToList();
                }
                if (lstLevels != null && lstLevels.Any())
                {
                    lstLevelCodes = lstLevels.Select(p => p.LevelCode).ToList();
                }
                EmployeeRepository rep = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var lstEmployees = rep.GetEmployeesByPositionsAndLevel(lstSectionCodes, lstPositionCodes, lstLevelCodes, CurrentCountry);
                var coursePlanEmployeesList = new List<int>();
                // Employees already on the stored plan are marked as selected by employee code.
                // Names follow the "code-name" pattern used for sections.
                if (CoursePlan.CoursePlanEmployees != null)
                    coursePlanEmployeesList = CoursePlan.CoursePlanEmployees.Select(item => item.EmployeeCode).ToList();
              
                coursePlanEmployeeList = lstEmployees.Select(employee => new CoursePlanEmployeeModel()
                {
                    EmployeeCode = employee.EmployeeCode,
                    CoursePlanCode = coursePlanCode.GetValueOrDefault(),
                    EmployeeName = employee.EmployeeCode + "-" + ((CurrentLanguage == Languages.Arabic) ? employee.Arabic_Name : employee.Name),
                    IsSelected = coursePlanEmployeesList.Any(p => p == employee.EmployeeCode)
                }).ToList();
            }
            return Json(coursePlanEmployeeList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #region CourseMediaSelection 

        /// <summary>
        /// Reads one page of a course's media from the API with quick search off. When the stored
        /// plan has a media list, the page is rebuilt with IsSelected flags from it. Otherwise the
        /// API items are returned unchanged.
        /// </summary>
        public async Task<ActionResult> gridCourseMedias_Read([DataSourceRequest] DataSourceRequest request, int? courseCode, Models.Training.SearchCourseMediaModel search)
        {
            search.CourseCode = courseCode;
            search.IsQuickSearch = false;

            List<CourseMediaModel> result = new List<CourseMediaModel>();



            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiService.CourseMedia_Read(search);
            if (!response.IsSucceded)
                return ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode);

           

            List<int> courseMediaCodeList = new List<int>();

            if (CoursePlan.CoursePlanMedias != null)
            {
                List<int?> coursePlanMedias = CoursePlan.CoursePlanMedias.Select(x => x.CourseMediaCode).ToList();
                // Media entries without a code are skipped, so they never count as a match.
                foreach (int? item in coursePlanMedias)
                {
                    if (item.HasValue)
                    {
                        courseMediaCodeList.Add(item.Value);
                    }
                }

                foreach (var courseMedia in response.Response.Items)
                {
                    result.Add(
                        new CourseMediaModel
                        {
                            CourseMediaCode = courseMedia.CourseMediaCode,
                            Title = courseMedia.Title,
                            Description = courseMedia.Description,
                            Link = courseMedia.Link,
                            IsSelected = courseMediaCodeList.Any(p => p == courseMedia.CourseMediaCode)
                        });
                }
            }
            else
            {
                result = response.Response.Items;
            }
            // The API already paged the result, and ToDataSourceResult applies the Kendo request
            // again to these items.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion
        /// <summary>
        /// POST overload with search criteria, calling the filtered list endpoint instead of the
        /// unfiltered one.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> GetCoursePlans(SearchCoursePlanModel search)
        {
            var response = await _apiService.GetCoursePlanList(search);

            return !response.IsSucceded ?
                           ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode) :
                           Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Returns, for the current user's employee code, the count the API reports of course plans
        /// open for registration. Without an employee code it returns null instead of a JSON
        /// result.
        /// </summary>
        public async Task<ActionResult> GetTrainingNotifications()
        {
            if (CurrentUser.EmployeeCode != null || CurrentUser.EmployeeCode > 0)
            {
                var response = await _apiService.GetCoursePlanAllowedToRegisterEmployeesCount(CurrentUser.EmployeeCode.Value);
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            return null;
        }
        /// <summary>
        /// Called after a plan is published, through a static call on TrainingHub.
        /// </summary>
        protected void StartWorkFlowHub()
        {
            TrainingHub.GetTrainingNotifications();
        }
    }
}
