/*
 * Collects, as static string properties, the relative request paths for the workflow area: request
 * types, their signature steps, lookups and configuration screens. Each value is either a bare
 * base segment or a base segment and one action segment joined by a single slash. No value has a
 * leading or trailing slash, so any of them can be appended to a base address. Members are grouped
 * by base segment, usually a base value followed by search, details, without-sig and cancel paths,
 * with a matching Signature group next to it. Nothing is stored or changed at run time: every
 * getter returns a literal, except the hire-candidate group, which concatenates onto its own base
 * property on each read.
 */
namespace ERPWeb.Areas.WorkFlow
{
    /// <summary>
    /// Static, so it is never instantiated. Every member is a get-only expression-bodied property,
    /// not a const or readonly field. A read is therefore a method call, and these values cannot be
    /// used where C# needs a compile-time constant, such as attribute arguments or switch case
    /// labels. Because each path is relative with no leading slash, standard URI resolution (RFC
    /// 3986) keeps the base address's path in front of it. A leading slash added to any value would
    /// replace that base path instead.
    /// </summary>
    public static class ApiEndPoints
    {
        /// <summary>
        /// A base-only value with no action segment. Members shaped like this name a whole group,
        /// and callers that need a specific operation add to it or use the sibling members. Here
        /// ItemCard gives "ItemCard", while the next-but-one member reaches an action under the
        /// same group as "ItemCard/GetItemUnitByCard".
        /// </summary>
        public static string ItemCard => $"ItemCard";
        public static string ItemUnit => $"ItemUnit";
        /// <summary>
        /// The unit lookup sits under the ItemCard segment, not under ItemUnit on the line above.
        /// To find every caller of an operation, search for the path text as well as the property
        /// name.
        /// </summary>
        public static string GetItemUnitByCard => $"ItemCard/GetItemUnitByCard";
        /// <summary>
        /// The value is exactly what the property name says, "ItemCard/GetItemCarForRequest",
        /// spelling included. The path text is the only thing that leaves this class, so renaming
        /// the property changes nothing at run time, but editing the string changes the address
        /// every caller requests.
        /// </summary>
        public static string GetItemCarForRequest => $"ItemCard/GetItemCarForRequest";
        /// <summary>
        /// This fingerprint check lives under the CombinedVacationsRequest segment, the same base
        /// the vacations group near the end of the class returns. A change to that base segment has
        /// to be made in both places, because neither value is built from the other.
        /// </summary>
        public static string CheckEmpHaveFingerprint => $"CombinedVacationsRequest/CheckEmpHaveFingerprint";
        /// <summary>
        /// The property name and the action segment differ. The property says
        /// GetUserPrivilegeStoreIdz, while the path ends in GetStoreIdz under StoreUserPrivilege.
        /// GetStoreUserIdz two lines below shares that base but is a separate action.
        /// </summary>
        public static string GetUserPrivilegeStoreIdz => $"StoreUserPrivilege/GetStoreIdz";
        public static string Store => $"Store";
        public static string GetStoreUserIdz => $"StoreUserPrivilege/GetStoreUserIdz";

        public static string TransactionType => $"TransactionType";
        public static string GetTransactionTypeUserPrivilege => $"TransactionTypeUserPrivilege/GetTransactionTypeUserPrivilege";
        /// <summary>
        /// The name carries the Store prefix, but the path only has GetSerialNo under the
        /// StoreTransaction base. Other groups that need a serial number would have their own base
        /// segment and would not collide with this one.
        /// </summary>
        public static string GetStoreTransactionSerialNo => $"StoreTransaction/GetSerialNo";
        public static string StoreTransaction => $"StoreTransaction";
        /// <summary>
        /// Two searches share the StoreTransaction base and differ only in action:
        /// SearchStoreTransaction here and SearchStoreTransactionList on the next line. Keep them
        /// distinct when editing, since a caller of one receives whatever the other action returns
        /// if the strings are swapped.
        /// </summary>
        public static string SearchStoreTransaction => $"StoreTransaction/SearchStoreTransaction";
        public static string SearchStoreTransactionList => $"StoreTransaction/SearchStoreTransactionList";
        /// <summary>
        /// The StoreTransaction group keeps its signature save inside its own base segment. Many
        /// later request types instead point their signature saves at a separate ...Signature
        /// segment or at the shared MasterRequestsSignatures segment.
        /// </summary>
        public static string SaveStoreTransactionSignature => $"StoreTransaction/SaveStoreTransactionSignature";





        /// <summary>
        /// First of the recurring four-part request shape: the base segment, then
        /// Search&lt;Name&gt; for listing, GetDetails for one record, and GetWithOutSigById. For
        /// this group that gives "PrintBusinessCardRequest",
        /// "PrintBusinessCardRequest/SearchPrintBusinessCardRequest",
        /// "PrintBusinessCardRequest/GetDetails" and "PrintBusinessCardRequest/GetWithOutSigById".
        /// </summary>
        public static string PrintBusinessCardRequest => $"PrintBusinessCardRequest";
        public static string SearchPrintBusinessCardRequest => $"PrintBusinessCardRequest/SearchPrintBusinessCardRequest";
        public static string PrintBusinessCardRequestGetDetails => $"PrintBusinessCardRequest/GetDetails";
        /// <summary>
        /// The action segment GetWithOutSigById is spelled the same in most request groups, and
        /// only the base differs. Copying a line to start a new group therefore needs just the base
        /// changed. The transfer-from-department group is an exception, because its action repeats
        /// the full name.
        /// </summary>
        public static string GetPrintBusinessCardWithOutSigById => $"PrintBusinessCardRequest/GetWithOutSigById";
        /// <summary>
        /// GetAllCardNo belongs to the business-card base even though its name has no group prefix.
        /// Member names in this class do not always show which base they use, so read the string
        /// before reusing a member.
        /// </summary>
        public static string GetAllCardNo => $"PrintBusinessCardRequest/GetAllCardNo";

        
        /// <summary>
        /// Scholarship paths follow the four-part shape. The scholarship type list has its own
        /// base, ScholarshipType, further down, and a lookup named GetScholarshipFor sits under
        /// WfCommon. None of the three share a segment.
        /// </summary>
        public static string ScholarshipRequest => $"ScholarshipRequest";
        public static string SearchScholarshipRequest => $"ScholarshipRequest/SearchScholarshipRequest";
        public static string ScholarshipRequestGetDetails => $"ScholarshipRequest/GetDetails";
        public static string GetScholarshipWithOutSigById => $"ScholarshipRequest/GetWithOutSigById";

        /// <summary>
        /// An update action is declared ahead of its group's base property. Declaration order
        /// inside a static class has no effect on the values, because each getter returns its own
        /// literal.
        /// </summary>
        public static string UpdateTargetRequest => $"TargetRequest/UpdateTargetRequest";
        public static string TargetRequest => $"TargetRequest";
        public static string SearchTargetRequest => $"TargetRequest/SearchTargetRequest";
        public static string TargetRequestGetDetails => $"TargetRequest/GetDetails";
        public static string GetTargetWithOutSigById => $"TargetRequest/GetWithOutSigById";
        /// <summary>
        /// Target-request lookups such as measure category codes by employee and achievement status
        /// stay under the TargetRequest segment, not the shared WfCommon lookup segment. Moving one
        /// between bases means changing the segment text, not just the property's position.
        /// </summary>
        public static string GetMeasureCategoryCodesByEmployee => $"TargetRequest/GetMeasureCategoryCodesByEmployee";
        public static string GetAchievementStatus => $"TargetRequest/GetAchievementStatus";

        /// <summary>
        /// FingerArea holds the area definitions and two per-employee queries. Finger-area logs for
        /// projects use FingerprintsOutsideProject, employee requests use
        /// FingerAreaEmployeeRequest, and check-in and check-out saves use FingerPrintInOutProject.
        /// All four are separate bases.
        /// </summary>
        public static string FingerArea => $"FingerArea";
        public static string GetEmployeeFingerAreaPoint => $"FingerArea/GetEmployeeFingerAreaPoint";
        public static string GetEmployeeFingerPrintOutSideArea => $"FingerArea/GetEmployeeFingerPrintOutSideArea";

        /// <summary>
        /// Entry and exit saves are two actions, SaveFingerPrintInProject and
        /// SaveFingerPrintOutProject, under one base. The read action GetFingerPrintInOutProject
        /// repeats the base name as its action.
        /// </summary>
        public static string GetFingerPrintInOutProject => $"FingerPrintInOutProject/GetFingerPrintInOutProject";
        public static string SaveFingerPrintInProject => $"FingerPrintInOutProject/SaveFingerPrintInProject";
        public static string SaveFingerPrintOutProject => $"FingerPrintInOutProject/SaveFingerPrintOutProject";
        public static string FingerPrintInOutProject => $"FingerPrintInOutProject";



        /// <summary>
        /// The time-sheet group adds GetRelatedDataForSave to the four-part shape. The property
        /// name GetTimeSheetReqRelatedDataForSave is longer than the action, so search for
        /// "GetRelatedDataForSave" to find the server-side operation.
        /// </summary>
        public static string TimeSheetRequest => $"TimeSheetRequest";
        public static string SearchTimeSheetRequest => $"TimeSheetRequest/SearchTimeSheetRequest";
        public static string TimeSheetRequestGetDetails => $"TimeSheetRequest/GetDetails";
        public static string GetTimeSheetWithOutSigById => $"TimeSheetRequest/GetWithOutSigById";
        public static string GetTimeSheetReqRelatedDataForSave => $"TimeSheetRequest/GetRelatedDataForSave";



        /// <summary>
        /// Assignment paths use the four-part shape plus a contracts query. The band-salary data
        /// used with assignments sits under BasisConfiguration, not here.
        /// </summary>
        public static string AssignmentRequest => $"AssignmentRequest";
        public static string SearchAssignmentRequest => $"AssignmentRequest/SearchAssignmentRequest";
        public static string AssignmentRequestGetDetails => $"AssignmentRequest/GetDetails";
        public static string GetAssignmentWithOutSigById => $"AssignmentRequest/GetWithOutSigById";
        public static string GetAssignmentRequestContracts => $"AssignmentRequest/GetAssignmentRequestContracts";

        public static string RenewContractRequest => $"RenewContractRequest";
        /// <summary>
        /// DocumentContract is an action under RenewContractRequest, not a base of its own. Its
        /// value is "RenewContractRequest/DocumentContract".
        /// </summary>
        public static string DocumentContract => $"RenewContractRequest/DocumentContract";
        /// <summary>
        /// Declared inside the renew-contract block, but it targets the shared
        /// MasterRequestsSignatures base. The action is RemoveAndAddSignatureByRequestCode, which
        /// is longer than the property name suggests. Any group can use it, because nothing in the
        /// value ties it to contracts.
        /// </summary>
        public static string RemoveAndAddSignature => $"MasterRequestsSignatures/RemoveAndAddSignatureByRequestCode";
        public static string SearchRenewContractRequest => $"RenewContractRequest/SearchRenewContractRequest";
        public static string RenewContractRequestGetDetails => $"RenewContractRequest/GetDetails";
        public static string GetRenewContractWithOutSigById => $"RenewContractRequest/GetWithOutSigById";
        public static string GetEmployeesRenewContract => $"RenewContractRequest/GetEmployeesRenewContract";

        /// <summary>
        /// New-section-department requests follow the four-part shape, mirrored by
        /// ChangeSectionDepartRequest further down. The two bases differ only in the New/Change
        /// prefix, so check that prefix when copying lines between them.
        /// </summary>
        public static string NewSectionDepartRequest => $"NewSectionDepartRequest";
        public static string SearchNewSectionDepartRequest => $"NewSectionDepartRequest/SearchNewSectionDepartRequest";
        public static string NewSectionDepartRequestGetDetails => $"NewSectionDepartRequest/GetDetails";
        public static string GetNewSectionDepartWithOutSigById => $"NewSectionDepartRequest/GetWithOutSigById";




        /// <summary>
        /// Start of the shared MasterRequestsSignatures group. Its check, cancel, save, per-user
        /// and per-request reads are used by request types that have no dedicated ...Signature
        /// base. The Branch and Client groups further down repeat these action names under their
        /// own bases.
        /// </summary>
        public static string CheckHaveAnySignatureDone => $"MasterRequestsSignatures/CheckHaveAnySignatureDone";
        public static string CancelRequest => $"MasterRequestsSignatures/CancelRequest";
        public static string SaveSignature => $"MasterRequestsSignatures/SaveSignature";
        public static string GetRequestSignaturesByUser => $"MasterRequestsSignatures/GetRequestSignaturesByUser";
        public static string GetMasterRequestsSignatures => $"MasterRequestsSignatures/GetMasterRequestsSignatures";
        /// <summary>
        /// The Branch variants reuse the actions SaveSignature, GetRequestSignaturesByUser and
        /// GetMasterRequestsSignatures under BranchMasterRequestsSignatures. Choosing between the
        /// master and branch form is the caller's choice of property, since the action text is the
        /// same.
        /// </summary>
        public static string BranchSaveSignature => $"BranchMasterRequestsSignatures/SaveSignature";
        public static string GetBranchRequestSignaturesByUser => $"BranchMasterRequestsSignatures/GetRequestSignaturesByUser";
        public static string GetBranchMasterRequestsSignatures => $"BranchMasterRequestsSignatures/GetMasterRequestsSignatures";
        public static string GetRequestWithBusiness => $"BranchMasterRequestsSignatures/GetRequestWithBusiness";
        /// <summary>
        /// Request-number lookup by id list goes through WfCommon even though it sits among the
        /// signature members. The plural "Idz" spelling is part of the path.
        /// </summary>
        public static string GetMasterRequestNumbersByIdz => $"WfCommon/GetMasterRequestNumbersByIdz";

