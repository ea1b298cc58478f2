namespace Models.WorkFlow
{
    /// <summary>The main kinds of workflow operations a search runs over (RequestSearch.SrchMainType); the codes are chosen here.</summary>
    public enum SystemOperationTypes : byte
    {
        Requests = 1
    }
}
