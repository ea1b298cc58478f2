/*
 * Collects relative service paths for the performance features as static string properties,
 * grouped by region, each a controller segment, a slash and an action segment. Most groups first
 * define a bare controller property and build their action paths from it, so changing that one
 * value moves the whole group. The PMSCommon, CompetencySetting, CompetencyManagerEvaluation and
 * CompetencySettingShowEmployee groups instead spell out the full path in each member. No value
 * has a leading slash or a host, and each getter concatenates again on every access.
 */
namespace ERPWeb.Areas.PMS
{
    public class ApiPerformanceSystemEndPoints
    {
        #region MeasureTool

        /// <summary>
        /// A bare controller segment with no action. The three paths below append to it, so
        /// GetMeasureToolSearch yields "MeasureTool/GetMeasureToolSearch".
        /// </summary>
        public static string MeasureTool => "MeasureTool";

        public static string GetMeasureToolSearch => MeasureTool + "/GetMeasureToolSearch";

        public static string GetMeasureToolList => MeasureTool + "/GetMeasureToolList";

        public static string GetMeasureToolTypeList => MeasureTool + "/GetMeasureToolTypeList";

        #endregion

        #region CompanyGoal

        /// <summary>
        /// Controller segment for company goals. Changing this one value renames all three paths in
        /// the region.
        /// </summary>
        public static string CompanyGoal => "CompanyGoal";

        public static string GetCompanyGoalSearch => CompanyGoal + "/GetCompanyGoalSearch";

        public static string GetCompanyGoalList => CompanyGoal + "/GetCompanyGoalList";

        /// <summary>
        /// The action is the generic GetDetails, giving "CompanyGoal/GetDetails". Objective,
        /// KPIElement, CompetencyType and other controllers here also use a GetDetails action, so
        /// only the prefix tells these paths apart.
        /// </summary>
        public static string CompanyGoalDetails => CompanyGoal + "/GetDetails";

        #endregion

        #region GoalType

        public static string GoalType => "GoalType";

        public static string GetGoalTypeSearch => GoalType + "/GetGoalTypeSearch";

        public static string GetGoalTypeList => GoalType + "/GetGoalTypeList";

        #endregion

        #region Objective

        /// <summary>
        /// Prefix for four paths, among them "Objective/GetDetails" and
        /// "Objective/GetObjectiveListByDepartmentCode".
        /// </summary>
        public static string Objective => "Objective";

        public static string GetObjectiveSearch => Objective + "/GetObjectiveSearch";

        public static string GetObjectiveList => Objective + "/GetObjectiveList";

        public static string ObjectiveDetails => Objective + "/GetDetails";

        public static string GetObjectiveListByDepartmentCode => Objective + "/GetObjectiveListByDepartmentCode";

        #endregion

        #region KPIElement

        /// <summary>
        /// Controller segment for four of the five KPIElement paths.
        /// GetKPIElementListByDepartmentCode does not read it.
        /// </summary>
        public static string KPIElement => "KPIElement";

        public static string GetKPIElementSearch => KPIElement + "/GetKPIElementSearch";

        public static string GetKPIElementList => KPIElement + "/GetKPIElementList";

        public static string GetKPIElementDetails => KPIElement + "/GetDetails";

        /// <summary>
        /// Lives on the KPIElement controller: "KPIElement/GetKPICalculationMethodList".
        /// </summary>
        public static string GetKPICalculationMethodList => KPIElement + "/GetKPICalculationMethodList";

        /// <summary>
        /// Written as a full literal, not as KPIElement plus an action. It now equals
        /// "KPIElement/GetKPIElementListByDepartmentCode" but will not follow a change to the
        /// KPIElement property.
        /// </summary>
        public static string GetKPIElementListByDepartmentCode => "KPIElement/GetKPIElementListByDepartmentCode";
        #endregion

        #region CompetencyType

        public static string CompetencyType => "CompetencyType";

