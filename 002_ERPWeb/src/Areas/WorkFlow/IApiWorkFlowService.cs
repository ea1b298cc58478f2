using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Base;
using Models.Common;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow
{
    /// <summary>
    /// The workflow web API as the controllers see it (<see cref="ApiWorkFlowService"/> implements it, Unity hands it out).
    /// Partial: each group of screens declares the calls it makes in its own file.
    /// </summary>
    public partial interface IApiWorkFlowService
    {
        Task<WebApiResponse<IList<CircularsDecisionTypeModel>>> GetCircularsDecisionTypeList();
        Task<WebApiResponse<List<CircularsDecisionTypeModel>>> CircularsDecisionType_Read(QuickSearchModel search);
        Task<WebApiResponse<CircularsDecisionTypeModel>> GetCircularsDecisionType(object key);
        Task<WebApiResponse<CircularsDecisionTypeModel>> AddCircularsDecisionType(CircularsDecisionTypeModel model);
        Task<WebApiResponse<CircularsDecisionTypeModel>> EditCircularsDecisionType(CircularsDecisionTypeModel model, object key);
        Task<WebApiResponse<bool>> RemoveCircularsDecisionType(object key);
        Task<WebApiResponse<List<CircularsDecisionModel>>> CircularsDecision_Read(QuickSearchModel search);
        Task<WebApiResponse<List<CircularsDecisionModel>>> CircularsDecisionEmployee_Read(CircularsDecisionEmployee search);
        Task<WebApiResponse<CircularsDecisionModel>> GetCircularsDecision(object key);
        Task<WebApiResponse<CircularsDecisionModel>> AddCircularsDecision(CircularsDecisionModel model);
        Task<WebApiResponse<CircularsDecisionModel>> EditCircularsDecision(CircularsDecisionModel model, object key);
        Task<WebApiResponse<bool>> RemoveCircularsDecision(object key);
        Task<WebApiResponse<bool>> ResendEmailCircularsDecision(int circularsDecisionCode);
        Task<WebApiResponse<List<CircularsDecisionEmployeeModel>>> GetCircularsDecisionEmployeesSearch(CircularsDecisionEmployeeSearch search);
        Task<WebApiResponse<bool>> MarkIsRead(int circularsDecisionCode);
    }
}
