namespace Models.Base
{
    /// <summary>The system's tables by the code the reports and the labels use for them.</summary>
    public enum SystemTables
    {
        Authorities = 26
    }
}