        public static string GetCompetencyTypeSearch => CompetencyType + "/GetCompetencyTypeSearch";
        public static string GetCompetencyTypeList => CompetencyType + "/GetCompetencyTypeList";
        /// <summary>
        /// Served by the CompetencyType controller even though it names rules:
        /// "CompetencyType/GetCompetencyRuleList".
        /// </summary>
        public static string GetCompetencyRuleList => CompetencyType + "/GetCompetencyRuleList";

        public static string GetCompetencyTypeDetails => CompetencyType + "/GetDetails";

        /// <summary>
        /// Also on CompetencyType, giving "CompetencyType/GetCompetencyTypeWithRuleList", next to
        /// the separate type list and rule list above.
        /// </summary>
        public static string GetCompetencyTypeWithRuleList => CompetencyType + "/GetCompetencyTypeWithRuleList";

        #endregion

        #region Competency

        public static string Competency => "Competency";

        public static string GetCompetencySearch => Competency + "/GetCompetencySearch";

        public static string GetCompetencyList => Competency + "/GetCompetencyList";

        public static string GetCompetencyDetails => Competency + "/GetDetails";

        #endregion

        #region CompetencyElement

        public static string CompetencyElement => "CompetencyElement";

        public static string GetCompetencyElementSearch => CompetencyElement + "/GetCompetencyElementSearch";

        public static string GetCompetencyElementList => CompetencyElement + "/GetCompetencyElementList";

        public static string GetCompetencyElementDetails => CompetencyElement + "/GetDetails";

        #endregion

        #region Utilities
        /// <summary>
        /// The Utilities region still builds on the CompetencyElement prefix, so these three paths
        /// live on that controller, not on PMSCommon.
        /// </summary>
        public static string GetLstCompetencyElementSections => CompetencyElement + "/GetLstCompetencyElementSections";

        /// <summary>
        /// The action keeps the property name without a Get prefix:
        /// "CompetencyElement/CompetencyElementPositionsBySections".
        /// </summary>
        public static string CompetencyElementPositionsBySections => CompetencyElement + "/CompetencyElementPositionsBySections";

        /// <summary>
        /// The property name drops the "GetLst" that the action keeps, giving
        /// "CompetencyElement/GetLstCompetencyElementLevels". Match actions by path, not by
        /// property name.
        /// </summary>
        public static string CompetencyElementLevels => CompetencyElement + "/GetLstCompetencyElementLevels";

        #endregion

        #region Evaluation

        /// <summary>
        /// Evaluation and SubEvaluation (below) are separate controllers, each with its own search
        /// and list actions.
        /// </summary>
        public static string Evaluation => "Evaluation";

        public static string GetEvaluationSearch => Evaluation + "/GetEvaluationSearch";

        public static string GetEvaluationList => Evaluation + "/GetEvaluationList";

        #endregion

        #region SubEvaluation

        public static string SubEvaluation => "SubEvaluation";

        public static string GetSubEvaluationSearch => SubEvaluation + "/GetSubEvaluationSearch";

        public static string GetSubEvaluationList => SubEvaluation + "/GetSubEvaluationList";

        #endregion

        #region Util Functions

        /// <summary>
        /// Same value as ApiEndPoints.GetSections. Both are independent literals, so a change to
        /// one leaves the other untouched.
        /// </summary>
        public static string GetSections => "PMSCommon/GetSections";

        /// <summary>
        /// Every path in this region is a full "PMSCommon/…" literal with no prefix property, so
        /// moving these actions to another controller means editing each line.
        /// </summary>
        public static string GetUserType => "PMSCommon/GetUserType";

        public static string GetIndicatorType => "PMSCommon/GetIndicatorType";

        public static string GetReportsList => "PMSCommon/GetReportsList";

        /// <summary>
        /// Despite "AppraisalSetting" in its name, this action is on PMSCommon:
        /// "PMSCommon/GetAppraisalSettingEvaluationYear".
        /// </summary>
        public static string GetAppraisalSettingEvaluationYear => "PMSCommon/GetAppraisalSettingEvaluationYear";

