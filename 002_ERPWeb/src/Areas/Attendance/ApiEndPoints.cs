namespace ERPWeb.Areas.Attendance
{
    /// <summary>
    /// Relative paths of the attendance backend API; callers join them to the API base address.
    /// </summary>
    public static class ApiEndPoints
    {
        /// <summary>
        /// Holidays Map endPoint
        /// </summary>
        public static string HolidaysMap
        {
            // Base resource path; the search and add-list paths below extend it.
            get => "HolidaysMap";
        }
        /// <summary>
        /// Get Holidays Map Search endPoint
        /// </summary>
        public static string GetHolidaysMapSearch
        {
            get => "HolidaysMap/GetHolidaysMapSearch";
        }
        /// <summary>
        /// Add Holidays Map List endPoint
        /// </summary>
        public static string AddHolidaysMapList
        {
            get => "HolidaysMap/AddHolidaysMapList";
        }
        /// <summary>
        /// Policy Comes Earlys
        /// </summary>
        public static string PolicyComeEarly
        {
            get => "PolicyComeEarly";
        }
        /// <summary>
        /// Policy Comes Lates
        /// </summary>
        public static string PolicyComeLate
        {
            get => "PolicyComeLate";
        }
        /// <summary>
        /// Policy Working Out Works
        /// </summary>
        public static string PolicyWorkingOutWorkTime
        {
            get => "PolicyWorkingOutWorkTime";
        }
        /// <summary>
        /// Policy Leaves Earlys
        /// </summary>
        public static string PolicyLeaveEarly
        {
            get => "PolicyLeaveEarly";
        }
        /// <summary>
        /// Policy OverTimes
        /// </summary>
        public static string PolicyOverTime
        {
            get => "PolicyOverTime";
        }
        /// <summary>
        /// Groups Policy EndPoint
        /// </summary>
        public static string GroupPolicy
        {
            get => "GroupPolicy";
        }
        /// <summary>
        /// Shift Type EndPoint
        /// </summary>
        public static string ShiftType
        {
            get => "ShiftType";
        }

        /// <summary>
        /// Shift Time Types
        /// </summary>
        public static string StaticLists
        {
            // Unlike the other resources, this points to one action, the shift time types list,
            // despite the property name.
            get => "StaticLists/GetShiftTimeTypes";
        }
        /// <summary>
        /// Policy by type
        /// </summary>
        public static string PolicyByType
        {
            // Shared common-list route that returns policies by type rather than one policy
            // resource.
            get => "CommonList/GetPolicyByType";
        }
        /// <summary>
        /// Machine endPoint
        /// </summary>
        public static string Machine
        {
            get => "Machine";
        }
        /// <summary>
        /// Wifi Network endPoint
        /// </summary>
        public static string WifiNetwork
        {
            get => "WifiNetwork";
        }
        /// <summary>
        /// Get Wifi Network Search endPoint
        /// </summary>
        public static string GetWifiNetworkSearch
        {
            get => "WifiNetwork/GetWifiNetworkSearch";
        }
        /// <summary>
        /// Finger Area Project endPoint
        /// </summary>
        public static string FingerAreaProjects
        {
            // The property names are plural, but the path segment is singular "FingerAreaProject".
            get => "FingerAreaProject";
        }
        /// <summary>
        /// Get Finger Area Project Search endPoint
        /// </summary>
        public static string GetFingerAreaProjectsSearch
        {
            get => "FingerAreaProject/GetFingerAreaProjectSearch";
        }
        /// <summary>
        /// Get All Finger Area Project By FingerAreaCode endPoint
        /// </summary>
        public static string GetAllFingerAreaProjectsByFingerAreaCode
        {
            get => "FingerAreaProject/GetAllFingerAreaProjectsByFingerAreaCode";
        }
        /// <summary>
        /// Add Upload Project File For Finger Area Project
        /// </summary>
        public static string UploadProjectFile
        {
            // The file upload actions sit under the FingerAreaProject resource.
            get => "FingerAreaProject/UploadProjectFile";
        }
        /// <summary>
        /// Add Upload Project Unit File For Finger Area Project
        /// </summary>
        public static string UploadProjectUnitFile
        {
            get => "FingerAreaProject/UploadProjectUnitFile";
        }



    }
}