        /// <summary>
        /// The property says PrevSignaturesById, but the action is GetPreviousSignatureDone under
        /// MasterRequestsSignatures. Nothing in the value mentions an id, so any id is passed
        /// outside the path string.
        /// </summary>
        public static string GetMasterRequestsPrevSignaturesById => $"MasterRequestsSignatures/GetPreviousSignatureDone";

        public static string ChangeSectionDepartRequest => $"ChangeSectionDepartRequest";
        public static string SearchChangeSectionDepartRequest => $"ChangeSectionDepartRequest/SearchChangeSectionDepartRequest";
        public static string ChangeSectionDepartRequestGetDetails => $"ChangeSectionDepartRequest/GetDetails";
        public static string GetChangeSectionDepartWithOutSigById => $"ChangeSectionDepartRequest/GetWithOutSigById";



        /// <summary>
        /// The property name includes Register, but every path in this group uses the
        /// MedicalInsuranceRequest base. For example SearchMedicalInsuranceRegisterRequest gives
        /// "MedicalInsuranceRequest/SearchMedicalInsuranceRequest".
        /// </summary>
        public static string MedicalInsuranceRegisterRequest => $"MedicalInsuranceRequest";
        public static string SearchMedicalInsuranceRegisterRequest => $"MedicalInsuranceRequest/SearchMedicalInsuranceRequest";
        public static string MedicalInsuranceRegisterRequestGetDetails => $"MedicalInsuranceRequest/GetDetails";
        public static string GetMedicalInsuranceRegisterWithOutSigById => $"MedicalInsuranceRequest/GetWithOutSigById";
        /// <summary>
        /// The status query is a fifth action on the medical-insurance base, beside the usual four.
        /// </summary>
        public static string GetMedicalInsuranceRequestStatus => $"MedicalInsuranceRequest/GetMedicalInsuranceRequestStatus";



        /// <summary>
        /// Two base-only lookup groups, each a single segment with no search or details members
        /// declared here.
        /// </summary>
        public static string ScholarshipType => $"ScholarshipType";
        public static string TestType => $"TestType";



        /// <summary>
        /// Back-to-work requests use the plain four-part shape with no cancel member. Compare
        /// groups such as penalty or loan, which add CancelRequest under their own base.
        /// </summary>
        public static string BackToWorkRequest => $"BackToWorkRequest";
        public static string SearchBackToWorkRequest => $"BackToWorkRequest/SearchBackToWorkRequest";
        public static string BackToWorkRequestGetDetails => $"BackToWorkRequest/GetDetails";
        public static string GetBackToWorkWithOutSigById => $"BackToWorkRequest/GetWithOutSigById";


        public static string JobOfferRequest => $"JobOfferRequest";
        /// <summary>
        /// The property is GetJobOfferRequestId, but the action is spelled GetJobofferRequestId
        /// with a lower-case o. The value is sent exactly as written, so case-sensitive matching on
        /// the receiving side would see these as different from any other spelling.
        /// </summary>
        public static string GetJobOfferRequestId => $"JobOfferRequest/GetJobofferRequestId";
        public static string CheckValidToCancel => $"JobOfferRequest/CheckValidToCancel";
        public static string CheckDepartmentApproval => $"JobOfferRequest/CheckDepartmentApproval";
        public static string UpdateDepartmentApproval => $"JobOfferRequest/UpdateDepartmentApproval";
        /// <summary>
        /// GetByMasterCode and GetRequestByJobOfferCode are two lookups in opposite directions
        /// under the same JobOfferRequest base. Keep both when reorganising, since each takes a
        /// different code.
        /// </summary>
        public static string GetJobOfferByMasterCode => $"JobOfferRequest/GetByMasterCode";
        public static string GetRequestByJobOfferCode => $"JobOfferRequest/GetRequestByJobOfferCode";
        /// <summary>
        /// Edit has its own action, EditJobOfferRequest, instead of using the bare base.
        /// UpdateDepartmentApproval above is a separate action for the approval flag alone.
        /// </summary>
        public static string EditJobOfferRequest => $"JobOfferRequest/EditJobOfferRequest"; 






        /// <summary>
        /// Introduction-letter paths add three lookup actions and an email action to the four-part
        /// shape. Letter types and authorities also have their own bases, LetterType and
        /// LetterAuthority, further down, which are separate from these actions.
        /// </summary>
        public static string IntroductionLetterRequest => $"IntroductionLetterRequest";
        public static string SearchIntroductionLetterRequest => $"IntroductionLetterRequest/SearchIntroductionLetterRequest";
        public static string IntroductionLetterRequestGetDetails => $"IntroductionLetterRequest/GetDetails";
        public static string GetIntroductionLetterWithOutSigById => $"IntroductionLetterRequest/GetWithOutSigById";
        /// <summary>
        /// The action is written GetletterTypes with a lower-case l, unlike the property
        /// GetLetterTypes. Copy the string, not the property name, when matching against the
        /// receiving side.
        /// </summary>
        public static string GetLetterTypes => $"IntroductionLetterRequest/GetletterTypes";
        public static string GetLetterAuthorities => $"IntroductionLetterRequest/GetLetterAuthorities";
        public static string GetLetterAuthentications => $"IntroductionLetterRequest/GetLetterAuthentications";
        /// <summary>
        /// An email-sending action kept under the request's own base, so it is reached only through
        /// this group's segment.
        /// </summary>
        public static string SendEmailAfterApprovingRequest => $"IntroductionLetterRequest/SendEmailAfterApprovingRequest";

        public static string MedicalInquiryRequest => $"MedicalInquiryRequest";
        public static string SearchMedicalInquiryRequest => $"MedicalInquiryRequest/SearchMedicalInquiryRequest";
        public static string MedicalInquiryRequestGetDetails => $"MedicalInquiryRequest/GetDetails";
        public static string GetMedicalInquiryWithOutSigById => $"MedicalInquiryRequest/GetWithOutSigById";


        /// <summary>
        /// Reimbursement uses the four-part shape. The fifth member's property name,
        /// GetReimbursementReqtCustomDetailsById, does not match its action GetDetailCustomForSave,
        /// so search by the action text to follow it.
        /// </summary>
        public static string ReimbursementRequest => $"ReimbursementRequest";
        public static string SearchReimbursementRequest => $"ReimbursementRequest/SearchReimbursementRequest";
        public static string ReimbursementRequestGetDetails => $"ReimbursementRequest/GetDetails";
        public static string GetReimbursementWithOutSigById => $"ReimbursementRequest/GetWithOutSigById";
        public static string GetReimbursementReqtCustomDetailsById => $"ReimbursementRequest/GetDetailCustomForSave";


        /// <summary>
        /// Purchases requests add two consolidation queries. The spelling "Conslidated" is used
        /// here and in the next group's base, and must stay identical in both for values that refer
        /// to the same thing.
        /// </summary>
        public static string PurchasesRequest => $"PurchasesRequest";
        public static string SearchPurchasesRequest => $"PurchasesRequest/SearchPurchasesRequest";
        public static string PurchasesRequestGetDetails => $"PurchasesRequest/GetDetails";
        public static string GetPurchasesRequestWithOutSigById => $"PurchasesRequest/GetWithOutSigById";
        public static string GetNotConslidatedPurchasesRequests => $"PurchasesRequest/GetNotConslidatedPurchasesRequests";
        public static string GetSummaryDetailsOfPurchasesRequests => $"PurchasesRequest/GetSummaryDetailsOfPurchasesRequests";


        /// <summary>
        /// The consolidated group's base is ConslidatedPurchasesRequest, and every path below
        /// reuses that spelling. Its last member asks whether a purchase order exists for a
        /// consolidated request.
        /// </summary>
        public static string ConslidatedPurchasesRequest => $"ConslidatedPurchasesRequest";
        public static string SearchConslidatedPurchasesRequest => $"ConslidatedPurchasesRequest/SearchConslidatedPurchasesRequest";
        public static string ConslidatedPurchasesRequestGetDetails => $"ConslidatedPurchasesRequest/GetDetails";
        public static string GetConslidatedPurchasesRequestWithOutSigById => $"ConslidatedPurchasesRequest/GetWithOutSigById";
        public static string GetConslidatedPurchasesRequests => $"ConslidatedPurchasesRequest/GetConslidatedPurchasesRequests";
        public static string GetHasPurchasesOrderForConslidatedPurchasesRequest => $"ConslidatedPurchasesRequest/GetHasPurchasesOrderForConslidatedPurchasesRequest";




        /// <summary>
        /// Vehicle, maintenance and general requests each use only the four-part shape. Their type
        /// lists live under the separate VehicleType, MaintenanceType and GeneralRequestType bases
        /// near the configuration members.
        /// </summary>
        public static string VehicleRequest => $"VehicleRequest";
        public static string SearchVehicleRequest => $"VehicleRequest/SearchVehicleRequest";
        public static string VehicleRequestGetDetails => $"VehicleRequest/GetDetails";
        public static string GetVehicleWithOutSigById => $"VehicleRequest/GetWithOutSigById";





        public static string MaintenanceRequest => $"MaintenanceRequest";
        public static string SearchMaintenanceRequest => $"MaintenanceRequest/SearchMaintenanceRequest";
        public static string MaintenanceRequestGetDetails => $"MaintenanceRequest/GetDetails";
        public static string GetMaintenanceRequestWithOutSigById => $"MaintenanceRequest/GetWithOutSigById";


        public static string GeneralRequest => $"GeneralRequest";
        public static string SearchGeneralRequest => $"GeneralRequest/SearchGeneralRequest";
        public static string GeneralRequestGetDetails => $"GeneralRequest/GetDetails";
        public static string GetGeneralWithOutSigById => $"GeneralRequest/GetWithOutSigById";

        public static string NewJobRequest => $"NewJobRequest";
        public static string SearchNewJobRequest => $"NewJobRequest/SearchNewJobRequest";
        public static string NewJobRequestGetDetails => $"NewJobRequest/GetDetails";
        /// <summary>
        /// A generic name bound to one group: GetById returns "NewJobRequest/GetById". Other
        /// groups' by-id reads have their own prefixed names, so this property must not be reused
        /// for a different request type.
        /// </summary>
        public static string GetById => $"NewJobRequest/GetById";
        public static string GetNewJobCondition => $"NewJobRequest/GetNewJobCondition";


        public static string ChangeEmployeeDataRequest => $"ChangeEmployeeDataRequest";
        public static string SearchChangeEmployeeDataRequest => $"ChangeEmployeeDataRequest/SearchChangeEmployeeDataRequest";
        /// <summary>
        /// The details member drops the Get prefix used by most groups,
        /// ChangeEmployeeDataRequestDetails, but its action is the common GetDetails.
        /// </summary>
        public static string ChangeEmployeeDataRequestDetails => $"ChangeEmployeeDataRequest/GetDetails";
        public static string GetEmployeeDataType => $"ChangeEmployeeDataRequest/GetEmployeeDataType";
        /// <summary>
        /// Old-data and data-type lookups sit under the change-employee-data base, with the usual
        /// without-sig read declared after them.
        /// </summary>
        public static string GetEmployeeOldData => $"ChangeEmployeeDataRequest/GetEmployeeOldData";
        public static string GetChangeEmployeeDataRequestWithOutSigById => $"ChangeEmployeeDataRequest/GetWithOutSigById";


        public static string NewEmployeesRequest => $"NewEmployeesRequest";
        public static string SearchNewEmployeesRequest => $"NewEmployeesRequest/SearchNewEmployeesRequest";
        public static string GetNewEmployeeRequestDetails => $"NewEmployeesRequest/GetDetails";
        /// <summary>
        /// The property name starts with a lower-case c, unlike the rest of the class. C# names are
        /// case-sensitive, so callers must use cancelNewEmployeeRequest exactly. The value is the
        /// ordinary "NewEmployeesRequest/CancelRequest".
        /// </summary>
        public static string cancelNewEmployeeRequest => $"NewEmployeesRequest/CancelRequest";

        /// <summary>
        /// A user lookup by group kept under the new-employees base.
        /// UserRequestTrack/GetAllSecGroup further down is a different action on a different base.
        /// </summary>
        public static string FindUsersByGroup => $"NewEmployeesRequest/FindUsersByGroup";




        /// <summary>
        /// The action is spelled GetPostionBudgetDetails, and that spelling is part of the WfCommon
        /// path.
        /// </summary>
        public static string GetPostionBudgetDetails => $"WfCommon/GetPostionBudgetDetails";



        /// <summary>
        /// This signature base is spelled NewEmplyeesRequestSignature, without the o, while the
        /// request base above is NewEmployeesRequest. Both spellings are kept as written, so a
        /// rename of either string has to be checked against the receiving side separately.
        /// </summary>
        public static string NewEmplyeesRequestSignature => $"NewEmplyeesRequestSignature";
        public static string SaveNewEmployeesRequestSignature => $"NewEmplyeesRequestSignature/SaveSignature";
        public static string GetNewEmployeesRequestSignaturesSignaturesByUser => $"NewEmplyeesRequestSignature/GetRequestSignaturesByUser";
        public static string GetNewEmployeesRequestsSignaturesById => $"NewEmplyeesRequestSignature/GetSignatureById";
        public static string GetNewEmployeesRequestSignatures => $"NewEmplyeesRequestSignature/GetNewEmployeesRequestSignatures";



