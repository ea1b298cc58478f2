/*
 * Maps each backend Web API call in the basic data area to a relative route string, written as a
 * resource name alone or as a resource name followed by a slash and an action name. The class
 * holds no state. Every member is a static read-only property whose interpolated string has no
 * placeholders, so each read yields the same fixed text.
 */
namespace ERPWeb.Areas.BasicData
{
    public static class ApiEndPoints
    {
        /// <summary>
        /// Bare resource names such as this one carry no action segment. The entries after it
        /// append a specific action to the same resource name.
        /// </summary>
        public static string OrganizationStructure => $"OrganizationStructure";
        public static string GetNextLevelByParent => $"OrganizationStructure/GetNextLevelByParent";
        public static string GetNextCodeByParent => $"OrganizationStructure/GetNextCodeByParent";
        public static string ChangeParentOrganizationStructure => $"OrganizationStructure/ChangeParentOrganizationStructure";
        public static string GetOrganizationStructureChart => $"OrganizationStructure/GetOrganizationStructureChart";
        public static string GetCategoryToNextStructure => $"OrganizationStructure/GetCategoryToNextStructure";
        public static string GetOrganizationStructureWithGroups => $"OrganizationStructure/GetOrganizationStructureWithGroups";
        public static string Country => $"Country";
        public static string City => $"City";
        public static string CityByCountryCode => $"City/GetAllCitiesByCountryCode";
        public static string ConditionCategory => $"ConditionCategory";
        public static string Condition => $"Condition";
        public static string ConditionsByCategoryCode => $"Condition/GetAllConditionsByCategoryCode";
        public static string Location => $"Location";
        public static string GetLocationsAccess => $"Location/GetLocationsAccess";
        public static string Position => $"Position";
        public static string GetJobsByCategory => $"Position/GetJobsByCategory";
        public static string PositionCondition => $"PositionCondition";
        public static string GetPositionCondition => $"PositionCondition/GetPositionCondition";
        public static string GetAllConditionCategoryByPositionCode => $"PositionCondition/GetAllConditionCategoryByPositionCode";
        public static string OrganizationCategory => $"OrganizationCategory";
        public static string SearchOrganizationCategory => $"OrganizationCategory/SearchOrganizationCategory";
        public static string OrganizationGroup => $"OrganizationGroup";
        public static string SearchOrganizationGroup => $"OrganizationGroup/SearchOrganizationGroup";
        /// <summary>
        /// These two entries and the next one share the OrganizationStructureUserPrivilege
        /// resource. The first two name an action and the third is the bare resource.
        /// </summary>
        public static string GetOrganizationStructureUserEmployees => $"OrganizationStructureUserPrivilege/GetOrganizationStructureUserEmployees";
        public static string GetOrganizationStructureIdz => $"OrganizationStructureUserPrivilege/GetOrganizationStructureIdz";
        public static string OrganizationStructureUserPrivilege => $"OrganizationStructureUserPrivilege";
        //  Religion
        public static string Religion => $"Religion";

        /// <summary>
        /// The route prefix AddOrgStructure differs from the property name, so searching for the
        /// property name's text will not find this route.
        /// </summary>
        public static string AddOrganizationStructure => $"AddOrgStructure/AddOrganizationStructure";
        public static string Guest => $"Guest";
    }
}
