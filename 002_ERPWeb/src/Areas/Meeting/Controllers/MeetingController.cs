/*
 * Backs the meeting screens: a paged grid, a create/edit form, delete, and a cached branch lookup,
 * all served through the meeting API service. While a form is open, its topics and members live in
 * two dictionaries kept in TempData. Opening the form reloads both from the API. The add, remove
 * and read actions then change and list those entries across requests, and the POST Save merges
 * any that were not posted into the model before saving. Failed API calls come back as JSON with a
 * false status rather than as exceptions.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Meeting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.WebPages;

namespace ERPWeb.Areas.Meeting.Controllers
{
    using Models = global::Models;
    public class MeetingController : BaseController
    {
        private readonly IApiMeetingService _apiMeetingService;

        /// <summary>
        /// Topic entries for the open form, keyed by topic code. Peek reads the entry without
        /// marking it for deletion, so it survives across requests. A missing entry gives a new
        /// empty dictionary that is not stored until the setter runs.
        /// </summary>
        private Dictionary<int, TopicModel> MeetingTopicModelList
        {
            get { return TempData.Peek("MeetingTopicModelList") as Dictionary<int, TopicModel> ?? new Dictionary<int, TopicModel>(); }
            set { TempData["MeetingTopicModelList"] = value; }
        }
        /// <summary>
        /// Member entries for the open form, keyed by member code, with the same Peek and fallback
        /// behaviour as the topic list.
        /// </summary>
        private Dictionary<int, MemberModel> MemberModelList
        {
            get { return TempData.Peek("MemberModelList") as Dictionary<int, MemberModel> ?? new Dictionary<int, MemberModel>(); }
            set { TempData["MemberModelList"] = value; }
        }

        public MeetingController(IApiMeetingService apiWorkFlowAcademicService)
        {
            _apiMeetingService = apiWorkFlowAcademicService;
        }

        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {

            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Meeting_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // Turns the Kendo grid's page, sort and filter request into the paging request the API
            // expects.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiMeetingService.Meeting_Read(search);
            // A failure goes through ResponseFailedMessage with the API's status code. A success
            // converts the API's paging result back into a Kendo DataSourceResult.
            if (!response.IsSucceded)
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            MeetingModel model;
            if (id.HasValue)
            {
                var response = await _apiMeetingService.GetMeeting(id);
                if (!response.IsSucceded)
                    return Json(new { status = false, message = response.Message }, JsonRequestBehavior.AllowGet);
                model = response.Response;
                // A meeting with no code loads with code 0, the same code the new-meeting branch
                // uses.
                await FillMeetingTopicList(model.MeetingCode.GetValueOrDefault());
                await FillMeetingMemberMeetingList(model.MeetingCode.GetValueOrDefault());
            }
            else
            {
                // A new form still resets both TempData lists, so entries left over from an
                // earlier meeting do not carry into it.
                await FillMeetingTopicList(0);
                await FillMeetingMemberMeetingList(0);
                var responseNextMeetingNo = await _apiMeetingService.GetNextMeetingNo();
                // The next number is turned into text. For example, 15 from the API becomes
                // MeetingNo "15".
                model = new MeetingModel
                {
                    MeetingNo = responseNextMeetingNo.Response.ToString()

                };
            }


            return View(model);
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(MeetingModel model)
        {
            // An invalid model returns its errors without any call to the API.
            if (!ModelState.IsValid)
            {
                return Json(new { Status = false, Error = GetModelError() });
            }
            try
            {
                // The topics and members listed in TempData go with the meeting, besides those posted.
                model.MeetingTopics.AddRange(MeetingTopicModelList.Keys.Where(p => !model.MeetingTopics.Any(t => t.TopicCode == p)).Select(p => new MeetingTopicModel { TopicCode = p }).ToList());
                // Example: posted members {3} and TempData keys {3, 5} add only 5. If either
                // posted list is null, AddRange throws and the catch returns GeneralError.
                model.MeetingMembers.AddRange(MemberModelList.Keys.Where(p => !model.MeetingMembers.Any(m => m.MemberCode == p)).Select(p => new MeetingMemberModel { MemberCode = p }).ToList());
                // A MeetingCode means the meeting already exists and is edited under that code; no
                // code means a new meeting is added.
                if (model.MeetingCode.HasValue)
                {
                    var response = await _apiMeetingService.EditMeeting(model, model.MeetingCode);

                    return response.IsSucceded ? Json(new { Status = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : Json(new { Status = false, Error = response.Message });
                }
                else
                {
                    var response = await _apiMeetingService.AddMeeting(model);
                    return response.IsSucceded ? Json(new { Status = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                        : Json(new { Status = false, Error = response.Message });

                }
            }
            catch (Exception ex)
            {
                // The full exception is logged, and the client gets only the generic error
                // message.
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save   Meeting Error", false);
                return Json(new { Status = false, Error = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }

        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiMeetingService.RemoveMeeting(id);
                return response.IsSucceded ? Json(new { Status = true, Message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess }) : Json(new { Status = false, Error = response.Message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete  Meeting Error", false);
                return Json(new { Status = false, Error = Models.Base.Resources.ValidationMessageRes.GeneralError });
            }
        }

        /// <summary>
        /// Output caching serves the same branch list for 60 seconds, so branch changes can take
        /// that long to show up.
        /// </summary>
        [OutputCacheAttribute(Duration = 60)]
        public async Task<ActionResult> GetBranch()
        {
            var response = await _apiMeetingService.GetBranch();
            if (!response.IsSucceded)
                return Json(new { status = false, message = response.Message }, JsonRequestBehavior.AllowGet);

            return Json(response.Response, JsonRequestBehavior.AllowGet);

        }


        public ActionResult MeetingTopic_Read([DataSourceRequest] DataSourceRequest request)
        {

            // Paging and sorting run in memory over the TempData entries through Kendo's
            // ToDataSourceResult, not through the API.
            return Json(MeetingTopicModelList.Select(p => p.Value).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        public async Task<ActionResult> AddMeetingTopic(int topicCode)
        {
            // The topic is fetched from the API so its names are current before it goes into the
            // list.
            var response = await _apiMeetingService.GetTopic(topicCode);
            if (!response.IsSucceded)
                return Json(new { status = false, message = response.Message }, JsonRequestBehavior.AllowGet);

            var list = MeetingTopicModelList;
            // The indexer replaces an entry with the same key, so adding a topic already in the
            // list keeps a single entry for it.
            list[topicCode] = new TopicModel { TopicCode = response.Response.TopicCode, Name = response.Response.Name, Arabic_Name = response.Response.Arabic_Name };

            // Writing the dictionary back stores it in TempData. This matters when the getter
            // returned a new empty dictionary, which would otherwise be lost.
            MeetingTopicModelList = list;
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        public JsonResult RemoveMeetingTopic(int topicCode)
        {
            if (MeetingTopicModelList.ContainsKey(topicCode))
                MeetingTopicModelList.Remove(topicCode);

            // Returns true whether or not the code was in the list.
            return Json(true, JsonRequestBehavior.AllowGet);
        }
        public ActionResult Member_Read([DataSourceRequest] DataSourceRequest request)
        {

            return Json(MemberModelList.Select(p => p.Value).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        public async Task<ActionResult> AddMeetingMember(int memberCode)
        {
            var response = await _apiMeetingService.GetMember(memberCode);
            if (!response.IsSucceded)
                return Json(new { status = false, message = response.Message }, JsonRequestBehavior.AllowGet);

            var list = MemberModelList;
            // A member already in the list is replaced, as with topics.
            list[memberCode] = new MemberModel { MemberCode = response.Response.MemberCode, Name = response.Response.Name, Arabic_Name = response.Response.Arabic_Name };

            MemberModelList = list;
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        public JsonResult RemoveMeetingMember(int memberCode)
        {
            if (MemberModelList.ContainsKey(memberCode))
                MemberModelList.Remove(memberCode);

            return Json(true, JsonRequestBehavior.AllowGet);
        }

        public async Task<int> GetNextMeetingNo()
        {
            var response = await _apiMeetingService.GetNextMeetingNo();
            // Returns the service's number as it stands, without looking at IsSucceded.
            return response.Response;
        }
        private async Task FillMeetingTopicList(int meetingTopicCode)
        {

            // Clearing first leaves the list empty rather than holding the previous meeting's
            // entries if the fetch throws.
            MeetingTopicModelList = null;
            var response = await _apiMeetingService.GetTopicByMeetingCode(meetingTopicCode);
            var listTopic = response.Response;

            var Topics = new List<TopicModel>();
            // A null response, such as one from a failed call, gives an empty list.
            if (listTopic != null)
            {
                Topics = listTopic;
            }

            // A topic with a null code gets key 0, and two topics with the same code make
            // ToDictionary throw.
            MeetingTopicModelList = Topics.ToDictionary(p => p.TopicCode.GetValueOrDefault(), p => p);

        }
        private async Task FillMeetingMemberMeetingList(int meetingCode)
        {

            // Clears the member list, like the topic list, before it is reloaded.
            MemberModelList = null;
            var response = await _apiMeetingService.GetMeetingMemberByMeetingCode(meetingCode);
            var listMember = response.Response;
            var members = new List<MemberModel>();
            if (listMember != null)
            {
                members = listMember;
            }

            // A member with a null code gets key 0, and duplicate member codes make ToDictionary
            // throw.
            MemberModelList = members.ToDictionary(p => p.MemberCode.GetValueOrDefault(), p => p);

        }

    }
}
