namespace Models.Common
{
    /// <summary>
    /// Codes under which the notification mail log files a mail that is not a request's (the log's
    /// application module code).
    /// </summary>
    public enum MandatoryFile
    {
        ChangePrivilage = 901
    }
}
