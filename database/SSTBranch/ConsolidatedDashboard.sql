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
