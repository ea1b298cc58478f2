namespace Models.WorkFlow
{
    /// <summary>Privileges of workflow tasks that are not a request screen.</summary>
    public enum SystemTasks
    {
        ChangeRequestsSignatures = 40005,
        ReplaceRequestSignatures = 40006
    }
}
