/*
 * Wraps the remote training API for course categories, trainers, courses, course plans and their
 * media, sessions, attendance, grades and registrations, with one method per remote operation.
 * Each entity follows one verb pattern: a GET on its base endpoint lists all records or fetches
 * one by key, a POST adds, a PUT edits using the code taken from the model, and a DELETE removes
 * by key. Searches, list routes and status changes POST or GET to their own named endpoints.
 * Lookups that need several arguments build a string-keyed dictionary and pass it to Get in place
 * of a single key. The only state held is the injected integration manager, and nothing is cached
 * between calls.
 */
using Models.Base;
using Models.Training;
using Models.Personal;
using SST.Integration;
using SST.Integration.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;
using ERPWeb.Areas.Training.IServices;
using ERPWeb.Helper;
using Models.SSTWebClients;
using SSTArchitectureBase.Paging;

namespace ERPWeb.Areas.Training.Services
{
    /// <summary>
    /// Each call forwards one request to the remote training service and returns its WebApiResponse
    /// wrapper unchanged. The base address is looked up per call from the signed-in user's client
    /// through ClientApi.Training, so every method depends on CommonHelper.CurrentUser being set
    /// for the current request.
    /// </summary>
    public class ApiTrainingService : IApiTrainingService
    {
        /// <summary>
        /// The single collaborator every method calls. It performs the HTTP request and builds the
        /// WebApiResponse, and this class adds no handling around it, so whatever it reports,
        /// success or failure, reaches the caller as is.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;
        /// <summary>
        /// The constructor does no null check, so a null manager only shows up as a
        /// NullReferenceException on the first method call.
        /// </summary>
        public ApiTrainingService(IIntegrationManager integrationManager)
        {
            _integrationManager = integrationManager;
        }
        #region Training-courseCategory
        /// <summary>
        /// Sends the whole model as the POST body to the category endpoint and returns the category
        /// the remote side sends back, not the model instance passed in.
        /// </summary>
        public async Task<WebApiResponse<CourseCategoryModel>> AddCourseCategory(CourseCategoryModel model)
        {
            // CurrentUser and its Client are read here, before any request is made. If either is
            // missing, the method is async, so the exception is captured into the returned task
            // and raised when the caller awaits it.
            return await _integrationManager.Post<CourseCategoryModel, CourseCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CourseCategory, model);
        }

