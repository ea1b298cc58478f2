// Stand-in for the client's web APIs (the product's own backend, ClientApi.*): the reads its backend builds from what was
// stored or from the branch database, where a screen of 002 reads more than the items posted, written from their callers:
// - a meeting's topics and members (ERP/Topic GetTopicByMeetingCode, ERP/Member GetMeetingMemberByMeetingCode) are those
//   the meeting lists (MeetingModel.MeetingTopics / MeetingMembers); a meeting not stored (0: a new one) has none;
// - the appraisal's department relationships (PMS/DepartmentRelationship) kept as the branch screen keeps them
//   (BLL.Appraisal.DepartmentRelationshipAppService: one pair of departments either way round, its section pairs added or
//   dropped by IsSelected), and read as that screen reads them: the related department's sections of the location
//   (branch database), each selected where a pair joins it to the section asked for;
// - a search read by two callers in two shapes (ERP/BonusType GetBonusTypeSearch: a page for Payroll, which sends its
//   PagingRequest, a plain list for WorkFlow, which sends none) answers the list when no PagingRequest is sent;
// - the employees' other tracks (ERP/WfOtherEmployeeTrack) saved from the wrapper the screen posts
//   (CustomSaveOtherEmployeeTrackModel), by the rules of the branch screen (OtherEmployeeTrackController.Save): each row
//   for the employee, or for every active employee of the sections given (statusId 0 add, 1 add or replace, 2 add or
//   fill an empty track), a track -1 meaning none; a request screen reads the employee's track of a type and other code
//   (GetOtherEmployeeTrack: his row of them, else his track of the type, else the type's default one, WF_Track) with the
//   employee (EmployeeInfo, branch database), as the approval chain's track reads answer them;
// - the employees' tracks (ERP/WfEmployeeTrack) are WF_EmployeeTrack's rows (Store.Tables.cs: the list, a delete), which the approval chain
//   files an employee's requests on, each read naming its track (WF_Track's TrackNameEn, in Arabic TrackName, as the branch list names it),
//   saved by the rules of the branch screen (EmployeeTrackController, BLL.WorkFlow.EmployeeTrackRepository):
//   a save with no track, a new employee who has tracks already and a section with nobody are refused with its messages, a track -1 is none;
//   by section, each employee the search finds gets the rows (statusId 0 add, 1 add or replace, 2 add or fill an empty track); the save
//   form and the group's rows list the request types (of the group) with the employee's tracks, the groups of WF_RequestTypeGroup (also
//   ERP/RequestType GetSubContractGroupsAll), and a request type offers its tracks of WF_Track;
// - the add forms' combined lookups: the last closed payroll period (Attendance FingerPrintRequest/GetMonthsAndYear,
//   branch table Closing), the sections, positions and budgets of a casual request, the salary bands and levels of a
//   mission place, a time sheet request's cost center and lists, the approved vacation requests of an air ticket request,
//   a section's and a position's budgeted posts and active employees (BLL.WorkFlow.BudgetRepository, Position.BudgetNumber);
// - the HR financial payment types (Attendance FinancialPaymentHrRequest/GetFinancialPaymentTypeRelatedForHr: the HR financial
//   payment request form's list; Workflow FinancialPaymentHrRequest/GetFinancialPaymentType: its sign form's) are the branch
//   table WF_FinancialPaymentType's rows, where the type screen (Workflow/FinancialPaymentType) lists, adds, edits and deletes
//   them (Store.Tables.cs); so are the fingerprint types (Workflow/FingerPrintType, WF_FingerPrintType: the fingerprint
//   request's limits) and the compensation types (Workflow/CompensationAllowanceType, WF_CompensationAllowanceType: the
//   compensation request's, which its API form reads by its code).
// Its answers stand before the generic store's (Store.cs); null leaves the route to it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Linq;
using BLL.Common;
using Dapper;
using Models.AdminComm.Resources;
using Models.Base;
using Models.Personal;
using Newtonsoft.Json.Linq;

