namespace Models.Base
{
    /// <summary>
    /// Privilege codes of security screens named through SecurityPrivilegeIDs (a block from 1961 in the
    /// security tables, one code a screen or action).
    /// </summary>
    public enum SecurityPrivilegeIDs
    {
        RegisterHistory = 1961,
        AddFingerInandOutEmployeesProject = 1962,
        DeleteFingerInandOutEmployeesProject = 1963,
        EditEmployeesOutsideProject = 1964,
        EditFingerInandOutEmployeesProject = 1965,
        EmployeeOrientation = 1966,
        FingerprintsOutsideProjects = 1967,
        INV_AddItemType = 1968,
        INV_DeleteItemType = 1969,
        INV_EditItemType = 1970,
        INV_NewItemType = 1971,
        INV_ViewItemType = 1972,
        LogOutFingerInandOutEmployeesProject = 1973,
        ViewEmployeeDistance = 1974,
        ViewListFingerprintsinandoutProjects = 1975,
        CloseRequestTypes_View = 1976,
        CloseRequestTypes_Action = 1977,
        CloseRequestsExceptions_View = 1978,
        CloseRequestsExceptions_Add = 1979,
        CloseRequestsExceptions_Remove = 1980,
        ChangeDayOffRequestSignature_Search = 1981
    }
}
