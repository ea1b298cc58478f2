namespace Models.WorkFlow
{
    /// <summary>The search for requests sent to the workflow web API.</summary>
    public partial class RequestSearch
    {
    }
}
