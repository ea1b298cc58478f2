namespace Models.WorkFlow
{
    /// <summary>Privilege codes of workflow screens checked with CheckAuthorization(ScreenCode.X).
    /// PARTIAL: each area adds its own in its own file. Numbers of this project's own blocks (helper x 1000 + n): the first commit writes none.</summary>
    public static partial class ScreenCode
    {
        public const int CalculateEmployeesOvertime = 36001;
    }
}
