using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>A promotion request (table WF_PromotionRequest), as the promotion request and signature screens read and save it.</summary>
    public partial class PromotionRequestModel
    {
        public int? PromotionRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public bool IsOverloadBudgetTrack { get; set; }
        /// <summary>0 for a request, above 0 for a cancel request (CancelRequestNumber names the request it cancels).</summary>
        public byte MainType { get; set; }
        public int? CancelRequestNumber { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        public int? HRApprovalUserCode { get; set; }
        public DateTime? HRApprovalDate { get; set; }
        public string HRApprovalDateHijri { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool Closed { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public bool CantEdit { get; set; }
        public DateTime EffectDate { get; set; }
        public string EffectDateHijri { get; set; }
        public byte? PromotionReasonCode { get; set; }
        public bool IsFromAppraisal { get; set; }
        public string CostCenter { get; set; }
        public string FileName { get; set; }
        /// <summary>The employee's units, position and level before (Old/Current) and after the promotion.</summary>
        public string CurrentPositionCode { get; set; }
        public string PositionCode { get; set; }
        public string PositionName { get; set; }
        public int? OldLevelCode { get; set; }
        public int? LevelCode { get; set; }
        public string LevelName { get; set; }
        public int? OldLocationCode { get; set; }
        public int? LocationCode { get; set; }
        public string LocationName { get; set; }
        public string OldDivisionCode { get; set; }
        public string DivisionCode { get; set; }
        public string OldDepartmentCode { get; set; }
        public string DepartmentCode { get; set; }
        public string OldSectionCode { get; set; }
        public string SectionCode { get; set; }
        public DateTime? HiringDate { get; set; }
        public string HiringDateHijri { get; set; }
        public List<PromotionRequestDetailModel> LstPromotionRequestDetail { get; set; } = new List<PromotionRequestDetailModel>();
        public List<PromotionRequestSignatureModel> PromotionRequestSignatures { get; set; } = new List<PromotionRequestSignatureModel>();
    }
}
