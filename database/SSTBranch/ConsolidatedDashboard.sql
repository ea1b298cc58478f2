-- The ConsolidatedDashboard area's tables in the branch database (BLL.ConsolidatedDashboard): the central cost types,
-- the branches each user may see (the branches themselves are the application database's Branch rows), and the
-- budget and task force posts of each section that the budget-after-task-force report sums by department (Budget is
-- also WorkFlow's BudgetRepository's: created here only when absent).
CREATE TABLE CentralCostType (
    CostTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE SecurityUserBranch (
    UserCode INT NOT NULL,
    BranchCode INT NOT NULL,
    PRIMARY KEY (UserCode, BranchCode)
)
GO

IF OBJECT_ID(N'Budget', 'U') IS NULL
CREATE TABLE Budget (
    BudgetCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SectionCode NVARCHAR(20) NOT NULL,
    Budget INT NOT NULL DEFAULT 0
)
GO

IF OBJECT_ID(N'TaskForce', 'U') IS NULL
CREATE TABLE TaskForce (
    TaskForceCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SectionCode NVARCHAR(20) NOT NULL,
    TaskForceCount INT NOT NULL DEFAULT 0
)
GO

-- The privilege codes the screens check by number (CheckAuthorization(<code>)), given to the group Administrators.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.ID, v.Name, v.Name FROM (VALUES (11008, N'ConsolidatedDashboard.Personnel.Index')) AS v (ID, Name)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.ID)
GO

INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT 1, v.ID, GETDATE(), 1 FROM (VALUES (11008)) AS v (ID)
WHERE NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = 1 AND d.PrivilegeID = v.ID)
GO

-- The central lookups every branch shares (BLL.Common.LookupRepository GetCentral...): the codes that the branch's
-- Division, Department, Section, Position, VacationType and Level rows name in CentralCode.
CREATE TABLE CentralDivision (CentralDivisionCode NVARCHAR(20) NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL)
GO
CREATE TABLE CentralDepartment (CentralDepartmentCode NVARCHAR(20) NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL)
GO
CREATE TABLE CentralSection (CentralSectionCode NVARCHAR(20) NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL)
GO
CREATE TABLE CentralPosition (CentralPositionCode NVARCHAR(20) NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL)
GO
CREATE TABLE CentralVacationType (CentralVacationCode INT NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL)
GO
CREATE TABLE CentralCareerLevel (CentralCareerLevelCode INT NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL)
GO
CREATE TABLE CentralContract (CentralContractCode INT NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL)
GO
CREATE TABLE CentralSalaryBasis (CentralSalaryBasisCode INT NOT NULL PRIMARY KEY, Name NVARCHAR(200) NULL, Arabic_Name NVARCHAR(200) NULL)
GO
