namespace Models.Base
{
    /// <summary>What an e-mail template appends to its subject (EmailTemplate.SubjectAppendCode).</summary>
    public enum SubjectAppendItems
    {
        EmployeeNameAr = 1,
        EmployeeNameEn = 2,
        // The same two as the resignation, disclaimer and penalty request screens name them.
        EmployeeArName = EmployeeNameAr, EmployeeEnName = EmployeeNameEn, FirstName = EmployeeNameAr, FirstNameEn = EmployeeNameEn,
        ArabicName = EmployeeNameAr, EnglishNAme = EmployeeNameEn, ArEmpName = EmployeeNameAr, EnEmpName = EmployeeNameEn,
        // The time permission type's name.
        PermissionTypeNameAr = 37007,
        PermissionTypeNameEn = 37008,
        // The signatory's name (the group overtime request's mail).
        SignatoryNameAr = 36007,
        SignatoryNameEn = 36008,
        // The names the older time permission screen uses for the same items.
        EmployeeArabicName = EmployeeNameAr,
        EmployeeEnglishName = EmployeeNameEn,
        PermissionTypeArabicName = PermissionTypeNameAr,
        PermissionTypeEnglishName = PermissionTypeNameEn,
        // The names the fingerprint and compensation screens use for the employee's names.
        Employee = EmployeeNameAr,
        Applicant = EmployeeNameEn,
        EmployeeNameArabic = EmployeeNameAr,
        EmployeeNameEnglish = EmployeeNameEn,
        RequestOwnerArabicName = EmployeeNameAr,
        RequestOwnerEnglishName = EmployeeNameEn,
        Arabic_Name = EmployeeNameAr,
        English_Name = EmployeeNameEn,
        // The names the store request screen uses for the same items.
        Arabic_EmployeeLevel = EmployeeNameAr,
        English_EmployeeLevel = EmployeeNameEn,
        // The monthly effects request screen's name for the Arabic name.
        EmployeeName = EmployeeNameAr,
        // The overtime final signature screen's names (it appends the Arabic name, then the English one).
        Name = EmployeeNameAr,
        EmployeeCode = EmployeeNameEn,
        // The vacation type's name (the combined vacation request's mails).
        VacationTypeNameAr = 11007,
        VacationTypeNameEn = 11008
    }
}
