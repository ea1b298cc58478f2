namespace Models.WorkFlow
{
    /// <summary>How a time sheet request is priced (ApiMasterRequestsModel.TimeSheetCalculatedByCode).
    /// The first commit writes no number.</summary>
    public enum TimeSheetCalculated
    {
        Amount = 36001,
        Minute = 36002,
        Hour = 36003,
        Day = 36004
    }
}

namespace Models.WorkFlow
{
    /// <summary>A request's MainType: Draft = 0 is a new request, as every request screen writes it (MainType = 0).</summary>
    public enum DepartmentApprovalType : byte
    {
        Draft = 0
    }

    /// <summary>A request's DepartmentApproval: Draft = 0 is a new request, not yet approved (DepartmentApproval = 0 in every request screen).</summary>
    public enum DepartmentApproval : byte
    {
        Draft = 0,
        // The penalty request's: Null while signing, SendToDepartmentAuthority once its track approves, SendToEmployee once refused.
        Null = 0,
        SendToDepartmentAuthority = 1,
        SendToEmployee = 2
    }
}

namespace Models.WorkFlow
{
    /// <summary>How overtime is calculated (config WFMethodOFCalculateOvertime). CalculateMethod59 counts each request's
    /// latest final (after attendance) signature. The first commit writes no number.</summary>
    public enum OverTimeCalculateMethod
    {
        Calc1 = 36005,
        CalculateMethod59 = 36006
    }
}

namespace Models.WorkFlow
{
    /// <summary>A gender code, as CommonHelper.GetGender lists it (1 male, 2 female).</summary>
    public enum EmployeeGender
    {
        Male = 1,
        Female = 2
    }

    /// <summary>The employeeCode argument of EmployeeRepository.GetEmployeeByUserType: RequestUser = 0 looks the employee up by
    /// the user code given (as the other callers pass 0).</summary>
    public enum RequestUserTypes
    {
        RequestUser = 0
    }
}
