-- The Housing area's tables in the branch database (BLL.Housing.Services): the staff buildings, their rooms (with a
-- room type and how many they hold), the housing types, and the employees housed (HousingTransaction: one room at a
-- time per employee, no more than the room's capacity).
CREATE TABLE HousingType (
    HousingTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE HousingBuilding (
    BuildingCode NVARCHAR(20) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE StaffRoomType (
    RoomTypeCode INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

CREATE TABLE StaffRoom (
    RoomNumber NVARCHAR(20) NOT NULL PRIMARY KEY,
    BuildingCode NVARCHAR(20) NULL,
    RoomTypeCode INT NULL,
    Capacity INT NOT NULL DEFAULT 1
)
GO

CREATE TABLE HousingTransaction (
    Serial INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NULL,
    RoomNumber NVARCHAR(20) NOT NULL,
    HousingTypeCode INT NULL,
    Position NVARCHAR(200) NULL,
    HousingDate DATETIME NULL
)
GO

-- First data: the screens only read the housing lookups (no screen keeps them), so the branch starts with its types,
-- one building and its rooms.
INSERT INTO HousingType (HousingTypeCode, Name, Arabic_Name) VALUES (1, N'Free housing', N'سكن مجاني'), (2, N'Paid housing', N'سكن بمقابل')
GO
INSERT INTO StaffRoomType (RoomTypeCode, Name, Arabic_Name) VALUES (1, N'Single', N'فردية'), (2, N'Double', N'مزدوجة'), (3, N'Shared', N'مشتركة')
GO
INSERT INTO HousingBuilding (BuildingCode, Name, Arabic_Name) VALUES (N'B1', N'Staff building 1', N'مبنى الموظفين 1')
GO
INSERT INTO StaffRoom (RoomNumber, BuildingCode, RoomTypeCode, Capacity) VALUES (N'101', N'B1', 1, 1), (N'102', N'B1', 2, 2), (N'103', N'B1', 3, 4)
GO
