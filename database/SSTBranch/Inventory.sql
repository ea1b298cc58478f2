-- The Inventory area's tables in the branch database (schema Inv). Its screens keep stores, items, item cards, purchases,
-- stocktaking and store transactions through the client's ERP web API; what the site reads itself from the branch
-- database is named here: the stores counted against the licensed store count (StoreController.Save through
-- BranchLicenseSetupRepository: COUNT(*) FROM Inv.Store), the store transactions and their types of the inventory
-- dashboard (InventoryDashboardRepository) and the tables the item card report filters on (ItemCardReportController).
CREATE SCHEMA Inv
GO

CREATE TABLE Inv.Store (
    StoreCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    StoreSerial NVARCHAR(50) NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    ParentId INT NOT NULL DEFAULT 0,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL
)
GO

CREATE TABLE Inv.TransactionType (
    TransactionTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    ParentId INT NOT NULL DEFAULT 0,
    IndicatorType INT NULL,
    ShownPrice INT NULL
)
GO

CREATE TABLE Inv.ItemCard (
    ItemCardCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ItemCardSerial NVARCHAR(50) NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    ItemGroupCode INT NULL,
    ItemCategoryCode INT NULL,
    ItemTypeCode INT NULL,
    NatureItemCode INT NULL,
    ItemUnitCode INT NULL
)
GO

CREATE TABLE Inv.StoreTransactionMaster (
    StoreTransactionMasterCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    StoreTransactionMasterSerial INT NULL,
    TransactionDate DATETIME NULL,
    TransactionTypeCode INT NOT NULL,
    TransactionStoreCode INT NULL,
    TransactionToStoreCode INT NULL,
    SupplierCode INT NULL,
    TransactionStatusDate DATETIME NULL,
    TransactionStatusBy INT NULL
)
GO

CREATE TABLE Inv.StoreTransactionDetail (
    StoreTransactionDetailCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    StoreTransactionMasterCode INT NOT NULL,
    ItemCode INT NOT NULL,
    UnitCode INT NULL,
    Quantity FLOAT NOT NULL DEFAULT 0,
    UnitPrice DECIMAL(18, 3) NULL,
    ExpireDate DATETIME NULL
)
GO

-- The inventory settings (category 11, the inventory's system settings screen): the level of the accounting chart whose
-- accounts a supplier or customer is attached to (ChartOfAccount, GenerlLedger.sql).
INSERT INTO ConfigCategory (ConfigCategoryCode, NameAr, NameEn)
SELECT 11, N'المخازن', N'Inventory' WHERE NOT EXISTS (SELECT 1 FROM ConfigCategory c WHERE c.ConfigCategoryCode = 11)
GO

INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT N'InvSubAccountLevelNo', N'4', 11, N'مستوى الحساب الفرعي للموردين والعملاء', N'Account level of suppliers and customers'
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = N'InvSubAccountLevelNo')
GO

-- The privilege codes the inventory screens check by number, given to the group Administrators like every other privilege.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.ID, v.DescriptionEN, v.DescriptionEN FROM (VALUES
    (1226, N'Inventory SystemConfig: view'), (1227, N'Inventory SystemConfig: save'),
    (14013, N'ItemCategory: view'), (14014, N'ItemCategory: add'), (14015, N'ItemCategory: edit'), (14016, N'ItemCategory: delete'), (14017, N'ItemCategory: save'),
    (14019, N'SupplierGroup: view'), (14020, N'SupplierGroup: add'), (14021, N'SupplierGroup: edit'), (14022, N'SupplierGroup: delete'), (14023, N'SupplierGroup: save'),
    (14025, N'ItemUnit: view'), (14026, N'ItemUnit: add'), (14027, N'ItemUnit: edit'), (14028, N'ItemUnit: delete'), (14029, N'ItemUnit: save'),
    (14031, N'ItemGroup: view'), (14032, N'ItemGroup: add'), (14033, N'ItemGroup: edit'), (14034, N'ItemGroup: delete'), (14035, N'ItemGroup: save'),
    (14043, N'ItemCard: view'), (14044, N'ItemCard: add'), (14045, N'ItemCard: edit'), (14046, N'ItemCard: delete'), (14047, N'ItemCard: save'),
    (14049, N'Store: view'), (14050, N'Store: add'), (14051, N'Store: edit'), (14052, N'Store: delete'), (14053, N'Store: save'),
    (14055, N'BillMaterial: view'), (14056, N'BillMaterial: add'), (14057, N'BillMaterial: edit'), (14058, N'BillMaterial: delete'), (14059, N'BillMaterial: save'),
    (14061, N'Supplier: view'), (14062, N'Supplier: add'), (14063, N'Supplier: edit'), (14064, N'Supplier: delete'), (14065, N'Supplier: save'),
    (14169, N'TransactionType: view'), (14170, N'TransactionType: add'), (14171, N'TransactionType: edit'), (14172, N'TransactionType: delete'), (14173, N'TransactionType: save'),
    (14178, N'TransactionTypePrivilege: view'), (14179, N'TransactionTypePrivilege: save'),
    (14192, N'QuickStoreTransaction: view'), (14194, N'Inventory ReportSearch: view'), (14201, N'ItemCardReport: view'),
    (14203, N'FinancialBranch: view'), (14204, N'FinancialBranch: add'), (14205, N'FinancialBranch: edit'), (14206, N'FinancialBranch: delete'), (14207, N'FinancialBranch: save')
) AS v (ID, DescriptionEN)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.ID)
GO

INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT g.SecurityGroupCode, p.ID, GETDATE(), 1 FROM SecurityGroup g CROSS JOIN SecurityPrivilege p
WHERE g.Name = N'Administrators' AND (p.ID IN (1226, 1227, 14192, 14194, 14201) OR p.ID BETWEEN 14013 AND 14065 OR p.ID BETWEEN 14169 AND 14179 OR p.ID BETWEEN 14203 AND 14207)
    AND NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = g.SecurityGroupCode AND d.PrivilegeID = p.ID)
GO
