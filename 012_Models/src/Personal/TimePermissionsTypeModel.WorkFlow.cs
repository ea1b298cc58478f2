namespace Models.Personal
{
    /// <summary>The permission type as the workflow web API and its screens name its code.</summary>
    public partial class TimePermissionsTypeModel
    {
        public byte TimePermissionCode { get; set; }
    }
}
