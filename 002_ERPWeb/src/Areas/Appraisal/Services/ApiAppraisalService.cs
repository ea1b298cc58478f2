/*
 * Forwards appraisal setup requests from the web layer to a remote PMS API and hands back each
 * response as received. Every public method follows the same path. It asks the current user's
 * client for the PMS base address, then passes that address, an ApiEndPoints route and either a
 * key, a request body or a dictionary of query values to one verb of the injected integration
 * manager. Categories, element groups, elements, attendance point setups, curves, curve levels and
 * promotion statuses share one pattern: a single route serves get, add, edit and delete, told
 * apart by the verb and by whether a key is passed. The only state held is the integration
 * manager, and the address is resolved anew on every call, so no call depends on an earlier one.
 */
using ERPWeb.Areas.Appraisal.IServices;
using ERPWeb.Helper;
using Models.Appraisal;
using Models.Base;
using Models.SSTWebClients;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;
using SST.Integration;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace ERPWeb.Areas.Appraisal.Services
{
    /// <summary>
    ///     API appraisal service layer
    /// </summary>
    public class ApiAppraisalService : IApiAppraisalService
    {
        /// <summary>
        /// Set once by the constructor and used by every request method below; no method replaces
        /// it, so all traffic for this service goes through this one instance.
        /// </summary>
        private readonly IIntegrationManager _integrationManager;
        private const string _dateTimeFormat = "MM/dd/yyyy HH:mm:ss";
        /// <summary>
        /// Keeps the injected manager and does nothing else, so the service is ready for any
        /// request method as soon as it is constructed.
        /// </summary>
        public ApiAppraisalService(IIntegrationManager integrationManager)
        {
            _integrationManager = integrationManager;
        }

        /// <summary>
        /// Get calculation methods
        /// </summary>
        /// <returns>List of CalculationMethodModel</returns>
        public async Task<WebApiResponse<List<CalculationMethodModel>>> GetCalculationMethods()
        {
            // Resolves the PMS base address from the current user's client at call time, then
            // sends a GET to the calculation methods route with no key or query values. Because
            // the method is async, any exception raised while resolving the address or sending is
            // stored in the returned task and rethrown when the caller awaits it.
            return await _integrationManager.Get<List<CalculationMethodModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetCalculationMethods);
        }

        /// <summary>
        /// Get employee evaluation status
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetEmployeeEvaluationStatus()
        {
            // Same read-only shape as the calculation methods lookup, but the payload is typed as
            // generic LookupModel items, so the type itself says nothing specific about evaluation
            // status entries.
            return await _integrationManager.Get<List<LookupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetEmployeeEvaluationStatus);
        }

        /// <summary>
        /// Get element types
        /// </summary>
        public async Task<WebApiResponse<List<LookupModel>>> GetElementTypes()
        {
            // Shares the LookupModel payload type with the evaluation status lookup, and only the
            // route differs, so both lists come back in the same shape.
            return await _integrationManager.Get<List<LookupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetElementTypes);
        }


        /// <summary>
        /// Get category types
        /// </summary>
        /// <returns>List of CategoryTypeModel</returns>
        public async Task<WebApiResponse<List<CategoryTypeModel>>> GetCategoryTypes()
        {
            // Returns every category type with no filter; GetCategoryType further down narrows the
            // same model type by an appraisal category code through a separate route.
            return await _integrationManager.Get<List<CategoryTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetCategoryTypes);
        }

        /// <summary>
        /// Get Appraisal categories
        /// </summary>
        /// <param name="search">search</param>
        public async Task<WebApiResponse<PagingResult<AppraisalCategoryModel>>> GetAppraisalCategoriesSearch(QuickSearchModel search)
        {
            // Searches go out as POST so the QuickSearchModel travels in the request body; the
            // reply is read as a PagingResult of categories rather than a plain list.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<AppraisalCategoryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAppraisalCategoriesSearch, search);
        }

        /// <summary>
        ///     Get appraisal category by using key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>AppraisalCategoryModel</returns>
        public async Task<WebApiResponse<AppraisalCategoryModel>> GetAppraisalCategory(object key)
        {
            // Uses the same AppraisalCategory route as add, edit and delete; the GET verb plus the
            // key is what makes this a single-record read, and the key is typed as object so
            // whatever key value the caller holds is passed through unchanged.
            return await _integrationManager.Get<AppraisalCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AppraisalCategory, key);
        }

        /// <summary>
        ///     Add appraisal category
        /// </summary>
        /// <param name="model">appraisal category model</param>
        /// <returns>AppraisalCategoryModel</returns>
        public async Task<WebApiResponse<AppraisalCategoryModel>> AddAppraisalCategory(AppraisalCategoryModel model)
        {
            // Sends the whole model as the POST body to the shared category route with no key, and
            // reads a category model back from the response.
            return await _integrationManager.Post<AppraisalCategoryModel, AppraisalCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AppraisalCategory, model);
        }

        /// <summary>
        ///     Update appraisal category
        /// </summary>
        /// <param name="model">appraisal category model</param>
        /// <param name="key">key</param>
        /// <returns>AppraisalCategoryModel</returns>
        public async Task<WebApiResponse<AppraisalCategoryModel>> EditAppraisalCategory(AppraisalCategoryModel model, object key)
        {
            // PUT takes both the body and the key, so the record to change is named by the
            // separate key argument; nothing here reads or compares the model's own key fields.
            return await _integrationManager.Put<AppraisalCategoryModel, AppraisalCategoryModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AppraisalCategory, model, key);
        }

        /// <summary>
        ///     Delete appraisal category
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>Is deleted</returns>
        public async Task<WebApiResponse<bool>> RemoveAppraisalCategory(object key)
        {
            // DELETE needs only the key. The bool payload carries the API's answer, and the outer
            // WebApiResponse is returned without being inspected, so the caller must check it.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AppraisalCategory, key);
        }

        /// <summary>
        ///     Get category type list
        /// </summary>
        /// <param name="appraisalCategoryCode">appraisalCategoryCode</param>
        /// <returns> List of category types </returns>
        public async Task<WebApiResponse<List<CategoryTypeModel>>> GetCategoryType(int appraisalCategoryCode)
        {
            // The dictionary key string is the name handed to the manager for this value, so
            // renaming it changes what is sent, not the C# parameter. The int is boxed into
            // object; for example, code 5 is stored as the entry appraisalCategoryCode -> 5.
            var urlParams = new Dictionary<string, object> { { "appraisalCategoryCode", appraisalCategoryCode } };
            // Passes the dictionary where single-record reads pass a key, so the value goes as
            // named query data to the category type route rather than as a record identifier.
            return await _integrationManager.Get<List<CategoryTypeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetCategoryType, urlParams);
        }

        /// <summary>
        /// Get appraisal categories for manager
        /// </summary>
        /// <returns>List of AppraisalCategoryModel</returns>
        public async Task<WebApiResponse<List<AppraisalCategoryModel>>> GetAppraisalCategoriesForManagers()
        {
            // Takes no arguments, so which categories are returned for managers is decided
            // entirely by the route; nothing is filtered here.
            return await _integrationManager.Get<List<AppraisalCategoryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAppraisalCategoriesForManagers);
        }

        /// <summary>
        ///     Get appraisal categories
        /// </summary>
        /// <param name="isCalculated">is calculated</param>
        /// <returns>List of AppraisalCategoryModel</returns>
        public async Task<WebApiResponse<List<AppraisalCategoryModel>>> GetAppraisalCategories(bool? isCalculated)
        {
            // isCalculated is a nullable bool stored as-is. True, false and null are three
            // distinct dictionary values, and a null is kept as an entry rather than dropped.
            var urlParams = new Dictionary<string, object> { { "isCalculated", isCalculated } };
            return await _integrationManager.Get<List<AppraisalCategoryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAppraisalCategories, urlParams);
        }


        /// <summary>
        ///    Get appraisal element groups
        /// </summary>
        /// <param name="search">search</param>
        public async Task<WebApiResponse<PagingResult<AppraisalElementGroupModel>>> GetAppraisalElementGroupsSearch(QuickSearchModel search)
        {
            // Element group search mirrors the category search: a QuickSearchModel body, the POST
            // verb and a paged reply, here of element groups.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<AppraisalElementGroupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAppraisalElementGroupsSearch, search);
        }

        /// <summary>
        ///     Get appraisal element group by using key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>AppraisalElementGroupModel</returns>
        public async Task<WebApiResponse<AppraisalElementGroupModel>> GetAppraisalElementGroup(object key)
        {
            // Reads one element group through the shared AppraisalElementGroup route, selected by
            // the key.
            return await _integrationManager.Get<AppraisalElementGroupModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AppraisalElementGroup, key);
        }

        /// <summary>
        ///     Add appraisal element group
        /// </summary>
        /// <param name="model">appraisal element group model</param>
        /// <returns>AppraisalElementGroupModel</returns>
        public async Task<WebApiResponse<AppraisalElementGroupModel>> AddAppraisalElementGroup(AppraisalElementGroupModel model)
        {
            // Creates an element group by posting the full model with no key to the same route the
            // single read uses.
            return await _integrationManager.Post<AppraisalElementGroupModel, AppraisalElementGroupModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AppraisalElementGroup, model);
        }

        /// <summary>
        ///     Update appraisal element group
        /// </summary>
        /// <param name="model">appraisal element group model</param>
        /// <param name="key">key</param>
        /// <returns>AppraisalElementGroupModel</returns>
        public async Task<WebApiResponse<AppraisalElementGroupModel>> EditAppraisalElementGroup(AppraisalElementGroupModel model, object key)
        {
            // Updates the element group named by the key, sending the model as the PUT body.
            return await _integrationManager.Put<AppraisalElementGroupModel, AppraisalElementGroupModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AppraisalElementGroup, model, key);
        }

        /// <summary>
        ///     Delete appraisal element group
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>Is deleted</returns>
        public async Task<WebApiResponse<bool>> RemoveAppraisalElementGroup(object key)
        {
            // Removes the element group named by the key; the bool result is returned without
            // being checked here.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AppraisalElementGroup, key);
        }

        /// <summary>
        /// Get all appraisal element group
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalElementGroupModel>>> GetAllAppraisalElementGroup()
        {
            // Unlike the paged search, this GET takes no search model and reads every element
            // group as one list from its own route.
            return await _integrationManager.Get<List<AppraisalElementGroupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAllAppraisalElementGroup);
        }

        /// <summary>
        ///    Get appraisal elements
        /// </summary>
        /// <param name="search">search</param>
        public async Task<WebApiResponse<PagingResult<AppraisalElementModel>>> GetAppraisalElementesSearch(QuickSearchModel search)
        {
            // Posts the quick search for appraisal elements and receives a paged result of element
            // models.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<AppraisalElementModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAppraisalElementesSearch, search);
        }

        /// <summary>
        ///     Get appraisal element by using key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>AppraisalElementModel</returns>
        public async Task<WebApiResponse<AppraisalElementModel>> GetAppraisalElement(object key)
        {
            // Reads one element by key from the AppraisalElement route, which add, edit and delete
            // also use.
            return await _integrationManager.Get<AppraisalElementModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AppraisalElement, key);
        }

        /// <summary>
        ///     Add appraisal element
        /// </summary>
        /// <param name="model">appraisal element model</param>
        /// <returns>AppraisalElementModel</returns>
        public async Task<WebApiResponse<AppraisalElementModel>> AddAppraisalElement(AppraisalElementModel model)
        {
            // Posts the full element model with no key, the create case on the shared element
            // route.
            return await _integrationManager.Post<AppraisalElementModel, AppraisalElementModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AppraisalElement, model);
        }

        /// <summary>
        ///     Update appraisal element
        /// </summary>
        /// <param name="model">appraisal element model</param>
        /// <param name="key">key</param>
        /// <returns>AppraisalElementModel</returns>
        public async Task<WebApiResponse<AppraisalElementModel>> EditAppraisalElement(AppraisalElementModel model, object key)
        {
            // PUT with model and key; the key argument, not the model, names the element being
            // changed.
            return await _integrationManager.Put<AppraisalElementModel, AppraisalElementModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AppraisalElement, model, key);
        }

        /// <summary>
        ///     Delete appraisal element
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>Is deleted</returns>
        public async Task<WebApiResponse<bool>> RemoveAppraisalElement(object key)
        {
            // DELETE by key on the shared element route, returning the API's bool answer wrapped
            // in the response.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AppraisalElement, key);
        }

        /// <summary>
        /// Get all appraisal element
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalElementModel>>> GetAllAppraisalElement()
        {
            // Reads all elements as one unpaged list from a route separate from the search route.
            return await _integrationManager.Get<List<AppraisalElementModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAllAppraisalElement);
        }

        /// <summary>
        /// Get Appraisal element categories
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalElementCategoryModel>>> GetAppraisalElementCategories(int? appraisalElementCode, bool isElementForManager)
        {
            // Two query values are sent: a nullable element code and a manager flag. With no
            // element, the code is stored as a null entry while the flag always holds true or
            // false; for example, (null, true) gives appraisalElementCode -> null and
            // isElementForManager -> true.
            var urlParams = new Dictionary<string, object> { { "appraisalElementCode", appraisalElementCode }, { "isElementForManager", isElementForManager } };
            return await _integrationManager.Get<List<AppraisalElementCategoryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAppraisalElementCategories, urlParams);
        }

        /// <summary>
        /// Get appraisal element sections
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalElementSectionModel>>> GetAppraisalElementSections(int? appraisalElementCode, string userSections)
        {
            // userSections is passed through as one string; nothing here splits, trims or checks
            // it, so its format is whatever the caller builds.
            var urlParams = new Dictionary<string, object> { { "appraisalElementCode", appraisalElementCode }, { "userSections", userSections } };
            return await _integrationManager.Get<List<AppraisalElementSectionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAppraisalElementSections, urlParams);
        }

        /// <summary>
        /// Get appraisal element levels
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalElementLevelModel>>> GetAppraisalElementLevels(int? appraisalElementCode)
        {
            // Only the nullable element code is sent; a null code is stored as a null entry, not
            // left out of the dictionary.
            var urlParams = new Dictionary<string, object> { { "appraisalElementCode", appraisalElementCode } };
            return await _integrationManager.Get<List<AppraisalElementLevelModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAppraisalElementLevels, urlParams);
        }

        /// <summary>
        /// Get appraisal element positions
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalElementPositionModel>>> GetAppraisalElementPositions(int? appraisalElementCode, string sections)
        {
            // This route takes its section filter under the name sections, while the section
            // lookup above uses userSections, so the names must follow each route and cannot be
            // swapped between methods.
            var urlParams = new Dictionary<string, object> { { "appraisalElementCode", appraisalElementCode }, { "sections", sections } };
            return await _integrationManager.Get<List<AppraisalElementPositionModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAppraisalElementPositions, urlParams);
        }

        /// <summary>
        /// Get appraisal element employees
        /// </summary>
        public async Task<WebApiResponse<List<AppraisalElementEmployeeModel>>> GetAppraisalElementEmployees(int? appraisalElementCode, string positions, string sections)
        {
            // Three values narrow the employee list: the element code plus positions and sections
            // as raw strings. A collection initializer calls Add, which throws ArgumentException
            // on a repeated key, so each name may appear only once.
            var urlParams = new Dictionary<string, object> { { "appraisalElementCode", appraisalElementCode }, { "positions", positions }, { "sections", sections } };
            return await _integrationManager.Get<List<AppraisalElementEmployeeModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAppraisalElementEmployees, urlParams);
        }


        /// <summary>
        ///     Get Attendancepoint Setup list
        /// </summary>
        /// <param name="search">search</param>
        /// <returns> list of attendancepoint setup models </returns>
        public async Task<WebApiResponse<PagingResult<AttendancePointSetupModel>>> GetAttendancePointSetupSearch(QuickSearchModel search)
        {
            // Posts the quick search and reads a page of attendance point setups.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<AttendancePointSetupModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAttendancePointSetupSearch, search);
        }


        /// <summary>
        ///     Get Attendancepoint Setup by using key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>AttendancePointSetupModel</returns>
        public async Task<WebApiResponse<AttendancePointSetupModel>> GetAttendancePointSetup(object key)
        {
            // Reads one attendance point setup by key from the AttendancePointSetup route that
            // add, edit and delete share.
            return await _integrationManager.Get<AttendancePointSetupModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AttendancePointSetup, key);
        }

        /// <summary>
        ///     Add Attendancepoint Setup
        /// </summary>
        /// <param name="model">model</param>
        /// <returns>AttendancePointSetupModel</returns>
        public async Task<WebApiResponse<AttendancePointSetupModel>> AddAttendancePointSetup(AttendancePointSetupModel model)
        {
            // Creates a setup by posting the model with no key to the shared route.
            return await _integrationManager.Post<AttendancePointSetupModel, AttendancePointSetupModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AttendancePointSetup, model);
        }

        /// <summary>
        ///     Update Attendancepoint Setup
        /// </summary>
        /// <param name="model">model</param>
        /// <param name="key">key</param>
        /// <returns>AttendancePointSetupModel</returns>
        public async Task<WebApiResponse<AttendancePointSetupModel>> EditAttendancePointSetup(AttendancePointSetupModel model, object key)
        {
            // Updates the setup named by the key, sending the model in the PUT body.
            return await _integrationManager.Put<AttendancePointSetupModel, AttendancePointSetupModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AttendancePointSetup, model, key);
        }

        /// <summary>
        ///     Delete Attendancepoint Setup
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>Is deleted</returns>
        public async Task<WebApiResponse<bool>> RemoveAttendancePointSetup(object key)
        {
            // Deletes the setup named by the key and returns the API's bool answer unchecked.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.AttendancePointSetup, key);
        }


        /// <summary>
        ///     Get AttendancePointPenalty Setup list
        /// </summary>
        /// <returns> list of AttendancePointPenaltyModel </returns>
        public async Task<WebApiResponse<List<AttendancePointPenaltyModel>>> GetPointPenalties()
        {
            // Returns the full penalty list in one GET with no paging, filter or key.
            return await _integrationManager.Get<List<AttendancePointPenaltyModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetPointPenalties);
        }


        /// <summary>
        /// Get Curves
        /// </summary>
        /// <param name="search">search</param>
        public async Task<WebApiResponse<PagingResult<CurveModel>>> GetCurvesSearch(QuickSearchModel search)
        {
            // Curve search follows the same POST-with-QuickSearchModel shape and reads a page of
            // curves.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<CurveModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetCurvesSearch, search);
        }

        /// <summary>
        ///     Get Curve by using key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>CurveModel</returns>
        public async Task<WebApiResponse<CurveModel>> GetCurve(object key)
        {
            // Reads one curve by key from the Curve route that add, edit and delete share.
            return await _integrationManager.Get<CurveModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.Curve, key);
        }

        /// <summary>
        ///     Add Curve
        /// </summary>
        /// <param name="model">Curve model</param>
        /// <returns>CurveModel</returns>
        public async Task<WebApiResponse<CurveModel>> AddCurve(CurveModel model)
        {
            // Posts the full curve model with no key, the create case on the shared route.
            return await _integrationManager.Post<CurveModel, CurveModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.Curve, model);
        }

        /// <summary>
        ///     Update Curve
        /// </summary>
        /// <param name="model">Curve model</param>
        /// <param name="key">key</param>
        /// <returns>CurveModel</returns>
        public async Task<WebApiResponse<CurveModel>> EditCurve(CurveModel model, object key)
        {
            // PUT with model and key; the key names the curve that is changed.
            return await _integrationManager.Put<CurveModel, CurveModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.Curve, model, key);
        }

        /// <summary>
        ///     Delete Curve
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>Is deleted</returns>
        public async Task<WebApiResponse<bool>> RemoveCurve(object key)
        {
            // DELETE by key on the Curve route, returning the wrapped bool as received.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.Curve, key);
        }


        /// <summary>
        /// Get all Curves
        /// </summary>
        public async Task<WebApiResponse<List<CurveModel>>> GetAllCurve()
        {
            // Reads every curve as one unpaged list from its own route, separate from the search
            // route.
            return await _integrationManager.Get<List<CurveModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAllCurve);
        }


        /// <summary>
        ///     Get Curve list
        /// </summary>
        /// <param name="levelCode">level Code</param>
        /// <returns> list of Curve models </returns>
        public async Task<WebApiResponse<List<CurveModel>>> GetCurveByLevelCode(int levelCode)
        {
            // levelCode is a non-nullable int, so a value is always stored; for example, level 3
            // is sent as levelCode -> 3 to the curves-by-level route.
            var urlParams = new Dictionary<string, object> { { "levelCode", levelCode } };
            return await _integrationManager.Get<List<CurveModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetCurveByLevelCode, urlParams);
        }


        /// <summary>
        ///     Get Curved levels list
        /// </summary>
        /// <param name="curveCode">Curve Code</param>
        /// <returns> list of level models </returns>
        public async Task<WebApiResponse<List<AppraisallevelModel>>> GetCurvedlevels(int curveCode)
        {
            // The reverse of the previous lookup: it takes a curve code and reads back level
            // models rather than curves.
            var urlParams = new Dictionary<string, object> { { "curveCode", curveCode } };
            return await _integrationManager.Get<List<AppraisallevelModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetCurvedlevels, urlParams);
        }


        /// <summary>
        /// Get Curvelevels
        /// </summary>
        /// <param name="search">search</param>
        public async Task<WebApiResponse<PagingResult<AppraisallevelModel>>> GetCurveLevelesSearch(QuickSearchModel search)
        {
            // Posts the quick search for curve levels and reads a paged result of level models.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<AppraisallevelModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetCurveLevelesSearch, search);
        }

        /// <summary>
        /// Get all Curvelevels
        /// </summary>
        public async Task<WebApiResponse<List<AppraisallevelModel>>> GetCurveLeveles()
        {
            // Calls the CurveLevel route with neither key nor query values; GetCurveLevel uses the
            // same route with a key for one record, so the missing key is what makes this a
            // full-list read.
            return await _integrationManager.Get<List<AppraisallevelModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.CurveLevel);
        }

        /// <summary>
        ///     Get Curvelevel by using key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>AppraisallevelModel</returns>
        public async Task<WebApiResponse<AppraisallevelModel>> GetCurveLevel(object key)
        {
            // Reads one curve level by key from the CurveLevel route, the route the full-list read
            // above also uses.
            return await _integrationManager.Get<AppraisallevelModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.CurveLevel, key);
        }

        /// <summary>
        ///     Add Curvelevel
        /// </summary>
        /// <param name="model">Curvelevel model</param>
        /// <returns>AppraisallevelModel</returns>
        public async Task<WebApiResponse<AppraisallevelModel>> AddCurveLevel(AppraisallevelModel model)
        {
            // Creates a curve level by posting the model with no key.
            return await _integrationManager.Post<AppraisallevelModel, AppraisallevelModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.CurveLevel, model);
        }

        /// <summary>
        ///     Update Curvelevel
        /// </summary>
        /// <param name="model">Curvelevel model</param>
        /// <param name="key">key</param>
        /// <returns>AppraisallevelModel</returns>
        public async Task<WebApiResponse<AppraisallevelModel>> EditCurveLevel(AppraisallevelModel model, object key)
        {
            // Updates the curve level named by the key, sending the model as the PUT body.
            return await _integrationManager.Put<AppraisallevelModel, AppraisallevelModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.CurveLevel, model, key);
        }

        /// <summary>
        ///     Delete Curvelevel
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>Is deleted</returns>
        public async Task<WebApiResponse<bool>> RemoveCurveLevel(object key)
        {
            // Deletes the curve level named by the key and returns the wrapped bool unchecked.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.CurveLevel, key);
        }


        /// <summary>
        ///     Get Department Appraisal Elements list
        /// </summary>
        /// <param name="search">search</param>
        /// <returns>DepartmentAppraisalElement model list</returns>
        public async Task<WebApiResponse<PagingResult<DepartmentAppraisalElementDetailModel>>> GetDepartmentAppraisalElements(DepartmentAppraisalElementModel search)
        {
            // Though named as a get, this posts a DepartmentAppraisalElementModel as the filter,
            // the same type the save method sends, and reads back a page of detail models rather
            // than the type it sent.
            return await _integrationManager.Post<DepartmentAppraisalElementModel, PagingResult<DepartmentAppraisalElementDetailModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetDepartmentAppraisalElements, search);
        }

        /// <summary>
        /// Save DepartmentAppraisalElements
        /// </summary>
        /// <param name="model">model</param>
        /// <returns>DepartmentAppraisalElement model</returns>
        public async Task<WebApiResponse<DepartmentAppraisalElementModel>> SaveDepartmentAppraisalElements(DepartmentAppraisalElementModel model)
        {
            // Posts to the DepartmentAppraisalElement route, separate from the search route above,
            // and reads back the same model type it sent. No key is passed and no PUT is used, so
            // this one call covers saving in every case.
            return await _integrationManager.Post<DepartmentAppraisalElementModel, DepartmentAppraisalElementModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.DepartmentAppraisalElement, model);
        }

        /// <summary>
        ///     get PositionsAppraisalElements list
        /// </summary>
        /// <param name="search">search</param>
        /// <returns>EmployeeEvaluationItem model list</returns>
        public async Task<WebApiResponse<List<EmployeeEvaluationItemModel>>> GetPositionsAppraisalElements(PositionsAppraisalElementSrch search)
        {
            // Uses POST for a read so the PositionsAppraisalElementSrch filter travels in the
            // body; the reply is a plain list of evaluation items, not a paged result.
            return await _integrationManager.Post<PositionsAppraisalElementSrch, List<EmployeeEvaluationItemModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetPositionsAppraisalElements, search);
        }


        /// <summary>
        /// Service method used to get department evaluation type list 
        /// </summary>
        /// <param name="search">search</param>
        /// <returns>List of department evaluation type</returns>
        public async Task<WebApiResponse<PagingResult<DepartmentEvaluationModel>>> GetDepartmentEvaluationType(DepartmentEvaluationSearch search)
        {
            // Posts a DepartmentEvaluationSearch body and reads a page of department evaluations;
            // the single get, add and edit below use the separate DepartmentEvaluation route.
            return await _integrationManager.Post<DepartmentEvaluationSearch, PagingResult<DepartmentEvaluationModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetDepartmentEvaluationType, search);
        }

        /// <summary>
        /// Get Departmentevaluation by using key
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>DepartmentEvaluationModel</returns>
        public async Task<WebApiResponse<DepartmentEvaluationModel>> GetDepartmentEvaluation(object key)
        {
            // Reads one department evaluation by key from the DepartmentEvaluation route.
            return await _integrationManager.Get<DepartmentEvaluationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.DepartmentEvaluation, key);
        }

        /// <summary>
        /// Add Departmentevaluation
        /// </summary>
        /// <param name="model">model</param>
        /// <returns>DepartmentEvaluationModel</returns>
        public async Task<WebApiResponse<DepartmentEvaluationModel>> AddDepartmentEvaluation(DepartmentEvaluationModel model)
        {
            // Creates a department evaluation by posting the model with no key to the same route.
            return await _integrationManager.Post<DepartmentEvaluationModel, DepartmentEvaluationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.DepartmentEvaluation, model);
        }

        /// <summary>
        /// Update Departmentevaluation
        /// </summary>
        /// <param name="model">model</param>
        /// <param name="key">key</param>
        /// <returns>DepartmentEvaluationModel</returns>
        public async Task<WebApiResponse<DepartmentEvaluationModel>> EditDepartmentEvaluation(DepartmentEvaluationModel model, object key)
        {
            // PUT with model and key; the key names the department evaluation being changed.
            return await _integrationManager.Put<DepartmentEvaluationModel, DepartmentEvaluationModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.DepartmentEvaluation, model, key);
        }

        /// <summary>
        /// get section relationships by department
        /// </summary>
        /// <param name="locationCode">locationCode</param>
        /// <param name="sectionCode">sectionCode</param>
        /// <param name="departmentCode">departmentCode</param>
        /// <param name="relatedDepartmentCode">relatedDepartmentCode</param>
        public async Task<WebApiResponse<List<SectionRelationshipModel>>> GetByDepartment(byte locationCode, string sectionCode, string departmentCode, string relatedDepartmentCode)
        {
            // Four query values are sent. locationCode is a byte, so only 0 to 255 can reach this
            // call, and the three codes are strings passed unchanged, with a null kept as a null
            // entry.
            var urlParams = new Dictionary<string, object> { { "locationCode", locationCode }, { "sectionCode", sectionCode }, { "departmentCode", departmentCode }, { "relatedDepartmentCode", relatedDepartmentCode } };
            // Reads section relationship models, while the save below posts a department
            // relationship model to a different route.
            return await _integrationManager.Get<List<SectionRelationshipModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetByDepartment, urlParams);
        }

        /// <summary>
        ///     Save DepartmentRelationship
        /// </summary>
        /// <param name="model">model</param>
        /// <returns>DepartmentRelationship model</returns>
        public async Task<WebApiResponse<DepartmentRelationshipModel>> SaveDepartmentRelationship(DepartmentRelationshipModel model)
        {
            // Posts the relationship model with no key to the DepartmentRelationship route and
            // reads the same model type back.
            return await _integrationManager.Post<DepartmentRelationshipModel, DepartmentRelationshipModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.DepartmentRelationship, model);
        }

        /// <summary>
        ///     get related departments list
        /// </summary>
        /// <param name="departmentCode">departmentCode</param>
        /// <returns>list of related department codes</returns>
        public async Task<WebApiResponse<List<string>>> GetRelatedDepartmentLst(string departmentCode)
        {
            // Only the department code is sent, as one string entry.
            var urlParams = new Dictionary<string, object> { { "departmentCode", departmentCode } };
            // The reply is typed as a list of plain strings, so callers receive bare codes rather
            // than department models.
            return await _integrationManager.Get<List<string>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetRelatedDepartmentLst, urlParams);
        }

        /// <summary>
        ///     Get evaluation type categories
        /// </summary>
        /// <param name="evaluationTypeCode">evaluationTypeCode</param>
        /// <param name="isCalculated">isCalculated</param>
        /// <param name="categoryTypeCode">categoryTypeCode</param>
        /// <returns>list of EvaluationTypeCategoryModel models</returns>
        public async Task<WebApiResponse<List<EvaluationTypeCategoryModel>>> GetEvaluationTypeCategories(int? evaluationTypeCode, bool? isCalculated, int? categoryTypeCode)
        {
            // All three filters are nullable and each is stored even when null; for example, (2,
            // null, null) yields evaluationTypeCode -> 2, isCalculated -> null and
            // categoryTypeCode -> null.
            var urlParams = new Dictionary<string, object> { { "evaluationTypeCode", evaluationTypeCode }, { "isCalculated", isCalculated }, { "categoryTypeCode", categoryTypeCode } };
            return await _integrationManager.Get<List<EvaluationTypeCategoryModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetEvaluationTypeCategories, urlParams);
        }

        #region Promotion status

        /// <summary>
        ///     Get PromotionStatus list
        /// </summary>
        /// <param name="search">search</param>
        /// <returns> list of PromotionStatus models </returns>
        public async Task<WebApiResponse<PagingResult<PromotionStatusModel>>> GetPromotionStatusesSearch(QuickSearchModel search)
        {
            // Posts the quick search and reads a page of promotion statuses.
            return await _integrationManager.Post<QuickSearchModel, PagingResult<PromotionStatusModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetPromotionStatusesSearch, search);
        }

        /// <summary>
        ///     Get PromotionStatus by using key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>PromotionStatusModel</returns>
        public async Task<WebApiResponse<PromotionStatusModel>> GetPromotionStatus(object key)
        {
            // Reads one promotion status by key from the PromotionStatus route shared with add,
            // edit and delete.
            return await _integrationManager.Get<PromotionStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.PromotionStatus, key);
        }

        /// <summary>
        ///     Add PromotionStatus
        /// </summary>
        /// <param name="model">model</param>
        /// <returns>PromotionStatusModel</returns>
        public async Task<WebApiResponse<PromotionStatusModel>> AddPromotionStatus(PromotionStatusModel model)
        {
            // Creates a promotion status by posting the model with no key.
            return await _integrationManager.Post<PromotionStatusModel, PromotionStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.PromotionStatus, model);
        }

        /// <summary>
        ///     Update PromotionStatus
        /// </summary>
        /// <param name="model">model</param>
        /// <param name="key">key</param>
        /// <returns>PromotionStatusModel</returns>
        public async Task<WebApiResponse<PromotionStatusModel>> EditPromotionStatus(PromotionStatusModel model, object key)
        {
            // Updates the promotion status named by the key, sending the model as the PUT body.
            return await _integrationManager.Put<PromotionStatusModel, PromotionStatusModel>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.PromotionStatus, model, key);
        }

        /// <summary>
        ///     Delete PromotionStatus
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>Is deleted</returns>
        public async Task<WebApiResponse<bool>> RemovePromotionStatus(object key)
        {
            // Deletes the promotion status named by the key and returns the wrapped bool as
            // received.
            return await _integrationManager.Delete<bool>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.PromotionStatus, key);
        }


        /// <summary>
        ///     Get All PromotionStatus
        /// </summary>
        /// <returns>list of PromotionStatusModel</returns>
        public async Task<WebApiResponse<List<PromotionStatusModel>>> GetAllPromotionStatus()
        {
            // Reads every promotion status as one unpaged list from a route separate from both the
            // search route and the single-record route.
            return await _integrationManager.Get<List<PromotionStatusModel>>(CommonHelper.CurrentUser.Client.GetApiByKey(ClientApi.PMS), ApiEndPoints.GetAllPromotionStatus);
        }

        #endregion
    }
}