namespace WebApi
{
    public partial class Store
    {
        /// <summary>The workflow's type families kept in their branch table: the model the type screen saves, the table the request screens read.</summary>
        private static readonly Dictionary<string, (string Model, string Table)> TypeTables = new Dictionary<string, (string Model, string Table)>
        {
            ["Workflow/FinancialPaymentType"] = ("FinancialPaymentTypeModel", "WF_FinancialPaymentType"),
            ["Workflow/FingerPrintType"] = ("FingerPrintTypeModel", "WF_FingerPrintType"),
            ["Workflow/CompensationAllowanceType"] = ("CompensationAllowanceTypesModel", "WF_CompensationAllowanceType"),
        };

        /// <summary>The read the backend builds for the route, or null where the generic store answers.</summary>
        private string AnswerLookup(Route route, string scope, Dictionary<string, string> keys, NameValueCollection query, JToken body,
            string connectionString, Languages language)
        {
            string key = keys.Values.FirstOrDefault();
            if (connectionString != null && TypeTables.TryGetValue(route.Family, out var kept))
                return Table(route, route.IdProperties, scope, keys, body, connectionString, kept.Model, kept.Table);
            if (connectionString != null && route.Family == "ERP/WfEmployeeTrack")
            {
                string answer = EmployeeTracks(route, key, query, body, connectionString, language)
                    ?? Table(route, route.IdProperties, scope, keys, body, connectionString, "ApiEmployeeTrackModel", "WF_EmployeeTrack");
                if (answer == null)
                    using (var connection = new SqlConnection(connectionString))
                    {
                        var names = connection.Query("SELECT TrackId, " + (language == Languages.Arabic ? "TrackName" : "TrackNameEn") + " AS TrackName FROM WF_Track")
                            .Cast<IDictionary<string, object>>().ToDictionary(p => Convert.ToInt32(p["TrackId"]), p => p["TrackName"] as string);
                        foreach (var row in _families[scope + "|" + route.Family].Items.Where(p => p.Type == "ApiEmployeeTrackModel"))
                            row.Data["TrackName"] = (int?)Get(row.Data, "TrackId") is int track && names.TryGetValue(track, out var name) ? name : null;
                    }
                return answer;
            }
            switch (route.Family + "/" + route.Action)
            {
                case "ERP/Topic/GetTopicByMeetingCode":
                    return Listed(scope, key, "MeetingTopics", "ERP/Topic", "TopicCode");
                case "ERP/Member/GetMeetingMemberByMeetingCode":
                    return Listed(scope, key, "MeetingMembers", "ERP/Member", "MemberCode");
                case "PMS/DepartmentRelationship/" when route.Kind == "write" && body is JObject relationship:
                    return SaveRelationship(scope, relationship);
                case "PMS/DepartmentRelationship/GetByDepartment" when connectionString != null:
                    return SectionRelationships(scope, query, connectionString, language);
                case "PMS/DepartmentRelationship/GetRelatedDepartmentLst":
                    var department = query["departmentCode"];
                    return new JArray(Items(scope, "PMS/DepartmentRelationship").Select(p => Same(Get(p, "DepartmentCode"), department) ? Get(p, "RelatedDepartmentCode")
                        : Same(Get(p, "RelatedDepartmentCode"), department) ? Get(p, "DepartmentCode") : null).Where(p => !IsEmpty(p)).Select(p => (string)p).Distinct()).ToString(Formatting());
                case "ERP/WfOtherEmployeeTrack/SaveOtherTrack" when body is JObject save:
                    return SaveOtherTracks(scope, save, connectionString, language);
                case "ERP/WfOtherEmployeeTrack/GetForSave":
                    return OtherTrackForSave(scope, query["id"], connectionString);
                case "ERP/WfOtherEmployeeTrack/DeleteTrack":
                    return OtherTracks(scope).Items.RemoveAll(p => Same(Get(p.Data, "OtherEmployeeTrackId"), key)) > 0 ? "true" : "false";
                case "ERP/WfOtherEmployeeTrack/GetVacationEmployeeTrack":
                    return OtherTrack(scope, query["employeeId"], query["requestTypeId"], query["vacationCode"])?.ToString(Formatting()) ?? string.Empty;
                case "ERP/WfOtherEmployeeTrack/GetOtherEmployeeTrack" when connectionString != null:
                    return EmployeeOtherTrack(scope, query, connectionString, language);
                case "ERP/WfOtherEmployeeTrack/CheckEmployeesHaveTrack" when connectionString != null:
                    var employees = SectionEmployees(connectionString, (Get(body as JObject, "SectionCode") as JArray)?.Select(p => (string)p).ToList());
                    return OtherTracks(scope).Items.Any(p => employees.Contains((int?)Get(p.Data, "EmployeeId") ?? 0)) ? "true" : "false";
                case "ERP/RequestType/GetSubContractGroupsAll" when connectionString != null:
                    return JArray.FromObject(new BLL.WorkFlow.RequestTypeRepository(connectionString, language).GetRequestTypesGroupsAll()).ToString(Formatting());
                case "Attendance/FingerPrintRequest/GetMonthsAndYear" when connectionString != null:
                    return LastClosing(connectionString, language);
                case "MainAPI/CasualRequest/GetSectionandPositionsAndBudget" when connectionString != null:
                    return SectionsPositionsBudgets(scope, key, connectionString, language);
                case "ERP/MissionPlace/GetMissionPlaceLookUp" when connectionString != null:
                    return MissionPlaceLookups(connectionString);
                case "Workflow/TimeSheetRequest/GetRelatedDataForSave" when connectionString != null:
                    return TimeSheetLookups(scope, query["employeeCode"], connectionString);
                case "ERP/OverTimeSymphonyRequest/GetBudgetDetailsBysectionCode" when connectionString != null:
                    var budgets = new BLL.WorkFlow.BudgetRepository(connectionString, language);
                    return new JObject { ["Budget1"] = budgets.GetBudgetBySection(query["sectionCode"]), ["Actual"] = budgets.GetActualBySection(query["sectionCode"]) }.ToString(Formatting());
                case "ERP/WfCommon/GetPostionBudgetDetails" when connectionString != null:
                    return PositionBudget(query["positionCode"], query["sectionCode"], connectionString);
                case "MainAPI/AirTicketRequest/GetVacationsAndAirlineEmplyee" when body is JObject search:
                    return ApprovedVacations(scope, search);
                case "Attendance/FinancialPaymentHrRequest/GetFinancialPaymentTypeRelatedForHr" when connectionString != null:
                case "Workflow/FinancialPaymentHrRequest/GetFinancialPaymentType" when connectionString != null:
                    using (var connection = new SqlConnection(connectionString))
                        return JArray.FromObject(connection.Query<Models.WorkFlow.FinancialPaymentTypeModel>(
                            "SELECT FinancialPaymentTypeCode, Name, Arabic_Name FROM WF_FinancialPaymentType ORDER BY FinancialPaymentTypeCode")).ToString(Formatting());
                default:
                    // a read a caller takes as a page or as a list: a list where the search sends no PagingRequest
                    if (route.Kind == "read" && route.Shape == "page" && route.AnswerType.Contains("List<") && body is JObject paged
                        && IsEmpty(Get(paged, "PagingRequest")) && _families.TryGetValue(scope + "|" + route.Family, out var family))
                        return new JArray(Select(route, family).Select(p => p.DeepClone())).ToString(Formatting());
                    return null;
            }
        }