        public static string ChangeDayOffRequest => $"ChangeDayOffRequest";
        public static string SearchChangeDayOffRequest => $"ChangeDayOffRequest/SearchChangeDayOffRequest";
        public static string ChangeDayOffRequestDetails => $"ChangeDayOffRequest/GetDetails";
        /// <summary>
        /// Day-off changes have their own cancel action under ChangeDayOffRequest, beside the
        /// shared MasterRequestsSignatures/CancelRequest used elsewhere.
        /// </summary>
        public static string CancelChangeDayOffRequest => $"ChangeDayOffRequest/CancelRequest";


        /// <summary>
        /// A dedicated signature base for day-off changes with the standard actions SaveSignature,
        /// GetRequestSignaturesByUser and GetSignatureById. The list action is singular,
        /// GetChangeDayOffRequestSignature, though the property name is plural.
        /// </summary>
        public static string ChangeDayOffRequestSignature => $"ChangeDayOffRequestSignature";
        public static string SaveChangeDayOffRequestSignature => $"ChangeDayOffRequestSignature/SaveSignature";
        public static string GetChangeDayOffRequestSignaturesByUser => $"ChangeDayOffRequestSignature/GetRequestSignaturesByUser";
        public static string GetChangeDayOffRequestsSignaturesById => $"ChangeDayOffRequestSignature/GetSignatureById";
        public static string GetChangeDayOffRequestSignatures => $"ChangeDayOffRequestSignature/GetChangeDayOffRequestSignature";
        /// <summary>
        /// Declared in the signature block, but the path uses the ChangeDayOffRequest base, not the
        /// signature base.
        /// </summary>
        public static string GetChangeDayOffRequestWithOutSigById => $"ChangeDayOffRequest/GetWithOutSigById";




        /// <summary>
        /// Delegation paths look up, list signatures for, and delete requests by delegation id, all
        /// under EmployeeDelegationRequest.
        /// </summary>
        public static string EmployeeDelegationRequest => $"EmployeeDelegationRequest";
        public static string GetMasterRequestByDelegationId => $"EmployeeDelegationRequest/GetMasterRequestByDelegationId";
        public static string GetMasterRequestsSigsByDelegationId => $"EmployeeDelegationRequest/GetMasterRequestsSigsByDelegationId";
        public static string DeleteRequestByDelegationId => $"EmployeeDelegationRequest/DeleteRequestByDelegationId";


        public static string HousingEmployeeRequest => $"HousingEmployeeRequest";
        /// <summary>
        /// The property is GetSearchHousingEmployeeRequest, but the action has no Get prefix:
        /// SearchHousingEmployeeRequest.
        /// </summary>
        public static string GetSearchHousingEmployeeRequest => $"HousingEmployeeRequest/SearchHousingEmployeeRequest";
        public static string HousingEmployeeRequestDetails => $"HousingEmployeeRequest/GetDetails";
        public static string GetHousingEmployeeRequestWithOutSigById => $"HousingEmployeeRequest/GetWithOutSigById";
        /// <summary>
        /// A housing-specific check that excludes cancelled requests. It is a separate action from
        /// the shared MasterRequestsSignatures/CheckHaveAnySignatureDone, and the two differ in
        /// both base and action.
        /// </summary>
        public static string CheckHaveAnySignatureDoneAndNotCanceled => $"HousingEmployeeRequest/CheckHaveAnySignatureDoneAndNotCanceled";


        /// <summary>
        /// Client transfer and client task-force requests follow the four-part shape under their
        /// own Client... bases. Their signatures use the ClientMasterRequestsSignatures group
        /// further down.
        /// </summary>
        public static string ClientTransferRequest => $"ClientTransferRequest";
        public static string SearchClientTransferRequest => $"ClientTransferRequest/SearchClientTransferRequest";
        public static string ClientTransferRequestGetDetails => $"ClientTransferRequest/GetDetails";
        public static string GetClientTransferRequestWithOutSigById => $"ClientTransferRequest/GetWithOutSigById";


        public static string ClientTaskForceRequest => $"ClientTaskForceRequest";
        public static string SearchClientTaskForceRequest => $"ClientTaskForceRequest/SearchClientTaskForceRequest";
        public static string ClientTaskForceRequestGetDetails => $"ClientTaskForceRequest/GetDetails";
        public static string GetClientTaskForceRequestWithOutSigById => $"ClientTaskForceRequest/GetWithOutSigById";






        /// <summary>
        /// Transfer-from-department keeps the four-part shape, but its without-sig action repeats
        /// the whole name. The value is
        /// "TransferRequestFromDepartment/GetTransferRequestFromDepartmentWithOutSigById", not the
        /// GetWithOutSigById used by most groups.
        /// </summary>
        public static string TransferRequestFromDepartment => $"TransferRequestFromDepartment";
        public static string SearchTransferRequestFromDepartment => $"TransferRequestFromDepartment/SearchTransferRequestFromDepartment";
        public static string TransferRequestFromDepartmentGetDetails => $"TransferRequestFromDepartment/GetDetails";
        public static string GetTransferRequestFromDepartmentWithOutSigById => $"TransferRequestFromDepartment/GetTransferRequestFromDepartmentWithOutSigById";
        public static string GetRequestsConditionById => $"TransferRequestFromDepartment/GetRequestsConditionById";
        public static string GetPositionConditionRead => $"TransferRequestFromDepartment/GetPositionConditionRead";
        public static string GetRequestDataEmpInfoAndTrack => $"TransferRequestFromDepartment/GetRequestDataEmpInfoAndTrack";
        /// <summary>
        /// Condition, position-condition, employee-track and reason lookups for transfers stay
        /// under this base, not under WfCommon.
        /// </summary>
        public static string GetTransferReasons => $"TransferRequestFromDepartment/GetTransferReasons";



        /// <summary>
        /// The client counterpart of the shared signature group, with the same action names under
        /// ClientMasterRequestsSignatures plus GetSignatureById, GetRequestById and
        /// GetRequestHistory. The master form of GetRequestHistory is declared in the bonus block
        /// under a misspelled property name.
        /// </summary>
        public static string CheckClientMasterRequestHaveAnySignatureDone => $"ClientMasterRequestsSignatures/CheckHaveAnySignatureDone";
        public static string CancelClientMasterRequest => $"ClientMasterRequestsSignatures/CancelRequest";
        public static string SaveClientMasterSignature => $"ClientMasterRequestsSignatures/SaveSignature";
        public static string GetClientMasterRequestSignaturesByUser => $"ClientMasterRequestsSignatures/GetRequestSignaturesByUser";
        public static string GetClientRequestSignatureById => $"ClientMasterRequestsSignatures/GetSignatureById";
        public static string GetClientMasterRequestsSignatures => $"ClientMasterRequestsSignatures/GetMasterRequestsSignatures";
        public static string GetClientMasterRequestById => $"ClientMasterRequestsSignatures/GetRequestById";
        public static string GetRequestHistory => $"ClientMasterRequestsSignatures/GetRequestHistory";


        /// <summary>
        /// Start of the general WfCommon lookup block. These are one-segment actions under one
        /// base, and any request group can use them, because the values carry no request type.
        /// </summary>
        public static string GetEmployeeTrack => $"WfCommon/GetEmployeeTrack";
        public static string GetEmployeeTrackAndCostCenter => $"WfCommon/GetEmployeeTrackAndCostCenter";
        public static string GetRequestType => $"WfCommon/GetRequestType";
        public static string GetRequestTypePrint => $"WfCommon/GetRequestTypePrint";
        public static string GetAllSalaryBand => $"WfCommon/GetAllSalaryBand";
        /// <summary>
        /// Declared among the WfCommon lookups, but the path uses the WfTrack base.
        /// </summary>
        public static string GetBranchTrack => $"WfTrack/GetBranchTrack";
        public static string GetDetailsEmployee => $"WfCommon/GetDetailsEmployee";
        public static string GetEmployeeInfo => $"WfCommon/GetEmployeeInfo";
        public static string GetDepartmentsByBranch => $"WfCommon/GetDepartmentsByBranch";
        /// <summary>
        /// The property name mentions department code, but the action is only GetSectionsByBranch.
        /// </summary>
        public static string GetSectionsByBranchandDepartmentCode => $"WfCommon/GetSectionsByBranch";
        public static string GetPositionsByBranch => $"WfCommon/GetPositionsByBranch";
        public static string GetRecommendationType => $"WfCommon/GetRecommendationType";
        public static string GetLeveles => $"WfCommon/GetLeveles";
        public static string GetAllConditionCategory => $"WfCommon/GetAllConditionCategory";
        public static string GetLoanDependOnType => $"WfCommon/GetLoanDependOnType";
        public static string LoanCategoryType => $"WfCommon/LoanCategoryType";
        public static string GetRepeatLoan => $"WfCommon/GetRepeatLoan";
        public static string GetAllDeductionsBandSalary => $"WfCommon/GetAllDeductionsBandSalary";
        public static string GetLoanPercentFromSalaryType => $"WfCommon/GetLoanPercentFromSalaryType";
        /// <summary>
        /// GetMonths here is a WfCommon action. A separate GetMonthsAndYear sits under
        /// FingerPrintRequest further down, and the two are different paths.
        /// </summary>
        public static string GetMonths => $"WfCommon/GetMonths";
        public static string GetUserTypesNotification => $"WfCommon/GetUserTypesNotification";
        public static string GetHoursDay => $"WfCommon/GetHoursDay";
        public static string GetBandSystemEffect => $"WfCommon/GetBandSystemEffect";
        public static string GetYears => $"WfCommon/GetYears";

        public static string GetSection => $"WfCommon/GetSection";
        public static string GetPositionsBySection => $"WfCommon/GetPositionsBySection";
        public static string GetFinancialPaymentTypeRelatedLookup => $"WfCommon/GetFinancialPaymentTypeRelatedLookup";
        public static string GetCostCenterRelated => $"WfCommon/GetCostCenterRelated";

        public static string GetSectionByCode => $"WfCommon/GetSectionByCode";
        /// <summary>
        /// Written as a plain literal without $. An interpolated string with no holes produces the
        /// same text, so the mixed styles in this class have no run-time effect.
        /// </summary>
        public static string GetFilterAllSections => "WfCommon/GetFilterAllSections";

        public static string GetDepartmentByCode => $"WfCommon/GetDepartmentByCode";
        public static string GetFilterAllDepartments => "WfCommon/GetFilterAllDepartments";

        public static string GetDivisionByCode => $"WfCommon/GetDivisionByCode";
        public static string GetFilterAllDivisions => "WfCommon/GetFilterAllDivisions";

        /// <summary>
        /// The financial-payment group adds two sign-detail actions, one keyed by request id. It
        /// also has an employee-info action that its property calls GetEmployeeInfoWithFoundation.
        /// </summary>
        public static string FinancialPaymentRequest => $"FinancialPaymentRequest";
        public static string SearchFinancialPaymentRequest => $"FinancialPaymentRequest/SearchFinancialPaymentRequest";
        public static string FinancialPaymentRequestGetDetails => $"FinancialPaymentRequest/GetDetails";
        public static string GetFinancialPaymentRequestWithOutSigById => $"FinancialPaymentRequest/GetWithOutSigById";
        public static string FinancialPaymentRequestDetailsForSign => $"FinancialPaymentRequest/FinancialPaymentRequestDetailsForSign";
        public static string FinancialPaymentRequestDetailsForSignByReqId => $"FinancialPaymentRequest/FinancialPaymentRequestDetailsForSignByReqId";
        /// <summary>
        /// The value is "FinancialPaymentRequest/GetEmployeeInfo". That action name also appears
        /// under WfCommon and OverTimeRequest, so which base is meant depends only on the property
        /// chosen.
        /// </summary>
        public static string GetEmployeeInfoWithFoundation => $"FinancialPaymentRequest/GetEmployeeInfo";





        /// <summary>
        /// The HR financial-payment group mirrors the one above under FinancialPaymentHrRequest.
        /// Its sign-details action is spelled FinancialPaymentHRRequestDetailsForSign, with
        /// upper-case HR, inside a base that uses Hr.
        /// </summary>
        public static string FinancialPaymentHrRequest => $"FinancialPaymentHrRequest";
        public static string SearchFinancialPaymentHrRequest => $"FinancialPaymentHrRequest/SearchFinancialPaymentHrRequest";
        public static string FinancialPaymentHrRequestGetDetails => $"FinancialPaymentHrRequest/GetDetails";
        public static string GetFinancialPaymentHrRequestWithOutSigById => $"FinancialPaymentHrRequest/GetWithOutSigById";
        public static string FinancialPaymentHRRequestDetailsForSign => $"FinancialPaymentHrRequest/FinancialPaymentHRRequestDetailsForSign";
        public static string GetFinancialPaymentTypeRelatedForHr => $"FinancialPaymentHrRequest/GetFinancialPaymentTypeRelatedForHr";
        public static string GetFinancialPaymentType => $"FinancialPaymentHrRequest/GetFinancialPaymentType";

       
        /// <summary>
        /// Bonus requests use the base, search and details actions plus a sign-details action, with
        /// no without-sig member. The property for search is plural, SearchBonusesRequest, like its
        /// action.
        /// </summary>
        public static string BonusRequest => $"BonusRequest";
        public static string SearchBonusesRequest => $"BonusRequest/SearchBonusesRequest";
        public static string GetBonusesRequestDetails => $"BonusRequest/GetDetails";
        public static string BonusRequestDetailsForSign => $"BonusRequest/BonusRequestDetailsForSign";
        /// <summary>
        /// These three bonus-type lookups use "wfCommon" with a lower-case w, while every other
        /// common lookup uses "WfCommon". A case-sensitive text search for either spelling alone
        /// misses the other.
        /// </summary>
        public static string GetBonusTypeByCode => "wfCommon/GetBonusTypeByCode";
        public static string GetBonusTypes => "wfCommon/GetBonusTypes";
        public static string GetBonusTypesRelatedToAppraisal => "wfCommon/GetBonusTypesRelatedToAppraisal";
        /// <summary>
        /// SocialCareType is declared inside the bonus block but is its own base with a search
        /// action.
        /// </summary>
        public static string SocialCareType => $"SocialCareType";
        public static string GetSocialCareTypeSearch => $"SocialCareType/GetSocialCareTypeSearch";
        /// <summary>
        /// The property name is spelled GetMatserRequestHistory. It returns the master signature
        /// group's GetRequestHistory, the counterpart of the Client group's GetRequestHistory.
        /// </summary>
        public static string GetMatserRequestHistory => $"MasterRequestsSignatures/GetRequestHistory";



