-- The client's groups of branches (BLL.ConsolidatedDashboard.BranchGroupsRepository), in the application database
-- beside the Branch rows.
CREATE TABLE BranchGroup (
    BranchGroupCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ClientCode INT NOT NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO
