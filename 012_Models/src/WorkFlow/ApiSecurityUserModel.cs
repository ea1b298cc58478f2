namespace Models.WorkFlow
{
    /// <summary>Api Security User Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiSecurityUserModel
    {
    }
}
