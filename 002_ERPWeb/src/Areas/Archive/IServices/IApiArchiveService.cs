/*
 * Declares the asynchronous contract for archive data: employee document types and employee
 * documents, each with list or search, single fetch, add, edit and remove. Every member returns a
 * WebApiResponse wrapper, so callers check its success state before reading the payload.
 */
using Models.Archive;
using Models.Base;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.Archive.IServices
{
    public interface IApiArchiveService
    {
        #region EmpDocumentType
        /// <summary>
        /// Unpaged overload returning every document type; grid paging goes through the
        /// QuickSearchModel form below.
        /// </summary>
        Task<WebApiResponse<IList<EmpDocumentTypeModel>>> GetArcEmpDocumentType();

        Task<WebApiResponse<PagingResult<EmpDocumentTypeModel>>> GetArcEmpDocumentType_Read(QuickSearchModel search);

        Task<WebApiResponse<EmpDocumentTypeModel>> GetArcEmpDocumentType(object key);

        Task<WebApiResponse<EmpDocumentTypeModel>> AddArcEmpDocumentType(EmpDocumentTypeModel model);

        Task<WebApiResponse<EmpDocumentTypeModel>> EditArcEmpDocumentType(EmpDocumentTypeModel model, object key);

        Task<WebApiResponse<bool>> RemoveArcEmpDocumentType(object key);
        #endregion

        #region EmpDocument
        Task<WebApiResponse<PagingResult<EmpDocumentModel>>> GetEmpDocument(ArcEmpDocumentSearch search);

        /// <summary>
        /// Both filters are nullable so a caller can omit the employee or the document type.
        /// </summary>
        Task<WebApiResponse<List<EmpDocumentModel>>> GetArcEmpDocument(int? srchEmployeeId, int? srchDocumentTypeCode, bool showDocumentNotAvailable);

        Task<WebApiResponse<List<EmpDocumentModel>>> GetForEmployeeProfile(int? srchEmployeeId, int? srchDocumentTypeCode, int clientCode, int branchId, string branchName, bool showDocumentNotAvailable);

        /// <summary>
        /// Document fetch and removal carry client code, branch id and branch name with the key,
        /// unlike the document type members.
        /// </summary>
        Task<WebApiResponse<EmpDocumentModel>> GetArcEmpDocument(object key, int clientCode, int branchId, string branchName);

        Task<WebApiResponse<EmpDocumentModel>> AddArcEmpDocument(EmpDocumentModel model);

        Task<WebApiResponse<EmpDocumentModel>> EditArcEmpDocument(EmpDocumentModel model, object key);

        Task<WebApiResponse<bool>> RemoveArcEmpDocument(object key, int clientCode, int branchId, string branchName);

        /// <summary>
        /// Takes a whole list in one call but yields a single document model.
        /// </summary>
        Task<WebApiResponse<EmpDocumentModel>> AddArcEmpDocumentList(List<EmpDocumentModel> empDocumentList);

        #endregion
    }
}