        public static string GetSubjectToEvaluateList => "PMSCommon/GetSubjectToEvaluateList";

        public static string GetDepartmentsList => "PMSCommon/GetDepartmentsList";

        public static string GetPositionsList => "PMSCommon/GetPositionsList";

        public static string GetSecurityUserList => "PMSCommon/GetSecurityUserList";

        public static string GetFilterSecurityUsers => "PMSCommon/GetFilterSecurityUsers";

        public static string GetSecurityUserById => "PMSCommon/GetSecurityUserById";

        public static string GetSecurityUserByDepartmentCode => "PMSCommon/GetSecurityUserByDepartmentCode";

        public static string GetMangersByDepartmentCode => "PMSCommon/GetMangersByDepartmentCode";

        public static string GetUserWithoutCurrentByDepartmentCode => "PMSCommon/GetUserWithoutCurrentByDepartmentCode";

        public static string GetEvaluationTypes => "PMSCommon/GetEvaluationTypes";

        public static string GetDegrees => "PMSCommon/GetDegrees";

        public static string GetManagerEvaluatorTypesList => "PMSCommon/GetManagerEvaluatorTypesList";

        public static string GetCourseList => "PMSCommon/GetCourseList";
        #endregion

        #region Evaluation Track

        public static string EvaluationTrack => "EvaluationTrack";

        public static string GetEvaluationTrackSearch => EvaluationTrack + "/GetEvaluationTrackSearch";

        public static string GetEvaluationTrackList => EvaluationTrack + "/GetEvaluationTrackList";

        /// <summary>
        /// Resolves to "EvaluationTrack/GetDetails". The property name and the action name differ.
        /// </summary>
        public static string GetEvaluationTrackGetDetails => EvaluationTrack + "/GetDetails";
        #endregion

        #region Appraisal Setting

        /// <summary>
        /// Prefix for the ten appraisal-setting paths below, from the search through
        /// GetAppraisalSettingSubEvaluationList.
        /// </summary>
        public static string AppraisalSetting => "AppraisalSetting";
        public static string GetAppraisalSettingSearch => AppraisalSetting + "/GetAppraisalSettingSearch";
        public static string GetAppraisalSettingDetails => AppraisalSetting + "/GetDetails";
        public static string UpdateSettingDetailView => AppraisalSetting + "/UpdateSettingDetailView";
        public static string GetAppraisalSettingEmployeeFilter => AppraisalSetting + "/GetAppraisalSettingEmployeeFilter";

        /// <summary>
        /// Resolves to "AppraisalSetting/GetAppSettingEmployeeOutFilter", the counterpart of the
        /// employee filter above on the same controller.
        /// </summary>
        public static string GetAppSettingEmployeeOutFilter => AppraisalSetting + "/GetAppSettingEmployeeOutFilter";
        public static string SaveAppraisalSettingEmployee => AppraisalSetting + "/SaveAppraisalSettingEmployee";
        public static string SaveAppraisalSettingUserResponsible => AppraisalSetting + "/SaveAppraisalSettingUserResponsible";
        public static string GetAppraisalSettingUserResponsible => AppraisalSetting + "/GetAppraisalSettingUserResponsible";
        public static string GetAppraisalSettingList => AppraisalSetting + "/GetAppraisalSettingList";
        public static string GetAppraisalSettingSubEvaluationList => AppraisalSetting + "/GetAppraisalSettingSubEvaluationList";
        #endregion

        #region Appraisal Setting Period

