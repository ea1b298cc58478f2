-- The Budget area's tables in the branch database. Its screens keep budgets (heads), their lines (items), expected
-- employees, actual costs and their types through the client's web API (ApiBudgetService); the compare-by-month report
-- (ReportCompareByMonthController through BLL.Dashboard.Budget.BudgetReportRepository) reads the branch database itself:
-- each item of a budget head, its planned amount per month (BudgetEmployeeDetail) and its actual cost per month, by cost
-- type and entry type (BudgetActualCost). The reboot screen empties BudgetActualCost and BudgetItem.
CREATE TABLE BudgetItem (
    BudgetItemCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    BudgetHeadCode INT NOT NULL,
    BudgetItemCategoryCode INT NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE BudgetEmployeeDetail (
    BudgetEmployeeDetailCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    BudgetItemCode INT NOT NULL,
    EmployeeCode INT NULL,
    [Year] INT NOT NULL,
    [Month] INT NOT NULL,
    Amount DECIMAL(18, 3) NOT NULL DEFAULT 0
)
GO

CREATE TABLE BudgetActualCost (
    BudgetActualCostCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    BudgetHeadCode INT NOT NULL,
    BudgetItemCode INT NOT NULL,
    BudgetActualCostTypeCode INT NULL,
    CostEntryTypeCode INT NULL,
    CostYear INT NOT NULL,
    CostMonth INT NOT NULL,
    Amount DECIMAL(18, 3) NOT NULL DEFAULT 0
)
GO
