using System;
using System.Collections.Generic;
using Models.Base;

namespace Models.Archive
{
    /// <summary>The approve document custom data, as the archive API takes and returns it.</summary>
    public partial class ApproveDocumentCustomDataModel
    {
    }

    /// <summary>The approve document grid, as the archive API takes and returns it.</summary>
    public partial class ApproveDocumentGridModel
    {
    }

    /// <summary>The approve document, as the archive API takes and returns it.</summary>
    public partial class ApproveDocumentModel
    {
    }

    /// <summary>The arc corp document type grid, as the archive API takes and returns it.</summary>
    public partial class ArcCorpDocumentTypeGridModel
    {
    }

    /// <summary>The arc corp document type list, as the archive API takes and returns it.</summary>
    public partial class ArcCorpDocumentTypeListModel
    {
    }

    /// <summary>The arc corp document type, as the archive API takes and returns it.</summary>
    public partial class ArcCorpDocumentTypeModel
    {
    }

    /// <summary>The arc emp document grid, as the archive API takes and returns it.</summary>
    public partial class ArcEmpDocumentGridModel
    {
        public int DocumentCode { get; set; }
        public int EmployeeCode { get; set; }
        public int? DocumentTypeCode { get; set; }
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        public string FileDescription { get; set; }
    }

    /// <summary>The arc emp document search, as the archive API takes and returns it.</summary>
    public partial class ArcEmpDocumentSearch : QuickSearchModel
    {
        public int? SrchEmployeeId { get; set; }
        public int? SrchDocumentTypeCode { get; set; }
        public bool ShowDocumentNotAvailable { get; set; }
        public int? EmployeeCode { get; set; }
        public int? DocumentTypeCode { get; set; }
    }

    /// <summary>The arc emp request, as the archive API takes and returns it.</summary>
    public partial class ArcEmpRequestModel
    {
    }

    /// <summary>The arc emp request search, as the archive API takes and returns it.</summary>
    public partial class ArcEmpRequestSearch : QuickSearchModel
    {
    }

    /// <summary>The archive company common search, as the archive API takes and returns it.</summary>
    public partial class ArchiveCompanyCommonSearchModel : QuickSearchModel
    {
    }

    /// <summary>The category custom list, as the archive API takes and returns it.</summary>
    public partial class CategoryCustomListModel
    {
    }

    /// <summary>The category grid, as the archive API takes and returns it.</summary>
    public partial class CategoryGridModel
    {
        public int CategoryCode { get; set; }
        public string SerialNo { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int CountryCode { get; set; }
    }

    /// <summary>The category list, as the archive API takes and returns it.</summary>
    public partial class CategoryListModel
    {
        public int CategoryCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The category, as the archive API takes and returns it.</summary>
    public partial class CategoryModel
    {
        public int? CategoryCode { get; set; }
        public string SerialNo { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int CountryCode { get; set; }
    }

    /// <summary>The emp document, as the archive API takes and returns it.</summary>
    public partial class EmpDocumentModel
    {
        public int? DocumentCode { get; set; }
        public int? DocumentTypeCode { get; set; }
        /// <summary>The document type as the multi-row form posts it (text; "0" or empty when none was chosen).</summary>
        public string DocumentTypeCodeString { get; set; }
        public int EmployeeCode { get; set; }
        public int ClientCode { get; set; }
        public int BranchId { get; set; }
        public string BranchName { get; set; }
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        public string FileDescription { get; set; }
        public byte[] Content { get; set; }
        public List<EmpDocumentModel> Attachments { get; set; } = new List<EmpDocumentModel>();
        public List<EmpDocumentModel> EmpDocumentModelList { get; set; } = new List<EmpDocumentModel>();
    }

    /// <summary>The emp document type, as the archive API takes and returns it.</summary>
    public partial class EmpDocumentTypeModel
    {
        public int? DocumentTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public bool IsAvailableToEmployee { get; set; }
    }

    /// <summary>The privilege group add, as the archive API takes and returns it.</summary>
    public partial class PrivilegeGroupAddModel
    {
    }

    /// <summary>The privilege group grid, as the archive API takes and returns it.</summary>
    public partial class PrivilegeGroupGridDto
    {
    }

    /// <summary>The project document custom data, as the archive API takes and returns it.</summary>
    public partial class ProjectDocumentCustomDataModel
    {
    }

    /// <summary>The project document detail, as the archive API takes and returns it.</summary>
    public partial class ProjectDocumentDetailModel
    {
    }

    /// <summary>The project document grid, as the archive API takes and returns it.</summary>
    public partial class ProjectDocumentGridModel
    {
    }

    /// <summary>The project document, as the archive API takes and returns it.</summary>
    public partial class ProjectDocumentModel
    {
    }

    /// <summary>The project grid, as the archive API takes and returns it.</summary>
    public partial class ProjectGridModel
    {
    }

    /// <summary>The project list, as the archive API takes and returns it.</summary>
    public partial class ProjectListModel
    {
    }

    /// <summary>The project, as the archive API takes and returns it.</summary>
    public partial class ProjectModel
    {
    }

    /// <summary>The request document custom data, as the archive API takes and returns it.</summary>
    public partial class RequestDocumentCustomDataModel
    {
    }

    /// <summary>The request document grid, as the archive API takes and returns it.</summary>
    public partial class RequestDocumentGridModel
    {
    }

    /// <summary>The request document save, as the archive API takes and returns it.</summary>
    public partial class RequestDocumentSaveModel
    {
    }
}
