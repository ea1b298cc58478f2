using System.Collections.Generic;
using Models.Appraisal;
using Models.Base;
using Models.Common;
using SSTArchitectureBase.Paging;

namespace BLL.Appraisal
{
    /// <summary>The appraisal elements (table AppraisalElement) with the categories, sections, levels, positions and employees each is for.</summary>
    public partial interface IAppraisalElementAppService
    {
        PagingResult<AppraisalElementModel> GetAppraisalElement(AppraisalElementSearch search, PagingRequest paging);
        AppraisalElementModel GetById(int id);
        AppraisalElementModel GetEntityLog(int id);
        int Save(AppraisalElementModel model);
        int Remove(int id);
        int GetAppraisalElementCountByCategoryCode(int appraisalCategoryCode, int userCode);
        bool CheckDuplicateForSortNumber(List<AppraisalElementCategoryModel> categories, int elementTypeCode, out int appraisalCategoryCode);
        bool CheckExceedMaxElementWeight(AppraisalElementModel model, int elementWeightDependOn, out int appraisalCategoryCode, out string positionCode, out int employeeCode);
        int? GetNextSortNumber(int appraisalCategoryCode);
        List<AppraisalElementCategoryModel> GetAppraisalElementCategoriesLst(int? appraisalElementCode);
        List<AppraisalElementSectionModel> GetAppraisalElementSections(int? appraisalElementCode);
        List<AppraisalElementLevelModel> GetAppraisalElementLevels(int? appraisalElementCode);
        List<string> GetAppraisalElementPositions(int? appraisalElementCode);
        List<int> GetAppraisalElementEmployees(int? appraisalElementCode);
        /// <summary>The element's description for the level; null when it has none for it.</summary>
        AppraisalElementLevelModel GetAppraisalElementLevel(int appraisalElementCode, int levelCode);
    }

    /// <summary>The elements approved for the employees of a period of an evaluation type (table EvaluationTypeElementCategory).</summary>
    public partial interface IEvaluationTypeElementCategoryAppService
    {
        PagingResult<EvaluationTypeElementCategoryModel> GetAll(Languages language, EvaluationTypeEmployeeSearch search, PagingRequest paging);
        EvaluationTypeElementCategoryModel GetById(int id);
        int Save(EvaluationTypeElementCategoryModel model);
        int Remove(int id);
        /// <summary>Every element of the type's categories, marked selected when the approval holds it.</summary>
        List<EvaluationTypeElementCategoryDetailModel> GetEvaluationTypeElementCategoryDetail(Languages language, int? evaluationTypeCode, int? evaluationTypeElementCategoryCode);
        /// <summary>True when another approval is there for the same type and period.</summary>
        bool CheckEvaluationTypeExistWithPeriod(EvaluationTypeElementCategoryModel model);
        /// <summary>True when an approval (of any period) holds the element.</summary>
        bool CheckAppraisalElementExist(int appraisalElementCode);
        /// <summary>The sent approval's elements of the search's type and period.</summary>
        List<EvaluationTypeElementCategoryDetailModel> GetElementCategoryDetail(EvaluationTypeEmployeeSearch search);
        /// <summary>The users of the employees evaluated in the type (the approval is pushed to them).</summary>
        List<SecurityUserModel> GetNotifiedUsers(string connectionString, int evaluationTypeCode, int evaluationPeriodCode);
        /// <summary>The users of the signed-in employee's managers (his department's and section's managers).</summary>
        List<SecurityUserModel> GetManger(string connectionString, int evaluationTypeCode, int evaluationPeriodCode);
    }

