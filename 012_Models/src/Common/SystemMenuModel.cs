using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// A menu entry of the system (table SystemMenu): its names, place in the tree (ParentID, Sequence), the
    /// controller and action it opens, and the application modules it belongs to. The Add... flags ask the
    /// system menu screen to write the privileges, action filters and end points of a new entry.
    /// </summary>
    public class SystemMenuModel
    {
        public int? SystemMenuCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        public int? ParentID { get; set; }

        public string ControllerName { get; set; }

        public string ActionName { get; set; }

        public string ImageURL { get; set; }

        public string HTTPMethod { get; set; }

        public int? Sequence { get; set; }

        public bool IsVisible { get; set; }

        public bool ShowInPrivilegePage { get; set; }

        public bool AddSecurityPrivilege { get; set; }

        public bool AddDALTATOAuthorizationActionFilterBefore { get; set; }

        public bool AddEndPointAndEndPointDetail { get; set; }

        public bool IsSignatureMenu { get; set; }

        public bool IsRequestMenu { get; set; }

        public int? RequestTypeGroupCode { get; set; }

        public List<SystemMenuModuleModel> SystemMenuModules { get; set; } = new List<SystemMenuModuleModel>();
    }
}
