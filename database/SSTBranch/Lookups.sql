-- The lookup tables the drop-down lists of CommonController read (BLL.Common.LookupRepository, BLL.WorkFlow.LookupRepository,
-- EmployeeRepository's salary items) that no area's script holds: each a code and its two names, and the few columns a
-- list filters on (BandSalary.BandType and IsHidden, Org4-6.FatherCode, ConsolidatedReport.ForAllBranches).
CREATE TABLE Grade (
    GradeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE EmployeeGrade (
    EmployeeGradeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE Bank (
    BankCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE MaritalStatus (
    MaritalStatusCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE Military (
    MilitaryCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE AirlinesCompany (
    AirlinesCompanyCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE Airline (
    AirlineCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE AirTicketCondition (
    AirTicketConditionCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE VacationCalculationWay (
    VacationCalculationWayCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE IDTypesCode (
    IDTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE InsuranceType (
    InsuranceTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE Insurer (
    InsurerCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE SetUpType (
    SetUpTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE TR_Course (
    CourseCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE FieldsDataSource (
    FieldsDataSourceCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE InsteadTimeSign (
    InsteadTimeSignCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE PartShift (
    PartShiftCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE Faculty (
    FacultyCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE Language (
    LanguageCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE BandSalary (
    BandCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    BandType INT NULL,
    IsHidden BIT NULL
)
GO

CREATE TABLE Org4 (
    Org4Code INT NOT NULL PRIMARY KEY,
    FatherCode NVARCHAR(20) NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE Org5 (
    Org5Code INT NOT NULL PRIMARY KEY,
    FatherCode NVARCHAR(20) NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE Org6 (
    Org6Code INT NOT NULL PRIMARY KEY,
    FatherCode NVARCHAR(20) NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE ConsolidatedReport (
    ReportCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    ForAllBranches BIT NOT NULL DEFAULT 0
)
GO

-- An employee's replacements (BLL.WorkFlow.ReplacementEmployeeRepository): who may stand in for whom.
CREATE TABLE WF_ReplacementEmployee (
    EmployeeCode INT NOT NULL,
    ReplacementEmployeeCode INT NOT NULL,
    PRIMARY KEY (EmployeeCode, ReplacementEmployeeCode)
)
GO

-- The first year the year lists start from (CommonHelper.GetYears), a Gregorian year as the branch's dates are.
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn) VALUES
    (N'SyncYear', N'2020', 1, N'سنة بداية قوائم السنوات', N'First year of the year lists')
GO
