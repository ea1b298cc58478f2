namespace Models.Base
{
    /// <summary>
    /// Privilege codes: each number is the code of the privilege in the security tables.
    /// </summary>
    public enum SecurityPrivileges
    {
        FingerAreaFingerAreaProjectAdd = 9001,
        FingerAreaFingerAreaProjectDelete = 9002,
        FingerAreaFingerAreaProjectEdit = 9003,
        FingerAreaFingerAreaProjectUnitsUpload = 9004,
        FingerAreaFingerAreaProjectUpload = 9005,
        FingerAreaFingerAreaProjectView = 9006,
        FingerAreaRegions = 9007
    }
}
