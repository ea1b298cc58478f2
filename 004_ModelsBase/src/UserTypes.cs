namespace Models.Base
{
    /// <summary>
    /// The workflow user types (table WF_UserType) that EmployeeRepository.GetEmployeeByUserType resolves; All (0) as the
    /// employee code asks for no employee (the user code decides).
    /// </summary>
    public enum UserTypes
    {
        All = 0,
        Employee = 1,
        DirectManager = 2,
        SectionManager = 3,
        DepartmentManager = 4,
        DivisionManager = 5,
        LocationManager = 6,
        User = 15,
        // The names the signature screens use for the user given by its code.
        Creator = User,
        Personnel = User
    }
}
