namespace Models.SSTWebClients
{
    public enum ClientKeySetting
    {
        /// <summary>
        /// Numbering starts at 1, so EmployeePicPath is 7 and 0 matches no key.
        /// </summary>
        AuditingActionEnabled = 1,
        AuditingDataEnabled,
        CountryCode,
        ClientHaveLogo,
        DefaultDate,
        BackupAndRestoreDir,
        EmployeePicPath,
        CalendarType,
        ApplicationPath,
        /// <summary>The calendar setting under the name the evaluation type screen reads it by.</summary>
        Calendars = CalendarType

    }
}
