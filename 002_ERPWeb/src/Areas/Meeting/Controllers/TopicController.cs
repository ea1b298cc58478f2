/*
 * Manages meeting topics like the other meeting lookups, and after a successful save it also
 * places the topic's attachment on disk. Once the API adds or edits a topic, SaveFile takes the
 * returned model. It moves the named attachment from the current user's temporary archive folder
 * into a per-topic folder under the branch's meeting folder, then deletes every other file in that
 * folder. The Save POST echoes the form's IsFromMeeting flag back as ShowAfterMetting. The Save
 * GET sets that flag only on new topics, so an edited topic carries whatever the API returns.
 */
#region Using

using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Controllers;
using System.IO;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Meeting;
using System.Linq;

#endregion

namespace ERPWeb.Areas.Meeting.Controllers
{
    public class TopicController : BaseController
    {
        #region Fields

        /// <summary>
        /// Set by the constructor and used by every action; file handling in SaveFile works beside
        /// it on the server's disk.
        /// </summary>
        private readonly IApiMeetingService _apiMeetingService;

        #endregion

        #region Constructors and Destructors

        public TopicController(IApiMeetingService apiWorkFlowAcademicService)
        {
            _apiMeetingService = apiWorkFlowAcademicService;
        }

        #endregion

        #region Public Methods and Operators

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Topic_Read([DataSourceRequest] DataSourceRequest request,
            QuickSearchModel search)
        {
            // The search model must carry the grid's paging before the read, since the API sees
            // nothing else.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiMeetingService.GetTopic_read(search);
            // On failure the API's message and status code go to the base helper instead of grid
            // data.
            if (!response.IsSucceded)
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id, bool isFromMeeting = false)
        {
            TopicModel model;
            // An id loads the topic from the API, and a failed load answers with JSON; no id
            // starts an empty topic.
            if (id != null)
            {
                var response = await _apiMeetingService.GetTopic(id);

                if (!response.IsSucceded)
                    return Json(new
                    {
                        Result = false,
                        Message = response.Message
                    }, JsonRequestBehavior.AllowGet);


                model = response.Response;
            }
            else
            {
                model = new TopicModel();
                model.IsFromMeeting = isFromMeeting;
            }

            // Ajax callers get the layout-free partial view; other requests get the full page.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(TopicModel model)
        {
            // Invalid posts return the model errors without touching the API or the disk.
            if (!ModelState.IsValid)
            {
                return Json(new {Result = false, Message = GetModelError()});
            }

            try
            {
                // A code selects edit (code 42 calls EditTopic(model, 42)); a null code adds the
                // topic.
                if (model.TopicCode != null)
                {
                    var response = await _apiMeetingService.EditTopic(model, model.TopicCode);
                    if (response.IsSucceded)
                    {
                        // SaveFile receives the model returned by the API, not the posted one, so
                        // the folder follows the code the API hands back. If SaveFile throws, the
                        // catch below logs it and the client gets the general error even though
                        // the topic is already saved.
                        SaveFile(response.Response);
                    }

                    return response.IsSucceded
                        ? Json(new {Result = true, ShowAfterMetting = model.IsFromMeeting, Message = ValidationMessageRes.SaveSuccess})
                        : Json(new {Result = false, Message = response.Message});
                }
                else
                {
                    var response = await _apiMeetingService.AddTopic(model);
                    if (response.IsSucceded)
                    {
                        SaveFile(response.Response);
                    }

                    return response.IsSucceded
                        ? Json(new
                            {Result = true, ShowAfterMetting = model.IsFromMeeting, Message = ValidationMessageRes.SaveSuccess})
                        : Json(new {Result = false, Message = response.Message});
                }
            }
            catch (System.Exception ex)
            {
                // Both API calls and file moves can throw into this handler; the error is logged
                // and the general error returned.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save  Topic Error");
            }

            return Json(new {Result = false, Message = ValidationMessageRes.GeneralError});
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // A refused removal returns the API's message; exceptions end in the general
                // error.
                var response = await _apiMeetingService.RemoveTopic(id);
                return response.IsSucceded
                    ? Json(new {Result = true, Message = ValidationMessageRes.DeleteSuccess})
                    : Json(new {Result = false, Message = response.Message});
            }
            catch (System.Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete  Topic Error");
            }

            return Json(new {Result = false, Message = ValidationMessageRes.GeneralError});
        }

        /// <summary>
        /// Folder name example: TopicCode 42 gives a folder named 0000042 under the branch's
        /// MeetingTopic path, and a null code gives 0000000 through GetValueOrDefault.
        /// </summary>
        private void SaveFile(TopicModel model)
        {
            string serverPath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.MeetingFolder + "/MeetingTopic"),
                model.TopicCode.GetValueOrDefault().ToString("0000000"));

            // Keeps only the last path segment, so "a/b/report.pdf" becomes "report.pdf"; a null
            // or empty Attachment skips the move.
            string attachmentName = Path.GetFileName(model.Attachment);

            if (!string.IsNullOrEmpty(attachmentName))
            {
                string oldPath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName),
                    attachmentName);
                string newPath = Path.Combine(serverPath, attachmentName);

                // With no temp file nothing is moved, and a file of the same name already in the
                // topic folder survives the cleanup below.
                if (System.IO.File.Exists(oldPath))
                {
                    if (!Directory.Exists(serverPath))
                    {
                        Directory.CreateDirectory(serverPath);
                    }

                    // File.Move does not overwrite, so an existing file of that name is deleted
                    // first to let a new upload replace it.
                    if (System.IO.File.Exists(newPath))
                    {
                        System.IO.File.Delete(newPath);
                    }

                    System.IO.File.Move(oldPath, newPath);
                }
            }

            // Cleanup keeps only the file named by the attachment. With no attachment name every
            // file here is deleted, so clearing the attachment also removes the stored file.
            if (Directory.Exists(serverPath))
            {
                var dir = new DirectoryInfo(serverPath);
                var files = dir.GetFiles();
                foreach (var file in files.Where(file => attachmentName != file.Name))
                {
                    file.Delete();
                }
            }
        }

        /// <summary>
        /// No OutputCache here, so every request reaches the API.
        /// </summary>
        public async Task<ActionResult> GetTopic()
        {
            var response = await _apiMeetingService.GetTopic();
            if (!response.IsSucceded)
                return Json(new
                {
                    Result = false,
                    Message = response.Message
                }, JsonRequestBehavior.AllowGet);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }


        #endregion
    }
}
