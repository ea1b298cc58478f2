namespace Models.Logging
{
    /// <summary>A row whose old and new copies the audit log keeps (LoggingModel.OldEntity/NewEntity) when a screen changes it.</summary>
    public interface IAuditModel
    {
    }
}
