using System;

namespace Models.Common
{
    /// <summary>A signed-in session in the shared list of online users (key "UserCode_SessionID").</summary>
    public class OnlineUsersModel
    {
        public int SecurityUserCode { get; set; }
        public string UserSessionID { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? EmployeeCode { get; set; }
        public int SelectedBranchId { get; set; }
        public DateTime FromDateTime { get; set; }
        public string UserNameWin { get; set; }
        public bool Status { get; set; }
    }
}
