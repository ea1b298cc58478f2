/*
 * Holds relative route strings for the training service API, grouped by resource, each group made
 * of a bare controller segment and "Controller/Action" paths. Every property is static and
 * expression-bodied, so each read builds or returns its string afresh; the class keeps no state
 * and needs no order of calls. Property names do not always match the action segment they resolve
 * to, so when tracing a route, search by the string value rather than by the property name.
 */
namespace ERPWeb.Areas.Training
{
    public class ApiEndPoints
    {
        // Course Category
        public static string CourseCategory => "CourseCategory";
        /// <summary>
        /// The CourseCategory and Trainer groups spell the controller name literally instead of
        /// reusing their segment property, so changing that property alone does not change these
        /// paths.
        /// </summary>
        public static string GetCourseCategorysSearch => "CourseCategory/GetCourseCategorysSearch";
        public static string GetCourseCategoryList => "CourseCategory/GetList";


        // Trainer
        public static string Trainer => "Trainer";
        public static string GetTrainersSearch => "Trainer/GetTrainersSearch";
        public static string GetTrainerList => "Trainer/GetList";
        /// <summary>
        /// GetInternalTrainers reads internal trainers, and SetEmployeeAsInternalTrainer on the
        /// next line marks an employee as one; both sit under the "Trainer" segment.
        /// </summary>
        public static string GetInternalTrainers => "Trainer/GetInternalTrainers";
        public static string SetEmployeeAsInternalTrainer => "Trainer/SetEmployeeAsInternalTrainer";


        // Course
        public static string Course => "Course";
        /// <summary>
        /// Despite its generic name, GetById belongs to Course only and resolves to
        /// "Course/GetById"; the other resources use their own prefixed properties for their
        /// GetById action.
        /// </summary>
        public static string GetById => Course + "/GetById";
        public static string GetCoursesSearch => Course + "/GetCoursesSearch";
        public static string GetCourseList => Course + "/GetList";


        // CoursePlan
        public static string CoursePlan => "CoursePlan";
        public static string GetCoursePlanById => CoursePlan + "/GetById";
        /// <summary>
        /// The property is named for a plain search but points to the paged action
        /// "CoursePlan/GetPagedCoursePlansSearch".
        /// </summary>
        public static string GetCoursePlansSearch => CoursePlan + "/GetPagedCoursePlansSearch";
        /// <summary>
        /// GetCoursePlanList resolves to "CoursePlan/GetAllCoursePlansSearch" rather than a GetList
        /// action like the other groups.
        /// </summary>
        public static string GetCoursePlanList => CoursePlan + "/GetAllCoursePlansSearch";
        public static string GetNextCoursePlanNumber => CoursePlan + "/GetNextCoursePlanNumber";
        public static string ChangeCoursePlanStatus => CoursePlan + "/ChangeCoursePlanStatus";
        /// <summary>
        /// This count lives under CoursePlan, while the matching employee list,
        /// GetCoursePlanAllowedToRegisterEmployees, lives under CoursePlanRegistration.
        /// </summary>
        public static string GetCoursePlanAllowedToRegisterEmployeesCount => CoursePlan + "/GetCoursePlanAllowedToRegisterEmployeesCount";


        // CourseMedia
        public static string CourseMedia => "CourseMedia";
        public static string GetCourseMediaById => CourseMedia + "/GetById";
        public static string GetCourseMediaSearch => CourseMedia + "/GetCourseMediasSearch";
        public static string GetCourseMediaList => CourseMedia + "/GetList";


        // CoursePlanEmployeeDegree
        public static string CoursePlanEmployeeDegree => "CoursePlanEmployeeDegree";
        public static string GetCoursePlanEmployeeDegrees => CoursePlanEmployeeDegree + "/GetCoursePlanEmployeeDegrees";
        public static string GetCoursePlanEmployeeDegreesSearch => CoursePlanEmployeeDegree + "/GetCoursePlanEmployeeDegreesSearch";
        /// <summary>
        /// The doubled "GetGet" appears only in the property name; the value is
        /// "CoursePlanEmployeeDegree/GetList".
        /// </summary>
        public static string GetGetCoursePlanEmployeeDegreesList => CoursePlanEmployeeDegree + "/GetList";


        // CoursePlanSessionAttendance
        public static string CoursePlanSessionAttendance => "CoursePlanSessionAttendance";
        public static string GetCoursePlanSessionAttendances => CoursePlanSessionAttendance + "/GetCoursePlanSessionAttendances";
        /// <summary>
        /// Unlike the other list properties, this one puts the resource name before "GetList".
        /// </summary>
        public static string CoursePlanSessionAttendanceGetList => CoursePlanSessionAttendance + "/GetList";
        public static string GetCoursePlanSessionAttendancesSearch => CoursePlanSessionAttendance + "/GetCoursePlanSessionAttendancesSearch";


        // CoursePlanMedia
        public static string CoursePlanMedia => "CoursePlanMedia";
        public static string GetCoursePlanMediaById => CoursePlanMedia + "/GetById";
        public static string GetCoursePlanMediaSearch => CoursePlanMedia + "/GetCoursePlanMediasSearch";
        public static string GetCoursePlanMediaList => CoursePlanMedia + "/GetList";


        // CoursePlanRegistration
        public static string CoursePlanRegistration => "CoursePlanRegistration";
        public static string GetCoursePlanRegistrationsSearch => CoursePlanRegistration + "/GetCoursePlanRegistrationsSearch";
        public static string GetCoursePlanRegistrationList => CoursePlanRegistration + "/GetList";
        public static string GetCoursePlanRegistrationByEmployeeCode => CoursePlanRegistration + "/GetCoursePlanRegistrationByEmployeeCode";
        public static string GetCoursePlanAllowedToRegisterEmployees => CoursePlanRegistration + "/GetCoursePlanAllowedToRegisterEmployees";
        public static string ChangeCoursePlanRegistrationStatus => CoursePlanRegistration + "/ChangeCoursePlanRegistrationStatus";
        /// <summary>
        /// Resolves to "CoursePlanRegistration/GetByCoursePlan", a registration lookup filtered by
        /// course plan, not a CoursePlan endpoint.
        /// </summary>
        public static string GetByCoursePlan => CoursePlanRegistration + "/GetByCoursePlan";
        /// <summary>
        /// Registration statistics share the CoursePlanRegistration segment with the status change
        /// on the line above.
        /// </summary>
        public static string GetCoursePlanRegistrationStatistics => CoursePlanRegistration + "/GetCoursePlanRegistrationStatistics";


        // CoursePlanSession
        public static string CoursePlanSession => "CoursePlanSession";
        public static string GetCoursePlanSessionById => CoursePlanSession + "/GetById";
        public static string GetCoursePlanSessionSearch => CoursePlanSession + "/GetCoursePlanSessionsSearch";
        public static string GetCoursePlanSessionList => CoursePlanSession + "/GetList";

    }
}
