namespace Models.WorkFlow
{
    /// <summary>Screen privilege codes of the workflow report pages.</summary>
    public enum WindowsCodes
    {
        WorkFlowReports = 3320,
    }
}
