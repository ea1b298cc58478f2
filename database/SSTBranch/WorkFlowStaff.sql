-- The workflow's staff and money requests (WorkFlow area, BLL.WorkFlow): loans (split parts, type rules and splits),
-- promotions (salary items), resignations and their disclaimers, new hires, penalties, air tickets, monthly effects and
-- store requests (on the shared master requests), with each request's signature table (one row a signatory: Turn 0 the
-- signer's turn, 2 a later step, 1 signed), and the request types' lookups the track and type screens read.
-- WF_LoanType, WF_LoanRequest, WF_PromotionRequest are in Payroll.sql, WF_MasterRequests in Personal.sql; the other
-- request screens (general, residence, financial payment, medical insurance, contracts, targets) keep their rows in the
-- client's workflow web API.

ALTER TABLE WF_LoanRequest ADD LoanArabicAmount NVARCHAR(500) NULL, LoanEnglishAmount NVARCHAR(500) NULL
GO

CREATE TABLE WF_LoanRequestSplitDetail (
    LoanRequestSplitDetailCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    LoanRequestId BIGINT NOT NULL,
    LoanPercentage FLOAT NOT NULL DEFAULT 0,
    DiscountValue FLOAT NOT NULL DEFAULT 0,
    Period INT NULL,
    PYear INT NULL,
    IsInstallment BIT NOT NULL DEFAULT 0,
    InstallmentsCount INT NULL,
    CalculateNumber INT NULL
)
GO

CREATE TABLE WF_LoanTypeDetials (
    LoanTypeDetialsCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    LoanTypeCode INT NULL,
    LoanDependOnCode INT NULL,
    LoanPercentFromSalaryTypeCode INT NULL,
    HiringFromMonthCount INT NULL,
    HiringGuarantorFromMonthCount INT NULL,
    GuaranteeEmployeeCountYear INT NULL,
    GuarantorApprovalRequired BIT NOT NULL DEFAULT 0,
    NoLoanDuringGuaranteeEmployee BIT NOT NULL DEFAULT 0,
    LoanInstallmentsExceedEmployeeContractEnd BIT NOT NULL DEFAULT 0,
    LoanMonthlyStartingFrom INT NULL,
    LoanMonthlyNumberPerMonth INT NULL,
    MaxLoanMonthlyNumberPerYear INT NULL,
    MaxNumberForInstallmentsCount INT NULL,
    LoanMonthlyPercentageFromSalary FLOAT NULL,
    LoanAnnualNumberPerYear INT NULL,
    LoanAnnuaNumberInstallments INT NULL,
    LoansAnnuaMaximumExceedSalary INT NULL,
    LoansAnnuaMaximumExceedAmount DECIMAL(18, 2) NULL,
    MaximumLoanpercent FLOAT NULL,
    RepeatLoan SMALLINT NULL,
    RepeatNumber INT NULL,
    SalaryItems NVARCHAR(500) NULL,
    CanEditLoanDate BIT NOT NULL DEFAULT 0,
    DisplayMonthToStartLoanDeduct BIT NOT NULL DEFAULT 0,
    HasGuarantor BIT NOT NULL DEFAULT 0,
    IsAttachmentRequired BIT NOT NULL DEFAULT 0
)
GO

CREATE TABLE WF_LoanTypeSplit (
    LoanTypeSplitCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    LoanTypeCode INT NOT NULL,
    LoanPercentage FLOAT NOT NULL DEFAULT 0,
    CalculateNumber INT NULL,
    MaxInstallmentsCount INT NULL,
    IsInstallment BIT NOT NULL DEFAULT 0
)
GO

