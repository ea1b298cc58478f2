using Models.Base;

namespace Models.PMS.PerformanceSystem
{
    // The messages of the performance back end (ApiPerformanceSystemService), exchanged as JSON. They are partial and
    // hold only the members the files use (none yet): a screen that reads or fills one adds its members in its own part.

    public partial class AppEmployeeEvaluationAddModel
    {
    }

    public partial class AppEmployeeEvaluationGetModel
    {
    }

    public partial class AppEmployeeEvaluationGridModel
    {
    }

    public partial class AppEvaluationTypeModel
    {
    }

    public partial class AppraisalEmployeeKPIGridModel
    {
    }

    public partial class AppraisalEmployeeKPIMasterAddModel
    {
    }

    public partial class AppraisalEmployeeKPIModel
    {
    }

    public partial class AppraisalEmployeeSubVerifyKPIWeightModel
    {
    }

    public partial class AppraisalGoalObjectiveForwardModel
    {
    }

    public partial class AppraisalGoalObjectiveKPIListModel
    {
    }

    public partial class AppraisalGoalObjectiveKPIModel
    {
    }

    public partial class AppraisalGoalObjectiveModel
    {
    }

    public partial class AppraisalGoalSettingModel
    {
    }

    public partial class AppraisalGoalSettingResponsibleModel
    {
    }

    public partial class AppraisalSettingEmployeeFilterModel
    {
    }

    public partial class AppraisalSettingEmployeeModel
    {
    }

    public partial class AppraisalSettingForDetailModel
    {
    }

    public partial class AppraisalSettingModel
    {
    }

    public partial class AppraisalSettingPeriodByIdModel
    {
    }

    public partial class AppraisalSettingPeriodDetailModel
    {
    }

    public partial class AppraisalSettingPeriodGridModel
    {
    }

    public partial class AppraisalSettingPeriodListModel
    {
    }

    public partial class AppraisalSettingPeriodModel
    {
    }

    public partial class AppraisalSettingUserResponsibleModel
    {
    }

    public partial class AppraisalSubEvaluationListModel
    {
    }

    public partial class ApproveAppraisalObjectiveDetailModel
    {
    }

    public partial class ApproveAppraisalObjectiveModel
    {
    }

    public partial class ApproveAppraisalObjectiveSaveWeightModel
    {
    }

    public partial class CheckReferenceKPIAddModel
    {
    }

    public partial class CheckReferenceKPIGridModel
    {
    }

    public partial class CompanyGoalModel
    {
    }

    public partial class CompetencyElementLevelModel
    {
    }

    public partial class CompetencyElementModel
    {
    }

    public partial class CompetencyElementPositionModel
    {
    }

    public partial class CompetencyElementSectionModel
    {
    }

    public partial class CompetencyEvaluationMasterModel
    {
    }

    public partial class CompetencyEvaluationMasterSaveModel
    {
    }

    public partial class CompetencyEvaluationModel
    {
    }

    public partial class CompetencyManagerEvaluationAddModel
    {
    }

    public partial class CompetencyManagerEvaluationModel
    {
    }

    public partial class CompetencyManagerUserEmployeeListModel
    {
    }

    public partial class CompetencyManagerUserListModel
    {
    }

    public partial class CompetencyModel
    {
    }

    public partial class CompetencyRuleModel
    {
    }

    public partial class CompetencySettingAttendanceByIdMasterModel
    {
    }

    public partial class CompetencySettingAttendanceModel
    {
    }

    public partial class CompetencySettingByIdMasterModel
    {
    }

    public partial class CompetencySettingGridModel
    {
    }

    public partial class CompetencySettingModel
    {
    }

    public partial class CompetencySettingShowEmployeeGridModel
    {
    }

    public partial class CompetencySettingShowEmployeeMasterModel
    {
    }

    public partial class CompetencyTypeModel
    {
    }

    public partial class CompetencyTypeSettingByIdMasterModel
    {
    }

    public partial class CompetencyTypeSettingDetailByIdMasterModel
    {
    }

    public partial class CompetencyTypeSettingDetailModel
    {
    }

    public partial class CompetencyTypeSettingModel
    {
    }

    public partial class CompetencyTypeWithRuleListModel
    {
    }

    public partial class EvaluationCategoryListModel
    {
    }

    public partial class EvaluationModel
    {
    }

    public partial class EvaluationTrackModel
    {
    }

    public partial class GoalTypeModel
    {
    }

    public partial class KPICalculationMethodModel
    {
    }

    public partial class KPIElementModel
    {
    }

    public partial class MeasureToolModel
    {
    }

    public partial class MeasureToolTypeModel
    {
    }

    public partial class MonitorAppraisalSettingGoalModel
    {
    }

    public partial class MonitorAppraisalSettingListModel
    {
    }

    public partial class MonitorDepartmentModel
    {
    }

    public partial class MonitorGetKPIEmployeeModel
    {
    }

    public partial class MonitorObjectiveKPIModel
    {
    }

    public partial class MonitorObjectiveModel
    {
    }

    public partial class ObjectiveModel
    {
    }

    public partial class PerformanceCommonSearchModel : QuickSearchModel
    {
    }

    public partial class ReportModel
    {
    }

    public partial class SecurityUserCustomForAppGoalSettingMangerModel
    {
    }

    public partial class SecurityUserCustomModel
    {
    }

    public partial class SubEvaluationListModel
    {
    }

    public partial class SubEvaluationModel
    {
    }

    public partial class VerifyKPIWeightMasterAddModel
    {
    }
}
