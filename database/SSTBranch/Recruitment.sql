-- The Recruitment area's tables in the branch database: what its services read and write themselves (BLL.Recruitment:
-- the candidate's profile sections, undeclared positions, interview stages and their evaluation parameters, job offers,
-- the dashboards over the applications); the jobs, candidates, questions and lookups of the set-up screens go through
-- the client's Recruitment web API. Columns as the services' SQL names them, types as their models read them.

-- The published jobs (RecruitJobService), by the position they hire for.
CREATE TABLE RecruitJob (
    [RecruitJobCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [PositionCode] NVARCHAR(20) NULL,
    [GeneralTypeCode] INT NULL,
    [JobTypeCode] INT NULL,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [FromExperience] INT NULL,
    [FilePath] NVARCHAR(500) NULL,
    [UserCodeResponsibleEvaluation] NVARCHAR(500) NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [CreationDateHijri] NVARCHAR(50) NULL,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL,
    [ModificationDateHijri] NVARCHAR(50) NULL
)
GO

-- A candidate's (ForeignerUser) applications: EvaluationStatus 1 accepted, 2 rejected; killerQuestion 2 a killer question
-- answered wrong; IsHired 1 hired, 0 not hired (RecDashboardService).
CREATE TABLE ApplyForJob (
    [ApplyForJobCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ForeignerUserCode] INT NOT NULL,
    [RecruitJobCode] INT NOT NULL,
    [SubmissionDate] DATETIME NULL,
    [IsSubmitted] BIT NOT NULL DEFAULT 0,
    [EvaluationStatus] INT NULL,
    [killerQuestion] INT NULL,
    [HaveOffers] BIT NULL,
    [IsHired] BIT NULL
)
GO

-- The interview stages of an application and each stage's result (ResultStatus 1 accepted, 2 rejected).
CREATE TABLE JobApplyingStage (
    [JobApplyingStageCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ApplyForJobCode] INT NOT NULL
)
GO

CREATE TABLE JobApplyingStageDetail (
    [JobApplyingStageDetailCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [JobApplyingStageCode] INT NOT NULL,
    [PersonalInterviewStageCode] INT NOT NULL,
    [InvitationDate] DATETIME NULL,
    [AttendInterview] INT NULL,
    [HasAnotherInterview] INT NULL,
    [ResultStatus] INT NULL,
    [NotificationUrl] NVARCHAR(500) NULL,
    [SentEmailInterviewResult] BIT NULL,
    [ModifiedBy] INT NULL,
    [ModificationDate] DATETIME NULL,
    [ModificationDateHijri] NVARCHAR(50) NULL
)
GO

-- The interview stages and the evaluation parameters each stage is judged on (PersonalInterviewStagesService,
-- EvaluationParameterService).
CREATE TABLE PersonalInterviewStages (
    [PersonalInterviewStageCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [Subject] NVARCHAR(500) NULL,
    [Body] NVARCHAR(MAX) NULL
)
GO

CREATE TABLE ParameterType (
    [ParameterTypeCode] INT NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL
)
GO

CREATE TABLE EvaluationParameter (
    [EvaluationParameterCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [ParameterTypeCode] INT NULL
)
GO

CREATE TABLE EvaluationInterviewStage (
    [EvaluationInterviewStageCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [PersonalInterviewStageCode] INT NOT NULL,
    [EvaluationParameterCode] INT NOT NULL
)
GO

-- The job offers sent to candidates, their parameters (per job) and the values each offer gives them (JobOfferService).
CREATE TABLE RecruitJobOfferParameter (
    [JobOfferParameterCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RecruitJobCode] INT NULL,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [ParameterType] INT NULL,
    [StepNumber] INT NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL
)
GO

CREATE TABLE Rec_JobOffer (
    [JobOfferCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ForeignerUserCode] INT NULL,
    [RecruitJobCode] INT NULL,
    [SerialNumber] INT NULL,
    [OfferStatus] TINYINT NULL,
    [CandidateEmail] NVARCHAR(200) NULL,
    [EmailSubject] NVARCHAR(500) NULL,
    [EmailContent] NVARCHAR(MAX) NULL,
    [CreatedBy] INT NULL,
    [CreationDate] DATETIME NULL,
    [CreationDateHijri] NVARCHAR(50) NULL
)
GO

CREATE TABLE Rec_JobOfferDetail (
    [JobOfferDetailCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [JobOfferCode] INT NOT NULL,
    [JobOfferParameterCode] INT NULL,
    [ParameterValue] NVARCHAR(500) NULL,
    [ParameterValue2] NVARCHAR(500) NULL,
    [ParameterValueEn] NVARCHAR(500) NULL
)
GO

-- The candidate's profile (RecruitEmployeeService) and its sections (RecruitEmployeeSectionService: each keyed by its
-- own code and holding RecruitEmployeeCode).
CREATE TABLE RecruitEmployee (
    [RecruitEmployeeCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ForeignerUserCode] INT NOT NULL,
    [CountryCode] INT NULL,
    [CVFilePath] NVARCHAR(500) NULL
)
GO

CREATE TABLE RecruitEmployeeCertificate (
    [RecruitEmployeeCertificateCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RecruitEmployeeCode] INT NOT NULL,
    [CertificateFilePath] NVARCHAR(500) NULL
)
GO

CREATE TABLE RecruitEmployeeContact (
    [RecruitEmployeeContactCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RecruitEmployeeCode] INT NOT NULL,
    [ContactTypeCode] INT NULL,
    [ContactValue] NVARCHAR(500) NULL,
    [IsDefault] BIT NULL
)
GO

CREATE TABLE RecruitEmployeeEducation (
    [RecruitEmployeeEducationCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RecruitEmployeeCode] INT NOT NULL,
    [TillNow] BIT NULL,
    [GraduationDate] DATETIME NULL,
    [CertificateFilePath] NVARCHAR(500) NULL
)
GO

CREATE TABLE RecruitEmployeeExperiance (
    [RecruitEmployeeExperianceCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RecruitEmployeeCode] INT NOT NULL,
    [JobCode] INT NULL,
    [CompanyDomainCode] INT NULL,
    [CompanySizeCode] INT NULL
)
GO

CREATE TABLE RecruitEmployeeReference (
    [RecruitEmployeeReferenceCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RecruitEmployeeCode] INT NOT NULL,
    [PhoneNumber] NVARCHAR(50) NULL
)
GO

CREATE TABLE RecruitEmployeeSkill (
    [RecruitEmployeeSkillCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RecruitEmployeeCode] INT NOT NULL,
    [SkillTypeCode] INT NULL,
    [SkillLevelCode] INT NULL
)
GO

CREATE TABLE RecruitEmployeeTraining (
    [RecruitEmployeeTrainingCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RecruitEmployeeCode] INT NOT NULL,
    [CertificateFilePath] NVARCHAR(500) NULL
)
GO

-- The positions a candidate would take though no job is published for them.
CREATE TABLE RecruitEmployeeUndeclaredPosition (
    [RecruitEmployeeUndeclaredPositionCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RecruitEmployeeCode] INT NOT NULL,
    [PositionCode] NVARCHAR(20) NOT NULL
)
GO

-- The candidate's lists (RecruitmentListService, RecruitmentLookupService).
CREATE TABLE CompanyDomain (
    [CompanyDomainCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL
)
GO

CREATE TABLE CompanySize (
    [CompanySizeCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL
)
GO

CREATE TABLE Job (
    [JobCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL
)
GO

CREATE TABLE VisaStatus (
    [VisaStatusCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL
)
GO

CREATE TABLE ContactType (
    [ContactTypeCode] INT NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL
)
GO

CREATE TABLE SkillLevel (
    [SkillLevelCode] INT NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL
)
GO

-- The lookups read by number (codes chosen here; contact type 4 is the e-mail, as RecruitEmployeeContactController checks it).
INSERT INTO ParameterType (ParameterTypeCode, Name, Arabic_Name) VALUES
    (1, N'Technical', N'فني'), (2, N'Personal', N'شخصي')
GO

INSERT INTO ContactType (ContactTypeCode, Name, Arabic_Name) VALUES
    (1, N'Mobile', N'جوال'), (2, N'Phone', N'هاتف'), (3, N'Fax', N'فاكس'), (4, N'E-mail', N'بريد إلكتروني')
GO

INSERT INTO SkillLevel (SkillLevelCode, Name, Arabic_Name) VALUES
    (1, N'Beginner', N'مبتدئ'), (2, N'Intermediate', N'متوسط'), (3, N'Advanced', N'متقدم')
GO

-- The recruitment settings' categories (Models.ERP.RecruitmentEnum.ConfigCategory) and the settings its screens read by key.
INSERT INTO ConfigCategory (ConfigCategoryCode, NameAr, NameEn)
SELECT v.Code, v.NameAr, v.NameEn FROM (VALUES (8, N'إعدادات البريد', N'SMTP configuration'), (9, N'إعدادات الرسائل', N'SMS API configuration'))
    AS v (Code, NameAr, NameEn)
WHERE NOT EXISTS (SELECT 1 FROM ConfigCategory c WHERE c.ConfigCategoryCode = v.Code)
GO

INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT v.ConfigKey, v.ConfigValue, v.ConfigCategoryCode, v.DescriptionAr, v.DescriptionEn FROM (VALUES
    (N'RecIgnoreTheKillerQuestionInTheEvaluationStage', N'false', 1, N'تجاهل السؤال القاتل في مرحلة التقييم', N'Ignore the killer question in the evaluation stage'),
    (N'RecOnlineRecruitmentLink', N'none', 1, N'رابط التوظيف الإلكتروني', N'Online recruitment link')
) AS v (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = v.ConfigKey)
GO

-- The privilege codes the area's screens check by number (its settings, the fields a job shows online), given to the
-- group Administrators like every other privilege.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.ID, v.DescriptionAR, v.DescriptionEN FROM (VALUES
    (1234, N'إعدادات التوظيف', N'Recruitment SystemConfig: view'),
    (1235, N'تعديل إعدادات التوظيف', N'Recruitment SystemConfig: save'),
    (5133, N'الحقول المعروضة للوظيفة', N'RecruitJob: fields shown online'),
    (5134, N'حفظ الحقول المعروضة للوظيفة', N'RecruitJob: save the fields shown online')
) AS v (ID, DescriptionAR, DescriptionEN)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.ID)
GO

INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT g.SecurityGroupCode, p.ID, GETDATE(), 1 FROM SecurityGroup g CROSS JOIN SecurityPrivilege p
WHERE g.Name = N'Administrators' AND p.ID IN (1234, 1235, 5133, 5134)
    AND NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = g.SecurityGroupCode AND d.PrivilegeID = p.ID)
GO

-- The online job search and a job's details page (JobSearchController): a job is open while it is online and its last
-- apply date is not past; its category, role, type and work site; the countries, education statuses and nationalities it
-- allows (none: every candidate); the fields it shows online; its screening questions (their count decides whether an
-- application is submitted at once).
ALTER TABLE RecruitJob ADD [IsOnline] BIT NULL, [LastApplayDate] DATETIME NULL, [JobCategoryCode] INT NULL, [JobRoleCode] INT NULL,
    [WorkSiteCode] INT NULL, [JobDescription] NVARCHAR(MAX) NULL
GO

ALTER TABLE ApplyForJob ADD [SubmissionDateHijri] NVARCHAR(50) NULL, [HaveQuestion] BIT NULL
GO

ALTER TABLE RecruitEmployee ADD [NationalityCode] INT NULL
GO

ALTER TABLE RecruitEmployeeEducation ADD [EducationStatusCode] INT NULL
GO

CREATE TABLE JobCategory (
    [JobCategoryCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(200) NULL,
    [Arabic_Name] NVARCHAR(200) NULL
)
GO

CREATE TABLE JobRole (
    [JobRoleCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(200) NULL,
    [Arabic_Name] NVARCHAR(200) NULL
)
GO

CREATE TABLE JobType (
    [JobTypeCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(200) NULL,
    [Arabic_Name] NVARCHAR(200) NULL
)
GO

CREATE TABLE WorkSite (
    [WorkSiteCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(200) NULL,
    [Arabic_Name] NVARCHAR(200) NULL,
    [CountryCode] INT NULL,
    [LocationCode] INT NULL
)
GO

IF OBJECT_ID(N'EducationStatus', 'U') IS NULL
CREATE TABLE EducationStatus (
    [EducationStatusCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(200) NULL,
    [Arabic_Name] NVARCHAR(200) NULL
)
GO

CREATE TABLE RecruitJobCountry (
    [RecruitJobCountryCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RecruitJobCode] INT NOT NULL,
    [CountryCode] INT NOT NULL
)
GO

CREATE TABLE RecruitJobEducationStatus (
    [RecruitJobEducationStatusCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RecruitJobCode] INT NOT NULL,
    [EducationStatusCode] INT NOT NULL
)
GO

CREATE TABLE RecruitJobNationality (
    [RecruitJobNationalityCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RecruitJobCode] INT NOT NULL,
    [NationalityCode] INT NOT NULL
)
GO

CREATE TABLE RecruitJobOnlineColumn (
    [RecruitJobOnlineColumnCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RecruitJobCode] INT NOT NULL,
    [ColumnName] NVARCHAR(200) NULL,
    [IsDisplayOnline] BIT NULL
)
GO

CREATE TABLE RecruitJobQuestion (
    [RecruitJobQuestionCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RecruitJobCode] INT NOT NULL,
    [QuestionTemplateCode] INT NULL,
    [QuestionGrade] DECIMAL(18,2) NULL,
    [IsMandatoryQuestion] BIT NOT NULL DEFAULT 0
)
GO

-- The profile sections an application checks (JobSearchController.ApplyForJob): each is required only when also displayed.
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT v.ConfigKey, v.ConfigValue, 1, v.DescriptionAr, v.DescriptionEn FROM (VALUES
    (N'RecContactInformationRequired', N'false', N'بيانات الاتصال إلزامية', N'Contact information required'),
    (N'RecContactInformationDisplay', N'true', N'عرض بيانات الاتصال', N'Contact information displayed'),
    (N'RecPreviousExperienceRequired', N'false', N'الخبرات السابقة إلزامية', N'Previous experience required'),
    (N'RecPreviousExperienceDisplay', N'true', N'عرض الخبرات السابقة', N'Previous experience displayed'),
    (N'RecQualificationsInformationRequired', N'false', N'المؤهلات إلزامية', N'Qualifications required'),
    (N'RecQualificationsInformationDisplay', N'true', N'عرض المؤهلات', N'Qualifications displayed'),
    (N'RecSkillsInformationRequired', N'false', N'المهارات إلزامية', N'Skills required'),
    (N'RecSkillsInformationDisplay', N'true', N'عرض المهارات', N'Skills displayed'),
    (N'RecTrainingInformationRequired', N'false', N'الدورات إلزامية', N'Training required'),
    (N'RecTrainingInformationDisplay', N'true', N'عرض الدورات', N'Training displayed'),
    (N'RecCertificatesInformationRequired', N'false', N'الشهادات إلزامية', N'Certificates required'),
    (N'RecCertificatesInformationDisplay', N'true', N'عرض الشهادات', N'Certificates displayed')
) AS v (ConfigKey, ConfigValue, DescriptionAr, DescriptionEn)
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = v.ConfigKey)
GO

-- A job's screening questions answered by the candidate (JobQuestionAnswerController): the question templates with the
-- right answer (a choice marked IsCorrect, a number or date range), the answers, the application's total grade, and the
-- endorsement shown before the answers are submitted.
ALTER TABLE ApplyForJob ADD [TotalGrade] DECIMAL(18,2) NULL
GO

ALTER TABLE RecruitJobQuestion ADD [IsKillerQuestion] BIT NULL
GO

CREATE TABLE QuestionTemplate (
    [QuestionTemplateCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [QuestionTypeCode] INT NULL,
    [FromNumber] INT NULL,
    [ToNumber] INT NULL,
    [FromDate] DATETIME NULL,
    [ToDate] DATETIME NULL
)
GO

CREATE TABLE QuestionTemplateChoice (
    [QuestionTemplateChoiceCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [QuestionTemplateCode] INT NOT NULL,
    [Name] NVARCHAR(500) NULL,
    [Arabic_Name] NVARCHAR(500) NULL,
    [IsCorrect] BIT NOT NULL DEFAULT 0
)
GO

CREATE TABLE RecruitJobQuestionAnswer (
    [JobQuestionAnswerCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ForeignerUserCode] INT NOT NULL,
    [RecruitJobCode] INT NOT NULL,
    [QuestionTemplateCode] INT NOT NULL,
    [QuestionTypeCode] INT NULL,
    [QuestionAnswer] NVARCHAR(MAX) NULL,
    [IsTrue] BIT NULL,
    [AnswerGrade] DECIMAL(18,2) NULL
)
GO

CREATE TABLE Endorsement (
    [EndorsementCode] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Description] NVARCHAR(MAX) NULL,
    [Arabic_Description] NVARCHAR(MAX) NULL,
    [CreationDate] DATETIME NULL,
    [CreatedBy] INT NULL
)
GO
