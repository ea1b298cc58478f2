namespace Models.Appraisal
{
    /// <summary>
    /// The stages of the evaluation elements' cycle (table NotifEvaluationStage, whose IsSendToHr tells whether HR is
    /// told too): HR pushes the elements to the employees, the employee gives his opinion to the manager, the manager
    /// approves the final elements, the manager evaluates them, the employee gives his opinion on the evaluation, and
    /// the evaluation is approved.
    /// </summary>
    public enum AppraisalNotifEvaluationStage
    {
        ApprovalEmployees = 1,
        EmployeeOpinionOnElements = 3,
        AfterApprovalFinialEvaluation = 4,
        AfterEmployeeEvaluationElements = 5,
        EmployeeOpinionOnEvaluation = 6,
        AfterApprovalFinalEvaluation = 7
    }

    /// <summary>The stage HR's push of the elements to the employees is told at (an AppraisalNotifEvaluationStage).</summary>
    public enum Stages
    {
        ApprovalEmployees = AppraisalNotifEvaluationStage.ApprovalEmployees
    }

    /// <summary>Element types (table ElementType): the employee's own elements (performance indicators) and competencies.</summary>
    public enum AppraisalElementType
    {
        Special = 1,
        Competency = 2
    }

    /// <summary>Who approved the elements or the evaluation (ApprovedByTypeCode, EvaluateApprovedByTypeCode).</summary>
    public enum WorkFlowLevel
    {
        Employee = 1,
        Manager = 2
    }

    /// <summary>Whom an evaluator evaluates in a category (table CategoryType).</summary>
    public enum EvaluationEmployeeCategoryType
    {
        Section = 1,
        Self = 2,
        SamedDepartment = 3,
        OtherDepartment = 4,
        DepartmentManager = 5,
        Department = 6
    }

    /// <summary>The evaluation screen's employees: those the evaluator evaluated, and those still to evaluate.</summary>
    public enum EmployeeStatus
    {
        Evaluated = 1,
        Evaluate = 2
    }

    /// <summary>Whether the evaluator may still change an evaluation.</summary>
    public enum EvaluationStatus
    {
        Evaluate = 1,
        ReadOnly = 2
    }

    /// <summary>How a minimum or maximum of evaluated staff is given (CommonHelper.GetMinStaffEvalType): a percentage of the staff, or a count.</summary>
    public enum StaffEvalBySameDepartmentType
    {
        Staff = 0,
        Count = 1
    }

    public enum StaffEvalByOtherDepartmentType
    {
        Staff = 0,
        Count = 1
    }

    public enum MaxEvalFromOtherDepartmentType
    {
        Staff = 0,
        Count = 1
    }

    /// <summary>The channel a notice of the evaluation is filed under (the appModuleCode of the mails).</summary>
    public enum NotificationServices
    {
        MobileApp = 8
    }

    /// <summary>The notices the evaluation screens list (the fields of EvaluationNotificationModel).</summary>
    public class EvaluationNotificationModel
    {
        public System.Collections.Generic.List<EvaluationTypeNotificationModel> EvaluationTypesList { get; set; } = new System.Collections.Generic.List<EvaluationTypeNotificationModel>();
    }

    public class EvaluationTypeNotificationModel
    {
        public int EvaluationTypeCode { get; set; }
        public string EvaluationTypeName { get; set; }
        public int EmployeeEvaluationCount { get; set; }
    }
}
