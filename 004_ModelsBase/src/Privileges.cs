namespace Models.Base
{
    /// <summary>
    /// Privilege codes: each number is the code of the privilege in the security tables.
    /// </summary>
    public enum Privileges
    {
        BandSalaryConfiguration = 19001,
        BandSalaryConfigurationEdit = 19002,
        LabelsName = 19003,
        PrivilegeOrganizationStructure = 19004,
        SkillType = 19005
    }
}