        public static string SocialCareRequest => $"SocialCareRequest";
        public static string SearchSocialCareRequest => $"SocialCareRequest/SearchSocialCareRequest";
        public static string SocialCareRequestGetDetails => $"SocialCareRequest/GetDetails";
        public static string GetSocialCareWithOutSigById => $"SocialCareRequest/GetWithOutSigById";
        /// <summary>
        /// Social-care requests add an employee-data lookup by type code and a sign-details action
        /// to the four-part shape.
        /// </summary>
        public static string GetEmpDataBySocialCareTypeCode => $"SocialCareRequest/GetEmpDataBySocialCareTypeCode";
         public static string SocialCareRequestDetailsForSign => $"SocialCareRequest/SocialCareRequestDetailsForSign";



        /// <summary>
        /// Air-ticket requests add consumed-ticket, vacation and airline lookups and a cancel
        /// action.
        /// </summary>
        public static string AirTicketRequest => $"AirTicketRequest";
        public static string SearchAirTicketRequest => $"AirTicketRequest/SearchAirTicketRequest";
        public static string GetConsumedAirTicketRequest => $"AirTicketRequest/GetConsumedAirTicketRequest";
        public static string GetVacationsAndAirlineEmplyee => $"AirTicketRequest/GetVacationsAndAirlineEmplyee";
        public static string GetAirlineEmployee => $"AirTicketRequest/GetAirlineEmployee";
        public static string AirTicketRequestGetDetails => $"AirTicketRequest/GetDetails";
        public static string GetAirTicketRequestWithOutSigById => $"AirTicketRequest/GetWithOutSigById";
        public static string CancelAirTicketRequest => $"AirTicketRequest/CancelRequest";
        public static string AirTicketRequestDetailsForSign => $"AirTicketRequest/AirTicketRequestDetailsForSign";

        /// <summary>
        /// Air-ticket offers are handled under AirTicketRequestSignature, not under the request
        /// base. The property names and actions differ: GetAirTicketOfferById maps to
        /// GetAirTicketOffer, and AddAirTicketOffer below maps to SaveAirTicketOffer.
        /// </summary>
        public static string GetAirTicketOfferById => $"AirTicketRequestSignature/GetAirTicketOffer";

        public static string AirTicketOfferGetDetails => $"AirTicketRequestSignature/AirTicketOfferGetDetails";

        public static string AddAirTicketOffer => $"AirTicketRequestSignature/SaveAirTicketOffer";
        public static string EditAirTicketOffer => $"AirTicketRequestSignature/EditAirTicketOffer";
        public static string DeleteAirTicketOffer => $"AirTicketRequestSignature/DeleteAirTicketOffer";
        public static string GetAirTicketOfferByAirTicketRequestCode => $"AirTicketRequestSignature/GetAirTicketOfferByAirTicketRequestCode";
        public static string AirTicketRequestSignature => $"AirTicketRequestSignature";
        /// <summary>
        /// Recommend and select are separate actions on an offer, both under the air-ticket
        /// signature base, followed by that base's standard signature actions.
        /// </summary>
        public static string AirTicketOfferRecommend => $"AirTicketRequestSignature/AirTicketOfferRecommend";
        public static string AirTicketOfferSelect => $"AirTicketRequestSignature/AirTicketOfferSelect";
        public static string SaveAirTicketRequestSignature => $"AirTicketRequestSignature/SaveSignature";
        public static string GetAirTicketRequestSignaturesByUser => $"AirTicketRequestSignature/GetRequestSignaturesByUser";
        public static string GetAirTicketRequestsSignaturesById => $"AirTicketRequestSignature/GetSignatureById";
        public static string GetAirTicketRequestSignatures => $"AirTicketRequestSignature/GetAirTicketRequestSignature";
        /// <summary>
        /// A custom-details read for air tickets under the signature base, separate from
        /// AirTicketRequest/GetDetails.
        /// </summary>
        public static string GetAirTicketRequestCustomDetails => $"AirTicketRequestSignature/GetAirTicketRequestCustomDetails";




        /// <summary>
        /// Residence requests declare a payment-number change action ahead of the base property.
        /// Declaration order does not affect any value.
        /// </summary>
        public static string ChangeResidenceRequestPaymentNo => $"ResidenceRequest/ChangeResidenceRequestPaymentNo";
        public static string ResidenceRequest => $"ResidenceRequest";
        public static string SearchResidenceRequest => $"ResidenceRequest/SearchResidenceRequest";
        /// <summary>
        /// The property is SearchEmployeeResidence, but the action is
        /// GetEmployeeByDivisionAndResidenceType.
        /// </summary>
        public static string SearchEmployeeResidence => $"ResidenceRequest/GetEmployeeByDivisionAndResidenceType";
        public static string ResidenceRequestGetDetails => $"ResidenceRequest/GetDetails";
        public static string GetResidenceRequestWithOutSigById => $"ResidenceRequest/GetWithOutSigById";
        public static string GetResidenceTypeAndRequestPrints => $"ResidenceRequest/GetResidenceTypeAndRequestPrints";
        /// <summary>
        /// The property name ends in Model, but the action is
        /// ResidencyFeesNationalitiesEstablishment.
        /// </summary>
        public static string GetResidencyFeesNationalitiesEstablishmentModel => $"ResidenceRequest/ResidencyFeesNationalitiesEstablishment";
        public static string GetTypeResidencyFees => $"ResidenceRequest/GetTypeResidencyFees";
        public static string ResidenceRequestDetailsForSign => $"ResidenceRequest/ResidenceRequestDetailsForSign";
        public static string ResidenceRequestDetailsForSignByReqId => $"ResidenceRequest/FinancialPaymentRequestDetailsForSignByReqId";



        /// <summary>
        /// Task-force requests add a directions lookup. Directions also have a separate Direction
        /// base with a search action among the configuration members.
        /// </summary>
        public static string TaskForceRequest => $"TaskForceRequest";
        public static string SearchTaskForceRequest => $"TaskForceRequest/SearchTaskForceRequest";
        public static string TaskForceRequestGetDetails => $"TaskForceRequest/GetDetails";
        public static string GetTaskForceWithOutSigById => $"TaskForceRequest/GetWithOutSigById";
        public static string GetTaskForceDirections => $"TaskForceRequest/GetTaskForceDirections";

        

        /// <summary>
        /// Position tasks use GetWithOutSigById as their by-id read, exposed as
        /// GetPositionTasksById, and GetPositionTasksList as the list action.
        /// SaveListDataFromUploadFile stores a batch under the same base.
        /// </summary>
        public static string PositionTasks => $"PositionTasks";
        public static string SearchPositionTasks => $"PositionTasks/SearchPositionTasks";
        public static string PositionTasksList => $"PositionTasks/GetPositionTasksList";
        public static string PositionTasksGetDetails => $"PositionTasks/GetDetails";
        public static string GetPositionTasksById => $"PositionTasks/GetWithOutSigById";
        public static string GetAllByPosition => $"PositionTasks/GetAllByPosition";
        public static string SaveListDataFromUploadFile => $"PositionTasks/SaveListDataFromUploadFile";

        public static string CasualRequest => $"CasualRequest";
        /// <summary>
        /// Casual requests combine section, position and budget data in one action, and security
        /// users in another. The casual group declares no without-sig member of its own under its
        /// base.
        /// </summary>
        public static string GetSectionandPositionsAndBudget => $"CasualRequest/GetSectionandPositionsAndBudget";
        public static string GetCasualRequestAndSectionPositionSecurityUsers => $"CasualRequest/GetCasualRequestAndSectionPositionSecurityUsers";
        public static string SearchCasualRequest => $"CasualRequest/SearchCasualRequest";


        public static string CasualRequestDetails => $"CasualRequest/GetDetails";

        /// <summary>
        /// A cancel action under the casual base. Casual signatures have their own
        /// CasualRequestSignature base further down.
        /// </summary>
        public static string CancelCasualRequest => $"CasualRequest/CancelRequest";

       
       

        /// <summary>
        /// Only this group builds values from another property. Each dependent getter concatenates
        /// HireCandidateRequest with "/Action" on every read, so a change to the base string
        /// changes all five paths. For example, the search member yields
        /// "HireCandidateRequest/SearchHireCandidateRequest". Because HireCandidateRequest is a
        /// property, not a const, the concatenation runs each time a dependent is read and creates
        /// a new string.
        /// </summary>
        public static string HireCandidateRequest => $"HireCandidateRequest";
        public static string SearchHireCandidateRequest => HireCandidateRequest + "/SearchHireCandidateRequest";
        public static string HireCandidateRequestGetDetails => HireCandidateRequest + "/GetDetails";
        public static string GetHireCandidateRequestWithOutSigById => HireCandidateRequest + "/GetWithOutSigById";
        /// <summary>
        /// Looks up a section code by new-employees request code, but it is reached through the
        /// hire-candidate base.
        /// </summary>
        public static string GetSectionCodeByNewEmployeesRequestCode => HireCandidateRequest + "/GetSectionCodeByNewEmployeesRequestCode";

        /// <summary>
        /// Built the same way as the members above, from the base plus
        /// "/GetForeignerUsersCodeHaveApprovalReq".
        /// </summary>
        public static string GetForeignerUsersCodeHaveApprovalReq => HireCandidateRequest + "/GetForeignerUsersCodeHaveApprovalReq";





        /// <summary>
        /// The casual signature base uses the standard SaveSignature, GetRequestSignaturesByUser
        /// and GetSignatureById actions, and its own list action, GetCasualRequestSignatures.
        /// </summary>
        public static string CasualRequestSignature => $"CasualRequestSignature";
        public static string SaveCasualRequestSignature => $"CasualRequestSignature/SaveSignature";
        public static string GetCasualRequestSignaturesByUser => $"CasualRequestSignature/GetRequestSignaturesByUser";
        public static string GetCasualRequestsSignaturesById => $"CasualRequestSignature/GetSignatureById";
        public static string GetCasualRequestSignatures => $"CasualRequestSignature/GetCasualRequestSignatures";

        public static string GetCasualRequestWithOutSigById => $"ChangeDayOffRequest/GetWithOutSigById";




        /// <summary>
        /// Monthly-effects requests add sign details and an employee list to the four-part shape.
        /// Their track lookups are under WfEmployeeTrack.
        /// </summary>
        public static string MonthlyEffectsRequest => $"MonthlyEffectsRequest";
        public static string SearchMonthlyEffectsRequest => $"MonthlyEffectsRequest/SearchMonthlyEffectsRequest";
        public static string MonthlyEffectsRequestGetDetails => $"MonthlyEffectsRequest/GetDetails";
        public static string GetMonthlyEffectsWithOutSigById => $"MonthlyEffectsRequest/GetWithOutSigById";
        public static string MonthlyEffectsRequestDetailsForSign => $"MonthlyEffectsRequest/MonthlyEffectsRequestDetailsForSign";
        public static string GetMonthlyEffectEmployees => $"MonthlyEffectsRequest/GetMonthlyEffectEmployees";


        public static string PromotionRequest => $"PromotionRequest";
        /// <summary>
        /// Promotion paths include ConfirmApproval and GetNewAmountTotal, whose property names add
        /// a Promotion prefix that the actions lack.
        /// </summary>
        public static string ConfirmPromotionApproval => $"PromotionRequest/ConfirmApproval";
        public static string GetNewAmountTotalPromotionRequest => $"PromotionRequest/GetNewAmountTotal";
        public static string SearchPromotionRequest => $"PromotionRequest/SearchPromotionRequest";
        public static string PromotionRequestGetDetails => $"PromotionRequest/GetDetails";
        public static string GetPromotionRequestWithOutSigById => $"PromotionRequest/GetWithOutSigById";
        public static string CancelPromotionRequest => $"PromotionRequest/CancelRequest";
        public static string GetPromotionPositionConditionRead => $"PromotionRequest/GetPromotionPositionConditionRead";
        /// <summary>
        /// Two similar salary-details paths exist. This one is
        /// PromotionRequest/GetPromotionEmpSalaryDetailss with a doubled s, and the next-but-one is
        /// WfCommon/GetPromotionEmpSalaryDetails. They differ in base and spelling, so they are
        /// separate addresses.
        /// </summary>
        public static string GetPromotionEmpSalaryDetailss => $"PromotionRequest/GetPromotionEmpSalaryDetailss";
        public static string GetCommonDataPromotion => $"PromotionRequest/GetCommonDataPromotion";
        public static string GetPromotionEmpSalaryDetails =>$"WfCommon/GetPromotionEmpSalaryDetails";
        /// <summary>
        /// The WfCommon action GetEmployeeTrackOverLoadBudget also appears under WfEmployeeTrack,
        /// through the property GetEmpTrackOverLoadBudget. The base is the only difference.
        /// </summary>
        public static string GetEmployeeTrackOverLoadBudget => $"WfCommon/GetEmployeeTrackOverLoadBudget";


