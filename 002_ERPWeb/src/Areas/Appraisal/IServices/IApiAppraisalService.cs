/*
 * Declares the asynchronous calls the web app uses for appraisal data. They are grouped by entity:
 * lookups, categories, element groups, elements and their scope lists, attendance point setup,
 * curves and curve levels, department and organization evaluations, section relationships and
 * promotion statuses. Every method returns a Task of WebApiResponse wrapping its payload, so
 * callers await it and then read the wrapper rather than a bare model. Most groups share one
 * shape: a QuickSearchModel search returning a PagingResult, a get by key, an add, an edit taking
 * the model and the key, a remove returning bool, and an unpaged list.
 */
namespace ERPWeb.Areas.Appraisal.IServices
{
    using global::Models.Appraisal;
    using global::Models.Base;

    using SSTArchitectureBase.Paging;

    using SST.Integration.Dto;

    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Keys are typed as object, so the compiler never checks which key type an entity expects;
    /// callers have to pass the type the implementation reads.
    /// </summary>
    public interface IApiAppraisalService
    {

        /// <summary>
        /// These three take no arguments and return whole lookup lists.
        /// </summary>
        Task<WebApiResponse<List<CalculationMethodModel>>> GetCalculationMethods();
        Task<WebApiResponse<List<LookupModel>>> GetEmployeeEvaluationStatus();
        Task<WebApiResponse<List<LookupModel>>> GetElementTypes();

        #region AppraisalCategory

        Task<WebApiResponse<List<CategoryTypeModel>>> GetCategoryTypes();
        /// <summary>
        /// The search returns one page plus its total in a PagingResult, while
        /// GetAppraisalCategories below returns a plain list.
        /// </summary>
        Task<WebApiResponse<PagingResult<AppraisalCategoryModel>>> GetAppraisalCategoriesSearch(QuickSearchModel search);
        Task<WebApiResponse<AppraisalCategoryModel>> GetAppraisalCategory(object key);
        /// <summary>
        /// Add hands back an AppraisalCategoryModel inside the response, and Edit takes the key
        /// separately from the model it sends.
        /// </summary>
        Task<WebApiResponse<AppraisalCategoryModel>> AddAppraisalCategory(AppraisalCategoryModel model);
        Task<WebApiResponse<AppraisalCategoryModel>> EditAppraisalCategory(AppraisalCategoryModel model, object key);
        /// <summary>
        /// Remove reports its outcome only as a bool inside the response.
        /// </summary>
        Task<WebApiResponse<bool>> RemoveAppraisalCategory(object key);
        /// <summary>
        /// Despite the singular name, this returns a list of category types for one
        /// appraisalCategoryCode.
        /// </summary>
        Task<WebApiResponse<List<CategoryTypeModel>>> GetCategoryType(int appraisalCategoryCode);
        Task<WebApiResponse<List<AppraisalCategoryModel>>> GetAppraisalCategoriesForManagers();
        /// <summary>
        /// isCalculated is nullable, so callers may send no value for it.
        /// </summary>
        Task<WebApiResponse<List<AppraisalCategoryModel>>> GetAppraisalCategories(bool? isCalculated);
        #endregion

        #region AppraisalElementGroup

        Task<WebApiResponse<PagingResult<AppraisalElementGroupModel>>> GetAppraisalElementGroupsSearch(QuickSearchModel search);
        Task<WebApiResponse<AppraisalElementGroupModel>> GetAppraisalElementGroup(object key);
        Task<WebApiResponse<AppraisalElementGroupModel>> AddAppraisalElementGroup(AppraisalElementGroupModel model);
        Task<WebApiResponse<AppraisalElementGroupModel>> EditAppraisalElementGroup(AppraisalElementGroupModel model, object key);
        Task<WebApiResponse<bool>> RemoveAppraisalElementGroup(object key);
        Task<WebApiResponse<List<AppraisalElementGroupModel>>> GetAllAppraisalElementGroup();
        #endregion