    /// <summary>The employees' opinions on their elements and the final elements (table EvaluationTypeEmployeeElement).</summary>
    public partial interface IEvaluationTypeEmployeeElementAppService
    {
        PagingResult<EvaluationTypeEmployeeElementModel> GetAll(Languages language, EvaluationTypeEmployeeSearch search, PagingRequest paging);
        EvaluationTypeEmployeeElementModel GetById(int id);
        /// <summary>Adds or updates the row with its details and final details; the rows written.</summary>
        int Save(EvaluationTypeEmployeeElementModel model);
        /// <summary>Updates the row and replaces its final details; the rows written.</summary>
        int SaveElementFinalDetail(EvaluationTypeEmployeeElementModel model);
        int Remove(int id);
        /// <summary>The employee's row of the search's type and period; null when none.</summary>
        EvaluationTypeEmployeeElementModel GetEvaluationTypeEmployeeElement(EvaluationTypeEmployeeSearch search);
        /// <summary>True when the employee (search, else the signed-in one) already has a row of the type and period (another row).</summary>
        bool CheckEvaluationTypeExistWithPeriod(EvaluationTypeEmployeeElementModel model);
        /// <summary>True when the elements of the type and period were sent to the employees (they may give their opinion).</summary>
        bool CheckEmpCanAddOpinionEvaluationElement(int evaluationTypeCode, int evaluationPeriodCode);
        /// <summary>True when no opinion holding the element is waiting (all rows with it are approved).</summary>
        bool GetCheckApraisalElementNotApproved(int appraisalElementCode);
        List<EvaluationTypeEmployeeElementDetailModel> GetEvaluationTypeEmployeeElementDetail(Languages language, EvaluationTypeEmployeeSearch search);
        List<EvaluationTypeEmployeeElementDetailModel> GetEvaluationTypeEmployeeElementFinalDetail(Languages language, EvaluationTypeEmployeeSearch search);
        List<EvaluationTypeEmployeeElementDetailModel> GetEvaluationTypeEmployeeElementFinalDetailLst(Languages language, EvaluationTypeEmployeeSearch search);
        /// <summary>The final details, with names, of the row search.Id.</summary>
        List<EvaluationTypeEmployeeElementFinalDetailModel> GetEmployeeEvaluationEvaluateFinal(Languages language, EvaluationTypeEmployeeSearch search);
        /// <summary>The final details of the employee's row of the search's type and period.</summary>
        List<EvaluationTypeEmployeeElementFinalDetailModel> GetElementFinalDetailForEmployee(EvaluationTypeEmployeeSearch search);
        /// <summary>The element codes of the final details of row search.Id.</summary>
        List<int> GetElementFinalLst(EvaluationTypeEmployeeSearch search);
        /// <summary>The element codes of the details of row search.Id.</summary>
        List<int> GetEmployeeElementDetailLst(EvaluationTypeEmployeeSearch search);
        /// <summary>The element codes of the sent approval of the search's type and period.</summary>
        List<int> GetEvaluationTypeElementCategoryDetailElements(EvaluationTypeEmployeeSearch search);
        /// <summary>The type's categories evaluated by the manager (for managers).</summary>
        List<int> GetEvaluationCategoryForManager(int evaluationTypeCode);
        /// <summary>The stage's notice setting; an empty one (no HR) when the stage is not set.</summary>
        NotifEvaluationStageModel GetNotifEvaluationStageById(int id);
    }

    /// <summary>The departments' own categories for a period of an evaluation type (table DepartmentEvaluation).</summary>
    public partial interface IDepartmentEvaluationAppService
    {
        DepartmentEvaluationModel GetById(int id);
        int Save(DepartmentEvaluationModel model);
        /// <summary>The department's evaluation of the search's type and period (section and position when given); null when none.</summary>
        DepartmentEvaluationModel GetDepartmentEvaluationType(DepartmentEvaluationSearch search);
        /// <summary>The department's categories of its latest evaluation of the type, like the type's own categories.</summary>
        IList<EvaluationTypeCategoryModel> GetDepartmentEvaluationTypeCategories(string departmentCode, int evaluationTypeCode, Languages language, bool isCalculated, int? categoryTypeCode);
        /// <summary>The department's categories evaluated by presidents (for managers).</summary>
        IList<EvaluationTypeCategoryModel> GetDepartmentEvaluationTypePresidentsCategories(string departmentCode, int evaluationTypeCode, Languages language);
    }
}
