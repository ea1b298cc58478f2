namespace Models.Base
{
    /// <summary>
    /// Privilege codes: each number is the code of the privilege in the security tables.
    /// </summary>
    public enum MainAdminPrivileges
    {
        ProvideWorkflowAtAnyTime = 17001
    }
}
