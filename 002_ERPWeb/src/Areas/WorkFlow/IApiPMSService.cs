using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.PMS;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow
{
    /// <summary>The performance API calls the target request screens make (measure categories and an employee's targets).</summary>
    public interface IApiPMSService
    {
        Task<WebApiResponse<IList<MeasureSettingAssignationModel>>> GetEmployeeTarget(int employeeCode, int measureCategoryCode, string measureSettingAssignationCodes);
        Task<WebApiResponse<IList<MeasureCategoryModel>>> GetMeasureCategoryByEmployee(DateTime requestDate, int employeeCode);
        Task<WebApiResponse<IList<MeasureCategoryModel>>> GetMeasureCategorys();
    }
}
