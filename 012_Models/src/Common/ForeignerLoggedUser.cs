using Models.Base;

namespace Models.Common
{
    /// <summary>The signed-in outside user (online recruitment), kept in the session under "ForeignerLoggedUser".</summary>
    public class ForeignerLoggedUser
    {
        public int ForeignerUserCode { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }
        public string PersonalPhoto { get; set; }
        public int SelectedBranchId { get; set; }
        public BranchModel SelectedBranch { get; set; }
    }
}
