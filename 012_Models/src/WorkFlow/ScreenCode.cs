namespace Models.WorkFlow
{
    /// <summary>Privilege codes of workflow screens checked with CheckAuthorization(ScreenCode.X).
    /// PARTIAL: each area adds its own in its own file. The first commit writes no number.</summary>
    public static partial class ScreenCode
    {
        public const int CalculateEmployeesOvertime = 36001;
    }
}
