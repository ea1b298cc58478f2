/*
 * Holds the relative route strings for the appraisal API, one region per controller. Each region
 * opens with a prefix property, and every endpoint getter joins that prefix, a slash and an action
 * name, giving for example "Curve/GetAllCurve". The values carry no leading slash or host, so
 * whatever sends the request must supply the base address. Nothing here holds state or needs calls
 * in any order.
 */
namespace ERPWeb.Areas.Appraisal
{
    /// <summary>
    /// All members are static, so the class only groups these strings.
    /// </summary>
    public class ApiEndPoints
    {
        #region Lookup
        /// <summary>
        /// Prefixes and endpoint getters rebuild their strings on every read. Changing a prefix
        /// such as this one moves every endpoint in its region at once, with no cached copy left
        /// behind.
        /// </summary>
        public static string Lookup => "Lookup";
        /// <summary>
        /// Trace: Lookup + "/GetCalculationMethods" gives "Lookup/GetCalculationMethods". The four
        /// lookup endpoints differ only in the action part.
        /// </summary>
        public static string GetCalculationMethods { get { return Lookup + "/GetCalculationMethods"; } }
        public static string GetEmployeeEvaluationStatus { get { return Lookup + "/GetEmployeeEvaluationStatus"; } }
        public static string GetElementTypes { get { return Lookup + "/GetElementTypes"; } }
        public static string GetCategoryTypes { get { return Lookup + "/GetCategoryTypes"; } }
        #endregion

        #region AppraisalCategory
        public static string AppraisalCategory => "AppraisalCategory";
        public static string GetAppraisalCategoriesSearch { get { return AppraisalCategory + "/GetAppraisalCategoriesSearch"; } }
        public static string GetAppraisalCategoriesForManagers { get { return AppraisalCategory + "/GetAppraisalCategoriesForManagers"; } }
        public static string GetCategoryType { get { return AppraisalCategory + "/GetCategoryType"; } }
        public static string GetAppraisalCategories { get { return AppraisalCategory + "/GetAppraisalCategories"; } }
        #endregion

        #region AppraisalElementGroup
        public static string AppraisalElementGroup => "AppraisalElementGroup";
        public static string GetAppraisalElementGroupsSearch { get { return AppraisalElementGroup + "/GetAppraisalElementGroupsSearch"; } }
        public static string GetAllAppraisalElementGroup { get { return AppraisalElementGroup + "/GetAllAppraisalElementGroup"; } }
        #endregion

        #region AppraisalElement
        public static string AppraisalElement => "AppraisalElement";
        /// <summary>
        /// Action names are used exactly as spelled here, including "GetAppraisalElementesSearch".
        /// Editing the text changes the URL that is requested.
        /// </summary>
        public static string GetAppraisalElementesSearch { get { return AppraisalElement + "/GetAppraisalElementesSearch"; } }
        public static string GetAllAppraisalElement { get { return AppraisalElement + "/GetAllAppraisalElement"; } }
        public static string GetAppraisalElementCategories { get { return AppraisalElement + "/GetAppraisalElementCategories"; } }
        public static string GetAppraisalElementSections { get { return AppraisalElement + "/GetAppraisalElementSections"; } }
        public static string GetAppraisalElementLevels { get { return AppraisalElement + "/GetAppraisalElementLevels"; } }
        public static string GetAppraisalElementPositions { get { return AppraisalElement + "/GetAppraisalElementPositions"; } }
        public static string GetAppraisalElementEmployees { get { return AppraisalElement + "/GetAppraisalElementEmployees"; } }

        #endregion

        #region AttendancePointSetup
        public static string AttendancePointSetup => "AttendancePointSetup";
        public static string GetAttendancePointSetupSearch { get { return AttendancePointSetup + "/GetAttendancePointSetupSearch"; } }
        public static string GetPointPenalties { get { return AttendancePointSetup + "/GetPointPenalties"; } }

        #endregion

        #region Curve
        public static string Curve => "Curve";
        public static string GetCurvesSearch { get { return Curve + "/GetCurvesSearch"; } }
        public static string GetAllCurve { get { return Curve + "/GetAllCurve"; } }
        public static string GetCurveByLevelCode { get { return Curve + "/GetCurveByLevelCode"; } }
        /// <summary>
        /// The lower-case "l" in "GetCurvedlevels" is sent as written, as "Curve/GetCurvedlevels".
        /// </summary>
        public static string GetCurvedlevels { get { return Curve + "/GetCurvedlevels"; } }
        #endregion

        #region CurveLevel
        /// <summary>
        /// CurveLevel is a separate prefix from Curve, so "CurveLevel/GetCurveLevelesSearch" and
        /// the "Curve/..." strings begin with different path segments even though the names share a
        /// stem.
        /// </summary>
        public static string CurveLevel => "CurveLevel";
        public static string GetCurveLevelesSearch { get { return CurveLevel + "/GetCurveLevelesSearch"; } }

        #endregion

        #region DepartmentAppraisalElement
        /// <summary>
        /// Both endpoints here, including the positions one, sit under this prefix, not under
        /// AppraisalElement.
        /// </summary>
        public static string DepartmentAppraisalElement => "DepartmentAppraisalElement";
        public static string GetDepartmentAppraisalElements { get { return DepartmentAppraisalElement + "/GetDepartmentAppraisalElements"; } }
        public static string GetPositionsAppraisalElements { get { return DepartmentAppraisalElement + "/GetPositionsAppraisalElements"; } }


        #endregion

        #region DepartmentEvaluation
        public static string DepartmentEvaluation => "DepartmentEvaluation";
        public static string GetDepartmentEvaluationType { get { return DepartmentEvaluation + "/GetDepartmentEvaluationType"; } }
        #endregion

        #region DepartmentRelationship
        public static string DepartmentRelationship => "DepartmentRelationship";
        /// <summary>
        /// Other regions could reuse a generic action name like this one; only the full
        /// "DepartmentRelationship/GetByDepartment" string tells it apart.
        /// </summary>
        public static string GetByDepartment { get { return DepartmentRelationship + "/GetByDepartment"; } }
        public static string GetRelatedDepartmentLst { get { return DepartmentRelationship + "/GetRelatedDepartmentLst"; } }

        #endregion

        #region EvaluationType
        public static string EvaluationType => "EvaluationType";
        public static string GetEvaluationTypeCategories { get { return EvaluationType + "/GetEvaluationTypeCategories"; } }

        #endregion

        #region PromotionStatus
        /// <summary>
        /// A new controller gets its own prefix property, followed by getters that append
        /// "/ActionName" to it.
        /// </summary>
        public static string PromotionStatus => "PromotionStatus";
        public static string GetPromotionStatusesSearch { get { return PromotionStatus + "/GetPromotionStatusesSearch"; } }
        public static string GetAllPromotionStatus { get { return PromotionStatus + "/GetAllPromotionStatus"; } }



        #endregion



    }
}
