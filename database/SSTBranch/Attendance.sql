-- The Attendance area's tables in the branch database (its shifts, policies, Wi-Fi networks and fingerprint projects go
-- through the client's Attendance and Workflow web APIs): what its repositories read and write themselves. Columns as
-- their SQL names them (BLL.Personal.MachineRepository, BLL.Machine.MachineTransactionRepository, BLL.WorkFlow
-- FingerAreaRegionRepository, FingerAreaRepository, AttandanceRepository, BLL.Common.LookupRepository.AttendanceSheet),
-- types as their models read them. Punches are TimeCheckInOutPureData (000_Core.sql).

-- The vacation types the attendance sheet shows only (not chosen on it).
ALTER TABLE VacationType ADD ForShowOnlyInAttendanceSystem BIT NULL
GO

-- The time clocks of the machines screen (MachineRepository), with who added and changed them.
CREATE TABLE MachineData (
    MachineDataCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    MachineNo INT NOT NULL,
    MachineName NVARCHAR(200) NULL,
    IPAddress NVARCHAR(50) NOT NULL,
    PortNo INT NOT NULL,
    InVal NVARCHAR(20) NOT NULL,
    OutVal NVARCHAR(20) NOT NULL,
    HavePassword BIT NOT NULL DEFAULT 0,
    Password NVARCHAR(50) NULL,
    MachinDirection INT NOT NULL DEFAULT 0,
    IsActive BIT NOT NULL DEFAULT 1,
    GroupCode INT NOT NULL DEFAULT 1,
    MachineFunction INT NULL,
    Audit_CreatedBy INT NULL,
    Audit_CreationDate DATETIME NULL,
    Audit_ModifiedBy INT NULL,
    Audit_ModificationDate DATETIME NULL
)
GO

-- The machines as the machine transactions read them (DAL.Personal.Machine, EF6 table dbo.Machines): the same clocks.
CREATE VIEW Machines AS
SELECT MachineDataCode AS MachineCode, IPAddress, PortNo AS Port, InVal AS [In], OutVal AS [Out], Password FROM MachineData
GO

-- Fingerprint areas: regions, areas (with the corner points of their outline), the areas' projects and the projects' units.
CREATE TABLE FingerAreaRegion (
    FingerAreaRegionCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL
)
GO

CREATE TABLE FingerArea (
    FingerAreaCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    FingerAreaRegionCode INT NULL
)
GO

CREATE TABLE FingerAreaPoint (
    FingerAreaPointCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FingerAreaCode INT NOT NULL,
    Longitude FLOAT NOT NULL,
    Latitude FLOAT NOT NULL
)
GO

