using Models.Archive;
using Models.Base;
using Models.Common;
using ERPWeb.Helper;
using SST.Integration;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.Archive
{
    /// <summary>The calls of ApiArchiveService, for the controllers.</summary>
    public interface IApiArchiveService
    {
        Task<WebApiResponse<IList<EmpDocumentTypeModel>>> GetArcEmpDocumentType();
        Task<WebApiResponse<PagingResult<EmpDocumentTypeModel>>> GetArcEmpDocumentType_Read(QuickSearchModel search);
        Task<WebApiResponse<EmpDocumentTypeModel>> GetArcEmpDocumentType(object key);
        Task<WebApiResponse<EmpDocumentTypeModel>> AddArcEmpDocumentType(EmpDocumentTypeModel model);
        Task<WebApiResponse<EmpDocumentTypeModel>> EditArcEmpDocumentType(EmpDocumentTypeModel model, object key);
        Task<WebApiResponse<bool>> RemoveArcEmpDocumentType(object key);
        Task<WebApiResponse<PagingResult<ArcEmpRequestModel>>> GetArcEmpRequest(ArcEmpRequestSearch searchModel);
        Task<WebApiResponse<PagingResult<ArcEmpDocumentGridModel>>> GetEmpDocument(ArcEmpDocumentSearch searchModel);
        Task<WebApiResponse<List<EmpDocumentModel>>> GetArcEmpDocument(int? srchEmployeeId, int? srchDocumentTypeCode, bool showDocumentNotAvailable);
        Task<WebApiResponse<List<EmpDocumentModel>>> GetForEmployeeProfile(int? srchEmployeeId, int? srchDocumentTypeCode, int clientCode, int branchId, string branchName, bool showDocumentNotAvailable);
        Task<WebApiResponse<EmpDocumentModel>> GetArcEmpDocument(object key, int clientCode, int branchId, string branchName);
        Task<WebApiResponse<EmpDocumentModel>> AddArcEmpDocument(EmpDocumentModel model);
        Task<WebApiResponse<EmpDocumentModel>> AddArcEmpDocumentList(List<EmpDocumentModel> empDocumentList);
        Task<WebApiResponse<EmpDocumentModel>> EditArcEmpDocument(EmpDocumentModel model, object key);
        Task<WebApiResponse<bool>> RemoveArcEmpDocument(object key, int clientCode, int branchId, string branchName);
    }
}
