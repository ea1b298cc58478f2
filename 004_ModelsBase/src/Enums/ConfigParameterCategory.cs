namespace Models.Base.Enums
{
    /// <summary>The categories of the configuration parameters (ConfigParameter.ConfigCategoryCode).</summary>
    public enum ConfigParameterCategory
    {
        System = 1,
        SystemConfig,
        Dashboard,
        WorkFlow,
        AcademicRequests,
        MachineManagement,
        Appraisal
    }
}
