namespace Models.Base
{
    /// <summary>What an e-mail template appends to its subject (EmailTemplate.SubjectAppendCode).</summary>
    public enum SubjectAppendItems
    {
        EmployeeNameAr = 1,
        EmployeeNameEn = 2,
        // The time permission type's name (block 37001).
        PermissionTypeNameAr = 37007,
        PermissionTypeNameEn = 37008
    }
}
