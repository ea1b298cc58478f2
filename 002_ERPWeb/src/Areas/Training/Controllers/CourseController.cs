/*
 * Manages training courses by relaying grid reads, course lookups, saves and deletes to the
 * training API service and returning JSON or views. Between requests, a course's outline tree is
 * kept in TempData as a dictionary keyed by each node's Guid code. Loading a course with
 * Save(int?) clears that dictionary and then fills it from the fetched course. The outline actions
 * read and change that dictionary, and the posted Save attaches its values to the course before
 * sending it. Tree expand and collapse state lives in the application cache under "Course{code}"
 * keys, and CourseOutLineList_Read uses it to mark nodes expanded.
 */
using ERPWeb.Areas.Training.IServices;
using ERPWeb.Helper;
using BLL.Base;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Training;
using Models.Training.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPCommonRes = Models.Base.Resources.ValidationMessageRes;
using Models.PMS.Resources;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.Training.Controllers
{
    public class CourseController : BaseController
    {
        #region Constructors
        /// <summary>
        /// Single gateway for every remote call this controller makes; it is set once by
        /// constructor injection.
        /// </summary>
        private readonly IApiTrainingService _apiService;
        #endregion
        #region Properties
        private Dictionary<Guid, CourseOutLineModel> CourseOutLineList
        {
            get
            {
                // Peek reads without marking the entry for removal, so the outline survives into
                // following requests. When nothing is stored, a new empty dictionary is returned
                // but not saved, so changes to it persist only if it is assigned back through the
                // setter.
                return TempData.Peek("CourseOutLineList") as Dictionary<Guid, CourseOutLineModel> ?? new Dictionary<Guid, CourseOutLineModel>();
            }
            set
            {
                TempData["CourseOutLineList"] = value;
            }
        }
        /// <summary>
        /// Built fresh with each controller instance; SaveCourseOutLine uses it as the code of a
        /// new outline node.
        /// </summary>
        private Guid guid = Guid.NewGuid();
        #endregion

        #region Controller Actions

        public CourseController(IApiTrainingService apiTrainingService)
        {
            _apiService = apiTrainingService;
        }
        /// <summary>
        /// This is the action returns the layout of the page
        /// </summary>
        /// <returns>the layout</returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Course_Read([DataSourceRequest] DataSourceRequest request, SearchCourseModel search)
        {
            // The Kendo grid request is turned into the API's paging form, and the paged result is
            // turned back into a DataSourceResult on success.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiService.GetCourse_Read(search);
            return !response.IsSucceded
                ? ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode)
                : Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// This is the action returns the view of the course
        /// </summary>
        /// <returns>the course view</returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Empties the dictionary returned by the getter before anything is loaded, so a new
            // course starts with no outline nodes. For an existing course the list is replaced
            // below when the course has outlines.
            CourseOutLineList.Clear();
            ViewBag.ShowDataDiv = false;
            CourseModel model;
            try
            {
                if (id != null)
                {
                    // The client code falls back to 0 when it is missing; branch id and name come
                    // from the user's selected branch and go to the API with the id.
                    var clientCode = CurrentUser.Client.ClientCode.GetValueOrDefault();
                    var branchId = CurrentUser.SelectedBranchId;
                    var branchName = CurrentUser.SelectedBranch.Name;
                    var response = await _apiService.GetById(id.GetValueOrDefault(), clientCode, branchId, branchName);
                    if (response?.IsSucceded != true && response?.Response == null)
                        return response == null
                            ? Json(new { success = false, error = TrainingCommonRes.CanNotContactMeAPiMsg })
                            : Json(new { success = response.StatusCode, error = response.Message });

                    if (response.Response.CourseOutLines.Count > 0)
                    {
                        // Null outline codes become Guid.Empty keys. Two outlines with the same
                        // key, for example two with null codes, make ToDictionary throw, and the
                        // catch below then returns the view without a model.
                        CourseOutLineList = response.Response.CourseOutLines.ToDictionary(p => p.CourseOutLineCode.GetValueOrDefault(), p => p);
                    }
                    if (!response.IsSucceded)
                        return ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode);
                    model = response.Response;
                }
                else
                {
                    model = new CourseModel();
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading is logged, and the page is rendered with no model
                // instead of an error result.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Course Error", false);
                return View();
            }
            return View(model);
        }
        /// <summary>
        /// This is the action adds new/update course
        /// </summary>
        /// <param name="model">the course object</param>
        /// <returns>ture/false</returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(CourseModel model)
        {
            // Invalid input is answered before the outline list or the current user is touched.
            if (!ModelState.IsValid) return Json(new { success = false, error = GetModelError() });
            // Outline nodes are not taken from the posted form; they come from the TempData list
            // built by the outline actions since the page was loaded.
            model.CourseOutLines = CourseOutLineList.Values.ToList();
            try
            {
                model.ClientCode = CurrentUser.Client.ClientCode.GetValueOrDefault();
                model.BranchId = CurrentUser.SelectedBranchId;
                model.BranchName = CurrentUser.SelectedBranch.Name;
                // A file name means a cover photo was uploaded to the user's temp folder. Its
                // bytes are read into the model, and the file is removed.
                if (model.CoverPhotoFileName != null)
                {
                    model.CoverPhotoContent = FileContent(model);
                }
                // A course code marks an existing course to edit; without one, the model is sent
                // as a new course.
                if (model.CourseCode != null)
                {
                    // edit
                    var response = await _apiService.EditCourse(model,model.CourseCode);
                    return response.IsSucceded
                        ? Json(new { success = true, error = ERPCommonRes.SaveSuccess })
                        : ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    // add
                    var response = await _apiService.AddCourse(model);
                    return response.IsSucceded
                        ? Json(new { success = true, error = ERPCommonRes.SaveSuccess })
                        : ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including the path check in FileContent, are logged and reported as
                // the general error below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Course Error", false);
            }
            return Json(new { success = false, error = ERPCommonRes.GeneralError });
        }
        /// <summary>
        /// This is the action deletes course
        /// </summary>
        /// <param name="id">the course id</param>
        /// <returns>ture/false</returns>
        [HttpPost]

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiService.RemoveCourse(id);
                return response.IsSucceded
                    ? Json(new { success = true, error = ERPCommonRes.DeleteSuccess })
                    : ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Course Error", false);
            }
            return Json(new { success = false, error = ERPCommonRes.GeneralError });
        }
        /// <summary>
        /// This is the action adds returns list of levels
        /// </summary>
        /// <returns>list of levels</returns>
        public JsonResult GetCourseLevel()
        {
            List<LookupModel> result = new List<LookupModel>();
            // The configured maximum sets how many levels are offered. Enumerable.Range(1, n)
            // yields 1 to n, so a value of 3 gives lookups 1, 2 and 3 named "1", "2" and "3". A
            // value of 0 gives an empty list, and a negative value throws.
            var systemMaxCourseLevel = Convert.ToInt32(CommonHelper.GetConfigParameter("TRNGMaximumCourseLevel").ConfigValue);

            List<int> levels = Enumerable.Range(1, systemMaxCourseLevel).ToList();
            foreach (int item in levels)
            {
                result.Add(new LookupModel()
                {
                    LookupCode = item,
                    LookupName = item.ToString(),
                });
            }
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// This is the action return courses by categroy id
        /// </summary>
        /// <param name="courseCategoryCode">the course category code</param>
        /// <returns>list of courses</returns>
        public async Task<ActionResult> GetCourses(int? courseCategoryCode)
        {
            // A null category code is passed through to the API unchanged.
            var response = await _apiService.GetCourseList(courseCategoryCode);
            return !response.IsSucceded
                ? ResponseFailedMessage<TrainingCommonRes>(response.Message, response.StatusCode)
                : Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// To Get Course by Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<ActionResult> GetCoursesById(int id)
        {
            // Uses the same client and branch context as Save(int?), but returns the course as
            // JSON for client-side use.
            var clientCode = CurrentUser.Client.ClientCode.GetValueOrDefault();
            var branchId = CurrentUser.SelectedBranchId;
            var branchName = CurrentUser.SelectedBranch.Name;
            var response = await _apiService.GetById(id, clientCode, branchId, branchName);
            return !response.IsSucceded
                            ? ResponseFailedMessage<PMSCommonRes>(response.Message, response.StatusCode)
                            : Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Convert file to byte
        /// </summary>
        /// <param name="courseModel"></param>
        /// <returns></returns>
        private byte[] FileContent(CourseModel courseModel)
        {
            // Builds the selected branch's temp archive folder plus the current user's folder, and
            // GetFullPath resolves it to an absolute path.
            string uploadFolder = Path.GetFullPath(Server.MapPath($"{CommonHelper.SelectedBranch.TempArchiveFolder}{CurrentUserFolderName}"));
            // GetFullPath collapses ".." segments, so the check below compares the path that will
            // actually be opened.
            string uploadedPath = Path.GetFullPath(Path.Combine(uploadFolder, courseModel.CoverPhotoFileName));
            // The trailing separator keeps a sibling folder that only begins with the same name,
            // such as "user10" beside "user1", from matching the prefix.
            string folderPrefix = uploadFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // A name such as "..\other\a.png" resolves outside the folder and throws. The
            // comparison ignores case.
            if (!uploadedPath.StartsWith(folderPrefix, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("The cover photo file is outside the upload folder.");
            byte[] content = System.IO.File.ReadAllBytes(uploadedPath);
            // The temp file is deleted once read, so saving again with the same file name finds no
            // file, throws, and ends in the general error.
            System.IO.File.Delete(uploadedPath);
            return content;

        }

        /// <summary>
        /// Returns the direct children of node id for a lazily loaded Kendo tree. A null id matches
        /// nodes whose ParentCode is null.
        /// </summary>
        public ActionResult CourseOutLineList_Read([DataSourceRequest] DataSourceRequest request, Guid? id, int? sortFoldersBy)
        {
            if (CourseOutLineList.Count == 0)
                return Json(new List<TreeViewFolderModelGuid>(), JsonRequestBehavior.AllowGet);
            // hasChildren scans the whole list for nodes naming this one as parent. A node counts
            // as expanded whenever any cache entry exists under its "Course{code}" key.
            var model = CourseOutLineList.Where(p => p.Value.ParentCode == id).
            Select(tree => new TreeViewFolderModelGuid()
            {
                FolderName = CurrentLanguage == Languages.Arabic ? tree.Value.Arabic_Name : tree.Value.Name,
                ParentCode = tree.Value.ParentCode != null ? tree.Value.ParentCode : null,
                id = tree.Value.CourseOutLineCode.Value,
                hasChildren = CourseOutLineList.Any(x => x.Value.ParentCode == tree.Value.CourseOutLineCode),
                imageUrl = Url.Content("~/Content/treeview/TreeIcon.png"),
                expanded = HttpContext.Cache.Get(String.Format("Course{0}", tree.Value.CourseOutLineCode)) == null ? false : true

            }).ToList();

            // Only the four SortFolderBy values reorder the list; null or any other value keeps
            // dictionary order.
            if (sortFoldersBy != null)
            {
                switch (sortFoldersBy)
                {
                    case (int)SortFolderBy.AscendingOrder:
                        model = model.OrderBy(p => p.FolderName).ToList();
                        break;
                    case (int)SortFolderBy.DescendingOrder:
                        model = model.OrderByDescending(p => p.FolderName).ToList();
                        break;
                    case (int)SortFolderBy.ByModificationDateAscending:
                        model = model.OrderBy(p => p.ModificationDate).ToList();
                        break;
                    case (int)SortFolderBy.ByModificationDateDescending:
                        model = model.OrderByDescending(p => p.ModificationDate).ToList();
                        break;
                }
            }

            foreach (var item in model)
            {
                // Nodes created at the top level get Guid.Empty as ParentCode in
                // SaveCourseOutLine, and they are always shown expanded.
                if (item.ParentCode == Guid.Empty)
                    item.expanded = true;
            }

            return Json(model, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Adds or replaces a node, keyed by its code, with a null code used as Guid.Empty. The
        /// tree form's NameTree fields are copied into the Name fields that the tree and the API
        /// use.
        /// </summary>
        public JsonResult AddCourseOutLine(CourseOutLineModel courseOutLine)
        {
            Dictionary<Guid, CourseOutLineModel> treeViewDataList = CourseOutLineList;
            courseOutLine.Name = courseOutLine.NameTree;
            courseOutLine.Arabic_Name = courseOutLine.Arabic_NameTree;
            // Removing an existing key first turns a repeated code into a replacement;
            // Dictionary.Add would throw on a duplicate.
            if (CourseOutLineList.ContainsKey(courseOutLine.CourseOutLineCode.GetValueOrDefault()))
                CourseOutLineList.Remove(courseOutLine.CourseOutLineCode.GetValueOrDefault());
            treeViewDataList.Add(courseOutLine.CourseOutLineCode.GetValueOrDefault(), courseOutLine);
            // Assigning back stores the dictionary in TempData, which matters when the getter
            // returned a new empty one.
            CourseOutLineList = treeViewDataList;
            ViewBag.ShowDataDiv = false;

            return Json(true, JsonRequestBehavior.AllowGet);
        }
        public JsonResult RemoveCourseOutLine(Guid courseOutLineCode)
        {
            // Removes the node with its children and theirs, so none stays stored with a parent
            // code that no longer exists.
            if (CourseOutLineList.ContainsKey(courseOutLineCode))
                CourseOutLineList.Remove(courseOutLineCode);
            // ToList snapshots the child keys first, because each recursive call removes entries,
            // and changing the dictionary while enumerating it would throw.
            foreach (var child in CourseOutLineList.Where(p => p.Value.ParentCode == courseOutLineCode).Select(p => p.Key).ToList())
                RemoveCourseOutLine(child);

            return Json(true, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Records one node's expand state in the application-wide cache. The cache is shared by
        /// all users, so two users viewing the same node share its state.
        /// </summary>
        public ActionResult SaveTreeViewState(Guid id, bool isExpand)
        {
            string treeViewName = String.Format("Course{0}", id);

            // Each key belongs to one node, so the list holds at most that node's own id.
            List<Guid> curTreeViewState = HttpContext.Cache.Get(treeViewName) as List<Guid> ?? new List<Guid>();

            if (isExpand)
            {
                if (!curTreeViewState.Contains(id))
                {
                    curTreeViewState.Add(id);
                }
            }
            else
            {
                if (curTreeViewState.Contains(id))
                {
                    curTreeViewState.Remove(id);
                }
            }

            // Removing before inserting replaces any earlier entry. The new one expires one day
            // after this call, and reads do not extend it.
            HttpContext.Cache.Remove(treeViewName);
            HttpContext.Cache.Insert(
                treeViewName,
                curTreeViewState,
                null,
                DateTime.UtcNow.AddDays(1),
                System.Web.Caching.Cache.NoSlidingExpiration);
            return Json(new { success = true }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the outline edit form as a partial view.
        /// </summary>
        public Task<ActionResult> SaveCourseOutLine(Guid? id, Guid? parentCode)
        {
            CourseOutLineModel model;

            if (id != null)
            {
                // For an existing node, a copy is built whose Name and Arabic_Name come from the
                // stored NameTree fields, so the form shows the names last entered. An unknown id
                // leaves the model null.
                model = CourseOutLineList.Where(p => p.Value.CourseOutLineCode == id).Select(courseOutLine => new CourseOutLineModel
                {
                    Arabic_Name = courseOutLine.Value.Arabic_NameTree,
                    Name = courseOutLine.Value.NameTree,
                    ParentCode = courseOutLine.Value.ParentCode,
                    CourseOutLineCode = courseOutLine.Value.CourseOutLineCode
                }).FirstOrDefault();
                if (id != null && (parentCode == Guid.Empty || parentCode == null))
                {
                    model = CourseOutLineList.Where(p => p.Value.CourseOutLineCode == id).
                    Select(courseOutLine => new CourseOutLineModel
                    {
                        Arabic_Name = courseOutLine.Value.Arabic_NameTree,
                        Name = courseOutLine.Value.NameTree,
                        ParentCode = courseOutLine.Value.ParentCode,
                        CourseOutLineCode = courseOutLine.Value.CourseOutLineCode
                    }).FirstOrDefault();

                }
            }
            else
            {
                // A new node takes this request's Guid as its code, and a missing parent becomes
                // Guid.Empty, which marks it as top level.
                model = new CourseOutLineModel();
                model.CourseOutLineCode = guid;
                model.ParentCode = parentCode.GetValueOrDefault();
            }
            ViewBag.ShowDataDiv = true;
            // The result is synchronous; Task.FromResult only wraps it to fit the
            // Task<ActionResult> signature.
            return Task.FromResult<ActionResult>(PartialView("_CourseOutLine", model));
        }
        #endregion
    }

}
