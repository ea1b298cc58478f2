namespace ERPWeb.Areas.Meeting
{
	using global::Models.Base;
	using global::Models.Meeting;
	using BranchModel = global::Models.Meeting.BranchModel;
	using SST.Integration.Dto;
	using SSTArchitectureBase.Paging;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	/// <summary>
	/// The meeting service's calls (topics, types, places, members, member categories and types, branches, meetings),
	/// as ApiMeetingService makes them; Unity hands it to the Meeting controllers.
	/// </summary>
	public interface IApiMeetingService
	{
		Task<WebApiResponse<IList<TopicModel>>> GetTopic();
		Task<WebApiResponse<PagingResult<TopicModel>>> GetTopic_read(QuickSearchModel search);
		Task<WebApiResponse<TopicModel>> GetTopic(object key);
		Task<WebApiResponse<TopicModel>> AddTopic(TopicModel model);
		Task<WebApiResponse<TopicModel>> EditTopic(TopicModel model, object key);
		Task<WebApiResponse<bool>> RemoveTopic(object key);
		Task<WebApiResponse<List<TopicModel>>> GetTopicByMeetingCode(int meetingTopicCode);
		Task<WebApiResponse<PagingResult<TypeModel>>> GetType_read(QuickSearchModel search);
		Task<WebApiResponse<IList<TypeModel>>> GetType();
		Task<WebApiResponse<TypeModel>> GetType(object key);
		Task<WebApiResponse<TypeModel>> AddType(TypeModel model);
		Task<WebApiResponse<TypeModel>> EditType(TypeModel model, object key);
		Task<WebApiResponse<bool>> RemoveType(object key);
		Task<WebApiResponse<PagingResult<PlaceModel>>> GetPlace_read(QuickSearchModel search);
		Task<WebApiResponse<IList<PlaceModel>>> GetPlace();
		Task<WebApiResponse<PlaceModel>> GetPlace(object key);
		Task<WebApiResponse<PlaceModel>> AddPlace(PlaceModel model);
		Task<WebApiResponse<PlaceModel>> EditPlace(PlaceModel model, object key);
		Task<WebApiResponse<bool>> RemovePlace(object key);
		Task<WebApiResponse<IList<MemberModel>>> GetMember();
		Task<WebApiResponse<PagingResult<MemberModel>>> Member_Read(QuickSearchModel search);
		Task<WebApiResponse<MemberModel>> GetMember(object key);
		Task<WebApiResponse<MemberModel>> AddMember(MemberModel model);
		Task<WebApiResponse<MemberModel>> EditMember(MemberModel model, object key);
		Task<WebApiResponse<bool>> RemoveMember(object key);
		Task<WebApiResponse<IList<MemberModel>>> GetAllMeetingSecretaries();
		Task<WebApiResponse<List<MemberModel>>> GetMeetingMemberByMeetingCode(int meetingCode);
		Task<WebApiResponse<PagingResult<MemberCategoryModel>>> MemberCategory_Read(QuickSearchModel search);
		Task<WebApiResponse<IList<MemberCategoryModel>>> GetMemberCategory();
		Task<WebApiResponse<MemberCategoryModel>> GetMemberCategory(object key);
		Task<WebApiResponse<MemberCategoryModel>> AddMemberCategory(MemberCategoryModel model);
		Task<WebApiResponse<MemberCategoryModel>> EditMemberCategory(MemberCategoryModel model, object key);
		Task<WebApiResponse<bool>> RemoveMemberCategory(object key);
		Task<WebApiResponse<IList<BranchModel>>> GetBranch();
		Task<WebApiResponse<PagingResult<BranchModel>>> Branch_Read(QuickSearchModel search);
		Task<WebApiResponse<BranchModel>> GetBranch(object key);
		Task<WebApiResponse<BranchModel>> AddBranch(BranchModel model);
		Task<WebApiResponse<BranchModel>> EditBranch(BranchModel model, object key);
		Task<WebApiResponse<bool>> RemoveBranch(object key);
		Task<WebApiResponse<IList<MeetingModel>>> GetMeeting();
		Task<WebApiResponse<PagingResult<MeetingModel>>> Meeting_Read(QuickSearchModel search);
		Task<WebApiResponse<MeetingModel>> GetMeeting(object key);
		Task<WebApiResponse<MeetingModel>> AddMeeting(MeetingModel model);
		Task<WebApiResponse<MeetingModel>> EditMeeting(MeetingModel model, object key);
		Task<WebApiResponse<bool>> RemoveMeeting(object key);
		Task<WebApiResponse<IList<MemberTypeModel>>> GetMemberType();
		Task<WebApiResponse<PagingResult<MemberTypeModel>>> MemberType_Read(QuickSearchModel search);
		Task<WebApiResponse<MemberTypeModel>> GetMemberType(object key);
		Task<WebApiResponse<MemberTypeModel>> AddMemberType(MemberTypeModel model);
		Task<WebApiResponse<MemberTypeModel>> EditMemberType(MemberTypeModel model, object key);
		Task<WebApiResponse<bool>> RemoveMemberType(object key);
		Task<WebApiResponse<int>> GetNextMeetingNo();
	}
}
