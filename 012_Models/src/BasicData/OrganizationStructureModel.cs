using System;
using System.Collections.Generic;
using Models.Base;

namespace Models.BasicData
{
    /// <summary>A node of the organization structure as the basic-data API sends and takes it, with the chart's fields.</summary>
    public partial class OrganizationStructureModel
    {
        public int? OrganizationStructureId { get; set; }
        public int OrganizationStructureCode { get; set; }
        public int? ParentId { get; set; }
        public int OrganizationCategoryCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string Nickname { get; set; }
        public string Arabic_Nickname { get; set; }
        public string OrganizationStructureName { get; set; }
        public int ViewInOrgChart { get; set; }
        public int? EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeNameAr { get; set; }
        public string UserImagePass { get; set; }
        public string CategoryFontColor { get; set; }
        public string CategoryBackgroundColor { get; set; }
        public int? CategoryFontSize { get; set; }
        public string Position { get; set; }
        public string PositionName { get; set; }
        public string PositionNameAr { get; set; }
        public string Section { get; set; }
        public string SectionName { get; set; }
        public string SectionNameAr { get; set; }
        /// <summary>
        /// The manager's hiring date in the API's text (yyyy-MM-ddTHH:mm:ss); the chart reads it as it would a date, so a node
        /// without one reads as empty text, not null.
        /// </summary>
        public string HiringDate { get => hiringDate ?? ""; set => hiringDate = value; }
        private string hiringDate;
        public List<OrganizationStructureAndGroupModel> OrganizationStructureAndGroups { get; set; } = new List<OrganizationStructureAndGroupModel>();
        public CreateModifyModel Audit { get; set; } = new CreateModifyModel();
    }

    /// <summary>A group of a structure node and the manager of the node in that group.</summary>
    public partial class OrganizationStructureAndGroupModel
    {
        public int? OrganizationStructureId { get; set; }
        public int? OrganizationGroupCode { get; set; }
        public int? ManagerCode { get; set; }
    }
}
