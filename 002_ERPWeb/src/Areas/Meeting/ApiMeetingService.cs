/*
 * Passes each meeting-module operation to the ERP web API through the injected IIntegrationManager
 * and returns its WebApiResponse unchanged. Each call looks up the target API again from the
 * current user's client, so no address is cached and each request goes to whichever user's client
 * is current when it runs. Topic, Type, Place, Member, MemberCategory, Branch, Meeting and
 * MemberType all follow one pattern. A plain Get returns the full list, and a POST of a
 * QuickSearchModel to a search endpoint returns one page. Get with a key returns one record; Post
 * adds, Put edits and Delete returns a bool. EditMeeting is the only method that changes its input
 * before sending it.
 */
namespace ERPWeb.Areas.Meeting
{
	using ERPWeb.Helper;
	using global::Models.Base;
	using global::Models.Meeting;
	using BranchModel = global::Models.Meeting.BranchModel;
	using global::Models.SSTWebClients;
	using SST.Integration;
	using SST.Integration.Dto;
	using SSTArchitectureBase.Paging;
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	/// <summary>
	/// Keeps no per-request data of its own: the only instance field is the manager set in the
	/// constructor, and the user context is read from CommonHelper inside each method.
	/// </summary>
	public class ApiMeetingService : IApiMeetingService
	{
		#region Private Fields

		/// <summary>
		/// Sends the HTTP calls; each overload used here takes the resolved base API and an
		/// endpoint constant, optionally followed by a body and/or a key.
		/// </summary>
		private readonly IIntegrationManager _integrationManager;
		/// <summary>
		/// The pattern puts the month before the day and uses HH for a 24-hour clock with seconds,
		/// so text in this pattern does not match day-first formats.
		/// </summary>
		private const string _dateTimeFormat = "MM/dd/yyyy HH:mm:ss";

		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// The manager arrives by constructor injection and is not checked for null.
		/// </summary>
		public ApiMeetingService(IIntegrationManager integrationManager)
		{
			// A null argument is stored as is and would only fail, with a NullReferenceException,
			// at the first method that dereferences it.
			_integrationManager = integrationManager;
		}

		#endregion Public Constructors

		#region Public Methods and Operators

		/// <summary>
		/// Get Topic
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<IList<TopicModel>>> GetTopic()
		{
			// Returns every topic in one response; GetTopic_read is the paged alternative for
			// large sets.
			return await _integrationManager.Get<IList<TopicModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Topic);
		}

