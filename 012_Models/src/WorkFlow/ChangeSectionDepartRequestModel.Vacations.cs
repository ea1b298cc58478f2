using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>The change of section/department part of a master request, with the old and new division, department and section.</summary>
    public partial class ChangeSectionDepartRequestModel
    {
        public string SectionCode { get; set; }
        public ApiDivisionModel OldDivisionCodeNavigation { get; set; }
        public ApiDivisionModel NewDivisionCodeNavigation { get; set; }
        public ApiDepartmentModel OldDepartmentCodeNavigation { get; set; }
        public ApiDepartmentModel NewDepartmentCodeNavigation { get; set; }
        public ApiSectionModel SectionCodeNavigation { get; set; }
    }
}

namespace Models.WorkFlow.ApiDto
{
    public partial class ApiMasterRequestsModel
    {
        public ChangeSectionDepartRequestModel ChangeSectionDepartRequest { get; set; }
    }

    /// <summary>A division as the workflow web API returns it.</summary>
    public partial class ApiDivisionModel
    {
        public string Name { get; set; }
        public string ArabicName { get; set; }
    }

    public partial class ApiDepartmentModel
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    public partial class ApiSectionModel
    {
        public string Name { get; set; }
        public string ArabicName { get; set; }
    }
}
