using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;
using Models.SSTWebClients;

namespace Models.Common
{
    /// <summary>
    /// The signed-in user, kept in the session under "LoggedUser": who the user is, the branch and client
    /// chosen at sign-in, and what the user may see (employees, sections, locations, authorities, privileges).
    /// </summary>
    public partial class LoggedUser
    {
        public int UserCode { get; set; }
        public int? ClientUserCode { get; set; }
        [Required(ErrorMessageResourceType = typeof(Models.Base.Resources.ValidationMessageRes), ErrorMessageResourceName = "MsgUserNameRequired")]
        public string UserName { get; set; }
        [Required(ErrorMessageResourceType = typeof(Models.Base.Resources.ValidationMessageRes), ErrorMessageResourceName = "MsgPasswordRequired")]
        [DataType(DataType.Password)]
        public string Password { get; set; }
        public bool RememberMe { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string Email { get; set; }
        public bool? Sex { get; set; }
        public string UserImage { get; set; }
        public int? IsAdmin { get; set; }
        public bool IsGeneral { get; set; }
        public bool IsGeneralPassword { get; set; }
        public bool IsSendMail { get; set; }
        public bool IsSST { get; set; }
        public bool IsSymphony { get; set; }
        public string Skin { get; set; }
        public string Lang { get; set; }

        public int? EmployeeCode { get; set; }
        public int? LocationCode { get; set; }
        public bool IsMainLocation { get; set; }
        public int UserAuthorityCode { get; set; }
        public int ACAuthorityCode { get; set; }
        public int CEOAuthorityCode { get; set; }

        public int SelectedBranchId { get; set; }
        public BranchModel SelectedBranch { get; set; }
        public ClientModel Client { get; set; }

        public List<int> UserEmployees { get; set; } = new List<int>();
        public List<int> UserEmployeesFullOption { get; set; } = new List<int>();
        public List<string> UserSections { get; set; } = new List<string>();
        public List<string> UserDepartments { get; set; } = new List<string>();
        public List<string> UserDivisions { get; set; } = new List<string>();
        public List<UserLocationModel> UserLocations { get; set; } = new List<UserLocationModel>();
        public List<UserAuthorityModel> UserAuthorities { get; set; }
        public List<UserAuthorityModel> UserAuthorityLst { get; set; }
        public List<SecurityUserFavoriteMenuModel> UserFavoriteMenus { get; set; }
        public List<int> UserPrivileges { get; set; } = new List<int>();

        public int? MainMenuCode { get; set; }
        public int? DefaultMenuCode { get; set; }
    }
}