		/// <summary>
		/// Get Topic by pagination
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<PagingResult<TopicModel>>> GetTopic_read(QuickSearchModel search)
		{
			// The search model is the POST body for the TopicSearch endpoint, and the PagingResult
			// from the server is returned as it arrives.
			return await _integrationManager.Post<QuickSearchModel, PagingResult<TopicModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.TopicSearch, search);
		}

		/// <summary>
		/// Get specific Topic
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<TopicModel>> GetTopic(object key)
		{
			// The key object is handed on untouched as the record identifier on the Topic
			// endpoint, so its runtime type is whatever the caller passed.
			return await _integrationManager.Get<TopicModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Topic, key);
		}

		/// <summary>
		/// Add new Topic
		/// </summary>
		/// <param name="model">TopicModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<TopicModel>> AddTopic(TopicModel model)
		{
			// Posts the whole model to the Topic endpoint, the same one used for reads, so the
			// HTTP verb alone chooses the operation.
			return await _integrationManager.Post<TopicModel, TopicModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Topic, model);
		}

		/// <summary>
		/// Edit Topic
		/// </summary>
		/// <param name="model">TopicModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<TopicModel>> EditTopic(TopicModel model, object key)
		{
			// The Put is addressed by model.TopicCode, not by the key argument, so the model must
			// already carry the code of the record being edited.
			return await _integrationManager.Put<TopicModel, TopicModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Topic, model, model.TopicCode);
		}

		/// <summary>
		/// Remove Topic
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<bool>> RemoveTopic(object key)
		{
			// Deletes by the given key on the Topic endpoint; the bool inside the response is the
			// value the server returns.
			return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Topic, key);
		}
		/// <summary>
		/// Gets the topics linked to one meeting; the meeting code goes to a dedicated endpoint as
		/// its key, and the result type is a concrete List rather than IList.
		/// </summary>
		public async Task<WebApiResponse<List<TopicModel>>> GetTopicByMeetingCode(int meetingTopicCode)
		{
			return await _integrationManager.Get<List<TopicModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetTopicByMeetingCode,meetingTopicCode);
		}
		#region Type


		/// <summary>
		/// Get Type by pagination
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<PagingResult<TypeModel>>> GetType_read(QuickSearchModel search)
		{
			// Paged Type search: the QuickSearchModel is posted to TypeSearch and the PagingResult
			// comes back unaltered.
			return await _integrationManager.Post<QuickSearchModel, PagingResult<TypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.TypeSearch, search);
		}

		/// <summary>
		/// Get Type
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<IList<TypeModel>>> GetType()
		{
			// Unpaged: every Type record in one response.
			return await _integrationManager.Get<IList<TypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Type);
		}

		/// <summary>
		/// Get specific Type
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<TypeModel>> GetType(object key)
		{
			// Single Type by key on the same endpoint the list call uses; the key type is left to
			// the caller.
			return await _integrationManager.Get<TypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Type, key);
		}

		/// <summary>
		/// Add new Type
		/// </summary>
		/// <param name="model">TypeModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<TypeModel>> AddType(TypeModel model)
		{
			// Creates a Type by posting the full model to the Type endpoint.
			return await _integrationManager.Post<TypeModel, TypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Type, model);
		}

		/// <summary>
		/// Edit Type
		/// </summary>
		/// <param name="model">TypeModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<TypeModel>> EditType(TypeModel model, object key)
		{
			// The record is addressed by model.TypeCode, so TypeCode must be set to the target
			// record's code before the call.
			return await _integrationManager.Put<TypeModel, TypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Type, model, model.TypeCode);
		}

		/// <summary>
		/// Remove Type
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<bool>> RemoveType(object key)
		{
			// Removes the Type identified by key and returns the server's bool.
			return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Type, key);
		}

		#endregion

		#region Place

		/// <summary>
		/// Get Place by pagination
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<PagingResult<PlaceModel>>> GetPlace_read(QuickSearchModel search)
		{
			// Paged Place search posted to PlaceSearch.
			return await _integrationManager.Post<QuickSearchModel, PagingResult<PlaceModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.PlaceSearch, search);
		}

		/// <summary>
		/// Get Place
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<IList<PlaceModel>>> GetPlace()
		{
			// Whole Place list in one call.
			return await _integrationManager.Get<IList<PlaceModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Place);
		}

		/// <summary>
		/// Get specific Place
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<PlaceModel>> GetPlace(object key)
		{
			// One Place by key, passed through unconverted.
			return await _integrationManager.Get<PlaceModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Place, key);
		}

		/// <summary>
		/// Add new Place
		/// </summary>
		/// <param name="model">PlaceModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<PlaceModel>> AddPlace(PlaceModel model)
		{
			// New Place posted as the request body.
			return await _integrationManager.Post<PlaceModel, PlaceModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Place, model);
		}

		/// <summary>
		/// Edit Place
		/// </summary>
		/// <param name="model">PlaceModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<PlaceModel>> EditPlace(PlaceModel model, object key)
		{
			// Put targets model.PlaceCode, so the model must identify the record it replaces.
			return await _integrationManager.Put<PlaceModel, PlaceModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Place, model, model.PlaceCode);
		}

		/// <summary>
		/// Remove Place
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<bool>> RemovePlace(object key)
		{
			// Deletes the Place with this key.
			return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Place, key);
		}

		#endregion

		#region Member


		/// <summary>
		/// Get Member
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<IList<MemberModel>>> GetMember()
		{
			// Member reads and writes all go to the gMember endpoint; only the paged search uses a
			// separate one.
			return await _integrationManager.Get<IList<MemberModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.gMember);
		}

		/// <summary>
		/// Get Member by pagination
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<PagingResult<MemberModel>>> Member_Read(QuickSearchModel search)
		{
			// Paged Member search posted to MemberSearch.
			return await _integrationManager.Post<QuickSearchModel, PagingResult<MemberModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MemberSearch, search);
		}

		/// <summary>
		/// Get specific Member
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<MemberModel>> GetMember(object key)
		{
			// One member by key on gMember.
			return await _integrationManager.Get<MemberModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.gMember, key);
		}

		/// <summary>
		/// Add new Member
		/// </summary>
		/// <param name="model">MemberModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<MemberModel>> AddMember(MemberModel model)
		{
			// Adds a member by posting the model to gMember.
			return await _integrationManager.Post<MemberModel, MemberModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.gMember, model);
		}

		/// <summary>
		/// Edit Member
		/// </summary>
		/// <param name="model">MemberModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<MemberModel>> EditMember(MemberModel model, object key)
		{
			// The target record comes from model.MemberCode, so it must hold the code of the
			// member being edited.
			return await _integrationManager.Put<MemberModel, MemberModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.gMember, model, model.MemberCode);
		}

		/// <summary>
		/// Remove Member
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<bool>> RemoveMember(object key)
		{
			// Deletes the member with this key through gMember.
			return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.gMember, key);
		}

		/// <summary>
		/// Same MemberModel shape as ordinary members but a separate endpoint; this method filters
		/// nothing, so the endpoint alone decides which members come back.
		/// </summary>
		public async Task<WebApiResponse<IList<MemberModel>>> GetAllMeetingSecretaries()
		{
			return await _integrationManager.Get<IList<MemberModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetAllMeetingSecretaries);
		}

		/// <summary>
		/// Members attending one meeting; the int is sent as the key and the result is a concrete
		/// List.
		/// </summary>
		public async Task<WebApiResponse<List<MemberModel>>> GetMeetingMemberByMeetingCode(int meetingCode)
		{
			return await _integrationManager.Get<List<MemberModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetMeetingMemberByMeetingCode, meetingCode);
		}
		#endregion

		#region MemberCategory

		#region MemberCategory


		/// <summary>
		/// Get MemberCategory by pagination
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<PagingResult<MemberCategoryModel>>> MemberCategory_Read(QuickSearchModel search)
		{
			// Paged MemberCategory search posted to MemberCategorySearch.
			return await _integrationManager.Post<QuickSearchModel, PagingResult<MemberCategoryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MemberCategorySearch, search);
		}

		/// <summary>
		/// Get MemberCategory
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<IList<MemberCategoryModel>>> GetMemberCategory()
		{
			// All member categories in one response.
			return await _integrationManager.Get<IList<MemberCategoryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MemberCategory);
		}

		/// <summary>
		/// Get specific MemberCategory
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<MemberCategoryModel>> GetMemberCategory(object key)
		{
			// One category by key.
			return await _integrationManager.Get<MemberCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MemberCategory, key);
		}

		/// <summary>
		/// Add new MemberCategory
		/// </summary>
		/// <param name="model">MemberCategoryModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<MemberCategoryModel>> AddMemberCategory(MemberCategoryModel model)
		{
			// Adds a category by posting the model.
			return await _integrationManager.Post<MemberCategoryModel, MemberCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MemberCategory, model);
		}

		/// <summary>
		/// Edit MemberCategory
		/// </summary>
		/// <param name="model">MemberCategoryModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<MemberCategoryModel>> EditMemberCategory(MemberCategoryModel model, object key)
		{
			// Addressed by model.MemberCategoryCode, so it must be set to the category being
			// replaced.
			return await _integrationManager.Put<MemberCategoryModel, MemberCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MemberCategory, model, model.MemberCategoryCode);
		}

		/// <summary>
		/// Remove MemberCategory
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<bool>> RemoveMemberCategory(object key)
		{
			// Removes the category with this key.
			return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MemberCategory, key);
		}

		#endregion

		#endregion

		#region Branch


		/// <summary>
		/// Get Branch
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<IList<BranchModel>>> GetBranch()
		{
			// BranchModel here is the using alias to the Meeting models' type; an alias takes
			// precedence over the namespace imports, so each Branch method binds to that type even
			// if an imported namespace has a BranchModel too.
			return await _integrationManager.Get<IList<BranchModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Branch);
		}

		/// <summary>
		/// Get Branch by pagination
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<PagingResult<BranchModel>>> Branch_Read(QuickSearchModel search)
		{
			// Paged Branch search posted to BranchSearch.
			return await _integrationManager.Post<QuickSearchModel, PagingResult<BranchModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.BranchSearch, search);
		}

		/// <summary>
		/// Get specific Branch
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<BranchModel>> GetBranch(object key)
		{
			// One branch by key.
			return await _integrationManager.Get<BranchModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Branch, key);
		}

		/// <summary>
		/// Add new Branch
		/// </summary>
		/// <param name="model">BranchModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<BranchModel>> AddBranch(BranchModel model)
		{
			// Adds a branch by posting the model.
			return await _integrationManager.Post<BranchModel, BranchModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Branch, model);
		}

		/// <summary>
		/// Edit Branch
		/// </summary>
		/// <param name="model">BranchModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<BranchModel>> EditBranch(BranchModel model, object key)
		{
			// Addressed by model.BranchCode, so the model must carry the branch's code.
			return await _integrationManager.Put<BranchModel, BranchModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Branch, model, model.BranchCode);
		}

		/// <summary>
		/// Remove Branch
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<bool>> RemoveBranch(object key)
		{
			// Deletes the branch with this key.
			return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Branch, key);
		}

		#endregion

		#region Meeting


		/// <summary>
		/// Get Meeting
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<IList<MeetingModel>>> GetMeeting()
		{
			// Every meeting in one response, with no paging.
			return await _integrationManager.Get<IList<MeetingModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Meeting);
		}

		/// <summary>
		/// Get Meeting by pagination
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<PagingResult<MeetingModel>>> Meeting_Read(QuickSearchModel search)
		{
			// Paged Meeting search posted to MeetingSearch.
			return await _integrationManager.Post<QuickSearchModel, PagingResult<MeetingModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MeetingSearch, search);
		}

		/// <summary>
		/// Get specific Meeting
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<MeetingModel>> GetMeeting(object key)
		{
			// One meeting by key on the Meeting endpoint.
			return await _integrationManager.Get<MeetingModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Meeting, key);
		}

		/// <summary>
		/// Add new Meeting
		/// </summary>
		/// <param name="model">MeetingModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<MeetingModel>> AddMeeting(MeetingModel model)
		{
			// Adds a meeting with its child lists in one POST body; this method sets no child
			// MeetingCode, unlike EditMeeting.
			return await _integrationManager.Post<MeetingModel, MeetingModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Meeting, model);
		}

		/// <summary>
		/// Edit Meeting
		/// </summary>
		/// <param name="model">MeetingModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<MeetingModel>> EditMeeting(MeetingModel model, object key)
		{
			// Before the Put, each branch, topic, member and category link is stamped with the
			// key's meeting code; for key "42", every child ends up with MeetingCode 42.
			// Convert.ToInt32 runs inside the lambda once per element, so a key that is not
			// numeric throws FormatException only when some list has items. A null key gives 0,
			// and a null list throws NullReferenceException here.
			model.MeetingBranchs.ForEach(p => { p.MeetingCode = Convert.ToInt32(key); });
			model.MeetingTopics.ForEach(p => { p.MeetingCode = Convert.ToInt32(key); });
			model.MeetingMembers.ForEach(p => { p.MeetingCode = Convert.ToInt32(key); });
			model.MeetingCategories.ForEach(p => { p.MeetingCode = Convert.ToInt32(key); });
			// The URL uses model.MeetingCode while the children were stamped from key, so both
			// must be the same meeting code for the links to match the record being replaced.
			return await _integrationManager.Put<MeetingModel, MeetingModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Meeting, model, model.MeetingCode);
		}

		/// <summary>
		/// Remove Meeting
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<bool>> RemoveMeeting(object key)
		{
			// Deletes the meeting with this key.
			return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.Meeting, key);
		}

		#endregion

		#region MemberType


		/// <summary>
		/// Get MemberType
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<IList<MemberTypeModel>>> GetMemberType()
		{
			// Every MemberType in one response.
			return await _integrationManager.Get<IList<MemberTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MemberType);
		}

		/// <summary>
		/// Get MemberType by pagination
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiResponse<PagingResult<MemberTypeModel>>> MemberType_Read(QuickSearchModel search)
		{
			// Paged MemberType search posted to MemberTypeSearch.
			return await _integrationManager.Post<QuickSearchModel, PagingResult<MemberTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MemberTypeSearch, search);
		}

		/// <summary>
		/// Get specific MemberType
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<MemberTypeModel>> GetMemberType(object key)
		{
			// One MemberType by key.
			return await _integrationManager.Get<MemberTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MemberType, key);
		}

		/// <summary>
		/// Add new MemberType
		/// </summary>
		/// <param name="model">MemberTypeModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<MemberTypeModel>> AddMemberType(MemberTypeModel model)
		{
			// Adds a MemberType by posting the model.
			return await _integrationManager.Post<MemberTypeModel, MemberTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MemberType, model);
		}

		/// <summary>
		/// Edit MemberType
		/// </summary>
		/// <param name="model">MemberTypeModel</param>
		/// <returns></returns>
		public async Task<WebApiResponse<MemberTypeModel>> EditMemberType(MemberTypeModel model, object key)
		{
			// Addressed by model.MemberTypeCode, so it must hold the code of the type being
			// edited.
			return await _integrationManager.Put<MemberTypeModel, MemberTypeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MemberType, model, model.MemberTypeCode);
		}

		/// <summary>
		/// Remove MemberType
		/// </summary>
		/// <param name="key">Code</param>
		/// <returns></returns>
		public async Task<WebApiResponse<bool>> RemoveMemberType(object key)
		{
			// Removes the MemberType with this key.
			return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.MemberType, key);
		}

		#endregion
		/// <summary>
		/// Asks the server for the next meeting number as a bare int; the value is not computed
		/// here from existing meetings.
		/// </summary>
		public async Task<WebApiResponse<int>> GetNextMeetingNo()
		{
			return await _integrationManager.Get<int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.ERP), ApiEndPoints.GetNextMeetingNo);
		}
		#endregion Public Methods and Operators
	}
}