CREATE TABLE WF_LoanRequestSignature (
    LoanRequestSignatureId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    LoanRequestId BIGINT NOT NULL,
    StepNumber INT NOT NULL DEFAULT 0,
    UserId INT NULL,
    UserTypeCode INT NULL,
    Approved TINYINT NOT NULL DEFAULT 0,
    Turn INT NOT NULL DEFAULT 0,
    Closed BIT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE WF_PromotionRequestDetail (
    PromotionRequestDetailCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PromotionRequestCode INT NOT NULL,
    BandCode INT NOT NULL,
    OldAmount DECIMAL(18, 2) NOT NULL DEFAULT 0,
    NewAmount DECIMAL(18, 2) NOT NULL DEFAULT 0
)
GO

CREATE TABLE WF_PromotionRequestSignature (
    PromotionRequestSignatureCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PromotionRequestCode INT NOT NULL,
    StepNumber INT NOT NULL DEFAULT 0,
    UserCode INT NULL,
    UserTypeCode INT NULL,
    Approved TINYINT NOT NULL DEFAULT 0,
    Turn INT NOT NULL DEFAULT 0,
    Closed BIT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE WF_ResignationRequest (
    ResignationRequestCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    ResignationDate DATETIME NOT NULL,
    ResignationDateHijri NVARCHAR(20) NULL,
    PostingDate DATETIME NULL,
    PostingDateHijri NVARCHAR(20) NULL,
    DisclaimerDate DATETIME NULL,
    ResignationReasonCode INT NULL,
    Notes NVARCHAR(MAX) NULL,
    TrackCode INT NOT NULL DEFAULT 0,
    DisclaimerTrackCode INT NOT NULL DEFAULT 0,
    MainType TINYINT NOT NULL DEFAULT 0,
    DepartmentApproval TINYINT NOT NULL DEFAULT 0,
    DisclaimerDepartmentApproval TINYINT NOT NULL DEFAULT 0,
    HRApproval TINYINT NOT NULL DEFAULT 0,
    Closed BIT NULL,
    CancelRequestNumber INT NULL,
    AttachementFilePath NVARCHAR(500) NULL,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreationDate DATETIME NOT NULL,
    CreationDateHijri NVARCHAR(20) NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL,
    ModificationDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE WF_ResignationRequestSignature (
    ResignationRequestSignatureCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ResignationRequestCode INT NOT NULL,
    StepNumber INT NOT NULL DEFAULT 0,
    UserCode INT NOT NULL DEFAULT 0,
    UserTypeCode INT NULL,
    Approved TINYINT NOT NULL DEFAULT 0,
    Turn TINYINT NOT NULL DEFAULT 0,
    Closed BIT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE WF_DisclaimerRequestSignature (
    DisclaimerRequestSignatureCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ResignationRequestCode INT NOT NULL,
    StepNumber INT NOT NULL DEFAULT 0,
    UserCode INT NOT NULL DEFAULT 0,
    UserTypeCode INT NULL,
    Approved TINYINT NOT NULL DEFAULT 0,
    Turn TINYINT NOT NULL DEFAULT 0,
    Closed BIT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE WF_NewHireRequest (
    NewHireRequestCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    TrackCode INT NOT NULL DEFAULT 0,
    LocationCode INT NULL,
    DivisionCode NVARCHAR(20) NULL,
    DepartmentCode NVARCHAR(20) NULL,
    SectionCode NVARCHAR(20) NULL,
    ForeignerUserCode INT NULL,
    FileName NVARCHAR(500) NULL,
    EmployeeImage VARBINARY(MAX) NULL,
    MainType TINYINT NOT NULL DEFAULT 0,
    DepartmentApproval TINYINT NOT NULL DEFAULT 0,
    Closed BIT NULL,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreationDate DATETIME NOT NULL,
    CreationDateHijri NVARCHAR(20) NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL,
    ModificationDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE WF_NewHireRequestSignature (
    NewHireRequestSignatureCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    NewHireRequestCode INT NOT NULL,
    StepNumber INT NOT NULL DEFAULT 0,
    UserCode INT NULL,
    UserTypeCode INT NULL,
    Approved TINYINT NOT NULL DEFAULT 0,
    Turn INT NOT NULL DEFAULT 0,
    Closed BIT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL
)
GO

-- The new employees requests live in the client's workflow web API; the layout's notice count reads their signatures here.
CREATE TABLE WF_NewEmployeesRequestSignature (
    NewEmployeesRequestSignatureCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    NewEmployeesRequestCode INT NOT NULL,
    StepNumber INT NOT NULL DEFAULT 0,
    UserCode INT NULL,
    Turn INT NOT NULL DEFAULT 0,
    Closed BIT NULL
)
GO

CREATE TABLE WF_PenaltyRequest (
    PenaltyRequestCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    PenaltyTypeCode INT NULL,
    PenaltyDate DATETIME NULL,
    PenaltyDateHijri NVARCHAR(20) NULL,
    DiscountByDay DECIMAL(18, 2) NULL,
    DiscountByValue DECIMAL(18, 2) NULL,
    RepeatNumber INT NULL,
    Notes NVARCHAR(MAX) NULL,
    TrackCode INT NOT NULL DEFAULT 0,
    MainType TINYINT NOT NULL DEFAULT 0,
    CancelRequestNumber INT NULL,
    DepartmentApproval TINYINT NOT NULL DEFAULT 0,
    Closed BIT NULL,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreationDate DATETIME NULL,
    CreationDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE WF_PenaltyRequestSignature (
    PenaltyRequestSignatureCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PenaltyRequestCode INT NOT NULL,
    StepNumber INT NOT NULL DEFAULT 0,
    UserCode INT NULL,
    UserTypeCode INT NULL,
    Approved TINYINT NOT NULL DEFAULT 0,
    Turn TINYINT NOT NULL DEFAULT 0,
    Closed BIT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE WF_AirTicketRequestSignature (
    AirTicketRequestSignatureCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    AirTicketRequestCode INT NOT NULL,
    AirTicketConditionCode INT NULL,
    StepNumber INT NOT NULL DEFAULT 0,
    UserCode INT NULL,
    UserTypeCode INT NULL,
    AmountBalance DECIMAL(18, 2) NULL,
    AmountAgreement DECIMAL(18, 2) NULL,
    Approved TINYINT NOT NULL DEFAULT 0,
    Turn TINYINT NOT NULL DEFAULT 0,
    Closed BIT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL
)
GO

-- The master requests' signatures (monthly effects, store, general and the other master requests).
IF OBJECT_ID(N'WF_MasterRequestsSignature', 'U') IS NULL
CREATE TABLE WF_MasterRequestsSignature (
    MasterRequestSignatureCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    MasterRequestCode INT NOT NULL,
    StepNumber INT NOT NULL DEFAULT 0,
    UserCode INT NOT NULL DEFAULT 0,
    UserTypeCode INT NULL,
    Approved TINYINT NOT NULL DEFAULT 0,
    Turn TINYINT NULL,
    Closed BIT NULL,
    SignatureComment NVARCHAR(1000) NULL,
    SignatureCommentInverse NVARCHAR(1000) NULL,
    SignatureDate DATETIME NULL,
    SignatureTime NVARCHAR(20) NULL,
    SignatureDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE WF_MonthlyEffectType (
    MonthlyEffectTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    CurrencyCode INT NULL,
    RelatedRequestId INT NULL,
    HaveDifferentTrack BIT NOT NULL DEFAULT 0
)
GO

CREATE TABLE WF_MonthlyEffectsRequest (
    MonthlyEffectsRequestCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    MasterRequestCode INT NOT NULL,
    MonthlyEffectTypeCode INT NULL,
    Amount DECIMAL(18, 2) NULL,
    PYear INT NULL,
    Period INT NULL,
    ModifiedBy INT NULL,
    ModifiedDate DATETIME NULL
)
GO

CREATE TABLE WF_StoreTransactionRequests (
    StoreTransactionRequestCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    MasterRequestCode INT NOT NULL,
    StoreCode INT NULL,
    FromStoreCode INT NULL
)
GO

CREATE TABLE WF_StoreTransactionRequestsDetails (
    StoreTransactionRequestDetailCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    StoreTransactionRequestCode INT NOT NULL,
    ItemCode INT NOT NULL,
    ItemUnitCode INT NULL,
    Quantity FLOAT NOT NULL DEFAULT 0,
    QuantitySupplied FLOAT NULL,
    AverageCost FLOAT NOT NULL DEFAULT 0
)
GO

-- The general requests' own part (its type) on the master request.
IF OBJECT_ID(N'WF_GeneralRequest', 'U') IS NULL
CREATE TABLE WF_GeneralRequest (
    GeneralRequestCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    MasterRequestCode INT NOT NULL,
    GeneralTypeCode INT NULL
)
GO

-- The request types' lookups of the track screen (types with a track of their own: HaveDifferentTrack).
IF OBJECT_ID(N'WF_GeneralRequestType', 'U') IS NULL
CREATE TABLE WF_GeneralRequestType (
    GeneralRequestTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    HaveDifferentTrack BIT NOT NULL DEFAULT 0
)
GO

IF OBJECT_ID(N'WF_ResidenceType', 'U') IS NULL
CREATE TABLE WF_ResidenceType (
    ResidenceTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    HaveDifferentTrack BIT NOT NULL DEFAULT 0
)
GO

IF OBJECT_ID(N'WF_FinancialPaymentType', 'U') IS NULL
CREATE TABLE WF_FinancialPaymentType (
    FinancialPaymentTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    HaveDifferentTrack BIT NOT NULL DEFAULT 0
)
GO

-- The residence, medical insurance and establishment lookups of the request forms.
IF OBJECT_ID(N'ResidenceType', 'U') IS NULL
CREATE TABLE ResidenceType (
    ResidenceTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

IF OBJECT_ID(N'HealthInsuranceType', 'U') IS NULL
CREATE TABLE HealthInsuranceType (
    HealthInsuranceTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

IF OBJECT_ID(N'Establishment', 'U') IS NULL
CREATE TABLE Establishment (
    EstablishmentCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- First data: the loan type the new loan form starts on (LoanTypeCode 1: a monthly loan, category 2, up to 50% of the
-- basic salary item, 12 installments at most, one a month, six a year) and the settings these screens read by key.
INSERT INTO WF_LoanType (Name, Arabic_Name, LoanBandCode, LoanCategoryCode, IsSplitLoan)
SELECT N'Monthly loan', N'سلفة شهرية', NULL, 2, 0 WHERE NOT EXISTS (SELECT 1 FROM WF_LoanType)
GO

INSERT INTO WF_LoanTypeDetials (LoanTypeCode, LoanDependOnCode, LoanMonthlyStartingFrom, LoanMonthlyNumberPerMonth, MaxLoanMonthlyNumberPerYear,
    MaxNumberForInstallmentsCount, LoanMonthlyPercentageFromSalary, SalaryItems)
SELECT MIN(LoanTypeCode), 1, 1, 1, 6, 12, 50, N'1' FROM WF_LoanType HAVING COUNT(*) = 1
GO

-- The HR financial payment types, one of which each line of an HR financial payment request is of (its form's list:
-- GetFinancialPaymentTypeRelatedForHr).
INSERT INTO WF_FinancialPaymentType (Name, Arabic_Name)
SELECT v.Name, v.Arabic_Name FROM (VALUES (N'Housing allowance', N'بدل سكن'), (N'Transportation allowance', N'بدل نقل')) AS v (Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM WF_FinancialPaymentType)
GO

INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT k, v, 4, ar, en FROM (VALUES
    (N'WFSelectLoanRequestDay', N'false', N'طلب السلفة في يوم محدد من الشهر', N'Loans are asked for from a set day of the month'),
    (N'WFLoanRequestDay', N'1', N'يوم طلب السلفة', N'Day of the month loans are asked for from'),
    (N'WFDeleteSignatureAndAddInRequestModified', N'true', N'حذف التوقيعات وإعادتها عند تعديل الطلب', N'An edited request goes through its track again'),
    (N'WFMaximumPenaltiesPerMonth', N'5', N'أقصى أيام الجزاءات في الشهر', N'Most penalty days a month'),
    (N'WFAddDisclaimerRequestAfterResignationApproval', N'true', N'إضافة طلب إخلاء الطرف بعد اعتماد الاستقالة', N'Add the disclaimer request once the resignation is approved'),
    (N'WFDaysNumDisclaimerBeforResignationDate', N'0', N'أيام إخلاء الطرف قبل تاريخ الاستقالة', N'Days before the resignation date the disclaimer may start'),
    (N'WFMustRequestBeforeDays', N'0', N'أيام تقديم الاستقالة قبل تاريخها', N'Days before its date a resignation must be asked for'),
    (N'WFMustRequestBeforeDaysforeignUser', N'0', N'أيام تقديم الاستقالة قبل تاريخها لغير المواطن', N'Days before its date a foreigner''s resignation must be asked for'),
    (N'StoreRequestTrackByUser', N'false', N'مسار طلب المخزن حسب المستخدم', N'Store requests take the user''s track'),
    (N'IntegrateWFWithRecruitment', N'false', N'ربط طلب التعيين بالتوظيف', N'New hire requests come from recruitment'),
    (N'AddOrganizationStructureFrom', N'1', N'مصدر الهيكل التنظيمي لطلب التعيين', N'Where a new hire''s organization structure comes from'),
    (N'WFGetNextEmployeeCodeFromEmployee', N'true', N'رقم الموظف التالي من جدول الموظفين', N'A new hire''s code follows the employees'''),
    (N'WFTrackAdministrativeStructureRequest', N'false', N'مسار طلب التعيين حسب الهيكل الإداري', N'New hire requests take the structure''s track'),
    (N'WfNewHireCanViewLocalAmount', N'true', N'عرض المبالغ المحلية في طلب التعيين', N'New hire shows local amounts'),
    (N'WFNewHirePrintReportForm', N'0', N'نموذج طباعة طلب التعيين', N'New hire print form'),
    (N'WFNewHireDisplayDocumentsTab', N'true', N'عرض المستندات في طلب التعيين', N'New hire shows the documents tab'),
    (N'WFNewHireDisplayIDDetailsTab', N'true', N'عرض الهوية في طلب التعيين', N'New hire shows the ID tab'),
    (N'WFNewHireDisplayMilitaryInfoTab', N'false', N'عرض الخدمة العسكرية في طلب التعيين', N'New hire shows the military tab'),
    (N'WFNewHireDisplayPassportDetailsTab', N'true', N'عرض الجواز في طلب التعيين', N'New hire shows the passport tab'),
    (N'WFNewHireDisplayWorkHeelInfoTab', N'false', N'عرض كعب العمل في طلب التعيين', N'New hire shows the work heel tab'),
    (N'WFNewHireAdministrativeDataRequired', N'false', N'البيانات الإدارية مطلوبة في طلب التعيين', N'New hire needs the administrative data'),
    (N'WFNewHireArmyDataRequired', N'false', N'بيانات الخدمة العسكرية مطلوبة في طلب التعيين', N'New hire needs the military data'),
    (N'WFNewHireContractDataRequired', N'false', N'بيانات العقد مطلوبة في طلب التعيين', N'New hire needs the contract data'),
    (N'WFNewHireIDDataRequired', N'false', N'بيانات الهوية مطلوبة في طلب التعيين', N'New hire needs the ID data'),
    (N'WFNewHireInsuranceDataRequired', N'false', N'بيانات التأمين مطلوبة في طلب التعيين', N'New hire needs the insurance data'),
    (N'WFNewHirePassportDataRequired', N'false', N'بيانات الجواز مطلوبة في طلب التعيين', N'New hire needs the passport data'),
    (N'WFNewHireWorkHeelDataRequired', N'false', N'بيانات كعب العمل مطلوبة في طلب التعيين', N'New hire needs the work heel data')
) AS c (k, v, ar, en) WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = c.k)
GO

-- The staff and money requests' types, read by their fixed numbers (Models.Base.RequestType) when a request is saved or
-- signed; the signature link in the notices opens the type's signature screen (IsApi: a screen on the workflow web API).
SET IDENTITY_INSERT WF_RequestType ON
GO
INSERT INTO WF_RequestType (RequestTypeId, RequestTypeName, RequestTypeNameEn, NotifSignCountAction, NotifSignCountController, NotifSignCountArea, IsApi)
SELECT v.Id, v.NameAr, v.NameEn, N'Index', v.Screen, N'WorkFlow', v.IsApi FROM (VALUES
    (4, N'طلب تذكرة طيران', N'Air ticket request', N'AirTicketRequestSignature', 1),
    (5, N'طلب تعيين', N'New hire request', N'NewHireRequestSignature', 0),
    (7, N'طلب استقالة', N'Resignation request', N'ResignationRequestSignatureApi', 1),
    (9, N'طلب سلفة', N'Loan request', N'LoanRequestSignature', 0),
    (10, N'طلب ترقية', N'Promotion request', N'PromotionRequestSignature', 0),
    (13, N'طلب جزاء', N'Penalty request', N'PenaltyRequestSignatureApi', 1),
    (19, N'طلب عام', N'General request', N'GeneralRequestSignature', 1),
    (27, N'طلب مؤثرات شهرية', N'Monthly effects request', N'MonthlyEffectsRequestSignature', 0),
    (29, N'طلب إقامة', N'Residence request', N'ResidenceRequestSignature', 1),
    (30, N'طلب دفعة مالية', N'Financial payment request', N'FinancialPaymentRequestSignature', 1),
    (31, N'طلب إخلاء طرف', N'Disclaimer request', N'DisclaimerRequestSignatureApi', 1),
    (35, N'طلب دفعة مالية للموارد البشرية', N'HR financial payment request', N'FinancialPaymentHrRequestSignature', 1),
    (49, N'طلب إلغاء تأمين طبي', N'Medical insurance cancel request', N'MedicalInsuranceCancelRequestSignature', 1),
    (50, N'طلب تسجيل تأمين طبي', N'Medical insurance register request', N'MedicalInsuranceRegisterRequestSignature', 1),
    (69, N'طلب تجديد عقد', N'Contract renewal request', N'RenewContractRequestSignature', 1),
    (79, N'طلب مخزني', N'Store request', N'StoreRequestSignature', 0),
    (81, N'طلب مستهدف', N'Target request', N'TargetRequestSignature', 1)
) AS v (Id, NameAr, NameEn, Screen, IsApi)
WHERE NOT EXISTS (SELECT 1 FROM WF_RequestType r WHERE r.RequestTypeId = v.Id)
GO
SET IDENTITY_INSERT WF_RequestType OFF
GO

-- The transfer (23; its signature screen reads the type 85), purchases (67), business trip (82) and salary advance (100)
-- requests of the workflow web API, and the other request types whose signature screens read their type (RequestTypeInt of
-- each screen), and the types the request screens save under (general 19, new job 26, residence 29, financial payment 30,
-- medical insurance cancel 49, renew contract 69, assignment 108, change employee data 110), each with a default track of
-- one step signed by the user admin (purchases has its own below).
SET IDENTITY_INSERT WF_RequestType ON
GO
INSERT INTO WF_RequestType (RequestTypeId, RequestTypeName, RequestTypeNameEn, NotifSignCountAction, NotifSignCountController, NotifSignCountArea, IsApi)
SELECT v.Id, v.NameAr, v.NameEn, N'Index', v.Screen, N'WorkFlow', 1 FROM (VALUES
    (23, N'طلب نقل', N'Transfer request', N'ClientTransferRequestSignature'),
    (67, N'طلب مشتريات', N'Purchases request', N'PurchasesRequestSignature'),
    (82, N'طلب انتداب', N'Business trip request', N'TaskForceRequestSignature'),
    (85, N'توقيع طلب نقل', N'Transfer request signature', N'ClientTransferRequestSignature'),
    (100, N'طلب سلفة راتب', N'Salary advance request', N'SalaryAdvanceRequestSignature'),
    (14, N'طلب مكافأة', N'Bonus request', N'BonusRequestSignature'),
    (15, N'طلب نقل إلى فرع', N'Branch transfer request', N'BranchTransferRequestSignature'),
    (24, N'طلب إجازة', N'Vacation request', N'ClientVacationsRequestSignature'),
    (33, N'طلب تفويض', N'Delegation request', N'EmployeeDelegationRequestSignature'),
    (37, N'طلب منطقة بصمة', N'Fingerprint area request', N'FingerAreaEmployeeRequestSignature'),
    (42, N'طلب تغيير بيانات موظف', N'Change of employee data request', N'ChangeEmployeeDataRequestSignature'),
    (43, N'طلب سكن', N'Housing request', N'HousingEmployeeRequestSignature'),
    (44, N'طلب خطاب تعريف', N'Introduction letter request', N'IntroductionLetterRequestSignature'),
    (45, N'طلب تسجيل في التأمين الطبي', N'Medical insurance registration request', N'MedicalInsuranceRegisterRequestSignature'),
    (46, N'طلب صيانة', N'Maintenance request', N'MaintenanceRequestSignature'),
    (47, N'طلب ميزانية قوى عاملة', N'Manpower budget request', N'ManpowerBudgetRequestSignature'),
    (48, N'طلب استفسار طبي', N'Medical inquiry request', N'MedicalInquiryRequestSignature'),
    (53, N'طلب تعيين مرشح', N'Candidate hiring request', N'HireCandidateRequestSignature'),
    (54, N'طلب وظيفة جديدة', N'New job request', N'NewJobRequestSignature'),
    (56, N'طلب مشتريات موحد', N'Consolidated purchases request', N'ConslidatedPurchasesRequestSignature'),
    (59, N'طلب تكليف', N'Assignment request', N'AssignmentRequestSignature'),
    (60, N'طلب تجديد عقد', N'Contract renewal request', N'RenewContractRequestSignature'),
    (63, N'طلب طباعة بطاقة عمل', N'Business card printing request', N'PrintBusinessCardRequestSignature'),
    (68, N'طلب تعويض مصروفات', N'Reimbursement request', N'ReimbursementRequestSignature'),
    (75, N'طلب ابتعاث', N'Scholarship request', N'ScholarshipRequestSignature'),
    (77, N'طلب رعاية اجتماعية', N'Social care request', N'SocialCareRequestSignature'),
    (86, N'طلب نقل من إدارة', N'Transfer from department request', N'TransferRequestFromDepartmentSignature'),
    (88, N'طلب سيارة', N'Vehicle request', N'VehicleRequestSignature'),
    (109, N'طلب عودة للعمل', N'Back to work request', N'BackToWorkRequestSignature'),
    (111, N'طلب تغيير قسم أو إدارة', N'Change of section or department request', N'ChangeSectionDepartRequestSignature'),
    (112, N'طلب ترقية', N'Promotion request', N'ClientPromotionsRequestSignature'),
    (113, N'طلب انتداب', N'Business trip request', N'ClientTaskForceRequestSignature'),
    (116, N'طلب قسم أو إدارة جديدة', N'New section or department request', N'NewSectionDepartRequestSignature')
) AS v (Id, NameAr, NameEn, Screen)
WHERE NOT EXISTS (SELECT 1 FROM WF_RequestType r WHERE r.RequestTypeId = v.Id)
GO
SET IDENTITY_INSERT WF_RequestType OFF
GO
INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsDefault)
SELECT N'المسار الافتراضي', N'Default track', v.Id, 1 FROM (VALUES (23), (82), (100), (14), (15), (24), (33), (37), (42), (43), (44), (45), (46), (47), (48), (53), (54), (56), (59), (60), (63), (68), (75), (77), (86), (88), (109), (111), (112), (113), (116), (19), (26), (29), (30), (49), (69), (108), (110)) AS v (Id)
WHERE NOT EXISTS (SELECT 1 FROM WF_Track t WHERE t.RequestTypeId = v.Id AND t.IsDefault = 1)
GO
INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId)
SELECT t.TrackId, 1, 1 FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId IN (23, 82, 100, 14, 15, 24, 33, 37, 42, 43, 44, 45, 46, 47, 48, 53, 54, 56, 59, 60, 63, 68, 75, 77, 86, 88, 109, 111, 112, 113, 116, 19, 26, 29, 30, 49, 69, 108, 110) AND NOT EXISTS (SELECT 1 FROM WF_TrackDetail d WHERE d.TrackId = t.TrackId)
GO

INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT N'RedirectLinkText', N'Open the request', 4, N'نص رابط التوقيع', N'Text of the signature link in the notices'
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter WHERE ConfigKey = N'RedirectLinkText')
GO

-- The privileges these request and signature screens check by number and that no other file gives (the admin group,
-- SecurityGroupID 1, holds them as it holds the others).
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.Id, v.Name, v.Name FROM (VALUES
    (3183, N'WorkFlow.PromotionRequestSignature.Save'), (3218, N'WorkFlow.PenaltyRequestSignature.Save'),
    (3269, N'WorkFlow.PromotionRequest.FromAppraisal'), (3327, N'WorkFlow.ReplacementEmployee'),
    (3345, N'WorkFlow.GeneralRequest.Delete'), (3346, N'WorkFlow.GeneralRequest.Cancel'),
    (3349, N'WorkFlow.GeneralRequestSignature'), (3410, N'WorkFlow.PurchasesRequest'),
    (3415, N'WorkFlow.PurchasesRequest.Cancel'), (3445, N'WorkFlow.TransferRequestFromDepartmentSignature'),
    (3479, N'WorkFlow.MonthlyEffectsRequestSignature'), (3480, N'WorkFlow.MonthlyEffectsRequestSignature.Open'),
    (3481, N'WorkFlow.MonthlyEffectsRequestSignature.Save'), (3994, N'WorkFlow.MonthlyEffectsRequestSignature.AfterClosing'),
    (15073, N'WorkFlow.NewSectionDepartRequest'), (15097, N'WorkFlow.MedicalInsuranceRegisterRequestSignature'),
    (15110, N'WorkFlow.ScholarshipRequest'), (15140, N'WorkFlow.PrintBusinessCardRequest'),
    (15185, N'WorkFlow.MedicalInquiryRequest'), (15198, N'WorkFlow.ReimbursementRequest.Delete'),
    (15199, N'WorkFlow.ReimbursementRequest.Save'), (15201, N'WorkFlow.ReimbursementRequestSignature'),
    (15210, N'WorkFlow.HireCandidateRequestSignature'), (15290, N'WorkFlow.ConslidatedPurchasesRequestSignature'),
    (15311, N'WorkFlow.TargetRequest'), (15340, N'WorkFlow.JobOfferRequestSignature')
) AS v (Id, Name)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.Id)
GO
INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT 1, p.ID, GETDATE(), 1 FROM SecurityPrivilege p
WHERE p.ID IN (3183, 3218, 3269, 3327, 3345, 3346, 3349, 3410, 3415, 3445, 3479, 3480, 3481, 3994, 15073, 15097, 15110,
               15140, 15185, 15198, 15199, 15201, 15210, 15290, 15311, 15340)
  AND NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = 1 AND d.PrivilegeID = p.ID)
GO

-- The relative types (wife, son, ...) the medical insurance and scholarship requests name family members by
-- (BLL.Common.RelativeTypeRepository).
IF OBJECT_ID(N'RelativeTypes', 'U') IS NULL
CREATE TABLE RelativeTypes (
    RelativeTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Serial NVARCHAR(50) NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- The settings the introduction letter, new employees and job offer screens read by key (no wait after hiring, all
-- employees offered as replacements, job offers mailed without a Crystal report).
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT k, v, 4, ar, en FROM (VALUES
    (N'WFNumberMonthsAppointment', N'0', N'عدد أشهر التعيين قبل طلب خطاب التعريف', N'Months after hiring before an introduction letter may be asked for'),
    (N'WFNewEmployeesRequestStaffReplacementsIsActiveOnly', N'false', N'البدلاء من الموظفين النشطين فقط', N'Replacements offered from active employees only'),
    (N'WFViewReportInCrystal', N'false', N'عرض التقرير بكريستال', N'Job offer report through Crystal Reports')
) AS v (k, v, ar, en)
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter c WHERE c.ConfigKey = v.k)
GO

-- The resignation reasons the new employees request offers for a replaced employee (BLL.Common.LookupRepository).
IF OBJECT_ID(N'ResignationReason', 'U') IS NULL
CREATE TABLE ResignationReason (
    ResignationReasonCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- The request forms that read the requester's track from the branch database, themselves or through the web API
-- stand-in (resignation 7 and its disclaimer 31, loan 9, promotion 10, penalty 13, new employees 16, scholarship and maintenance 46,
-- manpower budget 47, hire candidate 53, business cards 63, purchases 67, reimbursement 68, requisition forms 71, target
-- 81, consolidated purchases 115), open on the requester's track or the type's default one: each gets a default track of
-- one step signed by the user admin, and the employee of the user admin (EmployeeCode 1) is put on the types that take
-- no default (as WFAcademic.sql does for the academic requests).
INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsDefault)
SELECT N'المسار الافتراضي', N'Default track', v.Id, 1 FROM (VALUES (7), (9), (10), (13), (16), (31), (46), (47), (53), (63), (67), (68), (71), (81), (115)) AS v (Id)
WHERE NOT EXISTS (SELECT 1 FROM WF_Track t WHERE t.RequestTypeId = v.Id AND t.IsDefault = 1)
GO
INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId)
SELECT t.TrackId, 1, 1 FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId IN (7, 9, 10, 13, 16, 31, 46, 47, 53, 63, 67, 68, 71, 81, 115)
    AND NOT EXISTS (SELECT 1 FROM WF_TrackDetail d WHERE d.TrackId = t.TrackId)
GO
INSERT INTO WF_EmployeeTrack (EmployeeCode, RequestTypeId, TrackId)
SELECT 1, t.RequestTypeId, t.TrackId FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId IN (9, 46, 71, 81)
    AND EXISTS (SELECT 1 FROM Employee e WHERE e.EmployeeCode = 1)
    AND NOT EXISTS (SELECT 1 FROM WF_EmployeeTrack et WHERE et.EmployeeCode = 1 AND et.RequestTypeId = t.RequestTypeId)
GO

-- The inventory lists the requisition form request picks from (BLL.WorkFlow.CommonRepository): customers, units, the
-- units of each item, each item's default unit and the items' balances per store (only items with a balance are offered).
IF COL_LENGTH(N'Inv.ItemCard', N'DefaultItemUnitCode') IS NULL
ALTER TABLE Inv.ItemCard ADD DefaultItemUnitCode INT NULL
GO
IF OBJECT_ID(N'Inv.Customer', 'U') IS NULL
CREATE TABLE Inv.Customer (
    CustomerCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO
IF OBJECT_ID(N'Inv.ItemUnit', 'U') IS NULL
CREATE TABLE Inv.ItemUnit (
    ItemUnitCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO
IF OBJECT_ID(N'Inv.ItemCardUnit', 'U') IS NULL
CREATE TABLE Inv.ItemCardUnit (
    ItemCardCode INT NOT NULL,
    ItemUnitCode INT NOT NULL,
    PRIMARY KEY (ItemCardCode, ItemUnitCode)
)
GO
IF OBJECT_ID(N'Inv.ItemStoreBalance', 'U') IS NULL
CREATE TABLE Inv.ItemStoreBalance (
    ItemCardCode INT NOT NULL,
    StoreCode INT NOT NULL,
    Balance DECIMAL(18, 3) NOT NULL DEFAULT 0,
    PRIMARY KEY (ItemCardCode, StoreCode)
)
GO

-- The new employees (16) and requisition form (71) request types, which their signature screens read by number.
SET IDENTITY_INSERT WF_RequestType ON
GO
INSERT INTO WF_RequestType (RequestTypeId, RequestTypeName, RequestTypeNameEn, NotifSignCountAction, NotifSignCountController, NotifSignCountArea, IsApi)
SELECT v.Id, v.NameAr, v.NameEn, N'Index', v.Screen, N'WorkFlow', v.IsApi FROM (VALUES
    (16, N'طلب موظفين جدد', N'New employees request', N'NewEmployeesRequestSignature', 1),
    (71, N'طلب صرف مواد', N'Requisition form request', N'RequisitionFormRequestSignature', 0)
) AS v (Id, NameAr, NameEn, Screen, IsApi)
WHERE NOT EXISTS (SELECT 1 FROM WF_RequestType r WHERE r.RequestTypeId = v.Id)
GO
SET IDENTITY_INSERT WF_RequestType OFF
GO

-- The older promotion and store request screens (PromotionRequestController, StoreRequestController): the store keepers'
-- signature rows (IsStoreKeeper, signed by issuing the store transaction), a closed store request, the vendors the store
-- request offers, a default track of one step signed by the user admin for store requests (79), and the employee of the
-- user admin put on the promotion's default track (the promotion form opens on the employee's own track only).
IF COL_LENGTH(N'WF_MasterRequestsSignature', N'IsStoreKeeper') IS NULL
ALTER TABLE WF_MasterRequestsSignature ADD IsStoreKeeper BIT NULL
GO
IF COL_LENGTH(N'WF_MasterRequests', N'Closed') IS NULL
ALTER TABLE WF_MasterRequests ADD Closed BIT NOT NULL DEFAULT 0
GO
IF OBJECT_ID(N'Inv.Vendor', 'U') IS NULL
CREATE TABLE Inv.Vendor (
    VendorCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO
INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsDefault)
SELECT N'المسار الافتراضي', N'Default track', 79, 1
WHERE NOT EXISTS (SELECT 1 FROM WF_Track t WHERE t.RequestTypeId = 79 AND t.IsDefault = 1)
GO
INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId)
SELECT t.TrackId, 1, 1 FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId = 79 AND NOT EXISTS (SELECT 1 FROM WF_TrackDetail d WHERE d.TrackId = t.TrackId)
GO
INSERT INTO WF_EmployeeTrack (EmployeeCode, RequestTypeId, TrackId)
SELECT 1, t.RequestTypeId, t.TrackId FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId = 10
    AND EXISTS (SELECT 1 FROM Employee e WHERE e.EmployeeCode = 1)
    AND NOT EXISTS (SELECT 1 FROM WF_EmployeeTrack et WHERE et.EmployeeCode = 1 AND et.RequestTypeId = t.RequestTypeId)
GO

-- The resignation, disclaimer and penalty request screens that read and write the branch database (ResignationRequest,
-- ResignationRequestSignature, DisclaimerRequestSignature, PenaltyRequest, PenaltyRequestSignature): a disclaimer's rows name
-- the request type they clear (7 a resignation, 11 a vacation); the penalty request keeps its editor and HR approval; a
-- nationality is local or foreign (Models.WorkFlow.NationalityType) for the resignation's notice days.
IF COL_LENGTH(N'WF_DisclaimerRequestSignature', N'RequestTypeId') IS NULL
ALTER TABLE WF_DisclaimerRequestSignature ADD RequestTypeId INT NOT NULL DEFAULT 7
GO
IF COL_LENGTH(N'WF_PenaltyRequest', N'HRApproval') IS NULL
ALTER TABLE WF_PenaltyRequest ADD HRApproval TINYINT NOT NULL DEFAULT 0, ModifiedBy INT NULL, ModificationDate DATETIME NULL, ModificationDateHijri NVARCHAR(20) NULL
GO
IF COL_LENGTH(N'Nationality', N'NationalityType') IS NULL
ALTER TABLE Nationality ADD NationalityType INT NULL
GO

-- Their privileges that no other file gives: the disclaimer signature screen (3290 list, 3291 form, 3292 save), the resignation
-- signature screen (3293 list, 3294 form, 3295 save, 3296 save from the list) and filing a request back-dated (3297).
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.Id, v.Name, v.Name FROM (VALUES
    (3290, N'WorkFlow.DisclaimerRequestSignature'), (3291, N'WorkFlow.DisclaimerRequestSignature.Open'),
    (3292, N'WorkFlow.DisclaimerRequestSignature.Save'), (3293, N'WorkFlow.ResignationRequestSignature'),
    (3294, N'WorkFlow.ResignationRequestSignature.Open'), (3295, N'WorkFlow.ResignationRequestSignature.Save'),
    (3296, N'WorkFlow.ResignationRequestSignature.SaveList'), (3297, N'WorkFlow.AddRetroactiveRequest')
) AS v (Id, Name)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.Id)
GO
INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT 1, p.ID, GETDATE(), 1 FROM SecurityPrivilege p
WHERE p.ID BETWEEN 3290 AND 3297 AND NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = 1 AND d.PrivilegeID = p.ID)
GO

-- A penalty signature is kept only when its type sends notices (PenaltyRequestSignatureController): the penalty request mails
-- its signers, with the templates these screens read by type (EmailTemplateCodes 15, 97, 104; EmailTemplateEnum 50111-50113;
-- fields of PenaltyRequestFields and ResignationRequestFields).
UPDATE WF_RequestType SET SendEmailNotification = 1 WHERE RequestTypeId = 13
GO
INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT v.Code, v.Name, v.Arabic_Name, v.Name, v.Body, 1 FROM (VALUES
    (15, N'Penalty request cancelled', N'إلغاء طلب جزاء', N'<p>@Model.EmployeeName (@Model.EmployeeCode): the penalty of @Model.PenaltyDate is cancelled. @Model.SignatureLink</p>'),
    (104, N'Penalty request', N'طلب جزاء', N'<p>@Model.ReceiverUserNameEn: a penalty for @Model.EmployeeName (@Model.EmployeeCode) of @Model.PenaltyDate waits for your signature. @Model.SignatureLink</p>'),
    (50111, N'Penalty request to sign', N'طلب جزاء للتوقيع', N'<p>@Model.ReceiverUserNameEn: the penalty of @Model.EmployeeName of @Model.PenaltyDate waits for your signature. @Model.SignatureLink</p>'),
    (50112, N'Penalty request approved', N'اعتماد طلب جزاء', N'<p>@Model.SignatoryName approved the penalty of @Model.EmployeeName of @Model.PenaltyDate.</p>'),
    (50113, N'Penalty request refused', N'رفض طلب جزاء', N'<p>@Model.SignatoryName refused the penalty of @Model.EmployeeName of @Model.PenaltyDate.</p>'),
    (97, N'Resignation request cancelled', N'إلغاء طلب استقالة', N'<p>@Model.EmployeeName (@Model.EmployeeCode) cancels the resignation of @Model.ResignationDate. @Model.SignatureLink</p>')
) AS v (Code, Name, Arabic_Name, Body)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = v.Code)
GO

-- The mails of the older promotion, store and monthly effects request screens (EmailTemplateCodes 13, 39, 61, 64, 87, 89;
-- fields of PromotionRequestFields, StoreRequestFields and MonthlyEffectsRequestFields).
INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT v.Code, v.Name, v.Arabic_Name, v.Name, v.Body, 1 FROM (VALUES
    (64, N'New promotion request', N'طلب ترقية جديد', N'<p>@Model.ReceiverUserNameEn: the promotion of @Model.EmployeeName waits for your signature. @Model.SignatureLink</p>'),
    (39, N'Promotion request cancelled', N'إلغاء طلب ترقية', N'<p>@Model.ReceiverUserNameEn: @Model.SignatoryName cancels the promotion of @Model.EmployeeName. @Model.SignatureLink</p>'),
    (87, N'Request added', N'طلب جديد', N'<p>@Model.ReceiverUserNameEn: the request of @Model.SignatoryName of @Model.RequestDate waits for your signature. @Model.SignatureLink</p>'),
    (89, N'Request cancelled', N'إلغاء طلب', N'<p>@Model.ReceiverUserNameEn: @Model.SignatoryName cancels the request of @Model.RequestDate. @Model.SignatureLink</p>'),
    (61, N'New monthly effects request', N'طلب مؤثرات شهرية جديد', N'<p>@Model.ReceiverUserNameEn: the monthly effects of @Model.EmployeeName wait for your signature. @Model.SignatureLink</p>'),
    (13, N'Monthly effects request cancelled', N'إلغاء طلب مؤثرات شهرية', N'<p>@Model.ReceiverUserNameEn: @Model.SignatoryName cancels the monthly effects of @Model.EmployeeName. @Model.SignatureLink</p>')
) AS v (Code, Name, Arabic_Name, Body)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = v.Code)
GO

-- The older monthly effects request screen (MonthlyEffectsRequestController): its settings (one amount for all the request's
-- employees; no change stamp on save), a default track of one step signed by the user admin for monthly effects requests (27),
-- and the employee of the user admin put on it (the form opens on the employee's own track only).
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT v.ConfigKey, v.ConfigValue, 4, v.DescriptionAr, v.DescriptionEn FROM (VALUES
    (N'WF_MonthlyEffectsEmployeesWithDiffAmount', N'false', N'مبلغ مختلف لكل موظف في طلب المؤثرات الشهرية', N'Each employee of a monthly effects request has an amount of its own'),
    (N'WF_SaveChangeMonthlyEffectsRequest', N'false', N'تسجيل تعديل طلب المؤثرات الشهرية', N'A saved monthly effects request is stamped with the change')
) AS v (ConfigKey, ConfigValue, DescriptionAr, DescriptionEn)
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = v.ConfigKey)
GO
INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsDefault)
SELECT N'المسار الافتراضي', N'Default track', 27, 1
WHERE NOT EXISTS (SELECT 1 FROM WF_Track t WHERE t.RequestTypeId = 27 AND t.IsDefault = 1)
GO
INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId)
SELECT t.TrackId, 1, 1 FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId = 27 AND NOT EXISTS (SELECT 1 FROM WF_TrackDetail d WHERE d.TrackId = t.TrackId)
GO
INSERT INTO WF_EmployeeTrack (EmployeeCode, RequestTypeId, TrackId)
SELECT 1, t.RequestTypeId, t.TrackId FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId = 27
    AND EXISTS (SELECT 1 FROM Employee e WHERE e.EmployeeCode = 1)
    AND NOT EXISTS (SELECT 1 FROM WF_EmployeeTrack et WHERE et.EmployeeCode = 1 AND et.RequestTypeId = t.RequestTypeId)