        #region AppraisalElement

        Task<WebApiResponse<PagingResult<AppraisalElementModel>>> GetAppraisalElementesSearch(QuickSearchModel search);
        Task<WebApiResponse<AppraisalElementModel>> GetAppraisalElement(object key);
        Task<WebApiResponse<AppraisalElementModel>> AddAppraisalElement(AppraisalElementModel model);
        Task<WebApiResponse<AppraisalElementModel>> EditAppraisalElement(AppraisalElementModel model, object key);
        Task<WebApiResponse<bool>> RemoveAppraisalElement(object key);
        Task<WebApiResponse<List<AppraisalElementModel>>> GetAllAppraisalElement();
        #endregion

        #region AppraisalElementLevel
        /// <summary>
        /// These scope lists all take a nullable appraisalElementCode; sections, positions and
        /// userSections are single strings, not lists, so their format is fixed by whatever reads
        /// them.
        /// </summary>
        Task<WebApiResponse<List<AppraisalElementCategoryModel>>> GetAppraisalElementCategories(int? appraisalElementCode, bool isElementForManager);
        Task<WebApiResponse<List<AppraisalElementSectionModel>>> GetAppraisalElementSections(int? appraisalElementCode, string userSections);
        Task<WebApiResponse<List<AppraisalElementLevelModel>>> GetAppraisalElementLevels(int? appraisalElementCode);
        Task<WebApiResponse<List<AppraisalElementPositionModel>>> GetAppraisalElementPositions(int? appraisalElementCode, string sections);
        /// <summary>
        /// Takes both positions and sections alongside the element code.
        /// </summary>
        Task<WebApiResponse<List<AppraisalElementEmployeeModel>>> GetAppraisalElementEmployees(int? appraisalElementCode, string positions, string sections);
        #endregion

        #region AttendancePointSetup
        Task<WebApiResponse<PagingResult<AttendancePointSetupModel>>> GetAttendancePointSetupSearch(QuickSearchModel search);
        Task<WebApiResponse<AttendancePointSetupModel>> GetAttendancePointSetup(object key);
        Task<WebApiResponse<AttendancePointSetupModel>> AddAttendancePointSetup(AttendancePointSetupModel model);
        Task<WebApiResponse<AttendancePointSetupModel>> EditAttendancePointSetup(AttendancePointSetupModel model, object key);
        Task<WebApiResponse<bool>> RemoveAttendancePointSetup(object key);

        /// <summary>
        /// Penalty entries are fetched apart from the setup's own search and edit calls.
        /// </summary>
        Task<WebApiResponse<List<AttendancePointPenaltyModel>>> GetPointPenalties();
        #endregion

        #region Curve
        Task<WebApiResponse<PagingResult<CurveModel>>> GetCurvesSearch(QuickSearchModel search);
        Task<WebApiResponse<CurveModel>> GetCurve(object key);
        Task<WebApiResponse<CurveModel>> AddCurve(CurveModel model);
        Task<WebApiResponse<CurveModel>> EditCurve(CurveModel model, object key);
        Task<WebApiResponse<bool>> RemoveCurve(object key);
        Task<WebApiResponse<List<CurveModel>>> GetAllCurve();
        /// <summary>
        /// Takes an int levelCode and returns a list, not a single curve.
        /// </summary>
        Task<WebApiResponse<List<CurveModel>>> GetCurveByLevelCode(int levelCode);
        #endregion

        #region CurveLevel
        /// <summary>
        /// GetCurvedlevels is keyed by a curve code, while the search, get, add, edit and remove
        /// calls below work on AppraisallevelModel directly.
        /// </summary>
        Task<WebApiResponse<List<AppraisallevelModel>>> GetCurvedlevels(int curveCode);
        Task<WebApiResponse<PagingResult<AppraisallevelModel>>> GetCurveLevelesSearch(QuickSearchModel search);
        Task<WebApiResponse<List<AppraisallevelModel>>> GetCurveLeveles();
        Task<WebApiResponse<AppraisallevelModel>> GetCurveLevel(object key);
        Task<WebApiResponse<AppraisallevelModel>> AddCurveLevel(AppraisallevelModel model);
        Task<WebApiResponse<AppraisallevelModel>> EditCurveLevel(AppraisallevelModel model, object key);
        Task<WebApiResponse<bool>> RemoveCurveLevel(object key);
        #endregion

