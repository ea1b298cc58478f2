using System;
using System.Collections.Generic;
using Models.Common;
using Models.Personal;

namespace Models.WorkFlow
{
    /// <summary>The promotion request's fields that its request screen (PromotionRequestApi) reads and sets.</summary>
    public partial class ApiPromotionRequestModel
    {
        public int EmployeeCode { get; set; }
        public EmployeeModel EmployeesCodeNavgation { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public bool IsOverloadBudgetTrack { get; set; }
        /// <summary>0 for a request, above 0 for a cancel request.</summary>
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        public int? HRApprovalUserCode { get; set; }
        public DateTime? HRApprovalDate { get; set; }
        public string HRApprovalDateHijri { get; set; }
        public bool HaveAnyApproval { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public bool CantEdit { get; set; }
        public DateTime EffectDate { get; set; }
        public string EffectDateHijri { get; set; }
        public int? PromotionReasonCode { get; set; }
        public bool IsFromAppraisal { get; set; }
        /// <summary>The employee's position, level, section and location now (Current/Old) and after the promotion.</summary>
        public string CurrentPositionCode { get; set; }
        public string PositionCode { get; set; }
        public int? LevelCode { get; set; }
        public string LevelName { get; set; }
        public string OldSectionCode { get; set; }
        public string SectionCode { get; set; }
        public int? LocationCode { get; set; }
        public string LocationName { get; set; }
        public string FileName { get; set; }
        public string Filebase64 { get; set; }
        public List<PromotionRequestDetailModel> PromotionRequestDetailNavigation { get; set; } = new List<PromotionRequestDetailModel>();
    }

    /// <summary>One salary item of a promotion request: its amount before and after (table WF_PromotionRequestDetail).</summary>
    public partial class PromotionRequestDetailModel
    {
        public int PromotionRequestCode { get; set; }
        public int BandCode { get; set; }
        public decimal OldAmount { get; set; }
        public decimal NewAmount { get; set; }
    }

    /// <summary>The lists the promotion screen offers: salary items, salary bases and condition categories.</summary>
    public partial class PromotionRequestCommonDataModel
    {
        public List<SalaryItemDetailModel> SalaryItemDetail { get; set; } = new List<SalaryItemDetailModel>();
        public List<BasisModel> Basis { get; set; } = new List<BasisModel>();
        public List<ConditionCategoryModel> ConditionCategory { get; set; } = new List<ConditionCategoryModel>();
    }

    /// <summary>The new salary total of a promotion request and the amount it adds.</summary>
    public partial class GetNewAmountTotal
    {
        public decimal totalNewAmount { get; set; }
        public decimal totalEffectAmount { get; set; }
    }

    /// <summary>The annual increases the appraisal works out: one row an employee, sent in a list with the track to save them on.</summary>
    public partial class PromotionCalculatedFromAppraisalModel
    {
        public int TrackCode { get; set; }
        public int EmployeeCode { get; set; }
        public double Salary { get; set; }
        public double SalaryAfterBonus { get; set; }
        public List<PromotionCalculatedFromAppraisalModel> ListCalculatingAnnualIncreases { get; set; } = new List<PromotionCalculatedFromAppraisalModel>();
    }
}