GO

-- The penalty request form reads the requester's own track only (no default): the employee of the user admin is put on
-- the penalty type's default track, as on the other types that take no default.
INSERT INTO WF_EmployeeTrack (EmployeeCode, RequestTypeId, TrackId)
SELECT 1, t.RequestTypeId, t.TrackId FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId = 13
    AND EXISTS (SELECT 1 FROM Employee e WHERE e.EmployeeCode = 1)
    AND NOT EXISTS (SELECT 1 FROM WF_EmployeeTrack et WHERE et.EmployeeCode = 1 AND et.RequestTypeId = t.RequestTypeId)
GO

-- The new hire request screen (NewHireRequestController): the request's state, gender, units of levels 4/5, project and
-- contract; its salary items (local amount also in words) and documents by type; the form's lists (contracts with their
-- length in months, currency rates, document types, tickets, employment status); a default track of one step signed by
-- the user admin for new hire requests (5); its mails (EmailTemplateCodes 59 cancel, 60 save; fields of NewHireRequestFields).
IF COL_LENGTH(N'WF_NewHireRequest', N'HRApproval') IS NULL
ALTER TABLE WF_NewHireRequest ADD CancelRequestNumber INT NULL, HRApproval TINYINT NOT NULL DEFAULT 0, GenderCode TINYINT NOT NULL DEFAULT 1,
    Org4Code INT NULL, Org5Code NVARCHAR(20) NULL, ProjectCode INT NULL, ContractCode INT NULL, ContractDate DATETIME NULL, ContractEndDate DATETIME NULL
