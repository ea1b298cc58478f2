-- The Appraisal area's tables in the branch database: what its services read and write themselves (BLL.Appraisal, one
-- table a model: the model's plain properties as columns, see AppraisalTableService; the lookups, links and results their
-- SQL names; BLL.Dashboard.Appraisal's evaluation reports). The set-up screens that go through the client's Appraisal web
-- API (elements, groups, curves, levels, promotion statuses, attendance points) keep theirs there.

-- The vacation types whose days count in the attendance points (the points set-up lists those marked).
IF COL_LENGTH('VacationType', 'EffectInAppraisal') IS NULL
ALTER TABLE VacationType ADD EffectInAppraisal BIT NOT NULL DEFAULT 0
GO

CREATE TABLE AppraisalCategory (
    [MinPerformanceIndicatorElements] INT NULL,
    [MinCompetencyElements] INT NULL,
    [AppraisalCategoryCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL,
    [ModificationDateHijri] NVARCHAR(500) NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [CreationDateHijri] NVARCHAR(500) NULL,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [IsCalculated] BIT NULL,
    [IsForManager] BIT NULL
)
GO

CREATE TABLE AppraisalCategoryType (
    [AppraisalCategoryTypeCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AppraisalCategoryCode] INT NULL,
    [CategoryTypeCode] INT NULL
)
GO

CREATE TABLE AppraisalCategoryDepartment (
    [AppraisalCategoryDepartmentCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DepartmentCode] NVARCHAR(500) NULL,
    [AppraisalCategoryCode] INT NULL,
    [AppraisalCategoryName] NVARCHAR(500) NULL,
    [Percentage] DECIMAL(18,4) NULL,
    [IsSelected] BIT NULL
)
GO

CREATE TABLE AppraisalElementGroup (
    [AppraisalElementGroupCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL
)
GO

CREATE TABLE AppraisalElement (
    [IsElementForManager] BIT NULL,
    [AppraisalElementCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [ElementTypeCode] INT NULL,
    [AppraisalElementGroupCode] INT NULL,
    [TargetValue] DECIMAL(18,4) NULL,
    [ForAllCompany] BIT NULL
)
GO

CREATE TABLE AppraisalElementCategory (
    [AppraisalElementCategoryCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AppraisalElementCode] INT NULL,
    [AppraisalCategoryCode] INT NULL,
    [ElementWeight] DECIMAL(18,4) NULL,
    [SortNumber] INT NULL
)
GO

CREATE TABLE AttendancePointSetup (
    [AttendancePointSetupCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [CreationDateHijri] NVARCHAR(500) NULL,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL,
    [ModificationDateHijri] NVARCHAR(500) NULL
)
GO

CREATE TABLE AttendancePointMissingFingerprint (
    [AttendancePointMissingFingerprintCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AttendancePointSetupCode] INT NULL,
    [MissingFingerprintCode] INT NULL,
    [Points] FLOAT NULL,
    [Exemption] INT NULL
)
GO

CREATE TABLE AttendancePointShortAndLate (
    [AttendancePointShortAndLateCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AttendancePointSetupCode] INT NULL,
    [TypeCode] INT NULL,
    [FromMinute] INT NULL,
    [ToMinute] INT NULL,
    [Points] FLOAT NULL
)
GO

CREATE TABLE AttendancePointPenalty (
    [PenaltyCode] INT NULL,
    [Points] FLOAT NULL,
    [Exemption] INT NULL,
    [AttendancePointPenaltyCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AttendancePointSetupCode] INT NULL
)
GO

CREATE TABLE AttendancePointVacation (
    [AttendancePointVacationCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AttendancePointSetupCode] INT NULL,
    [VacationCode] INT NULL,
    [Points] FLOAT NULL
)
GO

CREATE TABLE AttendancePointTimePermission (
    [AttendancePointTimePermissionCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AttendancePointSetupCode] INT NULL,
    [TimePermissionTypeCode] INT NULL,
    [Points] FLOAT NULL
)
GO

CREATE TABLE CalculatingAnnualIncrease (
    [CalculatingAnnualIncreaseCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeCode] INT NULL,
    [EvaluationPeriodCode] INT NULL,
    [CurveCode] INT NULL,
    [EmployeeCode] INT NULL,
    [EmployeeName] NVARCHAR(500) NULL,
    [EvaluationPercentage] DECIMAL(18,4) NULL,
    [BasicSalary] DECIMAL(18,4) NULL,
    [AppraisallevelCode] INT NULL,
    [AppraisallevelName] NVARCHAR(500) NULL,
    [Percentage] DECIMAL(18,4) NULL,
    [Amount] DECIMAL(18,4) NULL,
    [AddRequest] BIT NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL
)
GO

CREATE TABLE CalculationAnnualWorkIncentive (
    [CalculationAnnualWorkIncentiveCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeCode] INT NULL,
    [EvaluationPeriodCode] INT NULL,
    [CurveCode] INT NULL,
    [EmployeeCode] INT NULL,
    [EmployeeName] NVARCHAR(500) NULL,
    [EvaluationPercentage] DECIMAL(18,4) NULL,
    [BasicSalary] DECIMAL(18,4) NULL,
    [AppraisallevelCode] INT NULL,
    [AppraisallevelName] NVARCHAR(500) NULL,
    [Percentage] DECIMAL(18,4) NULL,
    [Amount] DECIMAL(18,4) NULL,
    [AddRequest] BIT NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL
)
GO

CREATE TABLE CalculationMethod (
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [CalculationMethodCode] INT NOT NULL PRIMARY KEY
)
GO

CREATE TABLE CategoryType (
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [CategoryTypeCode] INT NOT NULL PRIMARY KEY
)
GO

CREATE TABLE Curve (
    [CurveCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [EmployeeDepartmentCount] INT NULL
)
GO

CREATE TABLE CurveDetail (
    [CurveDetailCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CurveCode] INT NULL,
    [AppraisallevelCode] INT NULL
)
GO

CREATE TABLE Appraisallevel (
    [AppraisallevelCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [MinValuePercentage] DECIMAL(18,4) NULL,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [MaxValuePercentage] DECIMAL(18,4) NULL,
    [MaxEmployeePercentage] DECIMAL(18,4) NULL,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [IncentivePercentage] DECIMAL(18,4) NULL,
    [IncreasePercentage] DECIMAL(18,4) NULL,
    [Color] NVARCHAR(500) NULL,
    [Symbol] NVARCHAR(500) NULL,
    [HandleDifferenceRound] BIT NULL
)
GO

CREATE TABLE DepartmentAppraisalElement (
    [DepartmentAppraisalElementCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SectionCode] NVARCHAR(500) NULL,
    [AppraisalCategoryCode] INT NULL,
    [AppraisalElementCode] INT NULL,
    [AppraisalElementName] NVARCHAR(500) NULL,
    [ElementTypeCode] INT NULL,
    [ElementWeight] DECIMAL(18,4) NULL,
    [IsSelected] BIT NULL,
    [Year] INT NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [CreationDateHijri] NVARCHAR(500) NULL
)
GO

CREATE TABLE DepartmentRelationship (
    [DepartmentCode] NVARCHAR(500) NULL,
    [RelatedDepartmentCode] NVARCHAR(500) NULL,
    [DepartmentRelationshipCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [CreationDateHijri] NVARCHAR(500) NULL
)
GO

CREATE TABLE SectionRelationship (
    [SectionRelationshipCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DepartmentRelationshipCode] INT NULL,
    [SectionCode] NVARCHAR(500) NULL,
    [RelatedSectionCode] NVARCHAR(500) NULL,
    [RelatedSectionName] NVARCHAR(500) NULL,
    [IsSelected] BIT NULL
)
GO

CREATE TABLE EmployeeEvaluation (
    [EmployeeEvaluationCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeCode] INT NULL,
    [EvaluationPeriodCode] INT NULL,
    [EmployeeCode] INT NULL,
    [EmployeeName] NVARCHAR(500) NULL,
    [EvaluatorCode] INT NULL,
    [EvaluationDate] DATETIME NULL,
    [EmployeeEvaluationStatusCode] INT NULL,
    [DivisionCode] NVARCHAR(500) NULL,
    [DepartmentCode] NVARCHAR(500) NULL,
    [SectionCode] NVARCHAR(500) NULL,
    [EmployeeDivisionCode] NVARCHAR(500) NULL,
    [EmployeeDepartmentCode] NVARCHAR(500) NULL,
    [EmployeeSectionCode] NVARCHAR(500) NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL,
    [ModificationDateHijri] NVARCHAR(500) NULL
)
GO

CREATE TABLE EmployeeEvaluationCategory (
    [EmployeeEvaluationCategoryCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EmployeeEvaluationCode] INT NULL,
    [AppraisalCategoryCode] INT NULL,
    [AppraisalCategoryName] NVARCHAR(500) NULL,
    [ActualValue] DECIMAL(18,4) NULL,
    [TargetValue] DECIMAL(18,4) NULL,
    [ActualPercentage] DECIMAL(18,4) NULL,
    [TargetPercentage] DECIMAL(18,4) NULL,
    [Notes] NVARCHAR(500) NULL,
    [EmployeeCode] INT NULL,
    [EvaluatorCode] INT NULL,
    [AppraisalGrade] DECIMAL(18,4) NULL
)
GO

CREATE TABLE EmployeeEvaluationCurve (
    [EmployeeEvaluationCurveCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeCode] INT NULL,
    [EvaluationPeriodCode] INT NULL,
    [CurveCode] INT NULL,
    [CurveStatus] INT NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL
)
GO

CREATE TABLE EmployeeEvaluationCurveDetail (
    [EmployeeEvaluationCurveDetailCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EmployeeEvaluationCurveCode] INT NULL,
    [EmployeeCode] INT NULL,
    [SectionCode] NVARCHAR(500) NULL,
    [DepartmentCode] NVARCHAR(500) NULL,
    [DivisionCode] NVARCHAR(500) NULL,
    [AppraisallevelCode] INT NULL,
    [EvaluationPercentage] DECIMAL(18,4) NULL,
    [Status] INT NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL
)
GO

CREATE TABLE EmployeeEvaluationItem (
    [EmployeeEvaluationItemCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EmployeeEvaluationCode] INT NULL,
    [EmployeeEvaluationCategoryCode] INT NULL,
    [AppraisalElementCode] INT NULL,
    [EvaluatorCode] INT NULL,
    [Degree] DECIMAL(18,4) NULL,
    [Weight] DECIMAL(18,4) NULL
)
GO

CREATE TABLE EvaluationItemComment (
    [EvaluationItemCommentCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EmployeeEvaluationCategoryCode] INT NULL,
    [EvaluatorCode] INT NULL,
    [EvaluatorName] NVARCHAR(500) NULL,
    [EmployeeCode] INT NULL,
    [EmployeeName] NVARCHAR(500) NULL,
    [DepartmentCode] NVARCHAR(500) NULL,
    [AppraisalCategoryCode] INT NULL,
    [AppraisalCategoryName] NVARCHAR(500) NULL,
    [Comment] NVARCHAR(500) NULL,
    [CommentDate] DATETIME NULL,
    [IsShowForEmployee] BIT NULL
)
GO

CREATE TABLE EvaluationPeriod (
    [EvaluationPeriodCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeCode] INT NULL,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [DisplayName] NVARCHAR(500) NULL,
    [PeriodFromDate] DATETIME NULL,
    [PeriodToDate] DATETIME NULL,
    [PeriodFromDateHijri] NVARCHAR(500) NULL,
    [PeriodToDateHijri] NVARCHAR(500) NULL,
    [IsClosed] BIT NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL
)
GO

CREATE TABLE EvaluationPeriodMonth (
    [EvaluationPeriodCode] INT NULL,
    [Year] INT NULL,
    [Month] INT NULL
)
GO

CREATE TABLE EvaluationType (
    [EvaluationTypeCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [IsRepeated] BIT NULL,
    [RepeatedEachMonth] INT NULL,
    [AttendancePointSetupCode] INT NULL,
    [FromDate] DATETIME NULL,
    [ToDate] DATETIME NULL
)
GO

CREATE TABLE EvaluationTypeCategory (
    [EvaluationTypeCategoryCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeCode] INT NULL,
    [AppraisalCategoryCode] INT NULL,
    [Percentage] DECIMAL(18,4) NULL
)
GO

CREATE TABLE PromotionStatus (
    [PromotionStatusCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL
)
GO

CREATE TABLE SupervisorPrivilegeSection (
    [EmployeeCode] INT NULL,
    [LocationCode] TINYINT NULL,
    [SectionCode] NVARCHAR(500) NULL,
    [SectionName] NVARCHAR(500) NULL,
    [AllEmployee] BIT NULL,
    [IsSelected] BIT NULL
)
GO

CREATE TABLE SupervisorPrivilegeEmployee (
    [SupervisorCode] INT NULL,
    [EmployeeCode] INT NULL,
    [EmployeeName] NVARCHAR(500) NULL,
    [SectionCode] NVARCHAR(500) NULL,
    [IsSelected] BIT NULL
)
GO

CREATE TABLE TimeAttendanceEvaluation (
    [TimeAttendanceEvaluationCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeCode] INT NULL,
    [EvaluationPeriodCode] INT NULL,
    [EmployeeCode] INT NULL,
    [EmployeeName] NVARCHAR(500) NULL,
    [PointCategoryCode] INT NULL,
    [TypeCode] INT NULL,
    [Count] INT NULL,
    [Points] FLOAT NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [CreationDateHijri] NVARCHAR(500) NULL
)
GO

CREATE TABLE ElementType (
    [ElementTypeCode] INT NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL
)
GO

CREATE TABLE EmployeeEvaluationStatus (
    [EmployeeEvaluationStatusCode] INT NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL
)
GO

-- A client's own definition of the final appraisal report (EmployeeEvaluationCategoryRepository.GetReportName): none,
-- so the report services use the definition the screen names (Areas/Appraisal/Reports).
CREATE TABLE AppraisalReportSetting (
    [AppraisalReportSettingCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ReportKey] NVARCHAR(100) NULL,
    [ReportName] NVARCHAR(500) NULL,
    [ReportNameAr] NVARCHAR(500) NULL
)
GO

-- The lookups read by fixed number (codes chosen here: element types 1 performance indicator and 2 competency as
-- DepartmentAppraisalElementAppService counts them).
INSERT INTO ElementType (ElementTypeCode, Name, Arabic_Name) VALUES
    (1, N'Performance indicator', N'مؤشر أداء'), (2, N'Competency', N'جدارة')
GO

INSERT INTO CategoryType (CategoryTypeCode, Name, Arabic_Name) VALUES
    (1, N'Direct manager', N'المدير المباشر'), (2, N'Self', N'الموظف نفسه'), (3, N'Colleagues of the same department', N'زملاء نفس الإدارة'),
    (4, N'Colleagues of other departments', N'زملاء إدارات أخرى'), (5, N'Subordinates', N'المرؤوسون')
GO

INSERT INTO CalculationMethod (CalculationMethodCode, Name, Arabic_Name) VALUES
    (1, N'By the elements'' weights', N'حسب أوزان العناصر'), (2, N'By the average', N'حسب المتوسط')
GO

INSERT INTO EmployeeEvaluationStatus (EmployeeEvaluationStatusCode, Name, Arabic_Name) VALUES
    (1, N'Not evaluated', N'لم يقيم'), (2, N'In progress', N'جاري التقييم'), (3, N'Evaluated', N'تم التقييم'), (4, N'Approved', N'معتمد')
GO

INSERT INTO AppraisalReportSetting (ReportKey, ReportName, ReportNameAr) VALUES
    (N'PerformanceFinalAppraisal', NULL, NULL)
GO

-- The area's settings (category 7, Appraisal), read by key by its screens.
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn) VALUES
    (N'APPCalcAnnualWorkIncentive', N'2', 7, N'عدد المنازل العشرية للحوافز والزيادة', N'Decimal places of the incentive and increase amounts'),
    (N'APPColleaguesOfOtherDepartmentPercentage', N'0', 7, N'نسبة زملاء الإدارات الأخرى', N'Percentage of the colleagues of other departments'),
    (N'APPColleaguesOfSameDepartmentPercentage', N'0', 7, N'نسبة زملاء نفس الإدارة', N'Percentage of the colleagues of the same department'),
    (N'APPEvaluationElementWeightDependOn', N'1', 7, N'وزن العنصر يعتمد على', N'The element''s weight depends on'),
    (N'APPKPIItemsOnlyForManagerCategories', N'false', 7, N'مؤشرات الأداء لفئات المدير فقط', N'KPI items only for the manager''s categories'),
    (N'APPrCalcEvaluationByWeightElements', N'true', 7, N'حساب التقييم بأوزان العناصر', N'Calculate the evaluation by the elements'' weights'),
    (N'APPrDisplayEmployeesDependOnMangers', N'false', 7, N'عرض الموظفين حسب المدراء', N'Show the employees by their managers'),
    (N'APPrMinStaffEvalByOtherDepartment', N'0', 7, N'أقل عدد مقيمين من إدارات أخرى', N'Least evaluators from other departments'),
    (N'APPrMinStaffEvalBySameDepartment', N'0', 7, N'أقل عدد مقيمين من نفس الإدارة', N'Least evaluators from the same department'),
    (N'APPrNotAllowedEvaluateSameEmployeeWhoEvaluatedYou', N'false', 7, N'منع تقييم من قيمك', N'Do not evaluate who evaluated you'),
    (N'APPrNotAllowedEvaluateSameEmployeesPreviouslyEvaluated', N'false', 7, N'منع تقييم من سبق تقييمهم', N'Do not evaluate those evaluated before'),
    (N'APPrPlacementGradesMinStaffEvalByOtherDepartment', N'0', 7, N'أقل عدد لدرجات التوزيع من إدارات أخرى', N'Least placement grades from other departments'),
    (N'APPrPlacementGradesMinStaffEvalInSameDepartment', N'0', 7, N'أقل عدد لدرجات التوزيع من نفس الإدارة', N'Least placement grades in the same department'),
    (N'APPrSubordinatesPercentage', N'0', 7, N'نسبة المرؤوسين', N'Percentage of the subordinates'),
    (N'AppWorkingWithNotifEvaluationElements', N'false', 7, N'تنبيهات عناصر التقييم', N'Notices of the evaluation elements'),
    (N'ApprEvaluationCurveStartWith', N'1', 7, N'توزيع المنحنى يبدأ من (1 القسم، 2 الإدارة)', N'The curve placing starts with (1 section, 2 department)')
GO

-- The privilege codes the area's screens check by number rather than through an enum (the evaluation items and their
-- statuses, the reports, the attendance points set-up, the area's settings), given to the group Administrators like
-- every other privilege.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.ID, v.DescriptionAR, v.DescriptionEN FROM (VALUES
    (1130, N'إعدادات تقييم الأداء', N'Appraisal SystemConfig: view'),
    (10035, N'عناصر تقييم الموظف', N'EmployeeEvaluationItem: view'),
    (10036, N'حفظ عناصر تقييم الموظف', N'EmployeeEvaluationItem: save'),
    (10038, N'حالات تقييم الموظفين', N'EmployeeEvaluationStatus: view'),
    (10039, N'تعديل حالة تقييم الموظف', N'EmployeeEvaluationStatus: edit'),
    (10040, N'حذف تقييم الموظف', N'EmployeeEvaluationStatus: delete'),
    (10045, N'تقرير تقييم الرؤساء', N'EvaluationPresidentsReport: view'),
    (10047, N'تقرير ملاحظات فئات التقييم', N'EvaluationCategoryNotesReport: view'),
    (10048, N'كل الموظفين في حالات التقييم', N'EmployeeEvaluationStatus: all employees'),
    (10070, N'حفظ إعداد نقاط الحضور', N'AttendancePointSetup: save'),
    (10076, N'تقارير التقييم النهائي وحالات التقييم', N'PerformanceFinalAppraisalReport, EmployeeEvaluationStatusReport: view'),
    (10143, N'تقييم عناصر الموظف', N'EvaluationEmployeeElement: view')
) AS v (ID, DescriptionAR, DescriptionEN)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.ID)
GO

INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT g.SecurityGroupCode, p.ID, GETDATE(), 1 FROM SecurityGroup g CROSS JOIN SecurityPrivilege p
WHERE g.Name = N'Administrators' AND p.ID IN (1130, 10035, 10036, 10038, 10039, 10040, 10045, 10047, 10048, 10070, 10076, 10143)
    AND NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = g.SecurityGroupCode AND d.PrivilegeID = p.ID)
GO

-- The evaluation screen (EmployeeEvaluationItemController): an element's evaluation holds the actual value against the
-- target and the weight; the evaluator's training note, recommended courses and promotion status per category.
ALTER TABLE EmployeeEvaluationItem ADD ActualValue DECIMAL(18,4) NULL, TargetValue DECIMAL(18,4) NULL, ElementWeight FLOAT NULL,
    EvaluatedByEmpCode INT NULL, CreatedBy INT NULL, CreationDate DATETIME NULL, CreationDateHijri NVARCHAR(50) NULL,
    ModifiedBy INT NULL, ModificationDate DATETIME NULL, ModificationDateHijri NVARCHAR(50) NULL
GO

ALTER TABLE EvaluationItemComment ADD TrainingNote NVARCHAR(MAX) NULL
GO

CREATE TABLE EvaluationItemCourse (
    [EvaluationItemCourseCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EmployeeEvaluationCategoryCode] INT NOT NULL,
    [EmployeeCode] INT NOT NULL,
    [EvaluatedByEmpCode] INT NOT NULL,
    [CourseCode] INT NOT NULL
)
GO

CREATE TABLE EvaluationItemPromotionStatus (
    [EvaluationItemPromotionStatusCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EmployeeEvaluationCategoryCode] INT NOT NULL,
    [EmployeeCode] INT NOT NULL,
    [EvaluatedByEmpCode] INT NOT NULL,
    [PromotionStatusCode] INT NOT NULL
)
GO

-- The appraisal elements' own set-up (AppraisalElementController through BLL.Appraisal.AppraisalElementAppService): who
-- an element is for (sections, levels with the level's wording, positions, employees) and its audit columns; the
-- categories' limits on their elements.
ALTER TABLE AppraisalElement ADD [CreatedBy] INT NULL, [CreationDate] DATETIME NULL, [CreationDateHijri] NVARCHAR(500) NULL,
    [ModifiedBy] INT NULL, [ModificationDate] DATETIME NULL, [ModificationDateHijri] NVARCHAR(500) NULL
GO

ALTER TABLE AppraisalCategory ADD [MaxElementsCount] INT NULL, [MinElementsCount] INT NULL, [MaxTargetValueElement] FLOAT NULL,
    [MinTargetValueElement] FLOAT NULL, [CalculationMethodCode] INT NULL
GO

CREATE TABLE AppraisalElementSection (
    [AppraisalElementSectionCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AppraisalElementCode] INT NULL,
    [SectionCode] NVARCHAR(500) NULL,
    [ForAllPosition] BIT NULL
)
GO

CREATE TABLE AppraisalElementLevel (
    [AppraisalElementLevelCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AppraisalElementCode] INT NULL,
    [LevelCode] INT NULL,
    [DescriptionAr] NVARCHAR(2000) NULL,
    [DescriptionEn] NVARCHAR(2000) NULL
)
GO

CREATE TABLE AppraisalElementPosition (
    [AppraisalElementPositionCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AppraisalElementCode] INT NULL,
    [PositionCode] NVARCHAR(500) NULL
)
GO

CREATE TABLE AppraisalElementEmployee (
    [AppraisalElementEmployeeCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [AppraisalElementCode] INT NULL,
    [EmployeeCode] INT NULL
)
GO

-- A department's own categories for a period of an evaluation type (AppraisalCategoryDepartmentController).
CREATE TABLE DepartmentEvaluation (
    [DepartmentEvaluationCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeCode] INT NULL,
    [EvaluationPeriodCode] INT NULL,
    [DepartmentCode] NVARCHAR(500) NULL,
    [SectionCode] NVARCHAR(500) NULL,
    [PositionCode] NVARCHAR(500) NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [CreationDateHijri] NVARCHAR(500) NULL,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL,
    [ModificationDateHijri] NVARCHAR(500) NULL
)
GO

CREATE TABLE DepartmentEvaluationCategory (
    [DepartmentEvaluationCategoryCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DepartmentEvaluationCode] INT NULL,
    [AppraisalCategoryCode] INT NULL,
    [IsMandatory] BIT NULL,
    [Percentage] DECIMAL(18,4) NULL
)
GO

IF COL_LENGTH('EvaluationTypeCategory', 'IsMandatory') IS NULL
ALTER TABLE EvaluationTypeCategory ADD [IsMandatory] BIT NULL
GO

-- The elements approved for a period's employees and the employees' opinions on them, then the final elements
-- (the evaluation-element screens).
CREATE TABLE EvaluationTypeElementCategory (
    [EvaluationTypeElementCategoryCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeCode] INT NULL,
    [EvaluationPeriodCode] INT NULL,
    [IsSentToEmployees] BIT NULL,
    [SendToEmployeeDate] DATETIME NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL
)
GO

CREATE TABLE EvaluationTypeElementCategoryDetail (
    [EvaluationTypeElementCategoryDetailCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeElementCategoryCode] INT NULL,
    [AppraisalCategoryCode] INT NULL,
    [AppraisalElementCode] INT NULL
)
GO

CREATE TABLE EvaluationTypeEmployeeElement (
    [EvaluationTypeEmployeeElementCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeCode] INT NULL,
    [EvaluationPeriodCode] INT NULL,
    [EmployeeCode] INT NULL,
    [IsSentToManger] BIT NULL,
    [SendToMangerDate] DATETIME NULL,
    [IsFinalSentToEmployee] BIT NULL,
    [FinalSentToEmployeeDate] DATETIME NULL,
    [ApprovedByTypeCode] INT NULL,
    [ApprovedByUserCode] INT NULL,
    [IsEvaluated] BIT NULL,
    [EvaluatedDate] DATETIME NULL,
    [EvaluatedByUserCode] INT NULL,
    [EvaluateApprovedByTypeCode] INT NULL,
    [EvaluateApprovedByUserCode] INT NULL,
    [IsFinalEvaluated] BIT NULL,
    [FinalEvaluateDate] DATETIME NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL
)
GO

CREATE TABLE EvaluationTypeEmployeeElementDetail (
    [EvaluationTypeEmployeeElementDetailCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeEmployeeElementCode] INT NULL,
    [AppraisalCategoryCode] INT NULL,
    [AppraisalElementCode] INT NULL,
    [TargetValue] INT NULL,
    [Comment] NVARCHAR(2000) NULL,
    [IsApproved] BIT NULL
)
GO

CREATE TABLE EvaluationTypeEmployeeElementFinalDetail (
    [FinalDetailCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeEmployeeElementCode] INT NULL,
    [AppraisalCategoryCode] INT NULL,
    [AppraisalElementCode] INT NULL,
    [TargetValue] INT NULL,
    [ActualValue] DECIMAL(18,4) NULL,
    [NewActualValue] DECIMAL(18,4) NULL,
    [Comment] NVARCHAR(2000) NULL,
    [IsApproved] BIT NULL
)
GO

-- Whether HR is told too at each stage of the evaluation elements' cycle (none set: nobody else is told).
CREATE TABLE NotifEvaluationStage (
    [NotifEvaluationStageCode] INT NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [IsSendToHr] BIT NULL
)
GO

-- The evaluation status screen's flags on an evaluation: Status 1 open to its evaluators again, 0 closed by the
-- calculation; BlockEvaluate no more changes (EmployeeEvaluationStatusController). The evaluation's result in percent.
ALTER TABLE EmployeeEvaluation ADD [Status] INT NULL, [BlockEvaluate] BIT NULL, [Percentage] DECIMAL(18,4) NULL
GO

ALTER TABLE EmployeeEvaluationCategory ADD [ModifiedBy] INT NULL, [ModificationDate] DATETIME NULL
GO

ALTER TABLE EvaluationTypeCategory ADD [WeightKPI] DECIMAL(18,4) NULL, [WeightCompetency] DECIMAL(18,4) NULL, [AttendancePointSetupCode] INT NULL,
    [IgnoreHierarchyEvaluation] BIT NULL
GO

-- A position's level (the appraisal element's positions show it).
IF COL_LENGTH('Position', 'LevelCode') IS NULL
ALTER TABLE Position ADD LevelCode INT NULL
GO

-- The evaluation type's own screen (EvaluationTypeController): whom it evaluates, its setup, its named employees, the
-- employees allowed to evaluate and the elements its categories are limited to.
ALTER TABLE EvaluationType ADD [DisplayElementsInGroups] BIT NULL, [LocationCodes] NVARCHAR(MAX) NULL, [DivisionCodes] NVARCHAR(MAX) NULL,
    [DepartmentCodes] NVARCHAR(MAX) NULL, [SectionCodes] NVARCHAR(MAX) NULL, [PositionCodes] NVARCHAR(MAX) NULL, [LevelCodes] NVARCHAR(MAX) NULL,
    [CreatedBy] INT NULL, [CreationDate] DATETIME NULL, [CreationDateHijri] NVARCHAR(500) NULL, [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL, [ModificationDateHijri] NVARCHAR(500) NULL
GO

CREATE TABLE EvaluationTypeSetup (
    [EvaluationTypeCode] INT NOT NULL PRIMARY KEY,
    [SubordinatesPercentage] FLOAT NULL,
    [ColleaguesOfSameDepartmentPercentage] FLOAT NULL,
    [ColleaguesOfOtherDepartmentPercentage] FLOAT NULL,
    [MinStaffEvalBySameDepartmentType] INT NULL,
    [MinPercentageStaffEvalBySameDepartment] INT NULL,
    [MinStaffEvalByOtherDepartmentType] INT NULL,
    [MinPercentageStaffEvalByOtherDepartment] INT NULL,
    [MaxEvalFromOtherDepartmentType] INT NULL,
    [MaxEvalFromOtherDepartment] INT NULL,
    [PlacementGradesMinStaffEvalByOtherDepartment] BIT NULL,
    [PlacementGradesMinStaffEvalInSameDepartment] BIT NULL,
    [NotAllowedEvaluateSameEmployeesPreviouslyEvaluated] BIT NULL,
    [NotAllowedEvaluateSameEmployeeWhoEvaluatedYou] BIT NULL
)
GO

IF OBJECT_ID('EvaluationTypeEmployee') IS NULL
CREATE TABLE EvaluationTypeEmployee (
    [EvaluationTypeEmployeeCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeCode] INT NULL,
    [EmployeeCode] INT NULL
)
GO

CREATE TABLE EvaluationTypeAllowedEvaluate (
    [EvaluationTypeAllowedEvaluateCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeCode] INT NULL,
    [AppraisalCategoryCode] INT NULL,
    [EmployeeCode] INT NULL,
    [IsSupervisor] BIT NULL
)
GO

CREATE TABLE EvaluationTypeCategoryElement (
    [EvaluationTypeCategoryElementCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EvaluationTypeCode] INT NULL,
    [AppraisalCategoryCode] INT NULL,
    [AppraisalElementCode] INT NULL
)
GO

-- The evaluation type screen reads these two settings as true/false (Convert.ToBoolean): their first data in words.
UPDATE ConfigParameter SET ConfigValue = N'false'
WHERE ConfigKey IN (N'APPrPlacementGradesMinStaffEvalByOtherDepartment', N'APPrPlacementGradesMinStaffEvalInSameDepartment') AND ConfigValue = N'0'
GO
