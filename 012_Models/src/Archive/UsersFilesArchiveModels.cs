using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.Archive
{
    /// <summary>A folder of a user's archive (table ArchiveFolder; UserId is the user who made it), with the groups and users it is shared with.</summary>
    public partial class FolderModel
    {
        public int? FolderCode { get; set; }
        [Required]
        public string FolderName { get; set; }
        public int? ParentID { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        /// <summary>The privileges below are written only when folder privileges are on and the user may give them.</summary>
        public bool AddFolderPrivilege { get; set; }
        public List<FolderPrivilegeModel> privilegeGroupLst { get; set; } = new List<FolderPrivilegeModel>();
        public List<FolderPrivilegeDetailModel> privilegeUserLst { get; set; } = new List<FolderPrivilegeDetailModel>();
    }

    /// <summary>A security group a folder is shared with (table ArchiveFolderPrivilege): all its users, or those chosen.</summary>
    public partial class FolderPrivilegeModel
    {
        public int? FolderPrivilegeCode { get; set; }
        public int? FolderCode { get; set; }
        public int UserGroupCode { get; set; }
        public string UserGroupName { get; set; }
        public bool AllUsers { get; set; }
        public bool IsSelected { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
    }

    /// <summary>A user of a group a folder is shared with (table ArchiveFolderPrivilegeUser).</summary>
    public partial class FolderPrivilegeDetailModel
    {
        public int? FolderCode { get; set; }
        public int UserGroupCode { get; set; }
        public int UserCode { get; set; }
        public string UserName { get; set; }
        public bool IsSelected { get; set; }
    }

    /// <summary>A file of a user's archive folder (table ArchiveFile; FileSize in bytes, UserId is the folder's user).</summary>
    public partial class FileModel
    {
        public int? FileCode { get; set; }
        public int FolderCode { get; set; }
        public string FolderName { get; set; }
        public int? UserId { get; set; }
        [Required]
        public string FileName { get; set; }
        public int FileSize { get; set; }
        public string FileSerial { get; set; }
        public string Description { get; set; }
        public DateTime? FileDate { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public string TageNames { get; set; }
        public List<FileTageModel> Arc_FileTages { get; set; } = new List<FileTageModel>();
    }

    /// <summary>A tag put on an archived file (table ArchiveFileTage).</summary>
    public partial class FileTageModel
    {
        public int? FileCode { get; set; }
        public int TageCode { get; set; }
    }

    /// <summary>The search of a user's archived files: one folder's, or all his (by name, serial, tag, file date).</summary>
    public partial class FileSearch
    {
        public int? FolderCode { get; set; }
        public int CreatedBy { get; set; }
        public int? createdByUserId { get; set; }
        public bool WorkByFolderPrivilege { get; set; }
        public string FileName { get; set; }
        public string FileSerial { get; set; }
        public int? TageCode { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
    }
}