        /// <summary>
        /// A separate controller from AppraisalSetting. GetAppraisalSettingDetailsForSavePeriod is
        /// served here as "AppraisalSettingPeriod/GetAppraisalSettingDetailsForSavePeriod".
        /// </summary>
        public static string AppraisalSettingPeriod => "AppraisalSettingPeriod";
        public static string GetAppraisalSettingPeriodGrid => AppraisalSettingPeriod + "/GetAppraisalSettingPeriodGrid";
        public static string GetAppraisalSettingDetailsForSavePeriod => AppraisalSettingPeriod + "/GetAppraisalSettingDetailsForSavePeriod";
        public static string GetAppraisalSettingPeriodDetails => AppraisalSettingPeriod + "/GetDetails";
        #endregion

        #region AppraisalGoalSetting

        /// <summary>
        /// Prefix for seven paths covering goal-setting search, details, the save, get and delete
        /// of detail responsibles, and SendGoalMail.
        /// </summary>
        public static string AppraisalGoalSetting => "AppraisalGoalSetting";
        public static string GetAppraisalGoalSettingSearch => AppraisalGoalSetting + "/GetAppraisalGoalSettingSearch";
        public static string AppraisalGoalSettingDetails => AppraisalGoalSetting + "/GetDetails";
        public static string SaveAppraisalGoalSettingDetailResponsible => AppraisalGoalSetting + "/SaveAppraisalGoalSettingDetailResponsible";
        public static string GetAppraisalGoalSettingDetailResponsible => AppraisalGoalSetting + "/GetAppraisalGoalSettingDetailResponsible";
        public static string SendGoalMail => AppraisalGoalSetting + "/SendGoalMail";
        public static string DeleteAppraisalGoalSettingDetailResponsible => AppraisalGoalSetting + "/DeleteAppraisalGoalSettingDetailResponsible";
        #endregion

        #region AppraisalGoalObjective

        public static string AppraisalGoalObjective => "AppraisalGoalObjective";
        public static string GetAppraisalGoalObjectiveSearch => AppraisalGoalObjective + "/GetAppraisalGoalObjectiveSearch";
        public static string AppraisalGoalObjectiveDetails => AppraisalGoalObjective + "/GetDetails";
        /// <summary>
        /// A generic name that resolves to "AppraisalGoalObjective/GetDataForAdd".
        /// ApproveAppraisalObjectiveDataForAdd names the same action on the
        /// ApproveAppraisalObjective controller, so the two differ only by prefix.
        /// </summary>
        public static string GetDataForAdd => AppraisalGoalObjective + "/GetDataForAdd";
        public static string SaveAppraisalGoalObjectiveKPI => AppraisalGoalObjective + "/SaveAppraisalGoalObjectiveKPI";
        /// <summary>
        /// Gives "AppraisalGoalObjective/GetAppraisalGoalObjectiveKPI", a different path from
        /// GetAppraisalObjectiveKPI on AppraisalEmployeeKPI.
        /// </summary>
        public static string GetAppraisalGoalObjectiveKPI => AppraisalGoalObjective + "/GetAppraisalGoalObjectiveKPI";
        public static string SendGoalObjectiveMail => AppraisalGoalObjective + "/SendGoalObjectiveMail";

        /// <summary>
        /// This path and the three that follow on the same controller make up the forward actions:
        /// save forward, save status, update user and get user id.
        /// </summary>
        public static string SaveForwardGoalObjective => AppraisalGoalObjective + "/SaveForwardGoalObjective";
        public static string SaveForwardStatus => AppraisalGoalObjective + "/SaveForwardStatus";
        public static string UpdateForwardUser => AppraisalGoalObjective + "/UpdateForwardUser";
        public static string GetForwardUserId => AppraisalGoalObjective + "/GetForwardUserId"; 

        #endregion

