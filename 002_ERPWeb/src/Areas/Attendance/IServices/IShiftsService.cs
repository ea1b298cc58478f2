using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Attendance.Shifts;
using Models.Base;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Attendance.IServices
{
    using Models = global::Models;

    /// <summary>The attendance API calls that ShiftsService makes (one member per method).</summary>
    public partial interface IShiftsService
    {
        Task<WebApiResponse<IList<ShiftTypeModel>>> GetShiftType();
        Task<WebApiResponse<ShiftTypeModel>> GetShiftType(object key);
        Task<WebApiResponse<ShiftTypeModel>> AddShiftType(ShiftTypeModel model);
        Task<WebApiResponse<ShiftTypeModel>> EditShiftType(ShiftTypeModel model, object key);
        Task<WebApiResponse<bool>> RemoveShiftType(object key);
        Task<WebApiResponse<IList<LookupModel>>> GetShiftTimeType();
    }
}
