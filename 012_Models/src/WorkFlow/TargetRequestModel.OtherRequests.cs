using System;
using System.Collections.Generic;

namespace Models.WorkFlow.ApiDto
{
    public partial class ApiMasterRequestsModel
    {
        /// <summary>The targets of a target request, one row per measure setting assigned to the employee.</summary>
        public List<TargetRequestModel> TargetRequestNavigations { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>One target of a target request: the employee's achievement against one assigned measure setting, and the signer's verdict.</summary>
    public partial class TargetRequestModel
    {
        public int TargetRequestCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int MeasureCategoryCode { get; set; }
        public int MeasureSettingAssignationCode { get; set; }
        public DateTime? AchievementDate { get; set; }
        public decimal? AchievementNumeric { get; set; }
        public string Comment { get; set; }
        public bool IsApproved { get; set; }
        public string ApprovedComment { get; set; }
        public bool IsWaived { get; set; }
        public int? AchievementStatusCode { get; set; }
        public decimal PayOut { get; set; }
    }

    /// <summary>A target as the target request screens show it: the measure setting (from the performance API) with the achievement entered.</summary>
    public partial class EmployeeTargetModel
    {
        public int TargetRequestCode { get; set; }
        public int MeasureSettingCode { get; set; }
        public int MeasureSettingAssignationCode { get; set; }
        public string MeasureSettingName { get; set; }
        public string Description { get; set; }
        public string MeasureTypeName { get; set; }
        public int Sequence { get; set; }
        public int TargetValueTypeCode { get; set; }
        public int HowToMeasureCode { get; set; }
        public string TargetValue { get; set; }
        public string LowerValue { get; set; }
        public string UpperValue { get; set; }
        public decimal ContributionRate { get; set; }
        public DateTime? AchievementDate { get; set; }
        public string AchievementDateStr { get; set; }
        public decimal? AchievementNumeric { get; set; }
        public string Comment { get; set; }
        public bool IsApproved { get; set; }
        public string ApprovedComment { get; set; }
        public bool IsWaived { get; set; }
        public int? AchievementStatusCode { get; set; }
        public string AchievementStatusName { get; set; }
        public decimal? PayOut { get; set; }
    }

    public partial class TargetAchievementStatusModel
    {
        public int TargetAchievementStatusCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The share of the target's contribution rate paid out at this status.</summary>
        public decimal Factor { get; set; }
    }
}

namespace Models.PMS
{
    /// <summary>A measure category of the performance system (MeasureCategory API).</summary>
    public partial class MeasureCategoryModel
    {
        public int? MeasureCategoryCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>A measure setting assigned to an employee, with its target values (MeasureCategory/GetEmployeeTarget).</summary>
    public partial class MeasureSettingAssignationModel
    {
        public int MeasureSettingAssignationCode { get; set; }
        public int MeasureSettingCode { get; set; }
        public string MeasureSettingNameAr { get; set; }
        public string MeasureSettingNameEn { get; set; }
        public string DescriptionAr { get; set; }
        public string DescriptionEn { get; set; }
        public string MeasureTypeNameAr { get; set; }
        public string MeasureTypeNameEn { get; set; }
        public int Sequence { get; set; }
        public int TargetValueTypeCode { get; set; }
        public int HowToMeasureCode { get; set; }
        public decimal ContributionRate { get; set; }
        public DateTime? DateTargetValue { get; set; }
        public DateTime? DateLowerValue { get; set; }
        public DateTime? DateUpperValue { get; set; }
        public decimal? NumericTargetValue { get; set; }
        public decimal? NumericLowerValue { get; set; }
        public decimal? NumericUpperValue { get; set; }
    }

    /// <summary>The kind of a target's values (TargetValueTypeCode): a date (1, as the target signature screen writes it) or a number.</summary>
    public enum TargetValueType
    {
        Date = 1,
        Numeric = 2
    }
}