        #region ApproveAppraisalObjective
        public static string ApproveAppraisalObjective => "ApproveAppraisalObjective";
        public static string GetApproveAppraisalObjectiveSearch => ApproveAppraisalObjective + "/GetApproveAppraisalObjectiveSearch";
        public static string GetByAppraisalGoalObjectiveCode => ApproveAppraisalObjective + "/GetByAppraisalGoalObjectiveCode";
        public static string ApproveAppraisalObjectiveDetail => ApproveAppraisalObjective + "/ApproveAppraisalObjectiveDetail";
        public static string ApproveAppraisalObjectiveDetailList => ApproveAppraisalObjective + "/ApproveAppraisalObjectiveDetailList";
        public static string SaveWeightForGoal => ApproveAppraisalObjective + "/SaveWeightForGoal";
        /// <summary>
        /// The ApproveAppraisalObjective prefix with generic actions, giving
        /// "ApproveAppraisalObjective/GetDetails" here and
        /// "ApproveAppraisalObjective/GetDataForAdd" on the next line.
        /// </summary>
        public static string ApproveAppraisalObjectiveGetDetails => ApproveAppraisalObjective + "/GetDetails";
        public static string ApproveAppraisalObjectiveDataForAdd => ApproveAppraisalObjective + "/GetDataForAdd";

        #endregion

        #region AppraisalEmployeeKPI

        /// <summary>
        /// Prefix for the seven employee KPI paths, including SaveVerifyKPIWeight and
        /// SubmitEmployeeKPI.
        /// </summary>
        public static string AppraisalEmployeeKPI => "AppraisalEmployeeKPI";

        public static string GetAppraisalEmployeeKPISearch => AppraisalEmployeeKPI + "/GetAppraisalEmployeeKPISearch";
        public static string GetAppraisalObjectiveKPI => AppraisalEmployeeKPI + "/GetAppraisalObjectiveKPI";
        public static string GetAllSubEvaluationKpiByAppSettingCode => AppraisalEmployeeKPI + "/GetAllSubEvaluationKpiByAppSettingCode";
        public static string GetSubEvaluationEmployeeKpi => AppraisalEmployeeKPI + "/GetSubEvaluationEmployeeKpi";
        public static string GetEmployeeVerifyKPIWeight => AppraisalEmployeeKPI + "/GetEmployeeVerifyKPIWeight";
        public static string SaveVerifyKPIWeight => AppraisalEmployeeKPI + "/SaveVerifyKPIWeight";
        public static string SubmitEmployeeKPI => AppraisalEmployeeKPI + "/SubmitEmployeeKPI";



        #endregion

        #region MonitorObjectiveKPI

        /// <summary>
        /// Prefix for the monitor paths, which step from settings to goals, departments,
        /// objectives, KPIs and employees, plus a mail action.
        /// </summary>
        public static string MonitorObjectiveKPI => "MonitorObjectiveKPI";
        public static string GetAllAppraisalSettingGoals => MonitorObjectiveKPI + "/GetAllAppraisalSettingGoals";
        public static string GetGoalDepartments => MonitorObjectiveKPI + "/GetGoalDepartments";
        public static string GetDepartmentObjectives => MonitorObjectiveKPI + "/GetDepartmentObjectives";
        public static string GetObjectiveKPIs => MonitorObjectiveKPI + "/GetObjectiveKPIs";
        public static string GetKPIEmployees => MonitorObjectiveKPI + "/GetKPIEmployees";
        public static string SendEmployeesMail => MonitorObjectiveKPI + "/SendEmployeesMail";
        public static string GetMonitorAppraisalSettingList => MonitorObjectiveKPI + "/GetMonitorAppraisalSettingList";
        #endregion

        #region CheckReferenceKPI

        public static string CheckReferenceKPI => "CheckReferenceKPI";
        /// <summary>
        /// A generic property name. The path is "CheckReferenceKPI/GetAllSearch", and no other
        /// member in either endpoint class uses this name.
        /// </summary>
        public static string GetAllSearch => CheckReferenceKPI + "/GetAllSearch";

        #endregion

        #region EmployeeEvaluation

