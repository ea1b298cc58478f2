using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Attendance;
using Models.Base;
using Models.WorkFlow;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Attendance.IServices
{
    using Models = global::Models;

    /// <summary>The attendance API calls that ApiAttendanceService makes (one member per method).</summary>
    public partial interface IApiAttendanceService
    {
        Task<WebApiResponse<IList<HolidaysMapModel>>> GetHolidaysMap();
        Task<WebApiResponse<IList<HolidaysMapModel>>> GetHolidaysMap(SearchAttendance searchModel);
        Task<WebApiResponse<HolidaysMapModel>> GetHolidaysMap(object key);
        Task<WebApiResponse<List<HolidaysMapModel>>> AddHolidaysMap(List<HolidaysMapModel> model);
        Task<WebApiResponse<HolidaysMapModel>> EditHolidaysMap(HolidaysMapModel model, object key);
        Task<WebApiResponse<bool>> RemoveHolidaysMap(object key);
        Task<WebApiResponse<WifiNetworkModel>> GetWifiNetwork(object key);
        Task<WebApiResponse<List<WifiNetworkModel>>> GetWifiNetwork_Read(QuickSearchModel search);
        Task<WebApiResponse<WifiNetworkModel>> AddWifiNetwork(WifiNetworkModel model);
        Task<WebApiResponse<WifiNetworkModel>> EditWifiNetwork(WifiNetworkModel model, object key);
        Task<WebApiResponse<bool>> RemoveWifiNetwork(object key);
        Task<WebApiResponse<FingerAreaProjectsModel>> GetFingerAreaProjects(object key);
        Task<WebApiResponse<List<FingerAreaProjectsModel>>> GetAllFingerAreaProjectsByFingerAreaCode(int fingerAreaCode);
        Task<WebApiResponse<List<FingerAreaProjectsModel>>> GetFingerAreaProjects_Read(FingerAreaProjectsSerchModel search);
        Task<WebApiResponse<List<FingerAreaProjectsModel>>> GetFingerAreaProjectsList();
        Task<WebApiResponse<FingerAreaProjectsModel>> AddFingerAreaProjects(FingerAreaProjectsModel model);
        Task<WebApiResponse<FingerAreaProjectsModel>> EditFingerAreaProjects(FingerAreaProjectsModel model, object key);
        Task<WebApiResponse<bool>> RemoveFingerAreaProjects(object key);
        Task<WebApiResponse<int>> UploadProjectFile(byte[] bytes);
        Task<WebApiResponse<int>> UploadProjectUnitFile(byte[] bytes);
    }
}
