using System;

namespace Models.WorkFlow
{
    /// <summary>One line of a time sheet request (ApiMasterRequestsModel.TimeSheetRequestDetail), kept by the employee web API.</summary>
    public partial class TimeSheetRequestDetailModel
    {
        public int TimeSheetRequestDetailCode { get; set; }
        public int MasterRequestCode { get; set; }
    }
}