        /// <summary>
        /// The record to change is addressed by model.CourseCategoryCode, so the model must carry
        /// the code of the category being edited before this is called.
        /// </summary>
        public async Task<WebApiResponse<CourseCategoryModel>> EditCourseCategory(CourseCategoryModel model,object key)
        {
            return await _integrationManager.Put<CourseCategoryModel, CourseCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CourseCategory, model, model.CourseCategoryCode);
        }
        /// <summary>
        /// A GET on the bare category endpoint with no key. Compare GetCourseCategoryList, which
        /// reads a separate list route and returns the same result type.
        /// </summary>
        public async Task<WebApiResponse<IList<CourseCategoryModel>>> GetCourseCategorys()
        {
            return await _integrationManager.Get<IList<CourseCategoryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CourseCategory);
        }
        /// <summary>
        /// Uses the same endpoint as GetCourseCategorys, with the key passed as the single
        /// identifier. Because key is typed object, any value the integration manager can send,
        /// such as an int code, compiles.
        /// </summary>
        public async Task<WebApiResponse<CourseCategoryModel>> GetCourseCategory(object key)
        {
            return await _integrationManager.Get<CourseCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CourseCategory, key);
        }
        /// <summary>
        /// Paged search: the QuickSearchModel goes as the POST body to the category search route,
        /// and a PagingResult holding one page of categories comes back instead of a plain list.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CourseCategoryModel>>> GetCourseCategory_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<CourseCategoryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCourseCategorysSearch,search);
        }
        /// <summary>
        /// Reads the separate list route, not the base category endpoint. Both calls return an
        /// IList of categories and differ only in the remote route they hit.
        /// </summary>
        public async Task<WebApiResponse<IList<CourseCategoryModel>>> GetCourseCategoryList()
        {
            return await _integrationManager.Get<IList<CourseCategoryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCourseCategoryList);
        }
        
        /// <summary>
        /// DELETE by key. The bool inside the response is the value the remote side returned, so
        /// callers should look at both the response wrapper and that value.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCourseCategory(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CourseCategory, key);
        }

        #endregion

        #region Training-trainer
        /// <summary>
        /// Same GET-all pattern as for categories, on the trainer endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<TrainerModel>>> GetTrainers()
        {
            return await _integrationManager.Get<IList<TrainerModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.Trainer);
        }
        /// <summary>
        /// Paged trainer search posted to its own search route. The search model is the body, and
        /// one page of trainers comes back.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<TrainerModel>>> GetTrainer_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<TrainerModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetTrainersSearch, search);
        }
        /// <summary>
        /// Fetches one trainer by key from the base trainer endpoint.
        /// </summary>
        public async Task<WebApiResponse<TrainerModel>> GetTrainer(object key)
        {
            return await _integrationManager.Get<TrainerModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.Trainer, key);
        }
        /// <summary>
        /// Posts the new trainer as the body and returns the trainer the remote side sends back.
        /// </summary>
        public async Task<WebApiResponse<TrainerModel>> AddTrainer(TrainerModel model)
        {
            return await _integrationManager.Post<TrainerModel, TrainerModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.Trainer, model);
        }

        /// <summary>
        /// The trainer is addressed by model.TrainerCode, so that field must hold the code of the
        /// trainer being edited.
        /// </summary>
        public async Task<WebApiResponse<TrainerModel>> EditTrainer(TrainerModel model,object key)
        {
            return await _integrationManager.Put<TrainerModel, TrainerModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.Trainer, model, model.TrainerCode);
        }
        /// <summary>
        /// A separate list route for trainers, distinct from the base endpoint that GetTrainers
        /// reads.
        /// </summary>
        public async Task<WebApiResponse<IList<TrainerModel>>> GetTrainerList()
        {
            return await _integrationManager.Get<IList<TrainerModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetTrainerList);
        }
        /// <summary>
        /// Still calls the training API, but the result type is EmployeeListDto from the
        /// integration DTOs rather than TrainerModel, so callers receive employee list records.
        /// </summary>
        public async Task<WebApiResponse<IList<EmployeeListDto>>> GetInternalTrainers()
        {
            return await _integrationManager.Get<IList<EmployeeListDto>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetInternalTrainers);
        }
        /// <summary>
        /// Removes a trainer by key with a DELETE on the trainer endpoint.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveTrainer(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.Trainer, key);
        }
        /// <summary>
        /// Posts a SetInternalTrainerModel to its own route, separate from the trainer endpoint
        /// that AddTrainer uses, and reads the same type back.
        /// </summary>
        public async Task<WebApiResponse<SetInternalTrainerModel>> SetEmployeeAsInternalTrainer(SetInternalTrainerModel model)
        {
            return await _integrationManager.Post<SetInternalTrainerModel, SetInternalTrainerModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.SetEmployeeAsInternalTrainer, model);
        }

        #endregion

        #region Training-course

        /// <summary>
        /// GET-all on the course endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<CourseModel>>> GetCourses()
        {
            return await _integrationManager.Get<IList<CourseModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.Course);
        }
        /// <summary>
        /// Paged course search posted to the course search route; a PagingResult with one page of
        /// courses comes back.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CourseModel>>> GetCourse_Read(QuickSearchModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<CourseModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursesSearch, search);
        }
        /// <summary>
        /// Fetches one course by key from the base course endpoint.
        /// </summary>
        public async Task<WebApiResponse<CourseModel>> GetCourse(object key)
        {
            return await _integrationManager.Get<CourseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.Course, key);
        }
        /// <summary>
        /// Posts the new course and returns the course the remote side sends back.
        /// </summary>
        public async Task<WebApiResponse<CourseModel>> AddCourse(CourseModel model)
        {
            return await _integrationManager.Post<CourseModel, CourseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.Course, model);
        }

        /// <summary>
        /// Addressed by model.CourseCode, so the model must already carry the code of the course
        /// being changed.
        /// </summary>
        public async Task<WebApiResponse<CourseModel>> EditCourse(CourseModel model,object key)
        {
            return await _integrationManager.Put<CourseModel, CourseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.Course, model, model.CourseCode);
        }

        /// <summary>
        /// DELETE by key on the course endpoint.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCourse(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.Course, key);
        }
        public async Task<WebApiResponse<IList<CourseModel>>> GetCourseList(int? courseCategoryCode)
        {
            // The entry is added even when courseCategoryCode is null, so the dictionary always
            // holds exactly one key, with a null value in that case.
            var objDictionary = new Dictionary<string, object>() {
                {"courseCategoryCode", courseCategoryCode }
            };
            // Passes the dictionary instead of a single key. The string "courseCategoryCode" is
            // the name sent, so renaming the C# parameter changes nothing on the wire, but editing
            // the string does.
            return await _integrationManager.Get<IList<CourseModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCourseList, objDictionary);
        }

        /// <summary>
        /// Unlike GetCourse, this looks up a course by id together with a client code and branch
        /// taken from the arguments. CurrentUser supplies only the base address.
        /// </summary>
        public async Task<WebApiResponse<CourseModel>> GetById(int id, int clientCode, int branchId, string branchName)
        {
            // One entry per argument, with fixed key strings. branchName may be null and is still
            // included.
            var objDictionary = new Dictionary<string, object>() {
                {"id", id },
                {"clientCode", clientCode },
                {"branchId", branchId },
                {"branchName", branchName },
            };
            // Uses the course-specific GetById route. The plan, media and plan-media lookups below
            // send the same four names to their own routes.
            return await _integrationManager.Get<CourseModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetById, objDictionary);
        }

        #endregion

        #region Training-coursePlan

        /// <summary>
        /// GET-all on the course plan endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<CoursePlanModel>>> GetCoursePlans()
        {
            return await _integrationManager.Get<IList<CoursePlanModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlan);
        }

        /// <summary>
        /// Posts a SearchCoursePlanModel, the plan-specific search type, and gets one page of plans
        /// back.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CoursePlanModel>>> CoursePlan_Read(SearchCoursePlanModel search)
        {
            return await _integrationManager.Post<SearchCoursePlanModel, PagingResult<CoursePlanModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlansSearch, search);
        }
        /// <summary>
        /// Fetches one plan by key from the base plan endpoint.
        /// </summary>
        public async Task<WebApiResponse<CoursePlanModel>> GetCoursePlan(object key)
        {
            return await _integrationManager.Get<CoursePlanModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlan, key);
        }
        /// <summary>
        /// The same four-value lookup as GetById for courses, sent to the plan route. Client and
        /// branch come from the arguments, not from CurrentUser.
        /// </summary>
        public async Task<WebApiResponse<CoursePlanModel>> GetCoursePlanById(int id, int clientCode, int branchId, string branchName)
        {
            var objDictionary = new Dictionary<string, object>() {
                {"id", id },
                {"clientCode", clientCode },
                {"branchId", branchId },
                {"branchName", branchName },
            };
            return await _integrationManager.Get<CoursePlanModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanById, objDictionary);
        }

        /// <summary>
        /// Posts a new plan and returns the plan sent back.
        /// </summary>
        public async Task<WebApiResponse<CoursePlanModel>> AddCoursePlan(CoursePlanModel model)
        {
            return await _integrationManager.Post<CoursePlanModel, CoursePlanModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlan, model);
        }

        /// <summary>
        /// Addressed by model.CoursePlanCode, so that field must name the plan being changed.
        /// </summary>
        public async Task<WebApiResponse<CoursePlanModel>> EditCoursePlan(CoursePlanModel model,object key)
        {
            return await _integrationManager.Put<CoursePlanModel, CoursePlanModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlan, model, model.CoursePlanCode);
        }

        /// <summary>
        /// DELETE by key on the plan endpoint.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCoursePlan(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlan, key);
        }

        /// <summary>
        /// Takes the same search type as CoursePlan_Read but posts it to the list route. The result
        /// is a plain IList with no PagingResult wrapper.
        /// </summary>
        public async Task<WebApiResponse<IList<CoursePlanModel>>> GetCoursePlanList(SearchCoursePlanModel search)
        {
            return await _integrationManager.Post<SearchCoursePlanModel, IList<CoursePlanModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanList, search);
        }
        /// <summary>
        /// A GET that returns a bare int. The number is produced by the remote endpoint, and
        /// nothing here stores or increments it.
        /// </summary>
        public async Task<WebApiResponse<int>> GetNextCoursePlanNumber()
        {
            return await _integrationManager.Get<int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetNextCoursePlanNumber);
        }

        /// <summary>
        /// Status changes go through a dedicated POST route with the whole plan as the body, not
        /// through the PUT on the plan endpoint that EditCoursePlan uses.
        /// </summary>
        public async Task<WebApiResponse<CoursePlanModel>> ChangeCoursePlanStatus(CoursePlanModel model)
        {
            return await _integrationManager.Post<CoursePlanModel, CoursePlanModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.ChangeCoursePlanStatus, model);
        }
        /// <summary>
        /// Sends one employeeCode and reads back a single int. Compare
        /// GetCoursePlanAllowedToRegisterEmployees, which takes a plan and a manager code and
        /// returns the employee records themselves.
        /// </summary>
        public async Task<WebApiResponse<int>> GetCoursePlanAllowedToRegisterEmployeesCount(int employeeCode)
        {
            var objDictionary = new Dictionary<string, object>() {
                {"employeeCode", employeeCode }
            };
            return await _integrationManager.Get<int>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanAllowedToRegisterEmployeesCount, objDictionary);
        }

        #endregion

        #region Training-courseMedia

        /// <summary>
        /// GET-all on the course media endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<CourseMediaModel>>> GetCourseMedias()
        {
            return await _integrationManager.Get<IList<CourseMediaModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CourseMedia);
        }
        /// <summary>
        /// Paged media search using its own SearchCourseMediaModel, posted to the media search
        /// route.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CourseMediaModel>>> CourseMedia_Read(SearchCourseMediaModel search)
        {
            return await _integrationManager.Post<SearchCourseMediaModel, PagingResult<CourseMediaModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCourseMediaSearch, search);
        }
        /// <summary>
        /// Four-value lookup for one media record, using the same names as the course and plan
        /// versions but sent to the media route.
        /// </summary>
        public async Task<WebApiResponse<CourseMediaModel>> GetCourseMediaById(int id, int clientCode, int branchId, string branchName)
        {
            var objDictionary = new Dictionary<string, object>() {
                {"id", id },
                {"clientCode", clientCode },
                {"branchId", branchId },
                {"branchName", branchName },
            };
            return await _integrationManager.Get<CourseMediaModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCourseMediaById, objDictionary);
        }
        /// <summary>
        /// Posts new media and returns the record the remote side sends back.
        /// </summary>
        public async Task<WebApiResponse<CourseMediaModel>> AddCourseMedia(CourseMediaModel model)
        {
            return await _integrationManager.Post<CourseMediaModel, CourseMediaModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CourseMedia, model);
        }

        /// <summary>
        /// Addressed by model.CourseMediaCode, so that field must hold the code of the media being
        /// edited.
        /// </summary>
        public async Task<WebApiResponse<CourseMediaModel>> EditCourseMedia(CourseMediaModel model,object key)
        {
            return await _integrationManager.Put<CourseMediaModel, CourseMediaModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CourseMedia, model, model.CourseMediaCode);
        }

        /// <summary>
        /// DELETE by key on the media endpoint.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCourseMedia(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CourseMedia, key);
        }
        /// <summary>
        /// List route for media, separate from the base endpoint that GetCourseMedias reads.
        /// </summary>
        public async Task<WebApiResponse<IList<CourseMediaModel>>> GetCourseMediaList()
        {
            return await _integrationManager.Get<IList<CourseMediaModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCourseMediaList);
        }

        #endregion

        #region Training-CoursePlanEmployeeGrade

        /// <summary>
        /// Posts the search model to the grade search route and gets a plain IList back rather than
        /// a page.
        /// </summary>
        public async Task<WebApiResponse<IList<CoursePlanEmployeeDegreeModel>>> CoursePlanEmployeeDegree(SearchCoursePlanEmployeeDegreeModel search)
        {
            return await _integrationManager.Post<SearchCoursePlanEmployeeDegreeModel, IList<CoursePlanEmployeeDegreeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanEmployeeDegreesSearch, search);
        }

        /// <summary>
        /// Edits one grade addressed by value.CoursePlanEmployeeDegreeCode, with the PUT going to
        /// the CoursePlanEmployeeDegree endpoint.
        /// </summary>
        public async Task<WebApiResponse<CoursePlanEmployeeDegreeModel>> EditCoursePlanEmployeeGrade(CoursePlanEmployeeDegreeModel value, object key)
        {
            return await _integrationManager.Put<CoursePlanEmployeeDegreeModel, CoursePlanEmployeeDegreeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanEmployeeDegree, value, value.CoursePlanEmployeeDegreeCode);
        }
        /// <summary>
        /// Batch add: a List of grades is the POST body and a List comes back, so one call sends
        /// many rows. An empty list is still sent as a request.
        /// </summary>
        public async Task<WebApiResponse<List<CoursePlanEmployeeDegreeModel>>> AddCoursePlanEmployeeGrades(List<CoursePlanEmployeeDegreeModel> model)
        {
            return await _integrationManager.Post<List<CoursePlanEmployeeDegreeModel>, List<CoursePlanEmployeeDegreeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanEmployeeDegree, model);
        }

        /// <summary>
        /// GET-all, but on the GetCoursePlanEmployeeDegrees route rather than the base grade
        /// endpoint that the other grade calls use.
        /// </summary>
        public async Task<WebApiResponse<IList<CoursePlanEmployeeDegreeModel>>> GetCoursePlanEmployeeDegrees()
        {
            return await _integrationManager.Get<IList<CoursePlanEmployeeDegreeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanEmployeeDegrees);
        }

        /// <summary>
        /// The int id is passed straight as the single key on the base grade endpoint, not in a
        /// dictionary as the course-level GetById methods do.
        /// </summary>
        public async Task<WebApiResponse<CoursePlanEmployeeDegreeModel>> GetCoursePlanEmployeeDegreesById(int id)
        {
            return await _integrationManager.Get<CoursePlanEmployeeDegreeModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanEmployeeDegree, id);
        }

        /// <summary>
        /// DELETE by key on the grade endpoint.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCoursePlanEmployeeDegree(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanEmployeeDegree, key);
        }
        #endregion

        #region Training-CoursePlanSessionAttendance

        /// <summary>
        /// Reads attendance rows from the get-list route. It takes no filter, unlike
        /// GetCoursePlanSessionAttendancesSearch.
        /// </summary>
        public async Task<WebApiResponse<IList<CoursePlanSessionAttendanceModel>>> CoursePlanEmployeeAttendance()
        {
            return await _integrationManager.Get<IList<CoursePlanSessionAttendanceModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanSessionAttendanceGetList);
        }
        /// <summary>
        /// Batch write: the attendance list is posted as one body and a list is returned. This
        /// class has no PUT for attendance, so this POST is its only write other than removal.
        /// </summary>
        public async Task<WebApiResponse<List<CoursePlanSessionAttendanceModel>>> SaveCoursePlanSessionAttendance(List<CoursePlanSessionAttendanceModel> value)
        {
            return await _integrationManager.Post<List<CoursePlanSessionAttendanceModel>, List<CoursePlanSessionAttendanceModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanSessionAttendance, value);
        }

        /// <summary>
        /// Fetches one attendance row by key from the base attendance endpoint.
        /// </summary>
        public async Task<WebApiResponse<CoursePlanSessionAttendanceModel>> GetCoursePlanSessionAttendanceById(object key)
        {
            return await _integrationManager.Get<CoursePlanSessionAttendanceModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanSessionAttendance, key);
        }
       
        /// <summary>
        /// Filtered read: the search model is posted, and a plain IList comes back rather than a
        /// page.
        /// </summary>
        public async Task<WebApiResponse<IList<CoursePlanSessionAttendanceModel>>> GetCoursePlanSessionAttendancesSearch(SearchCoursePlanSessionAttendanceModel search)
        {
            return await _integrationManager.Post<SearchCoursePlanSessionAttendanceModel, IList<CoursePlanSessionAttendanceModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanSessionAttendancesSearch, search);
        }

        /// <summary>
        /// DELETE by key on the attendance endpoint.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCoursePlanSessionAttendance(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanSessionAttendance, key);
        }
        #endregion

        #region Training-CoursePlanMedia

        /// <summary>
        /// GET-all on the plan media endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<CoursePlanMediaModel>>> GetCoursePlanMedias()
        {
            return await _integrationManager.Get<IList<CoursePlanMediaModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanMedia);
        }
        /// <summary>
        /// Paged plan-media search using SearchCoursePlanMediaModel, posted to its own search
        /// route.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CoursePlanMediaModel>>> CoursePlanMedia_Read(SearchCoursePlanMediaModel search)
        {
            return await _integrationManager.Post<SearchCoursePlanMediaModel, PagingResult<CoursePlanMediaModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanMediaSearch, search);
        }
        /// <summary>
        /// Four-value lookup on the plan-media route. Client and branch come from the arguments.
        /// </summary>
        public async Task<WebApiResponse<CoursePlanMediaModel>> GetCoursePlanMediaById(int id, int clientCode, int branchId, string branchName)
        {
            var objDictionary = new Dictionary<string, object>() {
                {"id", id },
                {"clientCode", clientCode },
                {"branchId", branchId },
                {"branchName", branchName },
            };
            return await _integrationManager.Get<CoursePlanMediaModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanMediaById, objDictionary);
        }
        /// <summary>
        /// Posts new plan media and returns the record sent back.
        /// </summary>
        public async Task<WebApiResponse<CoursePlanMediaModel>> AddCoursePlanMedia(CoursePlanMediaModel model)
        {
            return await _integrationManager.Post<CoursePlanMediaModel, CoursePlanMediaModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanMedia, model);
        }

        /// <summary>
        /// Addressed by model.CoursePlanMediaCode, so that field must name the plan media being
        /// changed.
        /// </summary>
        public async Task<WebApiResponse<CoursePlanMediaModel>> EditCoursePlanMedia(CoursePlanMediaModel model,object key)
        {
            return await _integrationManager.Put<CoursePlanMediaModel, CoursePlanMediaModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanMedia, model, model.CoursePlanMediaCode);
        }

        /// <summary>
        /// DELETE by key on the plan media endpoint.
        /// </summary>
        public async Task<WebApiResponse<bool>> RemoveCoursePlanMedia(object key)
        {
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanMedia, key);
        }
        /// <summary>
        /// List route for plan media, separate from the base endpoint that GetCoursePlanMedias
        /// reads.
        /// </summary>
        public async Task<WebApiResponse<IList<CoursePlanMediaModel>>> GetCoursePlanMediaList()
        {
            return await _integrationManager.Get<IList<CoursePlanMediaModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanMediaList);
        }

        #endregion

        #region CoursePlanRegistration
        /// <summary>
        /// Posts a new registration and returns the registration the remote side sends back.
        /// </summary>
        public async Task<WebApiResponse<CoursePlanRegistrationModel>> AddCoursePlanRegistration(CoursePlanRegistrationModel model)
        {
            return await _integrationManager.Post<CoursePlanRegistrationModel, CoursePlanRegistrationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanRegistration, model);
        }
        /// <summary>
        /// Addressed by model.CoursePlanRegistrationCode, so that field must hold the code of the
        /// registration being edited.
        /// </summary>
        public async Task<WebApiResponse<CoursePlanRegistrationModel>> EditCoursePlanRegistration(CoursePlanRegistrationModel model, object key)
        {
            return await _integrationManager.Put<CoursePlanRegistrationModel, CoursePlanRegistrationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanRegistration, model, model.CoursePlanRegistrationCode);
        }
        /// <summary>
        /// GET-all on the registration endpoint.
        /// </summary>
        public async Task<WebApiResponse<IList<CoursePlanRegistrationModel>>> GetCoursePlanRegistrations()
        {
            return await _integrationManager.Get<IList<CoursePlanRegistrationModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanRegistration);
        }
        /// <summary>
        /// Fetches one registration by key from the base registration endpoint.
        /// </summary>
        public async Task<WebApiResponse<CoursePlanRegistrationModel>> GetCoursePlanRegistration(object key)
        {
            return await _integrationManager.Get<CoursePlanRegistrationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanRegistration, key);
        }
        /// <summary>
        /// The search arrives as a SearchCoursePlanRegistrationModel, but the Post generic argument
        /// is QuickSearchModel, so the call compiles only while that type converts to
        /// QuickSearchModel. The page that comes back holds CoursePlanModel items, not
        /// registrations.
        /// </summary>
        public async Task<WebApiResponse<PagingResult<CoursePlanModel>>> GetCoursePlanRegistrationsSearch(SearchCoursePlanRegistrationModel search)
        {
            return await _integrationManager.Post<QuickSearchModel, PagingResult<CoursePlanModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanRegistrationsSearch, search);
        }
        public async Task<WebApiResponse<IList<CoursePlanRegistrationModel>>> GetCoursePlanRegistrationsList()
        {
            // List route for registrations, separate from the base endpoint that
            // GetCoursePlanRegistrations reads.
            return await _integrationManager.Get<IList<CoursePlanRegistrationModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanRegistrationList);
        }
        public async Task<WebApiResponse<bool>> RemoveCoursePlanRegistration(object key)
        {
            // DELETE by key on the registration endpoint.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanRegistration, key);
        }
        public async Task<WebApiResponse<CoursePlanRegistrationModel>> GetCoursePlanRegistrationByEmployeeCode(int coursePlanCode, int employeeCode)
        {
            // Two named values, the plan code and the employee code, select the registration. The
            // result is a single registration rather than a list.
            var objDictionary = new Dictionary<string, object>() {
                {"coursePlanCode", coursePlanCode },
                {"employeeCode", employeeCode }
            };
            return await _integrationManager.Get<CoursePlanRegistrationModel>(
                CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanRegistrationByEmployeeCode, objDictionary);
        }
        public async Task<WebApiResponse<IList<EmployeeModel>>> GetCoursePlanAllowedToRegisterEmployees(int coursePlanCode, int managerUserCode)
        {
            // Sends the plan code and the manager's user code, and gets full EmployeeModel records
            // back rather than registrations.
            var objDictionary = new Dictionary<string, object>() {
                {"coursePlanCode", coursePlanCode },
                {"managerUserCode", managerUserCode }
            };
            return await _integrationManager.Get<IList<EmployeeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanAllowedToRegisterEmployees,objDictionary);
        }
        public async Task<WebApiResponse<CoursePlanRegistrationStatisticsModel>> GetCoursePlanRegistrationStatistics(int coursePlanCode)
        {
            // One plan code goes in as a named value, and one statistics model comes back.
            var objDictionary = new Dictionary<string, object>() {
                {"coursePlanCode", coursePlanCode }
            };
            return await _integrationManager.Get<CoursePlanRegistrationStatisticsModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanRegistrationStatistics, objDictionary);
        }
        public async Task<WebApiResponse<IList<CoursePlanRegistrationModel>>> GetByCoursePlan(int coursePlanCode)
        {
            // Returns the registrations for the given plan as an IList through its own route,
            // rather than through the paged search.
            var objDictionary = new Dictionary<string, object>() {
                {"coursePlanCode", coursePlanCode }
            };
            return await _integrationManager.Get<IList<CoursePlanRegistrationModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetByCoursePlan, objDictionary);
        }
        public async Task<WebApiResponse<CoursePlanRegistrationModel>> ChangeCoursePlanRegistrationStatus(CoursePlanRegistrationModel model)
        {
            // Status change for a registration: the whole model is posted to a dedicated route,
            // separate from the PUT that EditCoursePlanRegistration uses.
            return await _integrationManager.Post<CoursePlanRegistrationModel, CoursePlanRegistrationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.ChangeCoursePlanRegistrationStatus, model);
        }


        #endregion

        #region CoursePlanSession

        public async Task<WebApiResponse<IList<CoursePlanSessionModel>>> GetCoursePlanSessions()
        {
            // GET-all on the session endpoint.
            return await _integrationManager.Get<IList<CoursePlanSessionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanSession);
        }
        public async Task<WebApiResponse<PagingResult<CoursePlanSessionModel>>> CoursePlanSession_Read(SearchCoursePlanSessionModel search)
        {
            // As with the registration search, the session search model is passed where
            // QuickSearchModel is the generic argument, so it must convert to that type for the
            // call to compile.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<CoursePlanSessionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanSessionSearch, search);
        }
        public async Task<WebApiResponse<CoursePlanSessionModel>> GetCoursePlanSessionById(int id)
        {
            // The int id is passed directly as the key on the base session endpoint.
            return await _integrationManager.Get<CoursePlanSessionModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanSession, id);
        }
        public async Task<WebApiResponse<CoursePlanSessionModel>> AddCoursePlanSession(CoursePlanSessionModel model)
        {
            // Posts a new session and returns the session sent back.
            return await _integrationManager.Post<CoursePlanSessionModel, CoursePlanSessionModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanSession, model);
        }

        public async Task<WebApiResponse<CoursePlanSessionModel>> EditCoursePlanSession(CoursePlanSessionModel model, object key)
        {
            // Addressed by model.CoursePlanSessionCode, so that field must name the session being
            // edited.
            return await _integrationManager.Put<CoursePlanSessionModel, CoursePlanSessionModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanSession, model,
                model.CoursePlanSessionCode);
        }
        public async Task<WebApiResponse<bool>> RemoveCoursePlanSession(object key)
        {
            // DELETE by key on the session endpoint.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.CoursePlanSession, key);
        }
        public async Task<WebApiResponse<IList<CoursePlanSessionModel>>> GetCoursePlanSessionList()
        {
            // List route for sessions, separate from the base endpoint that GetCoursePlanSessions
            // reads.
            return await _integrationManager.Get<IList<CoursePlanSessionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.Training), ApiEndPoints.GetCoursePlanSessionList);
        }

        #endregion
    }
}
