namespace ERPWeb
{
    /// <summary>Names of controllers the code links to (also used as cache keys of the mails they send).</summary>
    public static class ControllerNames
    {
        public const string ActivateSubscription = "ActivateSubscription";
        public const string RecruitEmployee = "RecruitEmployee";
        public const string RestPassWord = "RestPassWord";
    }
}
