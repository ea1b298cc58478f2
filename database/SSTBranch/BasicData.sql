-- The BasicData area's tables in the branch database. Religions, guests, organization categories, groups and structure,
-- positions and the contract display settings go through the client's BasicData and ERP web APIs; countries, cities,
-- locations, divisions, departments and sections are the core tables (000_Core.sql). Kept here: the conditions a position
-- may ask of its candidates, by category (BLL.Common.ConditionCategoryRepository, ConditionRepository), and the
-- conditions each position asks (PositionCondition, also the recruitment job screen's); created only when absent.
IF OBJECT_ID(N'ConditionCategory', 'U') IS NULL
CREATE TABLE ConditionCategory (
    ConditioncategoryCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

IF OBJECT_ID(N'Condition', 'U') IS NULL
CREATE TABLE Condition (
    ConditionCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ConditioncategoryCode INT NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

IF OBJECT_ID(N'PositionCondition', 'U') IS NULL
CREATE TABLE PositionCondition (
    PositionConditionCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PositionCode NVARCHAR(20) NOT NULL,
    ConditionCode INT NOT NULL
)
GO

-- The setting the "add organization structure" screen sends with its save: whether a location is required.
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT N'LocationManadatory', N'false', 2, N'الموقع إلزامي في الهيكل التنظيمي', N'Location required in the organization structure'
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = N'LocationManadatory')
GO
