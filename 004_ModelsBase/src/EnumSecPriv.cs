namespace Models.Base
{
    /// <summary>
    /// Privilege codes of the academic profile screens, named through EnumSecPriv.SecurityPrivilegeIDs.
    /// The codes continue the SecurityPrivilegeIDs block (1976 on); nobody can know the shipped ones.
    /// </summary>
    public static class EnumSecPriv
    {
        public enum SecurityPrivilegeIDs
        {
            AcademicResearchProfileType = 1976,
            AcademicPublicationTypes = 1977,
            AcademicScientificActivityTypes = 1978,
            AcademicCommitteeTypes = 1979,
            AcademicProfDevCommServiceTypes = 1980,
            AcademicAwardTypes = 1981,
            AcademicSponserFundStatus = 1982,
            AcademicCurricularActivityTypes = 1983,
            AcademicPGSupervisionInstitutes = 1984,
            AcademicStructInstCapBuildExpansionActivityTypes = 1985,
            INV_ViewItemType = 27401,
            INV_NewItemType = 27402,
            INV_AddItemType = 27403,
            INV_EditItemType = 27404,
            INV_DeleteItemType = 27405
        }
    }
}
