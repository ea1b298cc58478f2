using Models.Base;
using Models.Personal;
using Models.Training;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ERPWeb.Areas.Training.IServices
{
    /// <summary>
    /// The training service's calls (course categories, trainers, courses, course plans and their media, grades,
    /// attendance, registrations and sessions), as ApiTrainingService makes them; Unity hands it to the Training controllers.
    /// </summary>
    public interface IApiTrainingService
    {
        Task<WebApiResponse<CourseCategoryModel>> AddCourseCategory(CourseCategoryModel model);
        Task<WebApiResponse<CourseCategoryModel>> EditCourseCategory(CourseCategoryModel model,object key);
        Task<WebApiResponse<IList<CourseCategoryModel>>> GetCourseCategorys();
        Task<WebApiResponse<CourseCategoryModel>> GetCourseCategory(object key);
        Task<WebApiResponse<PagingResult<CourseCategoryModel>>> GetCourseCategory_Read(QuickSearchModel search);
        Task<WebApiResponse<IList<CourseCategoryModel>>> GetCourseCategoryList();
        Task<WebApiResponse<bool>> RemoveCourseCategory(object key);
        Task<WebApiResponse<IList<TrainerModel>>> GetTrainers();
        Task<WebApiResponse<PagingResult<TrainerModel>>> GetTrainer_Read(QuickSearchModel search);
        Task<WebApiResponse<TrainerModel>> GetTrainer(object key);
        Task<WebApiResponse<TrainerModel>> AddTrainer(TrainerModel model);
        Task<WebApiResponse<TrainerModel>> EditTrainer(TrainerModel model,object key);
        Task<WebApiResponse<IList<TrainerModel>>> GetTrainerList();
        Task<WebApiResponse<IList<EmployeeListDto>>> GetInternalTrainers();
        Task<WebApiResponse<bool>> RemoveTrainer(object key);
        Task<WebApiResponse<SetInternalTrainerModel>> SetEmployeeAsInternalTrainer(SetInternalTrainerModel model);
        Task<WebApiResponse<IList<CourseModel>>> GetCourses();
        Task<WebApiResponse<PagingResult<CourseModel>>> GetCourse_Read(QuickSearchModel search);
        Task<WebApiResponse<CourseModel>> GetCourse(object key);
        Task<WebApiResponse<CourseModel>> AddCourse(CourseModel model);
        Task<WebApiResponse<CourseModel>> EditCourse(CourseModel model,object key);
        Task<WebApiResponse<bool>> RemoveCourse(object key);
        Task<WebApiResponse<IList<CourseModel>>> GetCourseList(int? courseCategoryCode);
        Task<WebApiResponse<CourseModel>> GetById(int id, int clientCode, int branchId, string branchName);
        Task<WebApiResponse<IList<CoursePlanModel>>> GetCoursePlans();
        Task<WebApiResponse<PagingResult<CoursePlanModel>>> CoursePlan_Read(SearchCoursePlanModel search);
        Task<WebApiResponse<CoursePlanModel>> GetCoursePlan(object key);
        Task<WebApiResponse<CoursePlanModel>> GetCoursePlanById(int id, int clientCode, int branchId, string branchName);
        Task<WebApiResponse<CoursePlanModel>> AddCoursePlan(CoursePlanModel model);
        Task<WebApiResponse<CoursePlanModel>> EditCoursePlan(CoursePlanModel model,object key);
        Task<WebApiResponse<bool>> RemoveCoursePlan(object key);
        Task<WebApiResponse<IList<CoursePlanModel>>> GetCoursePlanList(SearchCoursePlanModel search);
        Task<WebApiResponse<int>> GetNextCoursePlanNumber();
        Task<WebApiResponse<CoursePlanModel>> ChangeCoursePlanStatus(CoursePlanModel model);
        Task<WebApiResponse<int>> GetCoursePlanAllowedToRegisterEmployeesCount(int employeeCode);
        Task<WebApiResponse<IList<CourseMediaModel>>> GetCourseMedias();
        Task<WebApiResponse<PagingResult<CourseMediaModel>>> CourseMedia_Read(SearchCourseMediaModel search);
        Task<WebApiResponse<CourseMediaModel>> GetCourseMediaById(int id, int clientCode, int branchId, string branchName);
        Task<WebApiResponse<CourseMediaModel>> AddCourseMedia(CourseMediaModel model);
        Task<WebApiResponse<CourseMediaModel>> EditCourseMedia(CourseMediaModel model,object key);
        Task<WebApiResponse<bool>> RemoveCourseMedia(object key);
        Task<WebApiResponse<IList<CourseMediaModel>>> GetCourseMediaList();
        Task<WebApiResponse<IList<CoursePlanEmployeeDegreeModel>>> CoursePlanEmployeeDegree(SearchCoursePlanEmployeeDegreeModel search);
        Task<WebApiResponse<CoursePlanEmployeeDegreeModel>> EditCoursePlanEmployeeGrade(CoursePlanEmployeeDegreeModel value, object key);
        Task<WebApiResponse<List<CoursePlanEmployeeDegreeModel>>> AddCoursePlanEmployeeGrades(List<CoursePlanEmployeeDegreeModel> model);
        Task<WebApiResponse<IList<CoursePlanEmployeeDegreeModel>>> GetCoursePlanEmployeeDegrees();
        Task<WebApiResponse<CoursePlanEmployeeDegreeModel>> GetCoursePlanEmployeeDegreesById(int id);
        Task<WebApiResponse<bool>> RemoveCoursePlanEmployeeDegree(object key);
        Task<WebApiResponse<IList<CoursePlanSessionAttendanceModel>>> CoursePlanEmployeeAttendance();
        Task<WebApiResponse<List<CoursePlanSessionAttendanceModel>>> SaveCoursePlanSessionAttendance(List<CoursePlanSessionAttendanceModel> value);
        Task<WebApiResponse<CoursePlanSessionAttendanceModel>> GetCoursePlanSessionAttendanceById(object key);
        Task<WebApiResponse<IList<CoursePlanSessionAttendanceModel>>> GetCoursePlanSessionAttendancesSearch(SearchCoursePlanSessionAttendanceModel search);
        Task<WebApiResponse<bool>> RemoveCoursePlanSessionAttendance(object key);
        Task<WebApiResponse<IList<CoursePlanMediaModel>>> GetCoursePlanMedias();
        Task<WebApiResponse<PagingResult<CoursePlanMediaModel>>> CoursePlanMedia_Read(SearchCoursePlanMediaModel search);
        Task<WebApiResponse<CoursePlanMediaModel>> GetCoursePlanMediaById(int id, int clientCode, int branchId, string branchName);
        Task<WebApiResponse<CoursePlanMediaModel>> AddCoursePlanMedia(CoursePlanMediaModel model);
        Task<WebApiResponse<CoursePlanMediaModel>> EditCoursePlanMedia(CoursePlanMediaModel model,object key);
        Task<WebApiResponse<bool>> RemoveCoursePlanMedia(object key);
        Task<WebApiResponse<IList<CoursePlanMediaModel>>> GetCoursePlanMediaList();
        Task<WebApiResponse<CoursePlanRegistrationModel>> AddCoursePlanRegistration(CoursePlanRegistrationModel model);
        Task<WebApiResponse<CoursePlanRegistrationModel>> EditCoursePlanRegistration(CoursePlanRegistrationModel model, object key);
        Task<WebApiResponse<IList<CoursePlanRegistrationModel>>> GetCoursePlanRegistrations();
        Task<WebApiResponse<CoursePlanRegistrationModel>> GetCoursePlanRegistration(object key);
        Task<WebApiResponse<PagingResult<CoursePlanModel>>> GetCoursePlanRegistrationsSearch(SearchCoursePlanRegistrationModel search);
        Task<WebApiResponse<IList<CoursePlanRegistrationModel>>> GetCoursePlanRegistrationsList();
        Task<WebApiResponse<bool>> RemoveCoursePlanRegistration(object key);
        Task<WebApiResponse<CoursePlanRegistrationModel>> GetCoursePlanRegistrationByEmployeeCode(int coursePlanCode, int employeeCode);
        Task<WebApiResponse<IList<EmployeeModel>>> GetCoursePlanAllowedToRegisterEmployees(int coursePlanCode, int managerUserCode);
        Task<WebApiResponse<CoursePlanRegistrationStatisticsModel>> GetCoursePlanRegistrationStatistics(int coursePlanCode);
        Task<WebApiResponse<IList<CoursePlanRegistrationModel>>> GetByCoursePlan(int coursePlanCode);
        Task<WebApiResponse<CoursePlanRegistrationModel>> ChangeCoursePlanRegistrationStatus(CoursePlanRegistrationModel model);
        Task<WebApiResponse<IList<CoursePlanSessionModel>>> GetCoursePlanSessions();
        Task<WebApiResponse<PagingResult<CoursePlanSessionModel>>> CoursePlanSession_Read(SearchCoursePlanSessionModel search);
        Task<WebApiResponse<CoursePlanSessionModel>> GetCoursePlanSessionById(int id);
        Task<WebApiResponse<CoursePlanSessionModel>> AddCoursePlanSession(CoursePlanSessionModel model);
        Task<WebApiResponse<CoursePlanSessionModel>> EditCoursePlanSession(CoursePlanSessionModel model, object key);
        Task<WebApiResponse<bool>> RemoveCoursePlanSession(object key);
        Task<WebApiResponse<IList<CoursePlanSessionModel>>> GetCoursePlanSessionList();
    }
}
