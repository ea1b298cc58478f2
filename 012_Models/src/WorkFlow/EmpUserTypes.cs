namespace Models.WorkFlow
{
    /// <summary>The user types the signature screens resolve with EmployeeRepository.GetEmployeeByUserType (the values of Models.Base.UserTypes).</summary>
    public enum EmpUserTypes
    {
        Employee = Models.Base.UserTypes.Employee,
        /// <summary>The signer given by its user code (the HR officer signing the final step).</summary>
        Administrator = Models.Base.UserTypes.User
    }
}