        /// <summary>
        /// Prefix for six evaluation paths, among them
        /// "EmployeeEvaluation/SaveEmployeeCompetencyEvaluation".
        /// </summary>
        public static string EmployeeEvaluation => "EmployeeEvaluation";
        public static string GetEvaluationCategories => EmployeeEvaluation + "/GetEvaluationCategories";
        public static string GetAllEmployeeEvaluation => EmployeeEvaluation + "/GetAllEmployeeEvaluation";
        public static string GetEmployeeToEvaluate => EmployeeEvaluation + "/GetEmployeeToEvaluate";
        public static string GetCompetencyTypeEvaluation => EmployeeEvaluation + "/GetCompetencyTypeEvaluation";
        public static string GetEmployeeCompetencyEvaluation => EmployeeEvaluation + "/GetEmployeeCompetencyEvaluation";
        public static string SaveEmployeeCompetencyEvaluation => EmployeeEvaluation + "/SaveEmployeeCompetencyEvaluation";


        #endregion

        #region CompetencySetting

        /// <summary>
        /// There is no CompetencySetting prefix property. Each of the thirteen paths in this
        /// region, this one included, spells out "CompetencySetting/" itself.
        /// </summary>
        public static string GetCompetencySettingSearch => "CompetencySetting/GetCompetencySettingSearch";
        public static string GetCompetencySetting => "CompetencySetting/GetCompetencySetting";
        public static string SaveCompetencySetting => "CompetencySetting/SaveCompetencySetting";
        public static string GetCompetencyTypeSetting => "CompetencySetting/GetCompetencyTypeSetting";
        public static string SaveCompetencyTypeSetting => "CompetencySetting/SaveCompetencyTypeSetting";
        public static string SubmitSubCompetencySetting => "CompetencySetting/SubmitSubCompetencySetting";
        public static string GetCompetencyTypeSettingDetail => "CompetencySetting/GetCompetencyTypeSettingDetail";
        public static string SaveCompetencyTypeSettingDetail => "CompetencySetting/SaveCompetencyTypeSettingDetail";
        public static string GetCompetencySettingAttendance => "CompetencySetting/GetCompetencySettingAttendance";
        public static string SaveCompetencySettingAttendance => "CompetencySetting/SaveCompetencySettingAttendance";
        public static string GetAttendanceRulesTypes => "CompetencySetting/GetAttendanceRulesTypes";
        /// <summary>
        /// Lives on CompetencySetting, not SubEvaluation:
        /// "CompetencySetting/GetSubEvaluationPeriods".
        /// </summary>
        public static string GetSubEvaluationPeriods => "CompetencySetting/GetSubEvaluationPeriods";
        public static string GetCompetencySettingUserType => "CompetencySetting/GetCompetencySettingUserType";

        #endregion

        #region CompetencyManagerEvaluation

        /// <summary>
        /// The five paths here are full literals on the CompetencyManagerEvaluation controller,
        /// with no shared prefix property.
        /// </summary>
        public static string GetCompetencyManagerEvaluation => "CompetencyManagerEvaluation/GetCompetencyManagerEvaluation";
        public static string SaveCompetencyManagerEvaluation => "CompetencyManagerEvaluation/SaveCompetencyManagerEvaluation";
        public static string RemoveCompetencyManagerUser => "CompetencyManagerEvaluation/RemoveCompetencyManagerUser";
        public static string GetCompetencyManagerUserEmployees => "CompetencyManagerEvaluation/GetCompetencyManagerUserEmployees";
        public static string GetListCompetencyManagerUsers => "CompetencyManagerEvaluation/GetListCompetencyManagerUsers";

        #endregion

        #region CompetencySettingShowEmployee

        /// <summary>
        /// Both paths in this region are literals on CompetencySettingShowEmployee.
        /// </summary>
        public static string GetAllCompetencySettingShowEmployeeSearch => "CompetencySettingShowEmployee/GetAllCompetencySettingShowEmployeeSearch";
        public static string GetCompetencySettingEmployee => "CompetencySettingShowEmployee/GetCompetencySettingEmployee";

        #endregion
    }
}