GO
IF OBJECT_ID(N'WF_NewHireRequestSalaryDetail', 'U') IS NULL
CREATE TABLE WF_NewHireRequestSalaryDetail (
    NewHireRequestSalaryDetailCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    NewHireRequestCode INT NOT NULL,
    BandCode INT NULL,
    CurrencyCode INT NULL,
    Amount DECIMAL(18, 2) NULL,
    LocalAmount DECIMAL(18, 2) NULL,
    LocalAmountNumberingAr NVARCHAR(500) NULL,
    LocalAmountNumberingEn NVARCHAR(500) NULL
)
GO
IF OBJECT_ID(N'WF_NewHireRequestFiles', 'U') IS NULL
CREATE TABLE WF_NewHireRequestFiles (
    NewHireRequestFileCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    NewHireRequestCode INT NOT NULL,
    DocumentsTypeCode INT NOT NULL DEFAULT 0,
    FileName NVARCHAR(500) NULL
)
GO
IF OBJECT_ID(N'DocumentsType', 'U') IS NULL
CREATE TABLE DocumentsType (DocumentsTypeCode INT NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL, IsMandatory BIT NOT NULL DEFAULT 0)
GO
IF OBJECT_ID(N'Contract', 'U') IS NULL
CREATE TABLE Contract (ContractCode INT NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL, Period INT NOT NULL DEFAULT 0)
GO
IF OBJECT_ID(N'CurrencyRate', 'U') IS NULL
CREATE TABLE CurrencyRate (CurrencyCode INT NOT NULL PRIMARY KEY, Rate DECIMAL(18, 6) NOT NULL DEFAULT 1)
GO
IF OBJECT_ID(N'TicketType', 'U') IS NULL
CREATE TABLE TicketType (TicketTypeCode INT NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL)
GO
IF OBJECT_ID(N'ClassType', 'U') IS NULL
CREATE TABLE ClassType (ClassTypeCode INT NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL)
GO
IF OBJECT_ID(N'EmploymentStatus', 'U') IS NULL
CREATE TABLE EmploymentStatus (EmploymentStatusCode INT NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL)
GO
IF OBJECT_ID(N'AirTicketForEveryYear', 'U') IS NULL
CREATE TABLE AirTicketForEveryYear (AirTicketForEveryYearCode INT NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL)
GO
IF OBJECT_ID(N'TicketReservationType', 'U') IS NULL
CREATE TABLE TicketReservationType (TicketReservationTypeCode INT NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL)
GO
INSERT INTO Contract (ContractCode, Name, Arabic_Name, Period)
SELECT v.Code, v.Name, v.Arabic_Name, v.Period FROM (VALUES
    (1, N'Open-ended', N'غير محدد المدة', 0), (2, N'One year', N'سنة واحدة', 12)
) AS v (Code, Name, Arabic_Name, Period) WHERE NOT EXISTS (SELECT 1 FROM Contract c WHERE c.ContractCode = v.Code)
GO
INSERT INTO DocumentsType (DocumentsTypeCode, Name, Arabic_Name, IsMandatory)
SELECT v.Code, v.Name, v.Arabic_Name, 0 FROM (VALUES
    (1, N'Passport copy', N'صورة الجواز'), (2, N'Certificate', N'الشهادة'), (3, N'CV', N'السيرة الذاتية')
) AS v (Code, Name, Arabic_Name) WHERE NOT EXISTS (SELECT 1 FROM DocumentsType d WHERE d.DocumentsTypeCode = v.Code)
GO
INSERT INTO TicketType (TicketTypeCode, Name, Arabic_Name)
SELECT v.Code, v.Name, v.Arabic_Name FROM (VALUES (1, N'One way', N'ذهاب'), (2, N'Return', N'ذهاب وعودة')) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM TicketType t WHERE t.TicketTypeCode = v.Code)
GO
INSERT INTO ClassType (ClassTypeCode, Name, Arabic_Name)
SELECT v.Code, v.Name, v.Arabic_Name FROM (VALUES (1, N'Economy', N'سياحية'), (2, N'Business', N'رجال الأعمال')) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM ClassType t WHERE t.ClassTypeCode = v.Code)
GO
INSERT INTO EmploymentStatus (EmploymentStatusCode, Name, Arabic_Name)
SELECT v.Code, v.Name, v.Arabic_Name FROM (VALUES (1, N'Single', N'أعزب'), (2, N'Married', N'متزوج')) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmploymentStatus t WHERE t.EmploymentStatusCode = v.Code)
GO
INSERT INTO AirTicketForEveryYear (AirTicketForEveryYearCode, Name, Arabic_Name)
SELECT v.Code, v.Name, v.Arabic_Name FROM (VALUES (1, N'Every year', N'كل سنة'), (2, N'Every two years', N'كل سنتين')) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM AirTicketForEveryYear t WHERE t.AirTicketForEveryYearCode = v.Code)
GO
INSERT INTO TicketReservationType (TicketReservationTypeCode, Name, Arabic_Name)
SELECT v.Code, v.Name, v.Arabic_Name FROM (VALUES (1, N'By the company', N'عن طريق الشركة'), (2, N'By the employee', N'عن طريق الموظف')) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM TicketReservationType t WHERE t.TicketReservationTypeCode = v.Code)
GO
INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsDefault)
SELECT N'المسار الافتراضي', N'Default track', 5, 1
WHERE NOT EXISTS (SELECT 1 FROM WF_Track t WHERE t.RequestTypeId = 5 AND t.IsDefault = 1)
GO
INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId)
SELECT t.TrackId, 1, 1 FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId = 5 AND NOT EXISTS (SELECT 1 FROM WF_TrackDetail d WHERE d.TrackId = t.TrackId)
GO
INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT v.Code, v.Name, v.Arabic_Name, v.Name, v.Body, 1 FROM (VALUES
    (60, N'New hire request', N'طلب تعيين', N'<p>@Model.ReceiverUserNameEn: the hiring of @Model.Name (@Model.EmployeeCode) waits for your signature. @Model.SignatureLink</p>'),
    (59, N'New hire request cancelled', N'إلغاء طلب تعيين', N'<p>@Model.ReceiverUserNameEn: @Model.SignatoryName cancels the hiring of @Model.Name (@Model.EmployeeCode). @Model.SignatureLink</p>')
) AS v (Code, Name, Arabic_Name, Body)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = v.Code)
GO
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT N'WF_NewHireDisplayInsuranceInfo', N'false', 4, N'عرض التأمين في طلب التعيين', N'New hire shows the insurance tab'
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = N'WF_NewHireDisplayInsuranceInfo')
GO
IF OBJECT_ID(N'ProjectContract', 'U') IS NULL
CREATE TABLE ProjectContract (ProjectContractCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY, ContractCode INT NOT NULL, ProjectCode INT NULL, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL)
GO
-- The mails of the medical insurance register request's signatures (MedicalInsuranceRegisterRequestSignatureController:
-- waiting 228, approved 229, refused 230), which every signature sends its requester.
INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT v.Code, v.Name, v.Arabic_Name, v.Name, v.Body, 1 FROM (VALUES
    (228, N'Medical insurance register request', N'طلب تسجيل تأمين طبي', N'<p>@Model.ReceiverUserNameEn: the medical insurance register request of @Model.RequestDate (@Model.MedicalInsuranceRequestStatusEn) waits for your signature.</p>'),
    (229, N'Medical insurance register request approved', N'اعتماد طلب تسجيل تأمين طبي', N'<p>@Model.ReceiverUserNameEn: @Model.SignatoryName approved the medical insurance register request of @Model.RequestDate (@Model.MedicalInsuranceRequestStatusEn).</p>'),
    (230, N'Medical insurance register request refused', N'رفض طلب تسجيل تأمين طبي', N'<p>@Model.ReceiverUserNameEn: @Model.SignatoryName refused the medical insurance register request of @Model.RequestDate (@Model.MedicalInsuranceRequestStatusEn).</p>')
) AS v (Code, Name, Arabic_Name, Body)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = v.Code)
GO
