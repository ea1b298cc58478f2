using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models.Appraisal
{
    /// <summary>
    /// The evaluation type's own screen: whom it evaluates (the chosen units as comma lists, or its named employees in
    /// EvaluationTypeEmployee), its categories, its current period and its setup (table EvaluationTypeSetup).
    /// </summary>
    public partial class EvaluationTypeModel
    {
        public bool DisplayElementsInGroups { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public int? AttendancePointSetupCode { get; set; }
        public string LocationCodes { get; set; }
        public string DivisionCodes { get; set; }
        public string DepartmentCodes { get; set; }
        public string SectionCodes { get; set; }
        public string PositionCodes { get; set; }
        public string LevelCodes { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        [NotMapped]
        public List<int> EvaluationLocations { get; set; } = new List<int>();
        [NotMapped]
        public List<string> EvaluationDivisions { get; set; } = new List<string>();
        [NotMapped]
        public List<string> EvaluationDepartments { get; set; } = new List<string>();
        [NotMapped]
        public List<string> EvaluationSections { get; set; } = new List<string>();
        [NotMapped]
        public List<string> EvaluationPositions { get; set; } = new List<string>();
        [NotMapped]
        public List<int> EvaluationLevels { get; set; } = new List<int>();
        [NotMapped]
        public bool EvaluationPeriodUsedInEmpEvaluation { get; set; }
        [NotMapped]
        public bool EvaluationTypeUsed { get; set; }
        [NotMapped]
        public EvaluationPeriodModel EvaluationPeriod { get; set; }
        [NotMapped]
        public EvaluationTypeSetupModel EvaluationTypeSetup { get; set; } = new EvaluationTypeSetupModel();
        [NotMapped]
        public List<EvaluationTypeCategoryModel> EvaluationTypeCategories { get; set; } = new List<EvaluationTypeCategoryModel>();
        [NotMapped]
        public List<EvaluationTypeEmployeeModel> EvaluationTypeEmployees { get; set; } = new List<EvaluationTypeEmployeeModel>();
    }

    /// <summary>The evaluation type's rules for the colleagues' and staff's evaluations (table EvaluationTypeSetup, one a type).</summary>
    public partial class EvaluationTypeSetupModel
    {
        public int EvaluationTypeCode { get; set; }
        public double SubordinatesPercentage { get; set; }
        public double ColleaguesOfSameDepartmentPercentage { get; set; }
        public double ColleaguesOfOtherDepartmentPercentage { get; set; }
        public int MinStaffEvalBySameDepartmentType { get; set; }
        public int MinPercentageStaffEvalBySameDepartment { get; set; }
        public int MinStaffEvalByOtherDepartmentType { get; set; }
        public int MinPercentageStaffEvalByOtherDepartment { get; set; }
        public int MaxEvalFromOtherDepartmentType { get; set; }
        public int MaxEvalFromOtherDepartment { get; set; }
        public bool PlacementGradesMinStaffEvalByOtherDepartment { get; set; }
        public bool PlacementGradesMinStaffEvalInSameDepartment { get; set; }
        public bool NotAllowedEvaluateSameEmployeesPreviouslyEvaluated { get; set; }
        public bool NotAllowedEvaluateSameEmployeeWhoEvaluatedYou { get; set; }
    }

    /// <summary>An employee the evaluation type names (table EvaluationTypeEmployee).</summary>
    public partial class EvaluationTypeEmployeeModel
    {
        public int EvaluationTypeCode { get; set; }
        public int EmployeeCode { get; set; }
        [NotMapped]
        public string EmployeeName { get; set; }
        [NotMapped]
        public string GeneralTypeName { get; set; }
        [NotMapped]
        public string DepartmentCode { get; set; }
        [NotMapped]
        public string SectionCode { get; set; }
        [NotMapped]
        public string DivisionCode { get; set; }
        [NotMapped]
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// An employee allowed to evaluate in a category of the type (table EvaluationTypeAllowedEvaluate): a supervisor, or
    /// one of the employees who evaluate the categories that ignore the hierarchy.
    /// </summary>
    public partial class EvaluationTypeAllowedEvaluateModel
    {
        public int? EvaluationTypeAllowedEvaluateCode { get; set; }
        public int EvaluationTypeCode { get; set; }
        public int AppraisalCategoryCode { get; set; }
        public int EmployeeCode { get; set; }
        public bool IsSupervisor { get; set; }
    }

    /// <summary>A date of a repeated evaluation type's evaluations (every RepeatedEachMonth months from its start).</summary>
    public partial class EvaluationRepeatDatesModel
    {
        public int Number { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }

    /// <summary>An employee who has supervisor privileges (the supervisors' tab lists only them).</summary>
    public partial class EmployeePrivilegeModel
    {
        public int SupervisorEmployeeCode { get; set; }
    }

    /// <summary>An element the type's category is limited to (table EvaluationTypeCategoryElement; none: every element of the category).</summary>
    public partial class EvaluationTypeCategoryElementModel
    {
        public int? EvaluationTypeCategoryElementCode { get; set; }
        public int EvaluationTypeCode { get; set; }
        public int AppraisalCategoryCode { get; set; }
        public int AppraisalElementCode { get; set; }
        [NotMapped]
        public string AppraisalElementName { get; set; }
        [NotMapped]
        public bool IsSelected { get; set; }
    }
}
