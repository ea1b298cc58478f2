using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using ERPWeb.Helper;
using Models.PMS;
using Models.SSTWebClients;
using SST.Integration;
using SST.Integration.Dto;
using PMSEndPoints = ERPWeb.Areas.PMS.ApiEndPoints;

namespace ERPWeb.Areas.WorkFlow
{
    /// <summary>Client of the performance API (ClientApi.PMS) for the target request screens; the address is the signed-in user's client's.</summary>
    public class ApiPMSService : IApiPMSService
    {
        private readonly IIntegrationManager _integrationManager;

        public ApiPMSService(IIntegrationManager integrationManager)
        {
            _integrationManager = integrationManager;
        }

        /// <summary>The measure settings of the category assigned to the employee; codes is a comma-separated list of the assignations
        /// a stored request already holds (empty for a new request).</summary>
        public async Task<WebApiResponse<IList<MeasureSettingAssignationModel>>> GetEmployeeTarget(int employeeCode, int measureCategoryCode, string measureSettingAssignationCodes)
        {
            var key = new Dictionary<string, object>
            {
                { "employeeCode", employeeCode },
                { "measureCategoryCode", measureCategoryCode },
                { "measureSettingAssignationCodes", measureSettingAssignationCodes ?? string.Empty }
            };
            return await _integrationManager.Get<IList<MeasureSettingAssignationModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), PMSEndPoints.GetEmployeeTarget, key);
        }

        /// <summary>The measure categories that apply to the employee on the request date.</summary>
        public async Task<WebApiResponse<IList<MeasureCategoryModel>>> GetMeasureCategoryByEmployee(DateTime requestDate, int employeeCode)
        {
            var key = new Dictionary<string, object>
            {
                { "requestDate", requestDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) },
                { "employeeCode", employeeCode }
            };
            return await _integrationManager.Get<IList<MeasureCategoryModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), PMSEndPoints.GetMeasureCategoryByEmployee, key);
        }

        /// <summary>All measure categories.</summary>
        public async Task<WebApiResponse<IList<MeasureCategoryModel>>> GetMeasureCategorys()
        {
            return await _integrationManager.Get<IList<MeasureCategoryModel>>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), PMSEndPoints.MeasureCategory);
        }
    }
}
