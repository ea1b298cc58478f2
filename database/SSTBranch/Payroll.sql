-- The Payroll area's tables in the branch database (its lookups, tax sheet and bonus gifts go through the client's
-- Payroll web API): what its dashboards read (BLL.Dashboard.Payroll: end of service, monthly loans, promotions,
-- service charge). Salaries are PayrollHistory (000_Core.sql).

-- The end-of-service amounts paid, by year and month.
CREATE TABLE EndOfService (
    EndOfServiceCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    PYear INT NOT NULL,
    Period INT NOT NULL,
    EndOfServiceDate DATETIME NULL,
    Amount DECIMAL(18, 2) NOT NULL DEFAULT 0
)
GO

-- The service charge of each month: its rate and the amount shared.
CREATE TABLE ServiceChargeRate (
    PYear INT NOT NULL,
    Period INT NOT NULL,
    Rate DECIMAL(18, 4) NOT NULL DEFAULT 0,
    Amount DECIMAL(18, 2) NOT NULL DEFAULT 0,
    PRIMARY KEY (PYear, Period)
)
GO

CREATE TABLE PromotionReason (
    PromotionReasonCode TINYINT NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO

-- The loan and promotion requests the dashboards count once HR approved them (HRApproval 1): the work-flow's requests,
-- written by the WorkFlow area's request screens (their details and signatures are in WorkFlowStaff.sql).
CREATE TABLE WF_LoanType (
    LoanTypeCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    LoanBandCode INT NULL,
    LoanCategoryCode INT NULL,
    IsSplitLoan BIT NOT NULL DEFAULT 0
)
GO

CREATE TABLE WF_LoanRequest (
    LoanRequestId BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeId INT NOT NULL,
    LoanTypeCode INT NULL,
    LoanAmount FLOAT NULL,
    NumberOfInstallments INT NOT NULL DEFAULT 1,
    Period INT NULL,
    PYear INT NULL,
    GuarantorCode INT NULL,
    LoanBandCode INT NULL,
    RequestReason NVARCHAR(MAX) NULL,
    RequestDate DATETIME NOT NULL,
    RequestDateHijri NVARCHAR(20) NULL,
    TrackCode INT NOT NULL DEFAULT 0,
    MainType TINYINT NOT NULL DEFAULT 0,
    CancelRequestNumber BIGINT NULL,
    DepartmentApproval TINYINT NOT NULL DEFAULT 0,
    HRApproval TINYINT NOT NULL DEFAULT 0,
    RequesStatus TINYINT NOT NULL DEFAULT 0,
    Closed BIT NOT NULL DEFAULT 0,
    RecordAddBy INT NOT NULL DEFAULT 0,
    RecordAddDate DATETIME NOT NULL,
    AddDateHijri NVARCHAR(20) NULL
)
GO

CREATE TABLE WF_PromotionRequest (
    PromotionRequestCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NOT NULL,
    TrackCode INT NOT NULL DEFAULT 0,
    MainType TINYINT NOT NULL DEFAULT 0,
    CancelRequestNumber INT NULL,
    DepartmentApproval TINYINT NOT NULL DEFAULT 0,
    HRApproval TINYINT NOT NULL DEFAULT 0,
    HRApprovalUserCode INT NULL,
    HRApprovalDate DATETIME NULL,
    HRApprovalDateHijri NVARCHAR(20) NULL,
    Closed BIT NOT NULL DEFAULT 0,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreationDate DATETIME NOT NULL,
    CreationDateHijri NVARCHAR(20) NULL,
    ModifiedBy INT NULL,
    ModificationDate DATETIME NULL,
    ModificationDateHijri NVARCHAR(20) NULL,
    EffectDate DATETIME NOT NULL,
    EffectDateHijri NVARCHAR(20) NULL,
    PromotionReasonCode TINYINT NULL,
    IsFromAppraisal BIT NOT NULL DEFAULT 0,
    CostCenter NVARCHAR(20) NULL,
    FileName NVARCHAR(500) NULL,
    CurrentPositionCode NVARCHAR(20) NULL,
    PositionCode NVARCHAR(20) NULL,
    OldLevelCode INT NULL,
    LevelCode INT NULL,
    OldLocationCode INT NULL,
    LocationCode INT NULL,
    OldDivisionCode NVARCHAR(20) NULL,
    DivisionCode NVARCHAR(20) NULL,
    OldDepartmentCode NVARCHAR(20) NULL,
    DepartmentCode NVARCHAR(20) NULL,
    OldSectionCode NVARCHAR(20) NULL,
    SectionCode NVARCHAR(20) NULL
)
GO

-- The privilege codes the screens check by number (CheckAuthorization(n)), held by the group Administrators like the
-- others: the currencies screen (25039).
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN, PrivilegeType) VALUES
    (25039, N'Currencies', N'Currencies', 1)
GO
INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT 1, ID, GETDATE(), 1 FROM SecurityPrivilege WHERE ID IN (25039)
GO

-- The chart of accounts: the currencies screen offers the accounts no other account hangs under
-- (BLL.Common.LookupRepository.GetAccountsChartNotParentId).
CREATE TABLE AccountsChart (
    AccountId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    AccountCode NVARCHAR(50) NULL,
    ParentId INT NULL,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL
)
GO
