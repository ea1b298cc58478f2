// Stand-in for the client's web APIs (the product's own backend, ClientApi.*): its approval chain of the API request
// screens (the WFAcademic requests of the PsyPortal API, the loan, permission, new hire and new employees requests of the ERP API, the combined vacation,
// transfer, purchases, business trip and salary advance requests of the Workflow API and the other master requests signed with
// them, the air ticket, day-off change and overtime (symphony) requests, the overtime requests of the Attendance API, the casual requests, the
// compensation requests for a day of rest), written from their callers.
// A request saved is given its track (the request's TrackCode, or the employee's / request type's default track of the
// branch database: WF_Track, WF_TrackDetail, WF_EmployeeTrack, the tables the site's own track screens and mails read) and
// one signature row per step of it, its signer the step's user or whoever fills its user type for the employee
// (BLL.WorkFlow.RequestSignatureSteps). On an ordered track the first step has the turn (Turn 0), the others wait
// (Turn 2); on an unordered one every step has. A reply is taken only from the step's signer on its turn: an approval
// hands the turn to the next waiting step (its signer's user code is the answer) or, with none left, approves the request
// (DepartmentApproval 1); any other reply closes the open steps and gives the request that reply (2 refused). A request
// whose track has no step is approved on its save. A cancel is a request of its own (MainType 1) on the parent's track;
// its answer names the signers of its first turn. A chain that follows another (the overtime and compensation final approvals) makes its rows
// when the other approves the request, on the track of its own request type (FinalApprovalTrackCode), and its answer goes
// to its own status (HRApproval, the compensation's FinalApproval); a request type without a track has no such step. What a signer sets (the reply's
// UpdateRequestExtraProperty: VehicleRequestVehicleCost, SocialCareRequestCost, ...) is kept on the request's part it names.
// The track a new request goes on is also read before it is filed (an ApiTrackModel, or the request's data holding its
// TrackCodeNavigation, asked by employee and request type), with the employee (branch database), as are the employees.
// A follow request's salary advance is a request of the chain (its attachment and file with it); its visa and air ticket are
// kept each with its own file in the family its type names (Workflow/FollowRequestVisa, Workflow/FollowRequestAirTicket).
// The chain's answers stand before the generic store's (Store.cs).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BLL.Personal;
using BLL.WorkFlow;
using Models.Base;
using Models.Personal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebApi
{
    /// <summary>A request or reply the backend's rules refuse (answered 409 with the reason).</summary>
    public class ChainRefusal : Exception
    {
        public ChainRefusal(string message) : base(message)
        {
        }
    }

    public partial class Store
    {
        /// <summary>The names one API's requests and signatures go by (as its callers read them).</summary>
        private class Chain
        {
            public string Name;
            public string[] RequestFamilies;
            public string SignatureFamily;
            public string RequestId, Signatures, SignatureId, Employee, Creator, RequestType, Navigation;
            /// <summary>The request type of all the chain's requests, where they carry none.</summary>
            public int? Type;
            /// <summary>The properties of a request's details answer (its Navigation holding the request) that hold the request's employee.</summary>
            public string[] EmployeeHolders = new string[0];
            /// <summary>A lookup the details carry beside the request: its holder, the lookup's family and the id both name.</summary>
            public string[] Lookup;
            /// <summary>The request type a signature screen asks for, to the request type its requests are saved under.</summary>
            public Dictionary<int, int> SignedAs = new Dictionary<int, int>();
            /// <summary>The request type a signature screen asks for, to the family its request screen saves to (where others save under the same type).</summary>
            public Dictionary<int, string> SignedFrom = new Dictionary<int, string>();
            /// <summary>The chain whose approval makes this one's rows; the request's property naming its track; the request's status the chain's answer goes to;
            /// the request's property holding its track.</summary>
            public string After, TrackField = "TrackCode", Status = "DepartmentApproval", TrackNavigation = "TrackCodeNavigation";
            /// <summary>The read answering the request itself with its employee and request type inside (its signature form's); the lists it always carries.</summary>
            public string SignDetails;
            public string[] Lists = new string[0];
            /// <summary>The property of the details answer holding the signature row whose turn it is.</summary>
            public string OpenRow;
            /// <summary>The property of a saved request that holds its creator's user (branch database), where its signature form reads it.</summary>
            public string CreatorNavigation;
        }

        private const byte Approved = 1, TurnNow = 0, TurnDone = 1, TurnWaiting = 2;

        private static readonly Chain[] Chains =
        {
            new Chain
            {
                Name = "PsyPortal",
                RequestFamilies = new[] { "AcademicAwardRequest", "AcademicCoExtraCurricularActivityRequest", "AcademicCommitteeRequest", "AcademicPGSupervisionRequest",
                    "AcademicProfDevCommunityServiceRequest", "AcademicPublicationRequest", "AcademicResearchProfileRequest", "AcademicScientificActivityRequest",
                    "AcademicSponserRequest", "AcademicStructInstCapBuildExpansionRequest" }.Select(p => "PsyPortal/" + p).ToArray(),
                SignatureFamily = "PsyPortal/MasterRequestsSignatures",
                RequestId = "MasterRequestCode", Signatures = "WfMasterRequestsSignatures", SignatureId = "MasterRequestSignatureCode",
                Employee = "EmployeeCode", Creator = "CreatedBy", RequestType = "RequestTypeCode", Navigation = "MasterRequestCodeNavigation",
                // the WFAcademic signature screens' types (Models.Base.RequestType) and the types their request screens save under
                SignedAs = new Dictionary<int, int> { [12] = 1, [101] = 25, [62] = 40, [64] = 105, [66] = 106, [8] = 76, [78] = 104, [107] = 80 }
            },
            new Chain
            {
                Name = "ERP/Loan",
                RequestFamilies = new[] { "ERP/LoanRequest" },
                SignatureFamily = "ERP/LoanRequestSignature",
                RequestId = "LoanRequestId", Signatures = "LoanRequestSignatures", SignatureId = "LoanRequestSignatureId",
                Employee = "EmployeeId", Creator = "RecordAddBy", RequestType = null, Navigation = "LoanRequest", Type = (int)Models.Base.RequestType.LoanRequest,
                EmployeeHolders = new[] { "Employee" }
            },
            new Chain
            {
                // the air ticket requests (4) of the main API; their signature form reads the request with its employee and request type
                Name = "MainAPI/AirTicket", RequestFamilies = new[] { "MainAPI/AirTicketRequest" }, SignatureFamily = "MainAPI/AirTicketRequestSignature",
                RequestId = "AirTicketRequestCode", Signatures = "AirTicketRequestSignatures", SignatureId = "AirTicketRequestSignatureCode",
                Employee = "EmployeeCode", Creator = "CreatedBy", Navigation = "AirTicketRequestNavigation", Type = (int)Models.Base.RequestType.AirTicketRequest,
                EmployeeHolders = new[] { "EmployeeInfo" }
            },
            new Chain
            {
                Name = "ERP/Permission",
                RequestFamilies = new[] { "ERP/PermissionRequest" },
                SignatureFamily = "ERP/PermissionRequestSignature",
                RequestId = "PermissionRequestId", Signatures = "PermissionRequestSignatures", SignatureId = "PermissionRequestSignatureId",
                Employee = "EmployeeId", Creator = "AddBy", RequestType = null, Navigation = "PermissionRequestNavigation", Type = (int)Models.Base.RequestType.PermissionRequest,
                EmployeeHolders = new[] { "EmployeeInfo", "EmployeeInfoNavigation" }
            },
            new Chain
            {
                Name = "ERP/Resignation", RequestFamilies = new[] { "ERP/ResignationRequest" }, SignatureFamily = "ERP/ResignationRequestSignature",
                RequestId = "ResignationRequestCode", Signatures = "ResignationRequestSignatures", SignatureId = "ResignationRequestSignatureCode",
                Employee = "EmployeeCode", Creator = "CreatedBy", Navigation = "ResignationRequest", Type = (int)Models.Base.RequestType.ResignationRequest
            },
            new Chain
            {
                Name = "Workflow/Penalty", RequestFamilies = new[] { "Workflow/PenaltyRequest" }, SignatureFamily = "Workflow/PenaltyRequestSignature",
                RequestId = "PenaltyRequestCode", Signatures = "WFPenaltyRequestSignature", SignatureId = "PenaltyRequestSignatureCode",
                Employee = "EmployeeCode", Creator = "CreatedBy", Navigation = "PenaltyRequestNavigation", Type = (int)Models.Base.RequestType.PenaltyRequest,
                EmployeeHolders = new[] { "EmployeeInfo" }
            },
            new Chain
            {
                Name = "Workflow/Promotion", RequestFamilies = new[] { "Workflow/PromotionRequest" }, SignatureFamily = "Workflow/PromotionRequestSignature",
                RequestId = "PromotionRequestCode", Signatures = "PromotionRequestSignatureNavigation", SignatureId = "PromotionRequestSignatureCode",
                Employee = "EmployeeCode", Creator = "CreatedBy", Navigation = "PromotionRequest", Type = (int)Models.Base.RequestType.PromotionRequest,
                // its model names the request's track TrackCodeNavgation
                EmployeeHolders = new[] { "EmployeeInfo" }, TrackNavigation = "TrackCodeNavgation"
            },
            new Chain
            {
                // the day-off change requests (18); their forms read the request's track as WF_Track
                Name = "Workflow/ChangeDayOff", RequestFamilies = new[] { "Workflow/ChangeDayOffRequest" }, SignatureFamily = "Workflow/ChangeDayOffRequestSignature",
                RequestId = "ChangeDayoffRequestId", Signatures = "ChangeDayoffRequestSignatureCodeNavigation", SignatureId = "ChangeDayoffRequestSignatureId",
                Employee = "EmployeeId", Creator = "RecordAddBy", Navigation = "ChangeDayoffRequest", Type = (int)Models.Base.RequestType.ChangeDayOffRequest,
                TrackNavigation = "WF_Track"
            },
            new Chain
            {
                Name = "Workflow/FingerPrint", RequestFamilies = new[] { "Workflow/FingerPrintRequest" }, SignatureFamily = "Workflow/FingerPrintRequestSignature",
                RequestId = "FingerPrintRequestId", Signatures = "FingerPrintRequestSignature", SignatureId = "FingerPrintRequestSignatureId",
                Employee = "EmployeeId", Creator = "RecordAddBy", Navigation = "FingerPrintNavigation", Type = (int)Models.Base.RequestType.FingerPrintRequest,
                EmployeeHolders = new[] { "EmployeeInfo" }, Lookup = new[] { "FingerPrintTypeNavigation", "Workflow/FingerPrintType", "FingerPrintTypeCode" }
            },
            new Chain
            {
                // the sign link and the edit name a combined request by its UnitNumber (VacationRequestId is given the same number)
                Name = "Workflow/CombinedVacations", RequestFamilies = new[] { "Workflow/CombinedVacationsRequest" }, SignatureFamily = "Workflow/CombinedVacationsRequestSignature",
                RequestId = "UnitNumber", Signatures = "WfVacationRequestSignatures", SignatureId = "VacationRequestSignatureId",
                Employee = "EmployeeId", Creator = "AddBy", Navigation = "CombinedVacationRequest", Type = (int)Models.Base.RequestType.CombinedVacationsRequest,
                EmployeeHolders = new[] { "EmployeeInfo" }
            },
            new Chain
            {
                // the master requests signed on the Personal API's master request signatures: purchases (67), business trips (82), the salary
                // advance (100) a follow request files and the other requests of the same shape, numbered as one
                Name = "Workflow/MasterRequests", RequestFamilies = new[] { "ERPReportsApi/PurchasesRequest", "Workflow/TaskForceRequest", "Workflow/SalaryAdvanceRequest",
                    "Workflow/AssignmentRequest", "Workflow/BackToWorkRequest", "Workflow/BonusRequest", "ERP/ChangeEmployeeDataRequest", "Personal/ChangeSectionDepartRequest",
                    "Workflow/ConslidatedPurchasesRequest", "Workflow/FinancialPaymentHrRequest", "Workflow/FinancialPaymentRequest", "ERP/GeneralRequest",
                    "Workflow/HireCandidateRequest", "ERP/HousingEmployeeRequest", "Workflow/IntroductionLetterRequest", "ERP/MaintenanceRequest", "Workflow/ManpowerBudgetRequest",
                    "ERPReportsApi/MedicalInquiryRequest", "Workflow/MedicalInsuranceRequest", "Workflow/MonthlyEffectsRequest", "ERP/NewJobRequest",
                    "Personal/NewSectionDepartRequest", "ERPReportsApi/PrintBusinessCardRequest", "ERPReportsApi/ReimbursementRequest", "Workflow/RenewContractRequest",
                    "MainAPI/ResidenceRequest", "Workflow/ScholarshipRequest", "Workflow/SocialCareRequest", "ERPReportsApi/TargetRequest", "ERPReportsApi/TimeSheetRequest",
                    "Workflow/TransferRequestFromDepartment", "Workflow/VehicleRequest" },
                SignatureFamily = "Personal/MasterRequestsSignatures",
                RequestId = "MasterRequestCode", Signatures = "WfMasterRequestsSignatures", SignatureId = "MasterRequestSignatureCode",
                Employee = "EmployeeCode", Creator = "CreatedBy", RequestType = "RequestTypeCode", Navigation = "MasterRequestCodeNavigation",
                // the signature screens that ask for another type than their request screens save under
                SignedAs = new Dictionary<int, int> { [42] = 110, [75] = 46, [111] = 44, [116] = 43, [35] = 31, [54] = 26, [59] = 108, [56] = 115, [60] = 69 },
                // and the families their request screens save to: the only requests they list (maintenance, introduction letter, housing save under 46, 44, 43 too,
                // and their screens list none of these)
                SignedFrom = new Dictionary<int, string> { [42] = "ERP/ChangeEmployeeDataRequest", [75] = "Workflow/ScholarshipRequest", [111] = "Personal/ChangeSectionDepartRequest",
                    [116] = "Personal/NewSectionDepartRequest", [35] = "Workflow/FinancialPaymentHrRequest", [54] = "ERP/NewJobRequest", [59] = "Workflow/AssignmentRequest",
                    [56] = "Workflow/ConslidatedPurchasesRequest", [60] = "Workflow/RenewContractRequest" },
                CreatorNavigation = "CreatedByNavigation"
            },
            new Chain
            {
                // the transfer requests (23), whose signature screen asks for the type 85, and the client business trips (113)
                Name = "Workflow/ClientMasterRequests", RequestFamilies = new[] { "Workflow/ClientTransferRequest", "Workflow/ClientTaskForceRequest" },
                SignatureFamily = "Workflow/ClientMasterRequestsSignatures",
                RequestId = "MasterRequestCode", Signatures = "WfMasterRequestsSignatures", SignatureId = "MasterRequestSignatureCode",
                Employee = "EmployeeCode", Creator = "CreatedBy", RequestType = "RequestTypeCode", Navigation = "MasterRequestCodeNavigation",
                SignedAs = new Dictionary<int, int> { [(int)Models.Base.RequestType.TransferRequest] = (int)Models.Base.RequestType.ClientTransferRequest },
                CreatorNavigation = "CreatedByNavigation"
            },
            new Chain
            {
                // the new hire (API) requests (5); their signature form reads the request with the asked signature row's step
                Name = "ERP/NewHire", RequestFamilies = new[] { "ERP/NewHireRequest" }, SignatureFamily = "ERP/NewHireRequestSignature",
                RequestId = "NewHireRequestCode", Signatures = "NewHireRequestSignatures", SignatureId = "NewHireRequestSignatureCode",
                Employee = "EmployeeCode", Creator = "CreatedBy", Navigation = "NewHireRequest", Type = (int)Models.Base.RequestType.NewHireRequest,
                SignDetails = "GetNewHireRequestForSaveSignature"
            },
            new Chain
            {
                // the new employees requests (16) of the ERP API, signed on the Workflow API
                Name = "ERP/NewEmployees", RequestFamilies = new[] { "ERP/NewEmployeesRequest" }, SignatureFamily = "Workflow/NewEmplyeesRequestSignature",
                RequestId = "NewEmployeesRequestCode", Signatures = "NewEmployeesRequestSignatures", SignatureId = "NewEmployeesRequestSignatureCode",
                Employee = "EmployeeCode", Creator = "CreatedBy", Navigation = "NewEmployeesRequest", Type = (int)Models.Base.RequestType.C100201_NewEmployee
            },
            new Chain
            {
                Name = "Attendance/OverTime", RequestFamilies = new[] { "Attendance/OverTimeRequest" }, SignatureFamily = "Attendance/OverTimeRequestSignature",
                RequestId = "OverTimeRequestId", Signatures = "WfOverTimeRequestSignatures", SignatureId = "OverTimeRequestSignatureId",
                Employee = "EmployeeId", Creator = "RecordAddBy", Navigation = "OverTimeRequest", Type = (int)Models.Base.RequestType.OverTimeRequest,
                EmployeeHolders = new[] { "EmployeeInfo" }, SignDetails = "GetDetailsForSign", Lists = new[] { "OverTimeRequestDetails" }
            },
            new Chain
            {
                Name = "Attendance/OverTimeFinal", RequestFamilies = new[] { "Attendance/OverTimeRequest" }, SignatureFamily = "Attendance/OverTimeRequestFinalSignature",
                RequestId = "OverTimeRequestId", Signatures = "WfOverTimeRequestFinalSignatures", SignatureId = "OverTimeRequestFinalSignatureId",
                Employee = "EmployeeId", Creator = "RecordAddBy", Navigation = "OverTimeRequest", Type = (int)Models.Base.RequestType.OvertimeRequestFinal,
                EmployeeHolders = new[] { "EmployeeInfo" }, After = "Attendance/OverTime", TrackField = "FinalApprovalTrackCode", Status = "HRApproval",
                OpenRow = "OverTimeRequestFinalSignature"
            },
            new Chain
            {
                // the compensation requests for a day of rest (21) of the Workflow API; their signature form reads the request (GetDetails/{id}) with its
                // employee and request type inside
                Name = "Workflow/CompensationRequestForADayOfRest", RequestFamilies = new[] { "Workflow/CompensationRequestForADayOfRest" },
                SignatureFamily = "Workflow/CompensationDayOfRestRequestSignature",
                RequestId = "CompensationRequestForADayOfRestId", Signatures = "CompensationRequestForADayOfRestSignatures", SignatureId = "CompensationRequestForADayOfRestSignatureId",
                Employee = "EmployeeCode", Creator = "CreatedBy", Navigation = "CompensationRequestForADayOfRest", Type = (int)Models.Base.RequestType.CompensationRequestForADayOfRest,
                EmployeeHolders = new[] { "EmployeeInfo" }, SignDetails = "GetDetails"
            },
            new Chain
            {
                // their final approval (22), whose answer is the request's FinalApproval; its sign form reads the signature with its request
                Name = "Workflow/CompensationRequestFinalDayRest", RequestFamilies = new[] { "Workflow/CompensationRequestForADayOfRest" },
                SignatureFamily = "Workflow/CompensationRequestFinalDayRestSignature",
                RequestId = "CompensationRequestForADayOfRestId", Signatures = "CompensationRequestFinalDayRestSignatures", SignatureId = "CompensationRequestFinalDayRestSignatureId",
                Employee = "EmployeeCode", Creator = "CreatedBy", Navigation = "CompensationRequestForAdayOfRest", Type = (int)Models.Base.RequestType.CompensationRequestFinalDayRest,
                EmployeeHolders = new[] { "EmployeeInfo" }, After = "Workflow/CompensationRequestForADayOfRest", TrackField = "FinalApprovalTrackCode", Status = "FinalApproval"
            },
            new Chain
            {
                // the overtime (symphony) requests of the ERP API (59), signed on the Workflow API; their signature form reads the request
                // with its employee (GetForSaveSignature)
                Name = "ERP/OverTimeSymphony", RequestFamilies = new[] { "ERP/OverTimeSymphonyRequest" }, SignatureFamily = "Workflow/OverTimeSymphonyRequestSignature",
                RequestId = "OverTimeRequestId", Signatures = "OverTimeSymphonyRequestSignatures", SignatureId = "OverTimeRequestSignatureId",
                Employee = "EmployeeId", Creator = "RecordAddBy", Navigation = "OverTimeRequest", Type = (int)Models.Base.RequestType.OverTimeSymphoneyRequest,
                EmployeeHolders = new[] { "Employee" }
            },
            new Chain
            {
                // the casual workers requests (17) of the main API, a manager's request without an employee; their status lists the rows
                Name = "MainAPI/Casual", RequestFamilies = new[] { "MainAPI/CasualRequest" }, SignatureFamily = "MainAPI/CasualRequestSignature",
                RequestId = "CasualRequestCode", Signatures = "CasualRequestSignatures", SignatureId = "CasualRequestSignatureId",
                Creator = "CreatedBy", Navigation = "CasualRequestNavigation", Type = (int)Models.Base.RequestType.CasualRequest
            }
        };

        private readonly Dictionary<string, long> _chainSerials = new Dictionary<string, long>();

        /// <summary>The chain's answer to the route, or null where the generic store answers.</summary>
        private string AnswerChain(Route route, string[] ids, string scope, string actionBy, Dictionary<string, string> keys, NameValueCollection query,
            JToken body, string connectionString, Languages language)
        {
            if (EmployeeRead(route, keys, query, connectionString, language) is string read)
                return read;
            var chain = Chains.FirstOrDefault(c => c.RequestFamilies.Contains(route.Family, StringComparer.OrdinalIgnoreCase));
            if (chain != null && route.Kind == "read" && route.Action == chain.SignDetails)
                return SignDetails(chain, scope, Requests(chain, scope).FirstOrDefault(p => Same(Get(p, chain.RequestId), query["id"] ?? query[chain.RequestId] ?? keys.Values.FirstOrDefault())),
                    query[chain.SignatureId], route.AnswerElement, connectionString, language);
            // a request's sign form details asked by its id (the reimbursement's GetDetailCustomForSave, BonusRequestDetailsForSign?signId=&requestId=):
            // the request in RequestDetails, its employee and its request type's comment rules beside it
            if (chain != null && route.Kind == "read" && route.AnswerElement.EndsWith("DetailsSignModel")
                && Requests(chain, scope).FirstOrDefault(p => Same(Get(p, chain.RequestId), query["requestId"])) is JObject forSign)
            {
                var details = new JObject { ["RequestDetails"] = forSign.DeepClone(), ["EmployeeInfo"] = Get(forSign, "EmployeeInfo")?.DeepClone() };
                CopySignatureRules(Get(forSign, "RequestTypeCodeNavigation"), details);
                return details.ToString(Formatting());
            }
            // a promotion request's details (GetDetails/{id}) also carry the asked position (branch database: Position, its salary range) and the
            // request type as RequestType, and the request its employee (EmployeesCodeNavgation), where its request and signature forms read them
            if (chain?.Name == "Workflow/Promotion" && route.Kind == "read" && route.Holder == chain.Navigation && keys.Count > 0
                && Requests(chain, scope).FirstOrDefault(p => Same(Get(p, chain.RequestId), keys.Values.First())) is JObject promotion)
            {
                var details = JObject.Parse(Details(chain, scope, promotion, connectionString, language));
                var position = new PositionRepository(connectionString, language).GetById((string)Get(promotion, "PositionCode"));
                details["Position"] = position == null ? null : JObject.FromObject(position);
                details["RequestType"] = details["RequestTypeCodeNavigation"].DeepClone();
                details[chain.Navigation]["EmployeesCodeNavgation"] = details["EmployeeInfo"].DeepClone();
                return details.ToString(Formatting());
            }
            // the penalty request's sign form (GetDetailsWithDiscountNav/{id}): its details with the discount it comes to (PenaltyAmountNavigation: the
            // amount its request screen filed) and its request type's comment rules beside them
            if (chain != null && route.Kind == "read" && route.AnswerElement == "PenaltyRequestWithDiscountCust"
                && Requests(chain, scope).FirstOrDefault(p => Same(Get(p, chain.RequestId), keys.Values.FirstOrDefault())) is JObject penalty)
            {
                var withDiscount = JObject.Parse(Details(chain, scope, penalty, connectionString, language));
                withDiscount["PenaltyAmountNavigation"] = new JObject { ["AmountValue"] = Get(penalty, "AmountValue")?.DeepClone() };
                CopySignatureRules(withDiscount["RequestTypeCodeNavigation"], withDiscount);
                return withDiscount.ToString(Formatting());
            }
            // the overtime (symphony) signature screen's details (GetDetails/{id}): the request filed, in OverTimeEmpRequests, with the name of the
            // section it was filed for (SectionCodeRequest, branch database)
            if (string.Equals(route.Family, "Workflow/OverTimeSymphonyRequestSignature", StringComparison.OrdinalIgnoreCase) && route.Action == "GetDetails")
            {
                var symphony = Chains.First(c => c.Name == "ERP/OverTimeSymphony");
                var filed = Requests(symphony, scope).FirstOrDefault(p => Same(Get(p, symphony.RequestId), keys.Values.FirstOrDefault()));
                var section = filed == null ? null : new BLL.Common.SectionRepository(connectionString, language).GetSectionByCode((string)Get(filed, "SectionCodeRequest"));
                return filed == null ? string.Empty : new JObject { ["OverTimeEmpRequests"] = new JArray(filed.DeepClone()),
                    ["SectionNameRequest"] = language == Languages.Arabic ? section?.Arabic_Name : section?.Name }.ToString(Formatting());
            }
            if (chain != null && route.Kind == "read" && route.Holder == chain.Navigation && keys.Count > 0)
                return Details(chain, scope, Requests(chain, scope).FirstOrDefault(p => Same(Get(p, chain.RequestId), keys.Values.First())), connectionString, language);
            if (chain != null && route.Kind == "write" && body is JArray many && route.AnswerElement == route.BodyElement)
                return new JArray(many.OfType<JObject>().ToList().Select(p => JObject.Parse(SaveRequest(chain, route, ids, scope, new Dictionary<string, string>(), p, actionBy,
                    connectionString, language)))).ToString(Formatting());
            var advances = Chains.First(c => c.Name == "Workflow/MasterRequests");
            if (string.Equals(route.Family, "Workflow/FollowRequest", StringComparison.OrdinalIgnoreCase) && route.Action == "AddFollowRequestSalaryAdvance" && body is JObject follow)
            {
                // the salary advance a follow request files: a master request of type 100 on its track
                var saved = new Route { Method = route.Method, Segments = new[] { "Workflow", "SalaryAdvanceRequest" }, Family = "Workflow/SalaryAdvanceRequest", Kind = "write",
                    Shape = "item", AnswerType = "ApiMasterRequestsModel", BodyType = "ApiMasterRequestsModel", IdProperties = new[] { advances.RequestId } };
                var advance = new JObject { ["EmployeeCode"] = Get(follow, "EmployeeCode"), ["FollowRequestCode"] = Get(follow, "FollowRequestCode"), ["MainType"] = 0,
                    ["RequestTypeCode"] = (int)Models.Base.RequestType.SalaryAdvanceRequest, ["CreatedBy"] = int.TryParse(actionBy, out int by) ? by : 0, ["RequestDate"] = DateTime.Now,
                    ["SalaryAdvanceAttachment"] = Get(follow, "SalaryAdvanceAttachment"), ["FileContent"] = Get(follow, "FileContent") };
                return (string)JObject.Parse(SaveRequest(advances, saved, saved.IdProperties, scope, new Dictionary<string, string>(), advance, actionBy, connectionString, language))[advances.RequestId];
            }
            if (string.Equals(route.Family, "Workflow/FollowRequest", StringComparison.OrdinalIgnoreCase) && (route.Action == "AddFollowRequestVisa" || route.Action == "AddFollowRequestAirTicket")
                && body is JObject part)
            {
                // the visa and the air ticket a follow request files: each kept with its own file in the family its type names (the visa grid reads
                // Workflow/FollowRequestVisa, as the salary advance grid reads Workflow/SalaryAdvanceRequest), stored as the follow request's items are
                var kept = new Route { Method = route.Method, Segments = new[] { "Workflow", route.BodyElement.Replace("Model", "") }, Family = "Workflow/" + route.BodyElement.Replace("Model", ""),
                    Kind = "write", Shape = route.Shape, AnswerType = route.AnswerType, BodyType = route.BodyType, IdProperties = ids };
                return Write(kept, ids, FamilyOf(scope, kept.Family), null, part, actionBy);
            }
            if (string.Equals(route.Family, "Workflow/FollowRequest", StringComparison.OrdinalIgnoreCase) && route.Action == "GetMasterRequestsSignatures")
                // the signature rows of the salary advances filed for the follow request
                return new JArray(Requests(advances, scope).Where(p => Same(Get(p, "FollowRequestCode"), keys.Values.FirstOrDefault())).SelectMany(p => Rows(advances, p))
                    .Select(p => p.DeepClone())).ToString(Formatting());
            if (string.Equals(route.Family, "Workflow/FollowRequest", StringComparison.OrdinalIgnoreCase) && route.Action == "GetPrepareForSignatureSave")
            {
                var asked = Requests(advances, scope).FirstOrDefault(p => Same(Get(p, advances.RequestId), keys.Values.FirstOrDefault() ?? query["id"]));
                return asked == null ? string.Empty : new JObject { ["MasterRequest"] = asked.DeepClone(), ["EmployeeInfoNavigations"] = JObject.FromObject(
                    new EmployeeRepository(connectionString, language).GetEmpMiniInfo((int?)Get(asked, advances.Employee) ?? 0) ?? new object()) }.ToString(Formatting());
            }
            // the request's other writes (the target request's update, posted with the request as read before its signature) keep the backend's own fields
            if (chain != null && route.Kind == "write" && route.Action.Length > 0 && body is JObject changed)
                foreach (var name in new[] { chain.Signatures, chain.Status, "HaveAnyApproval" })
                    changed.Property(PropertyName(changed, name))?.Remove();
            // a request family's read of a request's signature rows is the chain's (GetAllByOverTimeSymphonyRequestId/{id})
            if (chain != null && route.Action != "CancelRequest" && !(route.Shape == "list" && route.AnswerElement.Contains("Signature")))
                return route.Kind == "write" && route.Action.Length == 0 && body is JObject request ? SaveRequest(chain, route, ids, scope, keys, request, actionBy, connectionString, language) : null;
            chain = chain ?? Chains.FirstOrDefault(c => string.Equals(c.SignatureFamily, route.Family, StringComparison.OrdinalIgnoreCase));
            if (chain == null)
                return null;
            string key = keys.Values.FirstOrDefault();
            switch (route.Action)
            {
                case "SaveSignature":
                case "SaveOverTimeFinalSignature":
                case "SaveFinalSignature":
                    return Sign(chain, scope, body as JObject, actionBy, connectionString, language).ToString();
                case "GetRequestSignaturesByUser":
                case "GetOverTimeRequestFinalSignaturesByUser":
                case "GetRequestFinalSignaturesByUser":
                    return route.Shape == "list" ? new JArray(SignaturesOf(chain, scope, body as JObject)).ToString(Formatting()) : Page(SignaturesOf(chain, scope, body as JObject), body);
                // a request's signature rows (GetMasterRequestsSignatures/{id}, GetLoanRequestsSignature/{id}, ..., GetAllByOverTimeSymphonyRequestId/{id})
                case var action when route.Shape == "list" && key != null && (action + route.AnswerElement).Contains("Signature"):
                    return new JArray(Requests(chain, scope).Where(p => Same(Get(p, chain.RequestId), key)).SelectMany(p => Rows(chain, p)).Select(p => p.DeepClone())).ToString(Formatting());
                case "GetSignatureById":
                case "GetFinalSignatureById":
                    return Requests(chain, scope).SelectMany(p => Rows(chain, p)).FirstOrDefault(p => Same(Get(p, chain.SignatureId), key))?.ToString(Formatting()) ?? string.Empty;
                // a signature read by its id with its request in the answer's property the route names (GetCompensationRequestFinalSigWithDetails/{id}):
                // the row's fields beside the request's details
                case var _ when route.Holder == chain.Navigation && key != null:
                    var signed = Requests(chain, scope).FirstOrDefault(p => Rows(chain, p).Any(s => Same(Get(s, chain.SignatureId), key)));
                    var withRequest = signed == null ? null : JObject.Parse(Details(chain, scope, signed, connectionString, language));
                    foreach (var field in withRequest == null ? new JProperty[0] : Rows(chain, signed).First(s => Same(Get(s, chain.SignatureId), key)).Properties().ToArray())
                        withRequest[field.Name] = field.Value.DeepClone();
                    return withRequest?.ToString(Formatting()) ?? string.Empty;
                case "PrepareLoanRequestsSignatures":
                case "PrepareVacationRequestSignature":
                case "PrepareOverTimeRequestFinalSignature":
                case "GetAirTicketRequestCustomDetails":
                case "GetForSaveSignature":
                    var asked = query["requestId"] ?? query["unitNumber"] ?? query["id"] ?? key;
                    return Details(chain, scope, Requests(chain, scope).FirstOrDefault(p => Same(Get(p, chain.RequestId), asked)), connectionString, language);
                case "CancelRequest":
                    var cancel = body as JObject ?? new JObject();
                    var parentId = (string)Get(cancel, "ParentRequest") ?? query["id"];
                    var signers = Cancel(chain, scope, parentId, cancel, actionBy, connectionString, language);
                    return route.Shape == "bool" ? "true" : new JArray(signers.Select(JObject.FromObject)).ToString(Formatting());
                default:
                    return null;
            }
        }

        /// <summary>Puts the request type's comment rules (its Signature... members) beside a sign form's details, where its controller reads them.</summary>
        private static void CopySignatureRules(JToken requestType, JObject details)
        {
            foreach (var rule in (requestType as JObject)?.Properties().Where(p => p.Name.StartsWith("Signature")).ToList() ?? new List<JProperty>())
                details[rule.Name] = rule.Value.DeepClone();
        }

        /// <summary>A read of an employee (EmployeeModel, by its code) or of the track a new request of the employee goes on (asked by employee
        /// and request type: an ApiTrackModel, or a request's data holding its TrackCodeNavigation, with the employee's code, the employee in
        /// its parts of the employee's type and, in the family's request part (TransferRequestNavigations), the values it shares with the employee);
        /// the track is the employee's own, else the request type's default one; none: nothing. Null where the read is another.</summary>
        private static string EmployeeRead(Route route, Dictionary<string, string> keys, NameValueCollection query, string connectionString, Languages language)
        {
            var asked = query["employeeId"] ?? query["employeeCode"] ?? (route.Action.Contains("Employee") ? keys.Values.FirstOrDefault() : null);
            var parts = PropertyInfosOf(route.AnswerElement);
            bool holder = parts.Any(p => p.Name == "TrackCodeNavigation"), track = holder || route.AnswerElement == "ApiTrackModel";
            int type = 0;
            if (route.Kind != "read" || route.Shape != "item" || !int.TryParse(asked, out int code)
                || route.AnswerElement != nameof(EmployeeModel) && !(track && int.TryParse(query["requestTypeId"] ?? query["requestTypeCode"], out type)))
                return null;
            var employee = new EmployeeRepository(connectionString, language).GetById(code);
            var values = employee == null ? null : JObject.FromObject(employee);
            if (!track)
                return values?.ToString(Formatting()) ?? string.Empty;
            var own = new EmployeeTrackRepository(connectionString, language).GetEmployeeTrack(code, type);
            var model = own?.TrackId == null ? null : new TrackRepository(connectionString, language).GetById((int)own.TrackId);
            if (model == null || !holder)
                return model == null ? string.Empty : JObject.FromObject(model).ToString(Formatting());
            var answer = new JObject { ["EmployeeCode"] = code, ["TrackCodeNavigation"] = JObject.FromObject(model) };
            var request = System.Text.RegularExpressions.Regex.Match(route.Family.Split('/').Last(), "^[A-Za-z]*?Request").Value;
            foreach (var part in parts.Where(p => values != null && (p.PropertyType.Name == nameof(EmployeeModel) || request.Length > 0 && p.Name.StartsWith(request) && !p.PropertyType.IsGenericType)))
                answer[part.Name] = part.PropertyType.Name == nameof(EmployeeModel) ? values : new JObject(values.Properties().Where(v => part.PropertyType.GetProperty(v.Name) != null));
            return answer.ToString(Formatting());
        }

        /// <summary>A request's details as its signature form reads them: the request, and its employee (branch database).</summary>
        private string Details(Chain chain, string scope, JObject request, string connectionString, Languages language)
        {
            if (request == null)
                return string.Empty;
            var employee = new EmployeeRepository(connectionString, language).GetEmpMiniInfo((int?)Get(request, chain.Employee) ?? 0);
            var answer = new JObject { [chain.Navigation] = request.DeepClone() };
            foreach (var name in chain.EmployeeHolders)
                answer[name] = employee == null ? null : JObject.FromObject(employee);
            if (chain.Lookup != null)
                answer[chain.Lookup[0]] = (connectionString != null && TypeTables.TryGetValue(chain.Lookup[1], out var kept) ? TableRows(kept.Table, connectionString) : Items(scope, chain.Lookup[1]))
                    .FirstOrDefault(p => Same(Get(p, chain.Lookup[2]), Get(request, chain.Lookup[2])?.ToString()))?.DeepClone();
            // its request type (branch database), with the comments its signature form asks for
            answer["RequestTypeCodeNavigation"] = RequestTypeOf(chain.RequestType == null ? chain.Type : (int?)Get(request, chain.RequestType), connectionString);
            if (chain.OpenRow != null)
                answer[chain.OpenRow] = Rows(chain, request).FirstOrDefault(s => (int)s["Turn"] == TurnNow && (int)s["Approved"] == 0)?.DeepClone()
                    ?? new JObject { [chain.RequestId] = Get(request, chain.RequestId) };
            return answer.ToString(Formatting());
        }

        /// <summary>The request as its signature form reads it: with its employee, its request type (branch database) and its lists inside,
        /// and the asked signature row's and the request type's fields beside the request's (StepNumber, SignatureApprovedCommentMandatory).</summary>
        private string SignDetails(Chain chain, string scope, JObject request, string signature, string answerType, string connectionString, Languages language)
        {
            if (request == null)
                return string.Empty;
            var answer = (JObject)request.DeepClone();
            var row = Rows(chain, request).FirstOrDefault(s => signature != null && Same(Get(s, chain.SignatureId), signature));
            var employee = new EmployeeRepository(connectionString, language).GetEmpMiniInfo((int?)Get(request, chain.Employee) ?? 0);
            foreach (var name in chain.EmployeeHolders)
                answer[name] = employee == null ? null : JObject.FromObject(employee);
            foreach (var name in chain.Lists.Where(p => !(Get(answer, p) is JArray)))
                answer[PropertyName(answer, name)] = new JArray();
            var type = RequestTypeOf(chain.Type, connectionString);
            // under the answer's property of a request type's model (RequestTypeCodeNavigation, the compensation request's RequestType)
            answer[PropertyInfosOf(answerType).FirstOrDefault(p => p.PropertyType.Name.EndsWith("RequestTypeModel"))?.Name ?? "RequestTypeCodeNavigation"] = type;
            foreach (var property in row == null || type == null ? new JProperty[0] : row.Properties().Concat(type.Properties()).ToArray())
                if (Get(answer, property.Name) == null)
                    answer[property.Name] = property.Value.DeepClone();
            return answer.ToString(Formatting());
        }

        /// <summary>A request type of the branch database with the comments its signature forms ask for (WF_RequestType), or null.</summary>
        private static JObject RequestTypeOf(int? type, string connectionString)
        {
            using (var connection = new System.Data.SqlClient.SqlConnection(connectionString))
                return Dapper.SqlMapper.QueryFirstOrDefault(connection, "SELECT RequestTypeId, RequestTypeName, RequestTypeNameEn, SignatureApprovedCommentMandatory, "
                    + "SignatureRefusedComentMandatory FROM WF_RequestType WHERE RequestTypeId = @type", new { type }) is IDictionary<string, object> found ? JObject.FromObject(found) : null;
        }

        /// <summary>Stores a new or edited request with its track and, where it has none yet, its signature rows; the answer its route's callers read.</summary>
        private string SaveRequest(Chain chain, Route route, string[] ids, string scope, Dictionary<string, string> keys, JObject data, string actionBy,
            string connectionString, Languages language)
        {
            var family = FamilyOf(scope, route.Family);
            string key = keys.Values.FirstOrDefault();
            var existing = key != null ? Find(family, ids, null, key) : FindByOwnId(family, ids, data);
            if (existing != null && ((bool?)Get(existing.Data, "HaveAnyApproval") ?? false))
                throw new ChainRefusal("The request has a signature already and cannot be edited");
            // the backend's own fields of the request are not taken from the screen, nor the parts it fills that the screen posts empty (the
            // compensation request's RequestType, which a search by request type would otherwise find null)
            foreach (var name in new[] { chain.Signatures, "TrackCodeNavigation", "DepartmentApproval", "HaveAnyApproval" }.Concat(PropertyInfosOf(route.BodyElement)
                .Where(p => p.PropertyType.IsClass && p.PropertyType != typeof(string) && !p.PropertyType.IsGenericType && Get(data, p.Name)?.Type == JTokenType.Null).Select(p => p.Name)))
                data.Property(PropertyName(data, name))?.Remove();
            var merged = existing?.Data ?? data;
            var steps = new List<RequestSignatureStep>();
            bool newRows = Rows(chain, merged).Count == 0 && !((bool?)Get(merged, "HaveAnyApproval") ?? false);
            if (newRows)
                steps = Steps(chain, existing == null ? data : MergedCopy(existing.Data, data), connectionString, language);
            if (existing == null && IsEmpty(Get(data, chain.RequestId)))
            {
                long serial = NextSerial(scope + "|" + chain.Name + "|request", family);
                foreach (var name in ids.Where(p => IsEmpty(Get(data, p))).Concat(new[] { chain.RequestId }).Distinct(StringComparer.OrdinalIgnoreCase))
                    data[PropertyName(data, name)] = serial;
            }
            var written = Write(route, ids, family, key, data, actionBy);
            var stored = existing?.Data ?? family.Items.Last().Data;
            AttachTrack(chain, stored, connectionString, language);
            if (chain.CreatorNavigation != null)
            {
                using (var connection = new System.Data.SqlClient.SqlConnection(connectionString))
                    stored[chain.CreatorNavigation] = JObject.FromObject(Dapper.SqlMapper.QueryFirstOrDefault<Models.Common.SecurityUserModel>(connection,
                        "SELECT SecurityUserCode, UserName, Name, Arabic_Name, EmployeeCode FROM SecurityUser WHERE SecurityUserCode = @user", new { user = (int?)Get(stored, chain.Creator) ?? 0 }) ?? new Models.Common.SecurityUserModel());
                // the request's employee and its request type (branch database), where the master requests' signature forms and lists read them
                // inside the request (the time sheet's, the residence's, the social care and hire candidate requests')
                stored["EmployeeInfo"] = stored["EmployeeCodeNavigation"] = JObject.FromObject(new EmployeeRepository(connectionString, language).GetById((int?)Get(stored, chain.Employee) ?? 0) ?? new EmployeeModel());
                stored["RequestTypeCodeNavigation"] = RequestTypeOf((int?)Get(stored, chain.RequestType), connectionString);
            }
            if (newRows)
                MakeRows(chain, scope, stored, steps);
            var notify = Signers(chain, stored, connectionString, language);
            switch (route.AnswerElement)
            {
                case "EmployeeModel":
                    return new JArray(notify.Select(JObject.FromObject)).ToString(Formatting());
                case "MasterRequestPostResponseModel":
                    return new JObject { ["MasterRequestCode"] = Get(stored, chain.RequestId), ["lstMailAddresses"] = new JArray(notify.Select(JObject.FromObject)) }.ToString(Formatting());
                default:
                    return route.Shape == "number" ? written : stored.ToString(Formatting());
            }
        }

        /// <summary>The signers of the request's track for its employee; a step nobody fills that cannot be skipped refuses the save.</summary>
        private static List<RequestSignatureStep> Steps(Chain chain, JObject request, string connectionString, Languages language)
        {
            int track = TrackCodeOf(chain, request, connectionString, language);
            int employee = (int?)Get(request, chain.Employee) ?? 0;
            if (track == 0)
                throw new ChainRefusal("The request has no track: give the employee or the request type a track first");
            var steps = RequestSignatureSteps.Build(connectionString, language, track, employee, out bool missingSigner);
            if (missingSigner)
                throw new ChainRefusal("A step of track " + track + " has nobody to sign it for employee " + employee);
            return steps;
        }

        /// <summary>The request's track: the one it names, else the employee's track of its request type, else the type's default track.</summary>
        private static int TrackCodeOf(Chain chain, JObject request, string connectionString, Languages language)
        {
            int track = (int?)Get(request, chain.TrackField) ?? 0;
            int? type = chain.RequestType == null ? chain.Type : (int?)Get(request, chain.RequestType);
            int employee = (int?)Get(request, chain.Employee) ?? 0;
            if (track == 0 && type.HasValue)
                track = new EmployeeTrackRepository(connectionString, language).GetEmployeeTrack(employee, type.Value)?.TrackId ?? 0;
            if (track != 0)
                request[PropertyName(request, chain.TrackField)] = track;
            return track;
        }

        private static void AttachTrack(Chain chain, JObject request, string connectionString, Languages language)
        {
            int track = TrackCodeOf(chain, request, connectionString, language);
            if (chain.After != null)
                return;
            var model = track == 0 ? null : new TrackRepository(connectionString, language).GetById(track);
            if (model == null)
                return;
            request[chain.TrackNavigation] = JObject.FromObject(model);
            request[PropertyName(request, "TrackName")] = language == Languages.Arabic ? model.TrackName : model.TrackNameEn;
            request[PropertyName(request, "TrackIsOrdered")] = model.IsOrdered;
        }

        private void MakeRows(Chain chain, string scope, JObject request, List<RequestSignatureStep> steps)
        {
            var rows = new JArray();
            foreach (var step in steps)
                rows.Add(new JObject
                {
                    [chain.SignatureId] = NextSerial(scope + "|" + chain.Name + "|signature", null),
                    [chain.RequestId] = Get(request, chain.RequestId),
                    ["RequestTypeCode"] = chain.RequestType == null ? null : Get(request, chain.RequestType),
                    ["StepNumber"] = step.StepNumber,
                    ["UserTypeCode"] = step.UserTypeCode,
                    ["UserId"] = step.UserCode,
                    ["UserCode"] = step.UserCode,
                    ["Turn"] = step.Turn,
                    ["Approved"] = 0,
                    ["SignatureDate"] = null
                });
            request[chain.Signatures] = rows;
            if (chain.After == null)
                request["HaveAnyApproval"] = false;
            request[chain.Status] = steps.Count == 0 ? Approved : (byte)0;
        }

        /// <summary>Records a signer's reply on the row whose turn it is; the answer is the next signer's user code, or 0.</summary>
        private int Sign(Chain chain, string scope, JObject reply, string actionBy, string connectionString, Languages language)
        {
            var signatureId = (string)Get(reply, chain.SignatureId);
            var request = Requests(chain, scope).FirstOrDefault(p => Rows(chain, p).Any(s => Same(Get(s, chain.SignatureId), signatureId)))
                ?? throw new ChainRefusal("No signature " + signatureId);
            var rows = Rows(chain, request);
            var row = rows.First(s => Same(Get(s, chain.SignatureId), signatureId));
            byte answer = (byte?)Get(reply, "Approved") ?? 0;
            int signer = (int?)Get(reply, "UserId") ?? (int.TryParse(actionBy, out int user) ? user : 0);
            var named = Get(reply, chain.RequestId);
            if (!IsEmpty(named) && !Same(Get(row, chain.RequestId), named.ToString()))
                throw new ChainRefusal("Signature " + signatureId + " is not one of request " + named);
            if (answer == 0)
                throw new ChainRefusal("No reply chosen");
            if ((int)row["Turn"] != TurnNow || (int)row["Approved"] != 0)
                throw new ChainRefusal("It is not the turn of signature " + signatureId);
            if ((int)row["UserId"] != signer)
                throw new ChainRefusal("Signature " + signatureId + " is for user " + row["UserId"] + ", not " + signer);
            foreach (var name in new[] { "SignatureDate", "SignatureDateHijri", "SignatureTime", "SignatureComment", "SignatureCommentInverse" })
                if (Get(reply, name) != null)
                    row[name] = Get(reply, name).DeepClone();
            KeepExtra(request, Get(reply, "UpdateRequestExtraProperty") as JObject);
            row["Approved"] = answer;
            row["Turn"] = TurnDone;
            request["HaveAnyApproval"] = true;
            if (answer == Approved)
            {
                if (rows.Any(s => (int)s["Turn"] == TurnNow))
                    return 0;
                var next = rows.Where(s => (int)s["Turn"] == TurnWaiting).OrderBy(s => (int)s["StepNumber"]).FirstOrDefault();
                if (next != null)
                {
                    next["Turn"] = TurnNow;
                    return (int)next["UserId"];
                }
                request[chain.Status] = Approved;
                // the chains that follow this one's approval (the overtime final approval) get their rows on their own track
                foreach (var then in Chains.Where(c => c.After == chain.Name && TrackCodeOf(c, request, connectionString, language) != 0))
                    MakeRows(then, scope, request, Steps(then, request, connectionString, language));
                return 0;
            }
            // a refusal (or a return) closes the steps still open and gives the request that reply
            foreach (var open in rows.Where(s => (int)s["Turn"] != TurnDone))
                open["Turn"] = TurnDone;
            request[chain.Status] = answer;
            return 0;
        }

        /// <summary>Keeps what the signer set (the reply's UpdateRequestExtraProperty) on the request's part it names: a property is the part's
        /// request name and the member (VehicleRequestVehicleCost: VehiclesRequestNavigations.VehicleCost, SocialCareRequestCost: the social care
        /// part's Cost); the member is the part model's one the rest of the name ends with (RenewContractCode: ContractCode), else that rest.</summary>
        private static void KeepExtra(JObject request, JObject extra)
        {
            foreach (var property in extra?.Properties().Where(p => p.Value is JValue && !IsEmpty(p.Value)) ?? new JProperty[0])
            {
                var named = System.Text.RegularExpressions.Regex.Match(property.Name, "^([A-Za-z]+?)Request([A-Za-z]+)$");
                var part = named.Success ? typeof(Models.WorkFlow.ApiDto.ApiMasterRequestsModel).GetProperties()
                    .FirstOrDefault(p => p.Name.StartsWith(named.Groups[1].Value) && p.Name.Contains("Request") && p.PropertyType.IsClass && p.PropertyType != typeof(string)) : null;
                if (part == null)
                    continue;
                var member = part.PropertyType.GetProperties().Select(p => p.Name).Where(p => named.Groups[2].Value.EndsWith(p)).OrderByDescending(p => p.Length).FirstOrDefault()
                    ?? named.Groups[2].Value;
                if (!(Get(request, part.Name) is JObject values))
                    request[PropertyName(request, part.Name)] = values = new JObject();
                values[PropertyName(values, member)] = property.Value.DeepClone();
            }
        }

        /// <summary>The rows waiting for the user's reply (SrchUserId), of the requests of the asked type (SrchRequestType), each with its request.</summary>
        private List<JObject> SignaturesOf(Chain chain, string scope, JObject search)
        {
            int user = (int?)Get(search, "SrchUserId") ?? 0;
            int? type = (int?)Get(search, "SrchRequestType");
            // an asked type the chain maps lists the requests of the family that files for it only, another asked type none of those families' requests
            var families = !type.HasValue ? chain.RequestFamilies : chain.SignedFrom.TryGetValue(type.Value, out string filer) ? new[] { filer } : chain.RequestFamilies.Except(chain.SignedFrom.Values);
            var requests = families.SelectMany(name => FamilyOf(scope, name).Items.Select(p => p.Data));
            if (type.HasValue && chain.SignedAs.TryGetValue(type.Value, out int savedAs))
                type = savedAs;
            var found = new List<JObject>();
            foreach (var request in requests)
            {
                if (type.HasValue && chain.RequestType != null && (int?)Get(request, chain.RequestType) != type)
                    continue;
                foreach (var row in Rows(chain, request).Where(s => (int)s["UserId"] == user && (int)s["Turn"] == TurnNow && (int)s["Approved"] == 0))
                {
                    var item = (JObject)row.DeepClone();
                    foreach (var property in request.Properties().Where(p => p.Value.Type != JTokenType.Object && p.Value.Type != JTokenType.Array && item.Property(p.Name) == null))
                        item[property.Name] = property.Value.DeepClone();
                    var navigation = (JObject)request.DeepClone();
                    navigation.Remove(chain.Signatures);
                    item[chain.Navigation] = navigation;
                    found.Add(item);
                }
            }
            return found;
        }

        /// <summary>Makes the cancel of a request (MainType 1, on the parent's track); the signers of its first turn.</summary>
        private List<EmployeeModel> Cancel(Chain chain, string scope, string parentId, JObject cancel, string actionBy, string connectionString, Languages language)
        {
            foreach (var name in chain.RequestFamilies)
            {
                var family = FamilyOf(scope, name);
                var parent = family.Items.FirstOrDefault(p => Same(Get(p.Data, chain.RequestId), parentId) && ((int?)Get(p.Data, "MainType") ?? 0) == 0)?.Data;
                if (parent == null)
                    continue;
                if (family.Items.Any(p => Same(Get(p.Data, "ParentRequest"), parentId)))
                    throw new ChainRefusal("Request " + parentId + " has a cancel already");
                var request = MergedCopy(parent, new JObject());
                foreach (var propertyName in new[] { chain.Signatures, "TrackCodeNavigation", "ParentRequestNavigation" })
                    request.Remove(propertyName);
                foreach (var property in cancel.Properties().Where(p => !IsEmpty(p.Value)))
                    request[property.Name] = property.Value.DeepClone();
                request[chain.RequestId] = NextSerial(scope + "|" + chain.Name + "|request", family);
                request["MainType"] = 1;
                request["ParentRequest"] = Get(parent, chain.RequestId);
                if (IsEmpty(Get(request, chain.Creator)) && int.TryParse(actionBy, out int user))
                    request[chain.Creator] = user;
                var navigation = (JObject)parent.DeepClone();
                navigation.Remove(chain.Signatures);
                request["ParentRequestNavigation"] = navigation;
                var steps = Steps(chain, request, connectionString, language);
                AttachTrack(chain, request, connectionString, language);
                MakeRows(chain, scope, request, steps);
                family.Items.Add(new Item { Data = request, Type = family.Items.First(p => p.Data == parent).Type });
                return Signers(chain, request, connectionString, language);
            }
            throw new ChainRefusal("No request " + parentId + " to cancel");
        }

        /// <summary>The employees whose reply the request waits for (the people to tell of it).</summary>
        private static List<EmployeeModel> Signers(Chain chain, JObject request, string connectionString, Languages language)
        {
            var employees = new EmployeeRepository(connectionString, language);
            return Rows(chain, request).Where(s => (int)s["Turn"] == TurnNow && (int)s["Approved"] == 0)
                .Select(s => employees.GetEmployeeByUserType(0, null, (int)s["UserId"]) ?? new EmployeeModel { UserId = (int)s["UserId"] }).ToList();
        }

        private IEnumerable<JObject> Requests(Chain chain, string scope) =>
            chain.RequestFamilies.SelectMany(name => FamilyOf(scope, name).Items.Select(p => p.Data)).ToList();

        private static List<JObject> Rows(Chain chain, JObject request) => (Get(request, chain.Signatures) as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();

        private Family FamilyOf(string scope, string name)
        {
            if (!_families.TryGetValue(scope + "|" + name, out var family))
                _families[scope + "|" + name] = family = new Family();
            return family;
        }

        /// <summary>The next id of a serial the chain keeps across the families of one API (its requests, its signatures).</summary>
        private long NextSerial(string name, Family family)
        {
            _chainSerials.TryGetValue(name, out long last);
            _chainSerials[name] = ++last;
            if (family != null)
                family.LastId = Math.Max(family.LastId, last);
            return last;
        }

        private static JObject MergedCopy(JObject stored, JObject changes)
        {
            var copy = (JObject)stored.DeepClone();
            foreach (var property in changes.Properties())
                copy[PropertyName(copy, property.Name)] = property.Value.DeepClone();
            return copy;
        }
    }
}
