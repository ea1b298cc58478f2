namespace Models.Base
{
    /// <summary>
    /// Privilege codes: each number is the code of the privilege in the security tables.
    /// </summary>
    public enum ArchivePrivileges
    {
        AddArchiveTag = 6001,
        AddFolder = 6002,
        AddFolderPrivilege = 6003,
        ArchivePage = 6004,
        ArchiveSystemConfig = 6005,
        ArchiveTagsList = 6006,
        CategoriesAdd = 6007,
        CategoriesDelete = 6008,
        CategoriesEdit = 6009,
        CategoriesSave = 6010,
        CategoriesView = 6011,
        DelegationAdd = 6012,
        DelegationDelete = 6013,
        DelegationEdit = 6014,
        DelegationView = 6015,
        DeleteArchiveTagSubmit = 6016,
        DeleteFile = 6017,
        DeleteFolder = 6018,
        EditArchiveSystemConfig = 6019,
        EditFile = 6020,
        EditFolder = 6021,
        EditUserArchiveStorageCapacity = 6022,
        SaveArchiveTagSubmit = 6023,
        SaveFile = 6024,
        SaveFolder = 6025,
        ScanFile = 6026,
        ShowDocumentNotAvailable = 6027,
        UpdateArchiveTag = 6028,
        UpdateUserArchiveStorageCapacity = 6029
    }
}
