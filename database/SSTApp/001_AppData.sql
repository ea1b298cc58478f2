-- First data: the one client of ClientCode (002's Web.config) with one branch whose databases are on this machine's
-- SQL Server (the replacement on 127.0.0.1,1433): SSTBranch (branch), SSTBranchLog (log), Payroll (payroll). No
-- licence is recorded: the licence server grants nothing. Every web API of the client points at the web API
-- stand-in on 127.0.0.1:8090, under the API's name.

INSERT INTO Client (ClientCode, Name, NameAr, LicenseByClient) VALUES (1, N'Client', N'العميل', 0)
GO

INSERT INTO Branch (BranchCode, ClientCode, Name, NameAr, ServerName, DatabaseName, PayrollServerName, PayrollDataBaseName,
    BranchAppConnection, BranchLogConnection,
    BranchFolder, BranchLogo, TempArchiveFolder, ArchiveFolder, ArchiveCompressFolder, WorkFlowFolder, EmailFilesFolder,
    LocationLogoFolder, AdminCommDecisionFolder, AdminCommEmpTransactionFolder, AdminCommTransactionFolder,
    AdminCommTransactionReplyFolder, AppraisalFolder, CompanyRegulationFolder, EmployeesImageFolder, MeetingFolder,
    DcRootFolder, DCenterFolderName, RecruitmentFolder, ReportsArabicFolder, ReportsEnglishFolder, CancelledImageAr, CancelledImageEn)
VALUES (1, 1, N'Main branch', N'الفرع الرئيسي', N'127.0.0.1,1433', N'SSTBranch', N'127.0.0.1,1433', N'Payroll',
    N'Data Source=127.0.0.1,1433;Initial Catalog=SSTBranch;User ID=sa;Password=;Connect Timeout=5',
    N'Data Source=127.0.0.1,1433;Initial Catalog=SSTBranchLog;User ID=sa;Password=;Connect Timeout=5',
    N'~/App_Data/Branch1', N'~/App_Data/Branch1/Logo.png', N'~/App_Data/Branch1/Temp/', N'~/App_Data/Branch1/Archive/',
    N'~/App_Data/Branch1/ArchiveCompress/', N'~/App_Data/Branch1/WorkFlow/', N'~/App_Data/Branch1/EmailFiles/',
    N'~/App_Data/Branch1/LocationLogo/', N'~/App_Data/Branch1/AdminComm/Decision/', N'~/App_Data/Branch1/AdminComm/EmpTransaction/',
    N'~/App_Data/Branch1/AdminComm/Transaction/', N'~/App_Data/Branch1/AdminComm/TransactionReply/', N'~/App_Data/Branch1/Appraisal/',
    N'~/App_Data/Branch1/CompanyRegulation/', N'~/App_Data/Branch1/EmployeesImage/', N'~/App_Data/Branch1/Meeting/',
    N'~/App_Data/DataCenter', N'Branch1', N'~/App_Data/Branch1/Recruitment/', N'~/App_Data/Branch1/Reports/Ar/',
    N'~/App_Data/Branch1/Reports/En/', N'App_Data/Branch1/CancelledAr.png', N'App_Data/Branch1/CancelledEn.png')
GO

INSERT INTO ClientAPI (ApiId, Name) VALUES
    (0, N'Authentication'), (1, N'BudgetApi'), (2, N'BasicData'), (3, N'Attendance'), (4, N'Inventory'), (5, N'Workflow'),
    (6, N'ArchiveApi'), (7, N'Meeting'), (8, N'GenerlLedger'), (9, N'PMS'), (10, N'Recruitment'), (11, N'Training'),
    (12, N'Personal'), (13, N'Payroll'), (14, N'ERP'), (15, N'MainAPI'), (16, N'ERPReportsApi'), (17, N'PsyPortal'),
    (18, N'DistributionService')
GO

INSERT INTO CustomerAPI (ClientCode, ApiId, ApiUrl, IsActive)
SELECT 1, ApiId, N'http://127.0.0.1:8090/' + Name, 1 FROM ClientAPI
GO
