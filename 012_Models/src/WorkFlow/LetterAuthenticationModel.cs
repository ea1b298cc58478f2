namespace Models.WorkFlow
{
    /// <summary>Letter Authentication Model, as the workflow web API takes and returns it.</summary>
    public partial class LetterAuthenticationModel
    {
    }
}
