using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Custom Other Emp Track Get Save Model, as the workflow web API takes and returns it.</summary>
    public partial class CustomOtherEmpTrackGetSaveModel
    {
        public string SectionCode { get; set; }
        public bool? OverloadNewHire { get; set; }
        public bool? OverloadPromotion { get; set; }
        public List<ApiOtherEmployeeTrackModel> OverTimeHoursTrack { get; set; }
        public List<ApiOtherEmployeeTrackModel> FinalOverTimeHoursTrack { get; set; }
        public List<ApiOtherEmployeeTrackModel> EmployeeTrackDetails { get; set; }
        public List<ApiOtherEmployeeTrackModel> GeneralRequestTrackList { get; set; }
        public List<ApiOtherEmployeeTrackModel> ResidenceTrackList { get; set; }
        public List<ApiOtherEmployeeTrackModel> FingerPrintTrackList { get; set; }
        public List<ApiOtherEmployeeTrackModel> FinancialPaymentTrackList { get; set; }
        public List<ApiOtherEmployeeTrackModel> PermissionEmployeeTrackDetails { get; set; }
        public List<ApiOtherEmployeeTrackModel> MonthlyEffectTrackDetails { get; set; }
        public List<ApiOtherEmployeeTrackModel> TimeSheetTrackDetails { get; set; }
        public string EmployeeName { get; set; }
        public List<ApiOtherEmployeeTrackModel> IntroductionLetterDetails { get; set; }
        public List<ApiOtherEmployeeTrackModel> IntroductionLetterTracks { get; set; }
        public ApiOtherEmployeeTrackModel EmpTrack { get; set; }
    }
}
