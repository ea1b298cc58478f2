using System;
using System.Collections.Generic;
using Models.Personal;

namespace Models.WorkFlow
{
    /// <summary>What the workflow API prepares for a signer of a combined vacation request: the request, the employee,
    /// the balances before and after it, and the screen's switches.</summary>
    public partial class PrepareVacationRequestSignatureModel
    {
        public bool IsReplacementEmployee { get; set; }
        public ApiCombinedVacationsRequestModel CombinedVacationRequest { get; set; }
        public double Annual { get; set; }
        public double DayOff { get; set; }
        public double Holiday { get; set; }
        public double OtherBalance { get; set; }
        public VacationConsumptionDto VacationConsumption { get; set; }
        public EmployeeModel EmployeeInfo { get; set; }
        public List<VacationTypeModel> VacationTypes { get; set; }
        public List<MissionPlaceModel> MissionPlaces { get; set; }
        public double AnnualAfter { get; set; }
        public double DayOffAfter { get; set; }
        public double HolidayAfter { get; set; }
        public double OtherBalanceAfter { get; set; }
        public bool IsVacCollectCodeValid { get; set; }
        public bool SalaryAdvanceRequired { get; set; }
        public bool AirTicketRequired { get; set; }
        public bool VisaRequired { get; set; }
        public bool IsHaveDisclaimer { get; set; }
        public bool VacationShowAirTicketRequired { get; set; }
        public bool VacationShowSalaryAdvanceRequired { get; set; }
        public bool VacationShowVisaRequired { get; set; }
        public bool SignatureRefusedComentMandatory { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
        public string ReplacementEmployeeName { get; set; }
        public int StepNumber { get; set; }
        public bool AddTrackDisclaimer { get; set; }
    }

    /// <summary>A signer's reply on a combined vacation request, as the workflow API takes it.</summary>
    public partial class ApiCombinedVacationsRequestSignatureModel
    {
        public int VacationRequestSignatureId { get; set; }
        public long VacationRequestId { get; set; }
        public double UnitNumber { get; set; }
        public string RepacementName { get; set; }
        public int StepNumber { get; set; }
        public bool AddTrackDisclaimer { get; set; }
        public byte Approved { get; set; }
        public bool FromSaveIndex { get; set; }
        public bool IsFromBridge { get; set; }
        public DateTime SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int UserId { get; set; }
        public int Turn { get; set; }
    }

    public partial class ApiCombinedVacationsRequestModel
    {
        public long? VacationRequestId { get; set; }
        public double UnitNumber { get; set; }
        /// <summary>The signature row a signature list's item stands for (with its step and, for a client's list, its branch).</summary>
        public int? VacationRequestSignatureId { get; set; }
        public int? StepNumber { get; set; }
        public int? BranchId { get; set; }
    }
}