        #region DepartmentEvalulation
        /// <summary>
        /// The search takes a DepartmentAppraisalElementModel as its criteria and pages
        /// DepartmentAppraisalElementDetailModel rows; Save sends the same criteria type back.
        /// </summary>
        Task<WebApiResponse<PagingResult<DepartmentAppraisalElementDetailModel>>> GetDepartmentAppraisalElements(DepartmentAppraisalElementModel search);
        Task<WebApiResponse<DepartmentAppraisalElementModel>> SaveDepartmentAppraisalElements(DepartmentAppraisalElementModel model);
        #endregion

        #region EmployeeEvaluation Items
        /// <summary>
        /// Takes a PositionsAppraisalElementSrch and returns an unpaged list of evaluation items.
        /// </summary>
        Task<WebApiResponse<List<EmployeeEvaluationItemModel>>> GetPositionsAppraisalElements(PositionsAppraisalElementSrch search);
        #endregion

        #region OrganizationEvaluation

        /// <summary>
        /// This group has no remove call, unlike the entity groups above.
        /// </summary>
        Task<WebApiResponse<PagingResult<DepartmentEvaluationModel>>> GetDepartmentEvaluationType(DepartmentEvaluationSearch search);
        Task<WebApiResponse<DepartmentEvaluationModel>> GetDepartmentEvaluation(object key);
        Task<WebApiResponse<DepartmentEvaluationModel>> AddDepartmentEvaluation(DepartmentEvaluationModel model);
        Task<WebApiResponse<DepartmentEvaluationModel>> EditDepartmentEvaluation(DepartmentEvaluationModel model, object key);
        #endregion DepartmentEvalulation

        #region SectionRelationship
        /// <summary>
        /// locationCode is a byte, while the section and department codes are strings.
        /// </summary>
        Task<WebApiResponse<List<SectionRelationshipModel>>> GetByDepartment(byte locationCode, string sectionCode, string departmentCode, string relatedDepartmentCode);
        Task<WebApiResponse<DepartmentRelationshipModel>> SaveDepartmentRelationship(DepartmentRelationshipModel model);
        /// <summary>
        /// Returns bare string codes rather than models.
        /// </summary>
        Task<WebApiResponse<List<string>>> GetRelatedDepartmentLst(string departmentCode);
        #endregion SectionRelationship

        #region EvaluationSectionCategory
        /// <summary>
        /// All three filters are nullable.
        /// </summary>
        Task<WebApiResponse<List<EvaluationTypeCategoryModel>>> GetEvaluationTypeCategories(int? evaluationTypeCode, bool? isCalculated, int? categoryTypeCode);
        #endregion

        #region PromotionStatus
        /// <summary>
        /// Follows the common shape of search, get, add, edit, remove and unpaged list.
        /// </summary>
        Task<WebApiResponse<PagingResult<PromotionStatusModel>>> GetPromotionStatusesSearch(QuickSearchModel search);
        Task<WebApiResponse<PromotionStatusModel>> GetPromotionStatus(object key);
        Task<WebApiResponse<PromotionStatusModel>> AddPromotionStatus(PromotionStatusModel model);
        Task<WebApiResponse<PromotionStatusModel>> EditPromotionStatus(PromotionStatusModel model, object key);
        Task<WebApiResponse<bool>> RemovePromotionStatus(object key);
        Task<WebApiResponse<List<PromotionStatusModel>>> GetAllPromotionStatus();
        #endregion

    }
}
