namespace Models.Base
{
    /// <summary>
    /// Menu (screen) and privilege codes of the screens that name them by these enums rather than by SystemMenus
    /// or CommonPrivileges: each number is the code of the menu or privilege in the security tables.
    /// </summary>
    public enum MenuCodes
    {
        Religions = 27001,
        PromotionRequestSignature = 27002,
        AddPromotionRequestSignature = 27003,
        BackUp = 27004
    }

    /// <summary>The common pages' menu codes.</summary>
    public enum CommonPages
    {
        OrganisationChart = 27101,
        OrganizationGroup = 27102
    }

    /// <summary>The organization structure screen's menu code and its privileges.</summary>
    public enum UserMenus
    {
        OrganizationStructure = 27201,
        OrganizationStructure_Index = 27202,
        OrganizationStructure_Delete = 27203,
        OrganizationStructure_Add = 27204,
        OrganizationStructure_Edit = 27205
    }
}
