namespace Models.WorkFlow
{
    /// <summary>Privilege codes of workflow operations (the same code the other request screens check by number).</summary>
    public enum WorkFlowOperations
    {
        ChangeRequestWFAnyTime = 1132
    }
}