        /// <summary>
        /// The promotion signature base uses the standard actions. GetPromotionReasons, declared
        /// last in this block, belongs to PromotionRequest.
        /// </summary>
        public static string PromotionRequestSignature => $"PromotionRequestSignature";
        public static string SavePromotionRequestSignature => $"PromotionRequestSignature/SaveSignature";
        public static string GetPromotionRequestSignaturesByUser => $"PromotionRequestSignature/GetRequestSignaturesByUser";
        public static string GetPromotionRequestSignatureById => $"PromotionRequestSignature/GetSignatureById";
        public static string GetPromotionRequestSignatures => $"PromotionRequestSignature/GetPromotionRequestSignatures";
        public static string GetPromotionReasons => $"PromotionRequest/GetPromotionReasons";


        public static string PenaltyRequest => $"PenaltyRequest";
        public static string SearchPenaltyRequest => $"PenaltyRequest/SearchPenaltyRequest";
        public static string PenaltyRequestGetDetails => $"PenaltyRequest/GetDetails";
        /// <summary>
        /// Penalty details come in two forms, GetDetails and GetDetailsWithDiscountNav. Loan,
        /// fingerprint, resignation and permission groups use a similar GetTotalDetailsWithNav
        /// form.
        /// </summary>
        public static string GetPenaltyRequestDetailsWithDiscountNav => $"PenaltyRequest/GetDetailsWithDiscountNav";
        public static string GetPenaltyRequestWithOutSigById => $"PenaltyRequest/GetWithOutSigById";
        public static string CancelPenaltyRequest => $"PenaltyRequest/CancelRequest";
        /// <summary>
        /// Penalty-specific lookups: days counted per month, a skippable main track, a discount
        /// check and repeat detection, all under PenaltyRequest.
        /// </summary>
        public static string GetPenalitesDaysCountPerMonth => $"PenaltyRequest/GetPenalitesDaysCountPerMonth";
        public static string GetSkippableMainTrack => $"PenaltyRequest/GetSkippableMainTrack";
        public static string CheckDiscount => $"PenaltyRequest/CheckDiscount";
        public static string PenaltyRepeat => $"PenaltyRequest/PenaltyRepeat";


        public static string PenaltyRequestSignature => $"PenaltyRequestSignature";
        public static string SavePenaltyRequestSignature => $"PenaltyRequestSignature/SaveSignature";
        public static string GetPenaltyRequestSignaturesByUser => $"PenaltyRequestSignature/GetRequestSignaturesByUser";
        public static string GetPenaltyRequestSignatureById => $"PenaltyRequestSignature/GetSignatureById";
        public static string GetPenaltyRequestSignatures => $"PenaltyRequestSignature/GetPenaltyRequestSignature";
        /// <summary>
        /// The promotion-penalty lookup is declared in the penalty signature block, but it is a
        /// WfCommon action.
        /// </summary>
        public static string GetPromotionPenalty => $"WfCommon/GetPromotionPenalty";


        /// <summary>
        /// Fingerprints outside projects have their own base with a by-id read exposed as
        /// GetFingerAreaLogById. Its value is "FingerprintsOutsideProject/GetById", a generic
        /// action whose meaning comes only from the base.
        /// </summary>
        public static string GetMonthsAndYear => $"FingerPrintRequest/GetMonthsAndYear";
        public static string GetFingerprintsOutsideProject => $"FingerprintsOutsideProject/GetFingerprintsOutsideProject";
        public static string UpdateFingerAreaLogInProjects=> $"FingerprintsOutsideProject/UpdateFingerAreaLogInProjects";
        public static string GetFingerAreaLogById => $"FingerprintsOutsideProject/GetById";


        public static string FingerPrintRequest => $"FingerPrintRequest";
        public static string SearchFingerPrintRequest => $"FingerPrintRequest/SearchFingerPrintRequest";
        public static string FingerPrintRequestGetDetails => $"FingerPrintRequest/GetDetails";
        /// <summary>
        /// The fingerprint request group adds GetTotalDetailsWithNav and a cancel action to the
        /// four-part shape.
        /// </summary>
        public static string GetFingerPrintRequestTotalDetailsWithNav => $"FingerPrintRequest/GetTotalDetailsWithNav";
        public static string GetFingerPrintRequestWithOutSigById => $"FingerPrintRequest/GetWithOutSigById";
        public static string CancelFingerPrintRequest => $"FingerPrintRequest/CancelRequest";

        /// <summary>
        /// A standard signature base for fingerprint requests. The list action is singular,
        /// GetFingerPrintRequestSignature.
        /// </summary>
        public static string FingerPrintRequestSignature => $"FingerPrintRequestSignature";
        public static string SaveFingerPrintRequestSignature => $"FingerPrintRequestSignature/SaveSignature";
        public static string GetFingerPrintRequestSignaturesByUser => $"FingerPrintRequestSignature/GetRequestSignaturesByUser";
        public static string GetFingerPrintRequestSignatureById => $"FingerPrintRequestSignature/GetSignatureById";
        public static string GetFingerPrintRequestSignatures => $"FingerPrintRequestSignature/GetFingerPrintRequestSignature";


        /// <summary>
        /// The compensation-for-rest-day request group follows the four-part shape with a cancel
        /// action, under a base with the long name CompensationRequestForADayOfRest.
        /// </summary>
        public static string CompensationRequestForADayOfRest => $"CompensationRequestForADayOfRest";
        public static string SearchCompensationRequestForADayOfRest => $"CompensationRequestForADayOfRest/SearchCompensationRequestForADayOfRest";
        public static string CompensationRequestForADayOfRestGetDetails => $"CompensationRequestForADayOfRest/GetDetails";
        public static string GetCompensationRequestForADayOfRestWithOutSigById => $"CompensationRequestForADayOfRest/GetWithOutSigById";
        public static string CancelCompensationRequestForADayOfRest => $"CompensationRequestForADayOfRest/CancelRequest";

        /// <summary>
        /// A final-signature attempt under the compensation signature base, separate from the
        /// dedicated final-signature base declared below.
        /// </summary>
        public static string TrySaveFinalSignature => $"CompensationDayOfRestRequestSignature/TrySaveFinalSignature";

        /// <summary>
        /// The property names in this block say CompensationDayOf without Rest, but the base in
        /// every value is CompensationDayOfRestRequestSignature.
        /// </summary>
        public static string CompensationDayOfRequestSignature => $"CompensationDayOfRestRequestSignature";
        public static string SaveCompensationDayOfRequestSignature => $"CompensationDayOfRestRequestSignature/SaveSignature";
        public static string GetCompensationDayOfRequestSignaturesByUser => $"CompensationDayOfRestRequestSignature/GetRequestSignaturesByUser";
        public static string GetCompensationDayOfRequestSignatures => $"CompensationDayOfRestRequestSignature/GetCompensationRequestsSignatures";



        /// <summary>
        /// A separate base for final signatures. Its actions are prefixed Final, such as
        /// SaveFinalSignature and GetRequestFinalSignaturesByUser, so they are distinct from the
        /// ordinary signature actions above.
        /// </summary>
        public static string CompensationRequestFinalDayRestSignature => $"CompensationRequestFinalDayRestSignature";
        public static string SaveCompensationRequestFinalDayRestSignature => $"CompensationRequestFinalDayRestSignature/SaveFinalSignature";
        public static string GetCompensationRequestFinalDayRestSignatureByUser => $"CompensationRequestFinalDayRestSignature/GetRequestFinalSignaturesByUser";
        public static string GetCompensationRequestFinalSigWithDetails => $"CompensationRequestFinalDayRestSignature/GetCompensationRequestFinalSigWithDetails";
        public static string GetCompensationRequestFinalDayRestSignature => $"CompensationRequestFinalDayRestSignature/GetCompensationRequestsFinalSignatures";


        public static string LoanRequest => $"LoanRequest";
        public static string SearchLoanRequest => $"LoanRequest/SearchLoanRequest";
        /// <summary>
        /// An over-budget check for loans under the loan base. Permission requests have a parallel
        /// PermissionRequestIsOverloadBudget action.
        /// </summary>
        public static string LoanRequestIsOverloadBudget => $"LoanRequest/LoanRequestIsOverloadBudget";
        
        public static string LoanRequestGetDetails => $"LoanRequest/GetDetails";
        public static string GetLoanRequestTotalDetailsWithNav => $"LoanRequest/GetTotalDetailsWithNav";
        public static string GetLoanRequestWithOutSigById => $"LoanRequest/GetWithOutSigById";
        public static string CancelLoanRequest => $"LoanRequest/CancelRequest";
        /// <summary>
        /// Loan lookups for split type and total employee salary stay under LoanRequest. The
        /// loan-type configuration uses the separate LoanType base.
        /// </summary>
        public static string GetLoanTypeSplit => $"LoanRequest/GetLoanTypeSplit";
        public static string GetTotalSalaryForEmployee => $"LoanRequest/GetTotalSalaryForEmployee";


        public static string LoanRequestSignature => $"LoanRequestSignature";
        public static string SaveLoanRequestSignature => $"LoanRequestSignature/SaveSignature";
        public static string GetLoanRequestSignaturesByUser => $"LoanRequestSignature/GetRequestSignaturesByUser";
        public static string GetLoanRequestSignatureById => $"LoanRequestSignature/GetSignatureById";
        public static string GetLoanRequestSignatures => $"LoanRequestSignature/GetLoanRequestsSignature";
        /// <summary>
        /// Besides the standard actions, the loan signature base has PrepareLoanRequestsSignatures.
        /// Its list action is GetLoanRequestsSignature, singular.
        /// </summary>
        public static string PrepareLoanRequestsSignatures => $"LoanRequestSignature/PrepareLoanRequestsSignatures";



        public static string ResignationRequest => $"ResignationRequest";
        public static string SearchResignationRequest => $"ResignationRequest/SearchResignationRequest";
        
        public static string ResignationRequestGetDetails => $"ResignationRequest/GetDetails";
        /// <summary>
        /// Resignation requests have both GetDetails and GetFullDetails, plus
        /// GetTotalDetailsWithNav. These are three separate actions on the same base.
        /// </summary>
        public static string ResignationRequestGetFullDetails => $"ResignationRequest/GetFullDetails";
        public static string GetResignationRequestTotalDetailsWithNav => $"ResignationRequest/GetTotalDetailsWithNav";
        public static string GetResignationRequestWithOutSigById => $"ResignationRequest/GetWithOutSigById";
        public static string CancelResignationRequest => $"ResignationRequest/CancelRequest";


        public static string ResignationRequestSignature => $"ResignationRequestSignature";
        public static string SaveResignationRequestSignature => $"ResignationRequestSignature/SaveSignature";
        public static string GetResignationRequestSignaturesByUser => $"ResignationRequestSignature/GetRequestSignaturesByUser";
        public static string GetResignationRequestSignatureById => $"ResignationRequestSignature/GetSignatureById";
        public static string GetResignationRequestSignatures => $"ResignationRequestSignature/GetResignationRequestsSignatures";

        /// <summary>
        /// Disclaimer signatures use their own base, and their action names all carry the word
        /// Disclaimer, for example SaveDisclaimerSignature. This sets them apart from the generic
        /// SaveSignature used by most signature bases.
        /// </summary>
        public static string DisclaimerRequestSignature => $"DisclaimerRequestSignature";
        public static string SaveDisclaimerRequestSignature => $"DisclaimerRequestSignature/SaveDisclaimerSignature";
        public static string GetDisclaimerRequestSignaturesByUser => $"DisclaimerRequestSignature/GetDisclaimerRequestSignaturesByUser";
        public static string GetDisclaimerRequestSignatureById => $"DisclaimerRequestSignature/GetDisclaimerSignatureById";
        public static string GetDisclaimerRequestSignatures => $"DisclaimerRequestSignature/GetDisclaimerRequestsSignatures";

        



        public static string PermissionRequest => $"PermissionRequest";
        public static string PermissionRequestIsOverloadBudget => $"PermissionRequest/PermissionRequestIsOverloadBudget";
        public static string SearchPermissionRequest => $"PermissionRequest/SearchPermissionRequest";
        public static string PermissionRequestGetDetails => $"PermissionRequest/GetDetails";
        /// <summary>
        /// Two permission detail reads with navigation, one for saving and one with employee info,
        /// alongside GetDetails, GetFullDetails and GetTotalDetailsWithNav.
        /// </summary>
        public static string GetDetailsForSaveNavigation => $"PermissionRequest/GetDetailsForSaveNavigation";
        public static string GetDetailsWithEmployeeINfoNavigation => $"PermissionRequest/GetDetailsWithEmployeeINfoNavigation";

        public static string PermissionRequestGetFullDetails => $"PermissionRequest/GetFullDetails";
        public static string GetPermissionRequestTotalDetailsWithNav => $"PermissionRequest/GetTotalDetailsWithNav";
        public static string GetPermissionRequestWithOutSigById => $"PermissionRequest/GetWithOutSigById";
        public static string CancelPermissionRequest => $"PermissionRequest/CancelRequest";


