namespace Models.Attendance
{
    /// <summary>
    /// Category of the configuration parameters the machine transfer reads (its SyncSchedule table
    /// name is one of them). The category number stored with the parameters is not known from the code.
    /// </summary>
    public enum ConfigParamCategory
    {
        MachineManagement
    }
}
