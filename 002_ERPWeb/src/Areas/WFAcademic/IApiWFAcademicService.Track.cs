using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.WorkFlow;
using Models.WorkFlow.AcademicDto;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WFAcademic
{
    /// <summary>The academic calls of the workflow's employee track screens (ApiWFAcademicService implements them).</summary>
    public partial interface IApiWFAcademicService
    {
        Task<WebApiResponse<List<AcademicTrackTypeModel>>> GetAcademicTrackType(int employeeCode, int requestTypeId);
        Task<WebApiResponse<List<SubContractGroupModel>>> GetSubContractGroupForEmployee(int employeeCode, int requestTypeId, DateTime requestDate);
        Task<WebApiResponse<List<AssignmentModel>>> GetAssignmentForEmployee(int employeeCode, int subContractGroupCode);
    }
}
