-- The General Ledger area's tables in the branch database. Suppliers and customers are kept through the client's ERP web
-- API (ApiGenerlLedgerService); the account each is attached to is picked from the accounting chart read here
-- (BLL.Common.ChartOfAccountRepository): the tree starts at account 2 and the accounts offered are those of the level of
-- the setting InvSubAccountLevelNo (4, Inventory.sql); level 4 accounts are the tree's leaves. The chart of cost centers
-- (CostCenter, BLL.Common.LookupRepository: IntMyFather 0 is the top level) is the store screen's cost-center tree.
CREATE TABLE ChartOfAccount (
    IntAccountCode INT NOT NULL PRIMARY KEY,
    IntMyFather INT NULL,
    IntLevelNo SMALLINT NOT NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

IF OBJECT_ID(N'CostCenter', 'U') IS NULL
CREATE TABLE CostCenter (
    CostCenterCode NVARCHAR(20) NOT NULL PRIMARY KEY,
    IntCostCenterCode INT NOT NULL,
    IntMyFather INT NOT NULL DEFAULT 0,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    ManagerCode INT NULL
)
GO

-- The chart's first accounts: the root 2 (liabilities) with the suppliers' and customers' accounts under it.
INSERT INTO ChartOfAccount (IntAccountCode, IntMyFather, IntLevelNo, Name, Arabic_Name) VALUES
    (2, 0, 1, N'Liabilities', N'الخصوم'),
    (21, 2, 2, N'Current liabilities', N'الخصوم المتداولة'),
    (211, 21, 3, N'Suppliers and customers', N'الموردون والعملاء'),
    (2111, 211, 4, N'Local suppliers', N'موردون محليون'),
    (2112, 211, 4, N'Foreign suppliers', N'موردون خارجيون'),
    (2113, 211, 4, N'Customers', N'العملاء')
GO

-- The privilege codes of the customer screen (the supplier screen's 14061-14065 are in Inventory.sql), given to the group
-- Administrators like every other privilege.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.ID, v.DescriptionEN, v.DescriptionEN FROM (VALUES
    (23156, N'Customer: view'), (23157, N'Customer: add'), (23158, N'Customer: edit'), (23159, N'Customer: delete'), (23160, N'Customer: save')
) AS v (ID, DescriptionEN)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.ID)
GO

INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT g.SecurityGroupCode, p.ID, GETDATE(), 1 FROM SecurityGroup g CROSS JOIN SecurityPrivilege p
WHERE g.Name = N'Administrators' AND p.ID BETWEEN 23156 AND 23160
    AND NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = g.SecurityGroupCode AND d.PrivilegeID = p.ID)
GO
