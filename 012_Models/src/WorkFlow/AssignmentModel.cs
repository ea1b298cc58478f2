namespace Models.WorkFlow
{
    /// <summary>An assignment of an employee within a sub-contract group as the workflow web APIs return it (lists for the request screens).</summary>
    public class AssignmentModel
    {
    }
}
