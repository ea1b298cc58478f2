namespace Models.WorkFlow
{
    /// <summary>Privilege codes of the vacation screens that name them by this enum (block 37001).</summary>
    public enum ArabicRequestTypeEnum
    {
        /// <summary>The vacation resumption (back to work) bridge page of the vacation signatures.</summary>
        VacationResumptionRequest = 37001
    }

    /// <summary>Privilege codes of the back to work request signature screen (block 37001).</summary>
    public static class BackToWorkRequestSignaturePages
    {
        public const int SignatureRequest = 37002;
    }
}