CREATE TABLE FingerAreaProjects (
    FingerAreaProjectsCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FingerAreaCode INT NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- A unit's number is unique within its project.
CREATE TABLE FingerAreaUnit (
    FingerAreaUnitCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FingerAreaProjectCode INT NOT NULL,
    UnitNumber NVARCHAR(50) NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL
)
GO

-- The attendance sheet: one row per employee, year and period, the day codes in C01..C31 (a shift code, a vacation
-- type's abbreviation, ...).
CREATE TABLE TimeSheet (
    TimeEmployeeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    PYear SMALLINT NOT NULL,
    Period TINYINT NOT NULL,
    C01 NVARCHAR(20) NULL, C02 NVARCHAR(20) NULL, C03 NVARCHAR(20) NULL, C04 NVARCHAR(20) NULL, C05 NVARCHAR(20) NULL,
    C06 NVARCHAR(20) NULL, C07 NVARCHAR(20) NULL, C08 NVARCHAR(20) NULL, C09 NVARCHAR(20) NULL, C10 NVARCHAR(20) NULL,
    C11 NVARCHAR(20) NULL, C12 NVARCHAR(20) NULL, C13 NVARCHAR(20) NULL, C14 NVARCHAR(20) NULL, C15 NVARCHAR(20) NULL,
    C16 NVARCHAR(20) NULL, C17 NVARCHAR(20) NULL, C18 NVARCHAR(20) NULL, C19 NVARCHAR(20) NULL, C20 NVARCHAR(20) NULL,
    C21 NVARCHAR(20) NULL, C22 NVARCHAR(20) NULL, C23 NVARCHAR(20) NULL, C24 NVARCHAR(20) NULL, C25 NVARCHAR(20) NULL,
    C26 NVARCHAR(20) NULL, C27 NVARCHAR(20) NULL, C28 NVARCHAR(20) NULL, C29 NVARCHAR(20) NULL, C30 NVARCHAR(20) NULL,
    C31 NVARCHAR(20) NULL,
    MDT DATETIME NULL
)
GO

-- A section's month closed, with the employees it closed (re-opening attendance drops them).
CREATE TABLE CloseAttendance (
    CloseAttendanceCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SectionCode NVARCHAR(20) NOT NULL,
    Period TINYINT NOT NULL,
    PYear SMALLINT NOT NULL,
    CreatedBy INT NOT NULL,
    CreationDate DATETIME NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL
)
GO

CREATE TABLE CloseAttendanceDetail (
    CloseAttendanceCode INT NOT NULL,
    EmployeeCode INT NOT NULL,
    CreationDate DATETIME NULL,
    PRIMARY KEY (CloseAttendanceCode, EmployeeCode)
)
GO

-- How many days before and after today a user may change attendance (privilege to modify attendance).
CREATE TABLE UserModifyAttendance (
    SecurityUserCode INT NOT NULL PRIMARY KEY,
    PeriodAllowedModifiedBeforeTodayDate INT NOT NULL DEFAULT 0,
    PeriodAllowedModifiedAfterTodayDate INT NOT NULL DEFAULT 0,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL
)
GO

-- The shifts the attendance sheet shows (the shifts screen keeps its own through the Attendance web API); the permission
-- signature of the WorkFlow area reads the same table.
CREATE TABLE ShiftType (
    ShiftTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ShiftCode INT NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    MYColor FLOAT NULL
)
GO

-- The settings the attendance screens read by key: where the machine transactions are copied (the table in the payroll
-- database), the casual employees' period start, whether the sheet marks holidays and days off by itself, whether
-- employees are picked for a finger area (the last three in category 12, the work settings of Attendance/SystemConfig).
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn) VALUES
    (N'SyncSchedule', N'TimeCheckInOutPureData', 6, N'جدول نقل حركات الأجهزة', N'Table the machine transactions are copied to'),
    (N'WFStartPeriodCasual', N'1', 4, N'يوم بداية فترة العمالة المؤقتة', N'First day of the casual employees'' period'),
    (N'DisplayHolidaysAutomaticInAttendance', N'true', 12, N'عرض العطلات في كشف الحضور', N'Show the holidays on the attendance sheet'),
    (N'DisplayDayOffAutomaticInAttendance', N'true', 12, N'عرض أيام الراحة في كشف الحضور', N'Show the days off on the attendance sheet'),
    (N'CanAddEmployeesForFingerArea', N'true', 12, N'إضافة موظفين لمنطقة البصمة', N'Employees are chosen for a finger area')
GO

-- The privilege codes the screens check by number (CheckAuthorization(n), [SSTPermissionAction]), held by the group
-- Administrators like the others: the attendance settings (1264), the attendance and leaving registration (13099 view,
-- 13100 register), the consolidated reports (13133), the position tasks (13141) and the Wi-Fi networks (15555 view,
-- 15556 add, 15557 edit, 15558 delete).
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN, PrivilegeType) VALUES
    (1264, N'Attendance settings', N'Attendance settings', 1),
    (13099, N'Attendance and leaving registration: view', N'Attendance and leaving registration: view', 1),
    (13100, N'Attendance and leaving registration: register', N'Attendance and leaving registration: register', 1),
    (13133, N'Consolidated attendance reports', N'Consolidated attendance reports', 1),
    (13141, N'Position tasks', N'Position tasks', 1),
    (15555, N'Wi-Fi networks: view', N'Wi-Fi networks: view', 1),
    (15556, N'Wi-Fi networks: add', N'Wi-Fi networks: add', 1),
    (15557, N'Wi-Fi networks: edit', N'Wi-Fi networks: edit', 1),
    (15558, N'Wi-Fi networks: delete', N'Wi-Fi networks: delete', 1)
GO
INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT 1, ID, GETDATE(), 1 FROM SecurityPrivilege WHERE ID IN (1264, 13099, 13100, 13133, 13141, 15555, 15556, 15557, 15558)
GO

-- The shift the attendance sheet gives a day with no entry (an employee without a default shift works shift 1), counted
-- as present in the sheet's totals.
INSERT INTO ShiftType (ShiftCode, Name, Arabic_Name, MYColor) VALUES (1, N'Day shift', N'وردية النهار', 0)
GO

-- The finger area screen (FingerAreaController, BLL.WorkFlow.FingerAreaRepository.Area.cs): an area's serial, codes,
-- cost center, visibility and audit columns; its projects (FingerAreaProjectDetail) and the employees bound to it
-- (FingerAreaEmployee); the project code the areas' Excel template names a project by.
ALTER TABLE FingerArea ADD SerialNo INT NULL, AreaCode NVARCHAR(50) NULL, ShortName NVARCHAR(100) NULL, CostCenter NVARCHAR(20) NULL,
    IsVisible BIT NOT NULL DEFAULT 1, CreatedBy INT NULL, CreationDate DATETIME NULL, ModifiedBy INT NULL, ModificationDate DATETIME NULL
GO
ALTER TABLE FingerAreaProjects ADD ProjectCode NVARCHAR(50) NULL
GO

CREATE TABLE FingerAreaProjectDetail (
    FingerAreaProjectDetailCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FingerAreaCode INT NOT NULL,
    FingerAreaProjectsCode INT NOT NULL
)
GO

CREATE TABLE FingerAreaEmployee (
    FingerAreaEmployeeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FingerAreaCode INT NOT NULL,
    EmployeeCode INT NOT NULL
)
GO