        public static string PermissionRequestSignature => $"PermissionRequestSignature";
        public static string SavePermissionRequestSignature => $"PermissionRequestSignature/SaveSignature";
        public static string GetPermissionRequestSignaturesByUser => $"PermissionRequestSignature/GetRequestSignaturesByUser";
        public static string GetPermissionRequestSignatureById => $"PermissionRequestSignature/GetSignatureById";
        public static string GetPermissionRequestSignatures => $"PermissionRequestSignature/GetPermissionRequestsSignatures";
        /// <summary>
        /// Declared in the signature block, but it posts a permission list under the
        /// PermissionRequest base.
        /// </summary>
        public static string PostListPermissionRequest => $"PermissionRequest/PostListPermissionRequest";



        public static string OverTimeRequest => $"OverTimeRequest";
        public static string SearchOverTimeRequest => $"OverTimeRequest/SearchOverTimeRequest";

        public static string OverTimeRequestGetDetails => $"OverTimeRequest/GetDetails";
        public static string OverTimeRequestGetFullDetails => $"OverTimeRequest/GetFullDetails";
        /// <summary>
        /// The property says ByEmpIdAndDate, but the action is OverTimeRequest/GetOvertimeType. It
        /// is a separate path from OvertimeType/GetOvertimeTypebyEmpId further down.
        /// </summary>
        public static string GetOvertimeTypebyEmpIdAndDate => $"OverTimeRequest/GetOvertimeType";
        public static string GetOverTimeRequestTotalDetailsWithNav => $"OverTimeRequest/GetTotalDetailsWithNav";
        public static string GetOverTimeRequestWithOutSigById => $"OverTimeRequest/GetWithOutSigById";
        public static string CancelOverTimeRequest => $"OverTimeRequest/CancelRequest";
        public static string PrepareOverTimeRequest => $"OverTimeRequest/PrepareOverTimeRequest";
        /// <summary>
        /// A generic property name bound to overtime: the value is
        /// "OverTimeRequest/GetDetailsForSign". Other groups' sign-detail actions carry their own
        /// prefixes.
        /// </summary>
        public static string GetDetailsForSign => $"OverTimeRequest/GetDetailsForSign";
        public static string GetEmployeeInfoForOverTimeRequest => $"OverTimeRequest/GetEmployeeInfo";
        /// <summary>
        /// Both employee info and the employee's track overtime-hours count stay under the overtime
        /// request base.
        /// </summary>
        public static string GetEmployeeTrackOverTimeHoursCount => $"OverTimeRequest/GetEmployeeTrackOverTimeHoursCount";


        public static string OverTimeRequestSignature => $"OverTimeRequestSignature";
        public static string SaveOverTimeRequestSignature => $"OverTimeRequestSignature/SaveSignature";
        public static string GetOverTimeRequestSignaturesByUser => $"OverTimeRequestSignature/GetRequestSignaturesByUser";
        public static string GetOverTimeRequestSignatureById => $"OverTimeRequestSignature/GetSignatureById";
        public static string GetOverTimeRequestSignatures => $"OverTimeRequestSignature/GetOverTimeRequestsSignatures";

        /// <summary>
        /// The final-signature members for overtime share the OverTimeRequestFinalSignature base,
        /// but no base-only property is declared for it. Its by-request list action is
        /// GetFinalSignaturesByRequest.
        /// </summary>
        public static string SaveOverTimeRequestFinalSignature => $"OverTimeRequestFinalSignature/SaveOverTimeFinalSignature";
        public static string GetOverTimeRequestFinalSignaturesByUser => $"OverTimeRequestFinalSignature/GetOverTimeRequestFinalSignaturesByUser";
        public static string GetOverTimeRequestFinalSignatureById => $"OverTimeRequestFinalSignature/GetFinalSignatureById";
        public static string GetOverTimeRequestFinalSignatures => $"OverTimeRequestFinalSignature/GetFinalSignaturesByRequest";
        public static string PrepareOverTimeRequestFinalSignature => $"OverTimeRequestFinalSignature/PrepareOverTimeRequestFinalSignature";
        /// <summary>
        /// Final overtime calculation for employees is reached through the final-signature base,
        /// not the request base.
        /// </summary>
        public static string CalculateEmployeesOvertimeFinal => $"OverTimeRequestFinalSignature/CalculateEmployeesOvertimeFinal";



        /// <summary>
        /// Configuration lookups start here. Most are a base segment plus a Get...Search action,
        /// for example "VehicleType/GetVehicleTypeSearch".
        /// </summary>
        public static string VehicleType => $"VehicleType";
        public static string GetVehicleTypeSearch => $"VehicleType/GetVehicleTypeSearch";

        public static string Direction => $"Direction";
        public static string GetDirectionSearch => $"Direction/GetDirectionSearch";


        public static string MaintenanceType => $"MaintenanceType";
        public static string GetMaintenanceTypeSearch => $"MaintenanceType/GetMaintenanceTypeSearch";

        public static string GeneralRequestType => $"GeneralRequestType";
        public static string GetGeneralRequestTypeSearch => $"GeneralRequestType/GetGeneralRequestTypeSearch";
        /// <summary>
        /// The request-type track lookup for general requests sits under GeneralRequestType, not
        /// under WfTrack.
        /// </summary>
        public static string GetRequestTypeTrack => $"GeneralRequestType/GetRequestTypeTrack";




        public static string BonusType => $"BonusType";
        public static string GetBonusTypeSearch => $"BonusType/GetBonusTypeSearch";
        public static string GetBonusType => $"BonusType/GetBonusType";
        /// <summary>
        /// Bonus types expose a penalty-related read, GetBonusTypePenalty. This is a different base
        /// from the wfCommon bonus-type lookups in the bonus request block.
        /// </summary>
        public static string GetBonusTypePenalty => $"BonusType/GetBonusTypePenalty";


        public static string CircularsDecisionType => $"CircularsDecisionType";
        public static string GetCircularsDecisionTypeSearch => $"CircularsDecisionType/GetCircularsDecisionTypeSearch";
        public static string GetCircularsDecisionType => $"CircularsDecisionType/GetCircularsDecisionType";

        public static string CircularsDecision => $"CircularsDecision";
        public static string GetCircularsDecisionSearch => $"CircularsDecision/GetCircularsDecisionSearch";
        
        public static string GetCircularsDecision => $"CircularsDecision/GetCircularsDecision";
        /// <summary>
        /// Circulars and decisions add an employee search, a resend-email action, a read marker and
        /// notifications, all under CircularsDecision.
        /// </summary>
        public static string GetCircularsDecisionEmployeesSearch => $"CircularsDecision/GetCircularsDecisionEmployeesSearch";

        public static string ResendEmailCircularsDecision => $"CircularsDecision/ResendEmailCircularsDecision";
        public static string MarkIsRead => $"CircularsDecision/MarkIsRead";
        public static string GetCircularsDecisionNotifications => $"CircularsDecision/GetCircularsDecisionNotifications";
        
        public static string GetCircularsDecisionEmployee => $"CircularsDecision/GetCircularsDecisionEmployee";

        public static string RequestType => $"RequestType";
        public static string GetRequestTypeSearch => $"RequestType/GetRequestTypeSearch";
        /// <summary>
        /// The RequestType base carries list, search, settings, academic filters, contract groups
        /// and notification-email setup actions. GetRequestTypes, GetRequestTypeList and
        /// GetRequestTypeData are three distinct actions.
        /// </summary>
        public static string GetRequestTypes => $"RequestType/GetRequestTypes";
        public static string GetRequestTypeList => $"RequestType/GetRequestTypeList";

        /// <summary>
        /// Reads a request type together with its groups, as a separate action from the plain type
        /// reads.
        /// </summary>
        public static string GetByIdWithGroups => $"RequestType/GetByIdWithGroups";

        public static string GetRequestTypesWithoutAcademic => $"RequestType/GetRequestTypesWithoutAcademic";
        public static string GetRequestTypesAcademic => $"RequestType/GetRequestTypesAcademic";
        public static string GetRequestsSettings => $"RequestType/GetRequestsSettings";
        public static string SaveRequestsSettings => $"RequestType/SaveRequestsSettings";
        public static string GetRequestTypeData => $"RequestType/GetRequestTypeData";
        public static string GetSubContractGroups => $"RequestType/GetSubContractGroups";
        public static string GetSubContractGroupsAll => $"RequestType/GetSubContractGroupsAll";
        /// <summary>
        /// A test-email action under RequestType, separate from the save and send
        /// notification-setup actions below.
        /// </summary>
        public static string TestSendEmailTo => $"RequestType/TestSendEmailTo";


        /// <summary>
        /// The trailing spaces after this line are outside the string and do not change the value.
        /// </summary>
        public static string SaveSendNotificationEmailSetup => $"RequestType/SaveSendNotificationEmailSetup";  
        public static string SendNotificationEmailSetup => $"RequestType/SendNotificationEmailSetup";  


        public static string GetRequestTypesByIsAffectOnHR => $"RequestType/GetRequestTypesByIsAffectOnHR";

        /// <summary>
        /// Closing dates are saved per request type here, and exceptions to closing have their own
        /// RequestTypeClosingException base further down.
        /// </summary>
        public static string SaveRequestTypesClosingDate => $"RequestType/SaveRequestTypesClosingDate";


        public static string MonthlyEffectType => $"MonthlyEffectType";
        public static string GetMonthlyEffectTypeSearch => $"MonthlyEffectType/GetMonthlyEffectTypeSearch";
        public static string GetMonthlyEffectTypeRequest => $"MonthlyEffectType/GetMonthlyEffectTypeRequest";
        /// <summary>
        /// Monthly-effect types have four request-side reads: with closing, without closing,
        /// working hours without closing, and by request type. Each is a separate action.
        /// </summary>
        public static string GetMonthlyEffectTypeRequestWithOutClosing => $"MonthlyEffectType/GetMonthlyEffectTypeRequestWithOutClosing";
        public static string GetMonthlyEffectTypeRequestWorkingHoursWithOutClosing => $"MonthlyEffectType/GetMonthlyEffectTypeRequestWorkingHoursWithOutClosing";
        public static string GetMonthlyEffectTypeByRequestType => $"MonthlyEffectType/GetMonthlyEffectTypeByRequestType";
        /// <summary>
        /// The property is GetFactorTypeAndBandSalary, but the action adds List:
        /// WfCommon/GetFactorTypeAndBandSalaryList.
        /// </summary>
        public static string GetFactorTypeAndBandSalary => $"WfCommon/GetFactorTypeAndBandSalaryList";




        public static string LetterType => $"LetterType";
        public static string GetLetterTypeSearch => $"LetterType/GetLetterTypeSearch";

        public static string LetterAuthority => $"LetterAuthority";
        public static string GetLetterAuthoritySearch => $"LetterAuthority/GetLetterAuthoritySearch";

        public static string MissionPlace => $"MissionPlace";
        public static string GetMissionPlaceSearch => $"MissionPlace/GetMissionPlaceSearch";
        /// <summary>
        /// Mission places can be read by level, by level-of-level and as a lookup, each a distinct
        /// action under MissionPlace.
        /// </summary>
        public static string GetMissionPlaceByLevel => $"MissionPlace/GetMissionPlaceByLevel";
        public static string GetMissionPlaceLevelByLevel => $"MissionPlace/GetMissionPlaceLevelByLevel";
        public static string GetMissionPlaceLookUp => $"MissionPlace/GetMissionPlaceLookUp";

        public static string ResidenceType => $"ResidenceType";
        /// <summary>
        /// The by-id read for residence types uses the action GetType. TypeResidencyFees below uses
        /// the same action name under its own base.
        /// </summary>
        public static string GetResidenceTypeById => $"ResidenceType/GetType";
        public static string GetResidenceTypeSearch => $"ResidenceType/GetResidenceTypeSearch";
        /// <summary>
        /// The property is ResidenceTypeList, but the action is GetResidenceType.
        /// </summary>
        public static string ResidenceTypeList => $"ResidenceType/GetResidenceType";

        public static string GetResidenceTypesbyEditable => $"ResidenceType/GetResidenceTypesbyEditable";

        public static string GetResidenceTypesThatHaveDifferentTrack => $"ResidenceType/GetResidenceTypesThatHaveDifferentTrack";




        /// <summary>
        /// The plural property CostCenters returns the singular base "CostCenter". Other members of
        /// this group add actions to that base.
        /// </summary>
        public static string CostCenters => $"CostCenter";
        public static string GetCostCenter => $"CostCenter/GetCostCenter";
        public static string GetCostCenterSearch => $"CostCenter/GetCostCenterSearch";

        /// <summary>
        /// HR and employee variants of the cost-center read are separate actions under the same
        /// base.
        /// </summary>
        public static string GetCostCenterHr => $"CostCenter/GetCostCenterHr";

        public static string GetCostCenterEmployee => $"CostCenter/GetCostCenterEmployee";



        public static string FingerPrintType => $"FingerPrintType";
        public static string GetFingerPrintType => $"FingerPrintType/GetFingerPrintType";
        public static string GetFingerPrintTypeSearch => $"FingerPrintType/GetFingerPrintTypeSearch";
        
        public static string TypeResidencyFees => $"TypeResidencyFees";
        public static string GetTypeResidencyFeesById => $"TypeResidencyFees/GetType";
        /// <summary>
        /// TypeResidencyFeesList maps to GetTypeResidencyFees, and the list save action is SaveList
        /// under the same base.
        /// </summary>
        public static string TypeResidencyFeesList => $"TypeResidencyFees/GetTypeResidencyFees";
        public static string GetTypeResidencyFeesSearch => $"TypeResidencyFees/GetTypeResidencyFeesSearch";
        public static string TypeResidencyFeesSaveList => $"TypeResidencyFees/SaveList";


