using System.Threading.Tasks;
using Models.Common;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow
{
    /// <summary>The calls of the shared page frame (SharedLayoutController).</summary>
    public partial interface IApiWorkFlowService
    {
        Task<WebApiResponse<CircularsDecisionNotificationModel>> GetCircularsDecisionNotifications();
    }
}
