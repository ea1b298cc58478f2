namespace Models.Appraisal
{
    /// <summary>Privilege codes of the employee evaluation curve screen.</summary>
    public enum MenuItems
    {
        EmployeeEvaluationCurve = 4111,
        EmployeeEvaluationCurveSave = 4112
    }

    /// <summary>Where the placing of the evaluated employees on the curve starts (the ApprEvaluationCurveStartWith setting).</summary>
    public enum CurveStartWith
    {
        Section = 1,
        Department = 2
    }

    /// <summary>The unit the employees are placed on the curve for, in the order the placing goes up: section, department, division, the whole company (HR).</summary>
    public enum EvaluationCureveSearchType
    {
        BySection = 1,
        ByDepartment = 2,
        ByDivision = 3,
        ByHr = 4
    }
}