        public static string FinancialPaymentType => $"FinancialPaymentType";
        public static string GetFinancialPaymentTypeSearch => $"FinancialPaymentType/GetFinancialPaymentTypeSearch";
        public static string GetFinancialPaymentTypeRelated => $"FinancialPaymentType/GetFinancialPaymentTypeRelated";
        /// <summary>
        /// Several configuration groups have a ...ThatHaveDifferentTrack read. This one is for
        /// financial payment types, and residence types have a matching action under their own
        /// base.
        /// </summary>
        public static string GetFinancialPaymentTypeThatHaveDifferentTrack => $"FinancialPaymentType/GetFinancialPaymentTypeThatHaveDifferentTrack";
       

        /// <summary>
        /// The property names are plural but the base is singular: CompensationAllowanceTypes gives
        /// "CompensationAllowanceType". GetCompensationAllowanceTypes gives
        /// "CompensationAllowanceType/CompensationAllowanceTypes", an action without a Get prefix.
        /// </summary>
        public static string CompensationAllowanceTypes => $"CompensationAllowanceType";
        public static string GetCompensationAllowanceTypesSearch => $"CompensationAllowanceType/GetCompensationAllowanceTypeSearch";
        public static string GetCompensationAllowanceTypes => $"CompensationAllowanceType/CompensationAllowanceTypes";
        public static string RequestTypeClosingException => $"RequestTypeClosingException";
        public static string GetRequestTypeClosingExceptionSearch => $"RequestTypeClosingException/GetRequestTypeClosingExceptionSearch";


        /// <summary>
        /// A second block of WfCommon lookups: factor types, installments, calculation numbers,
        /// years, user-name display, salary bands, request-count limits, currencies, related
        /// requests, scholarship targets and contracts.
        /// </summary>
        public static string GetFactorTypeList => $"WfCommon/GetFactorTypeList";
        public static string GetFactorTypeById => $"WfCommon/GetFactorTypeById";
        public static string GetInstallmentTypes => $"WfCommon/GetInstallmentTypes";
        public static string GetCalculationNumber => $"WfCommon/GetCalculationNumber";
        public static string GetNextYears => $"WfCommon/GetNextYears";
        public static string GetDisplayUserNameType => $"WfCommon/GetDisplayUserNameType";
        public static string GetAllBandSalary => $"WfCommon/GetAllBandSalary";
        public static string GetMaxRequestCountType => $"WfCommon/GetMaxRequestCountType";
        public static string GetCurrencies => $"WfCommon/GetCurrencies";
        public static string GetRelatedRequest => $"WfCommon/GetRelatedRequest";
        public static string GetScholarshipFor => $"WfCommon/GetScholarshipFor";
        public static string GetContracts => $"WfCommon/GetContracts";
       
        /// <summary>
        /// A common signature-state read under WfCommon that does not name a request type in its
        /// path.
        /// </summary>
        public static string GetCommonRequestSignatureState => $"WfCommon/GetCommonRequestSignatureState";



        public static string LoanType => $"LoanType";
        public static string GetLoanType => $"LoanType/GetLoanType";
        public static string GetLoanTypeSearch => $"LoanType/GetLoanTypeSearch";
        /// <summary>
        /// The by-id property is GetByLoanTypeById and its action is spelled the same way,
        /// GetByLoanTypeById.
        /// </summary>
        public static string GetByLoanTypeById => $"LoanType/GetByLoanTypeById";
        public static string GetLoanTypeDetail => $"LoanType/GetLoanTypeDetail";
        public static string GetLoanTypes => $"LoanType/GetLoanTypes";


        public static string PenaltyType => $"PenaltyType";
        public static string GetPenaltyType => $"PenaltyType/GetPenaltyType";
        public static string GetPenaltyTypeSearch => $"PenaltyType/GetPenaltyTypeSearch";
        /// <summary>
        /// Penalties for a request are read through the PenaltyType base with the action spelled
        /// GetPenalitiesRequest.
        /// </summary>
        public static string GetPenalitiesRequest => $"PenaltyType/GetPenalitiesRequest";

        public static string PermissionsTypeConfig => $"PermissionsTypeConfig";
        public static string GetPermissionsTypes => $"PermissionsTypeConfig/GetPermissionsTypes";
       
        /// <summary>
        /// Permission type lists come in three forms: plain, with the different-track check, and
        /// filtered to those shown in vacation requests.
        /// </summary>
        public static string GetPermissionsTypesWithCheckDifferentTrack => $"PermissionsTypeConfig/GetPermissionsTypesWithCheckDifferentTrack";
        public static string GetPermissionsTypesIsShowInVacationsReq => $"PermissionsTypeConfig/GetPermissionsTypesIsShowInVacationsReq";

        public static string OvertimeEventType => $"OvertimeEventType";
        public static string GetOvertimeEventTypeSearch => $"OvertimeEventType/GetOvertimeEventTypeSearch";


        public static string OvertimeType => $"OvertimeType";
        public static string GetOvertimeTypeSearch => $"OvertimeType/GetOvertimeTypeSearch";
        /// <summary>
        /// The property is GetFactorByovertimeType, but the action is simply GetFactor under
        /// OvertimeType.
        /// </summary>
        public static string GetFactorByovertimeType => $"OvertimeType/GetFactor";
        public static string GetOvertimeTypebyEmpId => $"OvertimeType/GetOvertimeTypebyEmpId";


        public static string WfTrack => $"WfTrack";
        public static string DeleteTrack => $"WfTrack/DeleteTrack";
        public static string GetSearchWfTrack => $"WfTrack/GetWfTrackSearch";
        /// <summary>
        /// Track editing uses GetForSave to load and SaveTrack to store under WfTrack. The
        /// employee, other-employee and user track groups below repeat the GetForSave, SaveTrack
        /// and DeleteTrack pattern under their own bases.
        /// </summary>
        public static string GetForSaveTrack => $"WfTrack/GetForSave";
        public static string CheckTrackOptions => $"WfTrack/CheckTrackOptions";
        /// <summary>
        /// The spelling Addtional is used in both the property and the action, AddtionalTrack.
        /// </summary>
        public static string GetAddtionalTrack => $"WfTrack/AddtionalTrack";

        /// <summary>
        /// The list action contains an underscore, TrackMaxDays_Read.
        /// </summary>
        public static string TrackMaxDaysLst => $"WfTrack/TrackMaxDays_Read";

        /// <summary>
        /// The property is AddtrackMaxDays, plural with a lower-case t, but the action is
        /// AddTrackMaxDay, singular.
        /// </summary>
        public static string AddtrackMaxDays => $"WfTrack/AddTrackMaxDay";
        public static string EditTrackMaxDay => $"WfTrack/EditTrackMaxDay";
        public static string RemoveTrackMaxDays => $"WfTrack/RemoveTrackMaxDays";
        public static string GetTracksByRequestTypeisOverload => $"WfTrack/GetTracksByRequestTypeisOverload";
        public static string GetAppraisalTracksByRequestType => $"WfTrack/GetAppraisalTracksByRequestType";
        public static string GetAppraisalTracksPromotionByRequestType => $"WfTrack/GetAppraisalTracksPromotionByRequestType";
        public static string GetLevelsByRequestType=> $"WfTrack/GetLevelsByRequestType";

        /// <summary>
        /// Copying and saving tracks are separate actions. Appraisal and level lookups by request
        /// type sit just above them under the same WfTrack base.
        /// </summary>
        public static string CopyTrack => $"WfTrack/CopyTrack";
        public static string SaveTrack => $"WfTrack/SaveTrack";




        public static string DocumentType => $"DocumentType";
        public static string GetGridDocumentTypes => $"DocumentType/GetGridDocumentTypes";


        public static string ContractConfiguration => $"ContractConfiguration";
        /// <summary>
        /// The property is GetContractConfigurations, but the action is spelled
        /// GetGraidContractConfigurations.
        /// </summary>
        public static string GetContractConfigurations => $"ContractConfiguration/GetGraidContractConfigurations";



        /// <summary>
        /// Project contracts are read by contract code and saved as a set, both under
        /// ContractConfiguration.
        /// </summary>
        public static string GetProjectContractByContractCode => $"ContractConfiguration/GetProjectContractByContractCode";
        public static string SaveProjectContracts => $"ContractConfiguration/SaveProjectContracts";





        public static string WfEmployeeTrack => $"WfEmployeeTrack";
        public static string GetSearchWfEmployeeTrack => $"WfEmployeeTrack/GetWfEmployeeTrackSearch";
        public static string GetTrackByRequestType => $"WfEmployeeTrack/GetTrackByRequestType";
        /// <summary>
        /// Employee-track reads have several variants under WfEmployeeTrack: plain, with cost
        /// center, with cost center and level, and for monthly effects. The property names add
        /// FromWfEmpTrack to tell them apart from the WfCommon reads of the same name.
        /// </summary>
        public static string GetEmployeeTrackFromWfEmpTrack => $"WfEmployeeTrack/GetEmployeeTrack";
        public static string GetEmpTrackAndCostCenterFromWfEmpTrack => $"WfEmployeeTrack/GetEmployeeTrackAndCostCenter";
        public static string GetEmployeeTrackWithCostCenterAndLevel => $"WfEmployeeTrack/GetEmployeeTrackWithCostCenterAndLevel";
        public static string GetEmpTrackAndCostCenterForMonthlyEffectsReq => $"WfEmployeeTrack/GetEmpTrackAndCostCenterForMonthlyEffectsReq";
        public static string GetMonthlyEffectsRequestTrackByType => $"WfEmployeeTrack/GetMonthlyEffectsRequestTrackByType";
        public static string GetPermissionRequestTrackByType => $"WfEmployeeTrack/GetPermissionRequestTrackByType";
        public static string GetForSaveWfEmpTrack => $"WfEmployeeTrack/GetForSave";
        public static string SaveWfEmployeeTrack => $"WfEmployeeTrack/SaveTrack";
        /// <summary>
        /// DeleteTrack appears as the action under WfTrack, WfEmployeeTrack, WfOtherEmployeeTrack
        /// and UserRequestTrack. Each property fixes one of those bases.
        /// </summary>
        public static string DeleteEmployeeTrack => $"WfEmployeeTrack/DeleteTrack";
        public static string CheckEmployeesHaveTrack => $"WfEmployeeTrack/CheckEmployeesHaveTrack";
        /// <summary>
        /// Saving by section is a separate action, SaveBySection, from the per-employee SaveTrack
        /// above.
        /// </summary>
        public static string SaveWfEmpTrackBySection => $"WfEmployeeTrack/SaveBySection";
        public static string RequestTypesDetails => $"WfEmployeeTrack/RequestTypesDetails";
        public static string RequestTypesForSectionsDetails => $"WfEmployeeTrack/RequestTypesForSectionsDetails";
        public static string GetEmpTrackOverLoadBudget => $"WfEmployeeTrack/GetEmployeeTrackOverLoadBudget";

       


        public static string KeepingType => $"KeepingType";
        public static string GetKeepingType => $"KeepingType/GetKeepingType";
        public static string GetKeepingTypeSearch => $"KeepingType/GetKeepingTypeSearch";






        /// <summary>
        /// The band-salary configuration edits a list in one action. The assignment band-salary
        /// read is also under this base.
        /// </summary>
        public static string BasisConfiguration => $"BasisConfiguration";
        public static string EditListBandSalaryConfiguration => $"BasisConfiguration/EditListBandSalaryConfiguration";
        public static string GetBandSalaryConfigurationSearch => $"BasisConfiguration/GetBandSalaryConfigurationSearch";
        public static string GetAssignmentRequestBandSalary => $"BasisConfiguration/GetAssignmentRequestBandSalary";




        public static string NewHireRequest => $"NewHireRequest";
        public static string SearchNewHireRequest => $"NewHireRequest/SearchNewHireRequest";
        /// <summary>
        /// New-hire requests add keeping, position-condition, document-file, prepare-save and
        /// lookup actions to the four-part shape with cancel.
        /// </summary>
        public static string GetKeepingHireRequest => $"NewHireRequest/GetKeepingHireRequest";
        public static string GetNewHirePositionCondition => $"NewHireRequest/GetNewHirePositionCondition";
        public static string GetDocumentsFilesRead => $"NewHireRequest/GetDocumentsFilesRead";
        public static string NewHireRequestGetDetails => $"NewHireRequest/GetDetails";
        public static string GetNewHireRequestWithOutSigById => $"NewHireRequest/GetWithOutSigById";
        public static string CancelNewHireRequest => $"NewHireRequest/CancelRequest";
        public static string GetNewHireRequestPrepareSave => $"NewHireRequest/GetNewHireRequestPrepareSave";
        public static string GetNewHireRequestLookups => $"NewHireRequest/GetRequestLookups";

        /// <summary>
        /// A new-hire read used before saving a signature, kept under the request base, not the
        /// signature base below.
        /// </summary>
        public static string GetNewHireRequestForSaveSignature => $"NewHireRequest/GetNewHireRequestForSaveSignature";



        /// <summary>
        /// The new-hire signature base follows the standard actions, with the list action
        /// GetNewHireRequestSignatures.
        /// </summary>
        public static string NewHireRequestSignature => $"NewHireRequestSignature";
        public static string SaveNewHireRequestSignature => $"NewHireRequestSignature/SaveSignature";
        public static string GetNewHireRequestSignaturesByUser => $"NewHireRequestSignature/GetRequestSignaturesByUser";
        public static string GetNewHireRequestsSignaturesById => $"NewHireRequestSignature/GetSignatureById";
        public static string GetNewHireRequestSignatures => $"NewHireRequestSignature/GetNewHireRequestSignatures";