        /// <summary>The items of a family that the stored owner (a meeting) lists by their code; none for an owner not stored.</summary>
        private string Listed(string scope, string meetingCode, string rows, string familyName, string code)
        {
            var meeting = Items(scope, "ERP/Meeting").FirstOrDefault(p => Same(Get(p, "MeetingCode"), meetingCode));
            var codes = (Get(meeting, rows) as JArray)?.OfType<JObject>().Select(p => Get(p, code)?.ToString()).ToList() ?? new List<string>();
            return new JArray(Items(scope, familyName).Where(p => codes.Any(c => Same(Get(p, code), c))).Select(p => p.DeepClone())).ToString(Formatting());
        }

        private static bool IsPair(JToken code, JToken related, string first, string second) =>
            (Same(code, first) && Same(related, second)) || (Same(code, second) && Same(related, first));

        /// <summary>The pair of departments (added the first time), then each section pair dropped and added again when selected.</summary>
        private string SaveRelationship(string scope, JObject model)
        {
            var family = FamilyNamed(scope, "PMS/DepartmentRelationship");
            string department = (string)Get(model, "DepartmentCode"), related = (string)Get(model, "RelatedDepartmentCode");
            var stored = family.Items.Select(p => p.Data).FirstOrDefault(p => IsPair(Get(p, "DepartmentCode"), Get(p, "RelatedDepartmentCode"), department, related));
            if (stored == null)
            {
                stored = new JObject { ["DepartmentRelationshipCode"] = ++family.LastId, ["DepartmentCode"] = department, ["RelatedDepartmentCode"] = related,
                    ["CreatedBy"] = Get(model, "CreatedBy")?.DeepClone(), ["CreationDate"] = Get(model, "CreationDate")?.DeepClone(), ["SectionRelationships"] = new JArray() };
                family.Items.Add(new Item { Data = stored, Type = "DepartmentRelationshipModel" });
            }
            var pairs = (JArray)stored["SectionRelationships"];
            foreach (var section in (Get(model, "SectionRelationships") as JArray ?? new JArray()).OfType<JObject>())
            {
                string sectionCode = (string)Get(section, "SectionCode"), relatedSection = (string)Get(section, "RelatedSectionCode");
                foreach (var old in pairs.OfType<JObject>().Where(p => IsPair(Get(p, "SectionCode"), Get(p, "RelatedSectionCode"), sectionCode, relatedSection)).ToList())
                    old.Remove();
                if ((bool?)Get(section, "IsSelected") == true)
                    pairs.Add(new JObject { ["SectionCode"] = sectionCode, ["RelatedSectionCode"] = relatedSection, ["IsSelected"] = true });
            }
            return stored.ToString(Formatting());
        }

