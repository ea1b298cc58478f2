namespace Models.WorkFlow
{
    /// <summary>Constants of the workflow screens.</summary>
    public static class Const
    {
        /// <summary>Privilege codes of single workflow actions (passed to CheckAuthorization).</summary>
        public static class ActionType
        {
            public const int OverTimeReport = 3321;
        }
    }
}