        public static string WfOtherEmployeeTrack => $"WfOtherEmployeeTrack";
        /// <summary>
        /// The other-employee search reuses the action name GetWfEmployeeTrackSearch under the
        /// WfOtherEmployeeTrack base. Its save action is SaveOtherTrack, not SaveTrack.
        /// </summary>
        public static string GetOtherEmployeeTrackSearch => $"WfOtherEmployeeTrack/GetWfEmployeeTrackSearch";
       
        public static string GetForSaveOtherEmployeeTrack => $"WfOtherEmployeeTrack/GetForSave";
       
        public static string SaveTrackOtherEmployeeTrack => $"WfOtherEmployeeTrack/SaveOtherTrack";
        public static string DeleteOtherEmployeeTrack => $"WfOtherEmployeeTrack/DeleteTrack";
        public static string GetOtherEmployeeTrackFromOtherEmp => $"WfOtherEmployeeTrack/GetOtherEmployeeTrack";
        public static string GetVacationEmployeeTrack => $"WfOtherEmployeeTrack/GetVacationEmployeeTrack";
        /// <summary>
        /// The expression body is split over two lines. The value is still the single literal on
        /// the next line.
        /// </summary>
        public static string CheckEmployeesHaveTrackOther =>
            $"WfOtherEmployeeTrack/CheckEmployeesHaveTrack";

        /// <summary>
        /// User request tracks use the GetForSave, SaveTrack and DeleteTrack pattern, plus a full
        /// list and a security-group list.
        /// </summary>
        public static string GetAllUserTrack => $"UserRequestTrack/GetAllUserTrack";
        public static string GetForSaveUserRequestTrack => $"UserRequestTrack/GetForSave";
        public static string SaveUserRequestTrack => $"UserRequestTrack/SaveTrack";
        public static string DeleteUserRequestTrack => $"UserRequestTrack/DeleteTrack";
        public static string GetAllSecGroup => $"UserRequestTrack/GetAllSecGroup";

        /// <summary>
        /// Replacement employees are read by sections and saved under the ReplacementEmployee base.
        /// </summary>
        public static string GetReplacementEmployeesBySections => $"ReplacementEmployee/GetReplacementEmployeesBySections";
        public static string SaveReplacementEmployee => $"ReplacementEmployee/SaveReplacementEmployee";
        public static string GetReplacementSections => $"ReplacementEmployee/GetReplacementSections";


        public static string OverTimeSymphonyRequest => $"OverTimeSymphonyRequest";
        public static string SearchOverTimeSymphonyRequest => $"OverTimeSymphonyRequest/SearchOverTimeSymphonyRequest";
       
        public static string OverTimeSymphonyRequestGetDetails => $"OverTimeSymphonyRequest/GetDetails";
      
        public static string GetForSaveOverTimeSymphonyRequest => $"OverTimeSymphonyRequest/GetForSave";
        public static string GetForAddOverTimeSymphonyRequest => $"OverTimeSymphonyRequest/GetForAdd";
        
        /// <summary>
        /// The property says GetAllSigBy..., but the action is GetAllByOverTimeSymphonyRequestId
        /// under the request base.
        /// </summary>
        public static string GetAllSigByOverTimeSymphonyRequest => $"OverTimeSymphonyRequest/GetAllByOverTimeSymphonyRequestId";
        public static string CancelOverTimeSymphonyRequest => $"OverTimeSymphonyRequest/CancelRequest";
        /// <summary>
        /// Budget by section code and employee basic salary are overtime-symphony lookups under the
        /// request base.
        /// </summary>
        public static string GetBudgetDetailsBysectionCode => $"OverTimeSymphonyRequest/GetBudgetDetailsBysectionCode";
        public static string GetEmployeeBasicSalary => $"OverTimeSymphonyRequest/GetEmployeeBasicSalary";
        /// <summary>
        /// Signature-side details for the symphony group use GetDetails under
        /// OverTimeSymphonyRequestSignature, a different path from the request-side GetDetails
        /// above.
        /// </summary>
        public static string OverTimeSymphonyRequestSignatureDetails=> $"OverTimeSymphonyRequestSignature/GetDetails";
        
        public static string GetOverTimeSymphonyRequestSignaturesByUser => $"OverTimeSymphonyRequestSignature/GetRequestSignaturesByUser";
        
        public static string GetForSaveOverTimeSymphonyRequestSignature => $"OverTimeSymphonyRequestSignature/GetForSaveSignature";
        public static string SaveOverTimeSymphonyRequestSignature => $"OverTimeSymphonyRequestSignature/SaveSignature";


        /// <summary>
        /// The property is VacationsRequest, but the base is CombinedVacationsRequest, and every
        /// vacation path here uses that base. The search action is SearchCombinedVacationRequest,
        /// singular.
        /// </summary>
        public static string VacationsRequest => $"CombinedVacationsRequest";
        public static string SearchVacationsRequest => $"CombinedVacationsRequest/SearchCombinedVacationRequest";
        public static string VacationsRequestGetDetails => $"CombinedVacationsRequest/GetDetails";
        public static string GetVacationsRequestWithOutSigById => $"CombinedVacationsRequest/GetWithOutSigById";
        /// <summary>
        /// This member and CancelVacationRequest a few lines below both return
        /// "CombinedVacationsRequest/CancelRequest". Changing one string alone would send callers
        /// of the two properties to different actions.
        /// </summary>
        public static string CancelVacationsRequest => $"CombinedVacationsRequest/CancelRequest";
        public static string PrepareVacationRequest => $"CombinedVacationsRequest/PrepareVacationRequest";
        public static string GetVacationDayOffAndHoliday => $"CombinedVacationsRequest/GetVacationDayOffAndHoliday";
        public static string GetVacationConsumption => $"CombinedVacationsRequest/GetVacationConsumption";
        public static string GetEmployeeVacationBalance => $"CombinedVacationsRequest/GetEmployeeVacationBalance";
        /// <summary>
        /// The vacation balance can be read overall or by type. Both actions are under the
        /// combined-vacations base.
        /// </summary>
        public static string GetEmployeeVacationBalanceByType => $"CombinedVacationsRequest/GetEmployeeVacationBalanceByType";
        
        public static string GetVacationCollectCode => $"CombinedVacationsRequest/GetVacationCollectCode";
        public static string CancelVacationRequest => $"CombinedVacationsRequest/CancelRequest";
        public static string GetVacationToDateIfHaveMaxDaysPerMonth => $"CombinedVacationsRequest/GetVacationToDateIfHaveMaxDaysPerMonth";
        public static string CombinedVacationRequestSignature => $"CombinedVacationsRequestSignature";
        public static string SaveCombinedVacationRequestSignature => $"CombinedVacationsRequestSignature/SaveSignature";
        public static string GetCombinedVacationRequestSignaturesByUser => $"CombinedVacationsRequestSignature/GetRequestSignaturesByUser";
        public static string GetCombinedVacationRequestSignatureById => $"CombinedVacationsRequestSignature/GetSignatureById";
        public static string GetCombinedVacationRequestSignatures => $"CombinedVacationsRequestSignature/GetCombinedVacationsRequestSignature";
        /// <summary>
        /// The ByBranch variant keeps the action GetCombinedVacationsRequestSignature but under the
        /// ClientVacationsRequestSignature base. Only the base separates it from the member above.
        /// </summary>
        public static string GetCombinedVacationRequestSignaturesByBranch => $"ClientVacationsRequestSignature/GetCombinedVacationsRequestSignature";

        public static string GetRequestSignatureByClientUser => $"ClientVacationsRequestSignature/GetRequestSignatureByClientUser";

        public static string GetClientVacationRequestHistory => $"ClientVacationsRequestSignature/GetRequestHistory";

        /// <summary>
        /// Client vacation signatures are prepared with PrepareVacationRequestSignature. The same
        /// action name is used under CombinedVacationsRequestSignature for the non-client flow a
        /// few lines below.
        /// </summary>
        public static string PrepareClientVacationRequestSignature => $"ClientVacationsRequestSignature/PrepareVacationRequestSignature";
        public static string SaveClientVacationRequestSignature => $"ClientVacationsRequestSignature/SaveSignature";


        /// <summary>
        /// Client promotion signatures mirror the client vacation members: a per-client-user read,
        /// history, prepare and save, all under ClientPromotionsRequestSignature.
        /// </summary>
        public static string GetPromotionRequestSignatureByClientUser => $"ClientPromotionsRequestSignature/GetRequestSignatureByClientUser";

        public static string GetClientPromotionRequestHistory => $"ClientPromotionsRequestSignature/GetRequestHistory";

        public static string PrepareClientPromotionRequestSignature => $"ClientPromotionsRequestSignature/PreparePromotionRequestSignature";
        public static string SaveClientPromotionRequestSignature => $"ClientPromotionsRequestSignature/SaveSignature";

        public static string GetPromotionsRequestSignature => $"ClientPromotionsRequestSignature/GetPromotionsRequestSignature";
        /// <summary>
        /// The action name contains an underscore, VacationRequest_ReadBridge, under the
        /// combined-vacations signature base.
        /// </summary>
        public static string VacationRequest_ReadBridge => $"CombinedVacationsRequestSignature/VacationRequest_ReadBridge";
        public static string PrepareVacationRequestSignature => $"CombinedVacationsRequestSignature/PrepareVacationRequestSignature";

        public static string ManpowerBudgetRequest => $"ManpowerBudgetRequest";
        /// <summary>
        /// The manpower search action is named GetManpowerBudgetRequestSearch, unlike the
        /// Search&lt;Name&gt; action most request groups use.
        /// </summary>
        public static string SearchManpowerBudgetRequest => $"ManpowerBudgetRequest/GetManpowerBudgetRequestSearch";
        public static string ManpowerBudgetRequestGetDetails => $"ManpowerBudgetRequest/GetDetails";
        public static string GetManpowerBudgetRequestWithOutSigById => $"ManpowerBudgetRequest/GetWithOutSigById";

        /// <summary>
        /// Position budget by section is read through the manpower base. The overtime-symphony
        /// group has its own GetBudgetDetailsBysectionCode.
        /// </summary>
        public static string GetPositionBudgetBySection => $"ManpowerBudgetRequest/GetPositionBudgetBySection";





        public static string VacationType => $"VacationType";
        /// <summary>
        /// ResignationReason is declared among the vacation-type members but is a separate
        /// base-only value.
        /// </summary>
        public static string ResignationReason => $"ResignationReason";
        public static string GetVacationTypeInfo => $"VacationType/GetVacationTypeInfo";
        public static string GetAllVacationTypesName => $"VacationType/GetAllVacationTypesName";
        public static string SearchVacationType => $"VacationType/SearchVacationType";
        public static string EditVacationType => $"VacationType/EditVacationType";
        /// <summary>
        /// Vacation types have both a bulk edit, EditVacationType, and a single-record edit,
        /// EditSingle.
        /// </summary>
        public static string EditSingleVacationType => $"VacationType/EditSingle";




        /// <summary>
        /// Attendance check-in and check-out raw data is read and updated through the
        /// ChangeInOutAttendance base.
        /// </summary>
        public static string GetTimeCheckInOutPureData => $"ChangeInOutAttendance/GetTimeCheckInOutPureData";
        public static string UpdateTimeCheckInOutPureData => $"ChangeInOutAttendance/UpdateTimeCheckInOutPureData";






        public static string FingerAreaEmployeeRequest => $"FingerAreaEmployeeRequest";
        /// <summary>
        /// The action GetPrepareForSignatureSave also appears under FollowRequest further down. The
        /// base alone decides which one a caller reaches.
        /// </summary>
        public static string GetPrepareForFingerAreaEmployeeSignatureSave => $"FingerAreaEmployeeRequest/GetPrepareForSignatureSave";




        /// <summary>
        /// The follow-request block is written as plain literals, with the same effect as the
        /// interpolated form used elsewhere.
        /// </summary>
        public static string FollowRequest => "FollowRequest";
        public static string GetFollowRequestSearch => "FollowRequest/GetFollowRequestSearch";
        /// <summary>
        /// The property names in this block add an e, as in GetFollowRequesteVisaSearch, but the
        /// actions do not: GetFollowRequestVisaSearch. Visa, air-ticket and salary-advance
        /// follow-ups each have a search and an add action.
        /// </summary>
        public static string GetFollowRequesteVisaSearch => "FollowRequest/GetFollowRequestVisaSearch";
        public static string GetFollowRequesteAirTicketSearch => "FollowRequest/GetFollowRequestAirTicketSearch";
        public static string GetFollowRequesteSalaryAdvanceSearch => "FollowRequest/GetFollowRequestSalaryAdvanceSearch";
        public static string AddFollowRequestVisa => "FollowRequest/AddFollowRequestVisa";
        public static string AddFollowRequestAirTicket => "FollowRequest/AddFollowRequestAirTicket";
        public static string AddFollowRequestSalaryAdvance => "FollowRequest/AddFollowRequestSalaryAdvance";
        /// <summary>
        /// Closing a follow-up is one action shared by all three follow-up kinds, because the value
        /// names no kind.
        /// </summary>
        public static string CloseFollowRequest => "FollowRequest/CloseFollowRequest";
        public static string GetPrepareForSalaryAdvanceSignatureSave => "FollowRequest/GetPrepareForSignatureSave";
        /// <summary>
        /// The property name starts GeFollow, without the t. Its action,
        /// GetMasterRequestsSignatures, is the same action name used by the shared master signature
        /// group, but here it is under the FollowRequest base.
        /// </summary>
        public static string GeFollowRequestsSignatures => "FollowRequest/GetMasterRequestsSignatures";


    }
}
