namespace Models.Base
{
    /// <summary>The application's modules, numbered as their AppModuleCode.</summary>
    public enum SystemModules
    {
        Recruitment = 1,
        OnlineRecruitment,
        ForeignerZone
    }
}
