namespace Models.WorkFlow
{
    /// <summary>The privileges of the workflow set-up screens (follow requests, resignation reasons), as SecurityPrivilege IDs.</summary>
    public enum SecurityResourcePrivilegesKeys
    {
        FollowRequests_Main = 3301,
        FollowRequests_Add_Edit = 3302,
        FollowRequests_Delete = 3303,
        FollowRequests_CloseFollowRequest = 3304,
        FollowRequests_AddEmployeeVisa = 3305,
        FollowRequests_AddEmployeeTicket = 3306,
        FollowRequests_AddEmployeeSalaryAdvance = 3307,
        ResignationReasons = 3310,
        ResignationReasons_Edit = 3311,
    }
}