        /// <summary>The related department's sections of the location, each selected where a stored pair joins it to the section asked for.</summary>
        private string SectionRelationships(string scope, NameValueCollection query, string connectionString, Languages language)
        {
            string section = query["sectionCode"];
            var stored = Items(scope, "PMS/DepartmentRelationship")
                .FirstOrDefault(p => IsPair(Get(p, "DepartmentCode"), Get(p, "RelatedDepartmentCode"), query["departmentCode"], query["relatedDepartmentCode"]));
            var pairs = (Get(stored, "SectionRelationships") as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
            int? location = int.TryParse(query["locationCode"], out int code) ? code : (int?)null;
            var sections = new SectionRepository(connectionString, language).GetSections(location, query["relatedDepartmentCode"]);
            return new JArray(sections.Select(s => new JObject
            {
                ["RelatedSectionCode"] = s.SectionCode,
                ["RelatedSectionName"] = language == Languages.Arabic ? s.Arabic_Name : s.Name,
                ["IsSelected"] = pairs.Any(p => IsPair(Get(p, "SectionCode"), Get(p, "RelatedSectionCode"), s.SectionCode, section))
            })).ToString(Formatting());
        }

        private Family FamilyNamed(string scope, string name)
        {
            if (!_families.TryGetValue(scope + "|" + name, out var family))
                _families[scope + "|" + name] = family = new Family();
            return family;
        }

        private Family OtherTracks(string scope) => FamilyNamed(scope, "ERP/WfOtherEmployeeTrack");

        private static List<int> SectionEmployees(string connectionString, List<string> sections)
        {
            using (var connection = new SqlConnection(connectionString))
                return connection.Query<int>("SELECT EmployeeCode FROM Employee WHERE SectionCode IN @sections AND ISNULL(Active, 1) = 1 ORDER BY EmployeeCode",
                    new { sections = sections ?? new List<string>() }).ToList();
        }

        /// <summary>Saves each row of the wrapper the screen posts; one true per row saved.</summary>
        private string SaveOtherTracks(string scope, JObject save, string connectionString, Languages language)
        {
            var rows = (Get(save, "OtherEmployeeTrackList") as JArray ?? new JArray()).OfType<JObject>().ToList();
            if (rows.Count == 0 || rows.All(p => (int?)Get(p, "TrackId") == -1))
                throw new ChainRefusal("Enter the track");
            var family = OtherTracks(scope);
            int status = (int?)Get(save, "statusId") ?? 0;
            bool isAdd = (bool?)Get(save, "isAdd") ?? false;
            var sections = ((string)Get(save, "sectionCodes") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            int? employee = (int?)Get(save, "employeeCode");
            List<int> employees;
            if (sections.Count > 0 && employee == null)
            {
                if (connectionString == null)
                    return null;
                employees = SectionEmployees(connectionString, sections);
                if (employees.Count == 0)
                    throw new ChainRefusal("There are no employees in the section");
            }
            else
            {
                employees = new List<int> { employee ?? (int?)Get(rows[0], "EmployeeId") ?? 0 };
                status = isAdd ? 0 : 1;
                if (isAdd && family.Items.Any(p => Same(Get(p.Data, "EmployeeId"), employees[0].ToString())))
                    throw new ChainRefusal("The employee has a track already");
            }
            var results = new JArray();
            foreach (int id in employees)
                foreach (var row in rows)
                {
                    int? track = (int?)Get(row, "TrackId") == -1 ? null : (int?)Get(row, "TrackId");
                    var old = family.Items.Select(p => p.Data).FirstOrDefault(p => Same(Get(p, "EmployeeId"), id.ToString())
                        && Same(Get(p, "RequestTypeId"), Get(row, "RequestTypeId")?.ToString()) && Equals((int?)Get(p, "OtherCode"), (int?)Get(row, "OtherCode")));
                    if (old == null || status == 0)
                    {
                        old = new JObject { ["OtherEmployeeTrackId"] = ++family.LastId, ["EmployeeId"] = id, ["RequestTypeId"] = Get(row, "RequestTypeId")?.DeepClone(),
                            ["OtherCode"] = Get(row, "OtherCode")?.DeepClone() };
                        family.Items.Add(new Item { Data = old, Type = "ApiOtherEmployeeTrackModel" });
                    }
                    else if (status == 2 && !IsEmpty(Get(old, "TrackId")))
                    {
                        results.Add(true);
                        continue;
                    }
                    old["TrackId"] = track;
                    old["TrackName"] = connectionString == null || track == null ? null : TrackName(connectionString, track.Value, language);
                    results.Add(true);
                }
            return results.ToString(Formatting());
        }

        /// <summary>The employees' tracks by the branch screen's rules (EmployeeTrackController, BLL.WorkFlow.EmployeeTrackRepository); null where
        /// the rows of WF_EmployeeTrack answer (the list, a delete: Store.Tables.cs).</summary>
        private static string EmployeeTracks(Route route, string key, NameValueCollection query, JToken body, string connectionString, Languages language)
        {
            var tracks = new BLL.WorkFlow.EmployeeTrackRepository(connectionString, language);
            var search = (Get(body as JObject, "EmpSearch") as JObject)?.ToObject<EmployeeSearch>();
            switch (route.Action)
            {
                case "GetTrackByRequestType":
                    return JArray.FromObject(tracks.GetLstTrackByRequestType(int.TryParse(key, out int type) ? type : 0)).ToString(Formatting());
                case "CheckEmployeesHaveTrack" when search != null:
                    return tracks.AreThereEmployeesAssignedToTracks(search, Get((JObject)body, "RequestTypes")?.ToObject<List<int>>()) ? "true" : "false";
                case "GetForSave":
                case "RequestTypesDetails":
                case "RequestTypesForSectionsDetails":
                    return EmployeeTracksForSave(query["id"], query["requestTypeGroupCode"], connectionString, language);
                case "SaveTrack" when body is JArray rows:
                    return SaveEmployeeTracks(tracks, rows, null, connectionString, language);
                case "SaveBySection" when search != null:
                    return SaveEmployeeTracks(tracks, Get((JObject)body, "employeeTracks") as JArray, search, connectionString, language, (int?)Get((JObject)body, "statusId") ?? 0);
                default:
                    return null;
            }
        }

        /// <summary>The request types (the group's, else every active one), each with the employee's track of it (none: a new employee's), his first
        /// row, name and organisation, and the request type groups, as the branch screen's Save and RequestTypesDetails show them.</summary>
        private static string EmployeeTracksForSave(string id, string group, string connectionString, Languages language)
        {
            var types = new BLL.WorkFlow.RequestTypeRepository(connectionString, language);
            int.TryParse(id, out int employee);
            var own = new BLL.WorkFlow.EmployeeTrackRepository(connectionString, language).GetByEmployeeId(employee);
            var info = own.Count == 0 ? null : new BLL.Personal.EmployeeRepository(connectionString, language).GetHirarchyEmployeeInfo(employee);
            return new JObject
            {
                ["EmployeeTrack"] = own.Count == 0 ? new JObject() : JObject.FromObject(own[0]),
                ["EmployeeName"] = language == Languages.Arabic ? info?.Arabic_Name : info?.Name,
                ["DivisionCode"] = info?.DivisionCode,
                ["DepartmentCode"] = info?.DepartmentCode,
                ["SectionCode"] = info?.SectionCode,
                ["EmployeeTrackDetails"] = new JArray((int.TryParse(group, out int code) ? types.GetAllActiveTypesByGroups(code) : types.GetAllActiveTypes()).Select(t =>
                    own.FirstOrDefault(p => p.RequestTypeId == t.RequestTypeId) is Models.WorkFlow.EmployeeTrackModel row ? JObject.FromObject(row) : new JObject { ["RequestTypeId"] = t.RequestTypeId })),
                ["RequestTypesGroups"] = JArray.FromObject(types.GetRequestTypesGroups())
            }.ToString(Formatting());
        }

        /// <summary>Saves the tracks posted (a track -1: none) for the employee the rows name, or for each employee the search finds (by section), refused
        /// when no row has a track, a new employee's (isAdd) when he has tracks already, by section when it finds nobody; a row of a request type is
        /// added (status 0: an add), else replaced (1: an edit) or given the track where it has none (2). One true per row saved.</summary>
        private static string SaveEmployeeTracks(BLL.WorkFlow.EmployeeTrackRepository tracks, JArray posted, EmployeeSearch search, string connectionString,
            Languages language, int status = 0)
        {
            var rows = (posted ?? new JArray()).OfType<JObject>().ToList();
            if (rows.Count == 0 || rows.All(p => (int?)Get(p, "TrackId") == -1))
                throw new ChainRefusal(EmployeeTrackRes.EnterTrack);
            var employees = search == null ? new List<int> { (int?)Get(rows[0], "EmployeeCode") ?? 0 }
                : new BLL.Personal.EmployeeRepository(connectionString, language).GetEmployeesByHierarchy(search).Select(p => p.EmployeeCode).ToList();
            if (search == null)
                status = (bool?)Get(rows[0], "isAdd") == true ? 0 : 1;
            if (search == null && status == 0 && tracks.AreSectionEmployeesAssignedToTrack(employees.Cast<int?>().ToList()))
                throw new ChainRefusal(EmployeeTrackRes.EmployeeHasTrack);
            if (employees.Count == 0)
                throw new ChainRefusal(EmployeeTrackRes.NoEmployeesInSection);
            var results = new JArray();
            foreach (int employee in employees)
                foreach (var row in rows)
                {
                    int? track = (int?)Get(row, "TrackId");
                    var model = new Models.WorkFlow.EmployeeTrackModel { EmployeeCode = employee, RequestTypeId = (int?)Get(row, "RequestTypeId") ?? 0, TrackId = track == -1 ? null : track };
                    var old = status == 0 ? null : tracks.GetTrackByEmployeeAndRequest(employee, model.RequestTypeId);
                    bool kept = status == 2 && old?.TrackId != null;
                    if (old == null)
                        tracks.Add(model);
                    else if (!kept)
                        tracks.Edit(model);
                    results.Add(kept || tracks.OperationResult > 0);
                }
            return results.ToString(Formatting());
        }

        /// <summary>The employee's row of the request type and other code (a vacation type, a residence type, ...), or null.</summary>
        private JObject OtherTrack(string scope, string employee, string type, string other) => OtherTracks(scope).Items.Select(p => p.Data).FirstOrDefault(p =>
            Same(Get(p, "EmployeeId"), employee) && Same(Get(p, "RequestTypeId"), type) && Same(Get(p, "OtherCode"), other));

        /// <summary>The employee (branch database) and his track of the request type: his own row of the type and other code, else his track of the
        /// type, else the type's default one (WF_Track); without a track, the employee's code and the type only.</summary>
        private string EmployeeOtherTrack(string scope, NameValueCollection query, string connectionString, Languages language)
        {
            int employee = int.TryParse(query["employeeId"], out int code) ? code : 0, type = int.TryParse(query["requestTypeCode"], out int typeId) ? typeId : 0;
            var own = OtherTrack(scope, query["employeeId"], query["requestTypeCode"], query["otherCode"]);
            var track = (int?)Get(own, "TrackId") != null ? null : new BLL.WorkFlow.EmployeeTrackRepository(connectionString, language).GetEmployeeTrack(employee, type);
            var answer = new JObject { ["EmployeeTrackId"] = track == null ? Get(own, "OtherEmployeeTrackId")?.DeepClone() : track.EmployeeTrackId, ["EmployeeCode"] = employee, ["RequestTypeId"] = type };
            using (var connection = new SqlConnection(connectionString))
            {
                var row = connection.QueryFirstOrDefault(language == Languages.Arabic ? "SELECT TrackId, TrackName, ISNULL(IsOverloadBudget, 0) AS IsOverloadBudget FROM WF_Track WHERE TrackId = @id"
                    : "SELECT TrackId, ISNULL(TrackNameEn, TrackName) AS TrackName, ISNULL(IsOverloadBudget, 0) AS IsOverloadBudget FROM WF_Track WHERE TrackId = @id",
                    new { id = (int?)Get(own, "TrackId") ?? track?.TrackId ?? 0 }) as IDictionary<string, object>;
                answer.Merge(row == null ? new JObject() : JObject.FromObject(row));
            }
            var info = new BLL.Personal.EmployeeRepository(connectionString, language).GetById(employee);
            return new JObject { ["EmployeeTrackDto"] = answer, ["EmployeeInfo"] = info == null ? null : JObject.FromObject(info) }.ToString(Formatting());
        }

        private static string TrackName(string connectionString, int track, Languages language)
        {
            using (var connection = new SqlConnection(connectionString))
                return connection.QueryFirstOrDefault<string>(language == Languages.Arabic ? "SELECT TrackName FROM WF_Track WHERE TrackId = @track"
                    : "SELECT ISNULL(TrackNameEn, TrackName) FROM WF_Track WHERE TrackId = @track", new { track });
        }

        /// <summary>The row asked for (a new empty one without an id), its employee's name and the employee's other rows.</summary>
        private string OtherTrackForSave(string scope, string id, string connectionString)
        {
            var rows = OtherTracks(scope).Items.Select(p => p.Data).ToList();
            var row = rows.FirstOrDefault(p => Same(Get(p, "OtherEmployeeTrackId"), id));
            var answer = new JObject { ["EmpTrack"] = row?.DeepClone() ?? new JObject() };
            if (row != null)
            {
                answer["EmployeeTrackDetails"] = new JArray(rows.Where(p => Same(Get(p, "EmployeeId"), Get(row, "EmployeeId")?.ToString())).Select(p => p.DeepClone()));
                if (connectionString != null)
                    using (var connection = new SqlConnection(connectionString))
                        answer["EmployeeName"] = connection.QueryFirstOrDefault<string>("SELECT English_Name FROM Employee WHERE EmployeeCode = @code", new { code = (int?)Get(row, "EmployeeId") });
            }
            return answer.ToString(Formatting());
        }

        /// <summary>The last closed payroll period (the highest month of the highest year in Closing); nothing when none is closed.</summary>
        private static string LastClosing(string connectionString, Languages language)
        {
            var closing = new BLL.WorkFlow.CommonRepository(connectionString, language).GetMaxClosingYearMonth();
            return closing.PYear <= 0 ? string.Empty : new JObject { ["ClosingYear"] = (int)closing.PYear, ["ClosingMonth"] = (int)closing.Period }.ToString(Formatting());
        }

        /// <summary>A code with its names, as the lookups are read from the branch database.</summary>
        private class Named
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public string Arabic_Name { get; set; }
        }

        private static IEnumerable<JObject> Lookups(SqlConnection connection, string sql) =>
            connection.Query<Named>(sql).Select(p => Lookup(p.Code, p.Name, p.Arabic_Name));

        private static JObject Lookup(string code, string name, string arabicName) => new JObject
        {
            ["LookupCode"] = int.TryParse(code, out int number) ? number : 0,
            ["LookUpCodeStr"] = code,
            ["LookupName"] = name,
            ["LookupNameAr"] = arabicName
        };

        /// <summary>A casual request's choices: the location's sections and the positions (branch database), the budgets stored.</summary>
        private string SectionsPositionsBudgets(string scope, string location, string connectionString, Languages language)
        {
            var sections = new SectionRepository(connectionString, language).GetSections(int.TryParse(location, out int code) ? code : (int?)null, null);
            using (var connection = new SqlConnection(connectionString))
                return new JObject
                {
                    ["SectionNavigation"] = new JArray(sections.Select(s => Lookup(s.SectionCode, s.Name, s.Arabic_Name))),
                    ["PositionNavigation"] = new JArray(Lookups(connection, "SELECT PositionCode AS Code, Name, Arabic_Name FROM Position ORDER BY PositionCode")),
                    ["BudgetNavigation"] = new JArray(Items(scope, "MainAPI/BudgetHead").Select(p => Lookup(Get(p, "BudgetHeadCode")?.ToString(), (string)Get(p, "Name"), (string)Get(p, "Arabic_Name"))))
                }.ToString(Formatting());
        }

        /// <summary>A mission place's choices: the salary bands (Basis) and the levels (Level) of the branch database.</summary>
        private static string MissionPlaceLookups(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
                return new JObject
                {
                    ["SalaryBand"] = new JArray(Lookups(connection, "SELECT CAST(BandCode AS NVARCHAR(20)) AS Code, Name, Arabic_Name FROM Basis ORDER BY BandCode")),
                    ["levels"] = new JArray(Lookups(connection, "SELECT CAST(LevelCode AS NVARCHAR(20)) AS Code, Name, Arabic_Name FROM Level ORDER BY LevelCode"))
                }.ToString(Formatting());
        }

        /// <summary>A time sheet request's data: the employee's cost center, the monthly effect types and currencies stored, the salary bands.</summary>
        private string TimeSheetLookups(string scope, string employee, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
                return new JObject
                {
                    ["CostCenter"] = connection.QueryFirstOrDefault<string>("SELECT CostCenterCode FROM Employee WHERE EmployeeCode = @employee",
                        new { employee = int.TryParse(employee, out int code) ? code : 0 }),
                    ["MonthlyEffectTypes"] = new JArray(Items(scope, "ERP/MonthlyEffectType").Select(p => p.DeepClone())),
                    ["Curriences"] = new JArray(Items(scope, "ERP/Currency").Select(p => p.DeepClone())),
                    ["FactorTypes"] = new JArray(),
                    ["CostCenterTypes"] = new JArray(),
                    ["BandSalaries"] = new JArray(connection.Query<Named>("SELECT CAST(BandCode AS NVARCHAR(20)) AS Code, Name, Arabic_Name FROM Basis ORDER BY BandCode")
                        .Select(p => new JObject { ["BandCode"] = int.Parse(p.Code), ["Name"] = p.Name, ["Arabic_Name"] = p.Arabic_Name }))
                }.ToString(Formatting());
        }

        /// <summary>A position's budgeted number (Position.BudgetNumber) and its active employees (of the section, when one is given).</summary>
        private static string PositionBudget(string position, string section, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
                return new JObject
                {
                    ["Budget1"] = connection.ExecuteScalar<int?>("SELECT BudgetNumber FROM Position WHERE PositionCode = @position", new { position }),
                    ["Actual"] = connection.ExecuteScalar<int?>("SELECT COUNT(1) FROM Employee WHERE Active = 1 AND PositionCode = @position AND (@section IS NULL OR SectionCode = @section)",
                        new { position, section = string.IsNullOrEmpty(section) ? null : section })
                }.ToString(Formatting());
        }

        /// <summary>The employee's vacation requests (approved by the department when asked) an air ticket request can follow.</summary>
        private string ApprovedVacations(string scope, JObject search)
        {
            var employee = Get(search, "SrchEmployeeId")?.ToString();
            bool approved = (bool?)Get(search, "DeptAccepted") ?? false;
            var requests = Items(scope, "Workflow/CombinedVacationsRequest").Where(p => Same(Get(p, "EmployeeId"), employee)
                && (!approved || (int?)Get(p, "DepartmentApproval") == 1)).Select(p =>
                {
                    var row = (JObject)p.DeepClone();
                    row["CombinedVacationsRequestId"] = Get(p, "VacationRequestId")?.DeepClone();
                    return row;
                });
            return new JObject { ["CombinedVacationRequests"] = new JArray(requests), ["AirlineCode"] = null }.ToString(Formatting());
        }
    }
}
