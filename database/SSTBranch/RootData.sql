-- First data of 002's root screens: the rows the code reads by a fixed key or number.

-- The labels CommonHelper.GetLabelName reads by key (the security groups' report, the templates' merge fields); the
-- client renames them on ~/LabelsName.
INSERT INTO LabelsName (LabelKey, Name, Arabic_Name) VALUES
    (N'Level', N'Level', N'المستوى'),
    (N'GeneralType', N'General type', N'النوع العام'),
    (N'DepartmentNameEn', N'Department name (English)', N'اسم الإدارة (إنجليزي)'),
    (N'DepartmentNameAr', N'Department name (Arabic)', N'اسم الإدارة (عربي)'),
    (N'SectionNameEn', N'Section name (English)', N'اسم القسم (إنجليزي)'),
    (N'SectionNameAr', N'Section name (Arabic)', N'اسم القسم (عربي)')
GO

-- The kinds of push notification the workflow's screens send by number (NotificationTemplate, MobileNotificationTemplateCodes).
INSERT INTO MobileNotificationType (MobileNotificationTypeCode, Name, Arabic_Name) VALUES
    (38001, N'Loan request approved', N'الموافقة على طلب السلفة'),
    (38002, N'Loan request refused', N'رفض طلب السلفة'),
    (38003, N'Loan request finally approved', N'الموافقة النهائية على طلب السلفة'),
    (50001, N'Request sent for signature', N'إرسال الطلب للتوقيع')
GO

-- The general dashboard: each chart names the GeneralDashboardController action that draws it; ChartType 1 pie,
-- 2 column, 3 bar, else the single figure; Options is formatted with the GoogleDashboardRes texts of Resources.
INSERT INTO DashboardCategory (Name, Arabic_Name, Active) VALUES
    (N'Staff', N'الموظفون', 1),
    (N'Payroll', N'الرواتب', 1)
GO

INSERT INTO DashboardChart (DashboardCategoryCode, Name, Arabic_Name, ChartType, ActionName, Options, Resources, SortOrder) VALUES
    (1, N'Headcount', N'عدد الموظفين', 0, N'GetHeadcount', NULL, NULL, 1),
    (1, N'New hires', N'المعينون', 0, N'GetNewHire', NULL, NULL, 2),
    (1, N'Resignations', N'المستقيلون', 0, N'GetResignation', NULL, NULL, 3),
    (1, N'Employees by location', N'الموظفون حسب الموقع', 2, N'GetEmployeesCountByLocation', N'{{"title":"{0}","vAxis":{{"title":"{1}"}}}}', N'Location,EmployeesCount', 4),
    (1, N'Men and women', N'الذكور والإناث', 1, N'GetMaleFemaleCount', N'{{"title":"{0}"}}', N'Gender', 5),
    (1, N'Employees by division', N'الموظفون حسب القطاع', 3, N'GetEmployeesCountByDivision', N'{{"title":"{0}","hAxis":{{"title":"{1}"}}}}', N'Division,EmployeesCount', 6),
    (1, N'New hires and resignations by location', N'التعيينات والاستقالات حسب الموقع', 2, N'GetNewHireAndResignationPerLocation', N'{{"title":"{0}"}}', N'Locations,NewHire,Resignation', 7),
    (1, N'New hires and resignations by month', N'التعيينات والاستقالات حسب الشهر', 2, N'GetNewHireAndResignationPerMonth', N'{{"title":"{0}"}}', N'YearMonth,NewHire,Resignation', 8),
    (1, N'Turnover by month', N'معدل الدوران حسب الشهر', 2, N'GetTurnOverPerMonth', N'{{"title":"{0}"}}', N'MonthlyTurnover', 9),
    (2, N'Gross salaries', N'إجمالي الرواتب', 0, N'GetGrossSalaries', NULL, NULL, 1),
    (2, N'Net salaries', N'صافي الرواتب', 0, N'GetNetSalaries', NULL, NULL, 2),
    (2, N'Salaries by location', N'الرواتب حسب الموقع', 2, N'GetLocationsSalaries', N'{{"title":"{0}"}}', N'Location,NetSalary,GrossSalary', 3),
    (2, N'Net salary by month', N'صافي الراتب حسب الشهر', 2, N'GetNetSalaryPerMonth', N'{{"title":"{0}"}}', N'YearMonth,NetSalary', 4),
    (2, N'Net salaries by division', N'صافي الرواتب حسب القطاع', 1, N'GetDivisionsNetSalaries', N'{{"title":"{0}"}}', N'Division,NetSalary', 5),
    (2, N'Net salaries by location', N'صافي الرواتب حسب الموقع', 1, N'GetLocationsNetSalaries', N'{{"title":"{0}"}}', N'Location,NetSalary', 6)
GO

-- The mails the root screens send by a fixed template type (EmailTemplateCodes), each with its default template; the
-- bodies name the members of the screen's fields class (EventFields, SendEmailToUserFields, OrientationFields,
-- SendMailAfterPrivilageFields, ResetPasswordRandomFields). The client edits them on ~/EmailTemplate.
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable, AppModuleCode)
SELECT v.Code, v.Name, v.Arabic_Name, 1, v.AppModuleCode FROM (VALUES
    (3, N'New orientation', N'توجيه جديد', 31),
    (5, N'New user', N'مستخدم جديد', 30),
    (34, N'Privileges changed', N'تغيير الصلاحيات', 30),
    (43, N'Event canceled', N'إلغاء حدث', 31),
    (44, N'Event created', N'حدث جديد', 31),
    (45, N'Event updated', N'تعديل حدث', 31),
    (96, N'Random password', N'كلمة مرور عشوائية', 30),
    (114, N'User updated', N'تعديل مستخدم', 30)
) AS v (Code, Name, Arabic_Name, AppModuleCode)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO

INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault, AppModuleCode) VALUES
    (3, N'New orientation', N'توجيه جديد', N'New orientation', N'<p>A new orientation is waiting for you: @Model.Orientation_Name (@Model.Orientation_ArabicName).</p>', 1, 31),
    (5, N'New user', N'مستخدم جديد', N'Your account', N'<p>Dear @Model.UserNameEn, your user name is @Model.UserName.</p>', 1, 30),
    (34, N'Privileges changed', N'تغيير الصلاحيات', N'Privileges changed', N'<p>@Model.ChangePrivilageByName changed the privileges of @Model.UserOrGroupName.</p>', 1, 30),
    (43, N'Event canceled', N'إلغاء حدث', N'Event canceled', N'<p>@Model.Title (@Model.Start - @Model.End) is canceled.</p>', 1, 31),
    (44, N'Event created', N'حدث جديد', N'New event', N'<p>@Model.CoordinatorName invites you to @Model.Title, @Model.Start - @Model.End: @Model.Description</p>', 1, 31),
    (45, N'Event updated', N'تعديل حدث', N'Event updated', N'<p>@Model.CoordinatorName changed @Model.Title: @Model.Start - @Model.End. @Model.Description</p>', 1, 31),
    (96, N'Random password', N'كلمة مرور عشوائية', N'Your new password', N'<p>Dear @Model.Name, the password of @Model.UserName is now @Model.Password.</p>', 1, 30),
    (114, N'User updated', N'تعديل مستخدم', N'Your account was updated', N'<p>Dear @Model.UserNameEn, your account @Model.UserName was updated.</p>', 1, 30)
GO

-- The settings the root screens read by key (each added unless the core data has it already); category 1 system,
-- 2 system configuration, 4 workflow. PrivilegeDependonOrganizationStructure chooses between ~/SecuritySection (false)
-- and ~/PrivilegeOrganizationStructure (true).
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT v.ConfigKey, v.ConfigValue, v.ConfigCategoryCode, v.DescriptionAr, v.DescriptionEn FROM (VALUES
    (N'SendEmailToNewOrUpdatedUser', N'false', 2, N'إرسال بريد للمستخدم الجديد أو المعدل', N'Mail the new or changed user'),
    (N'DefualtPassword', N'', 2, N'كلمة المرور الافتراضية', N'Default password'),
    (N'MailUserNameForPermissionUsersCount', N'', 2, N'بريد التنبيه بعدد المستخدمين الإضافيين', N'Mail told when the additional users are used'),
    (N'DisplayAllUserInChangeSign', N'false', 4, N'عرض كل المستخدمين عند تغيير التوقيع', N'Show every user when changing a signature'),
    (N'PrivilegeDependonOrganizationStructure', N'false', 2, N'الصلاحيات حسب الهيكل التنظيمي', N'Privileges follow the organization structure'),
    (N'WFWorkedAzure', N'false', 4, N'الملفات على Azure', N'Files kept on Azure'),
    (N'WorkBySeason', N'false', 4, N'العمل بالمواسم', N'Work by seasons'),
    (N'WorkByFinancialPrivilegeInPaySlip', N'false', 2, N'صلاحيات مالية في قسيمة الراتب', N'Financial privileges in the pay slip'),
    (N'WF_WorkingByAllowanceTypeMoneyAndBalance', N'false', 4, N'العمل بنوع البدل نقدا ورصيدا', N'Allowances as money and balance'),
    (N'WFOvertimeDependOnVacation', N'false', 4, N'العمل الإضافي حسب الإجازات', N'Overtime depends on vacations'),
    (N'WFGuarantor', N'0', 4, N'الكفيل', N'Guarantor'),
    (N'VacEmployeeReplacement', N'0', 4, N'الموظف البديل في الإجازة', N'Replacement employee in vacations'),
    (N'ClosingTransactionNumber', N'0', 4, N'عدد حركات الإقفال', N'Closing transactions count'),
    (N'Rec_ShowTermsAndConditions', N'false', 1, N'عرض الشروط والأحكام للمتقدمين', N'Show the terms and conditions to applicants'),
    (N'RecForeignerNameLength', N'3', 1, N'أقل طول لاسم المتقدم', N'Least length of an applicant''s name'),
    (N'RecActivationWithoutSendingEmail', N'false', 1, N'تفعيل المتقدم بدون بريد', N'Activate applicants without a mail'),
    (N'FixVacationUnitNoAndFiles', N'false', 1, N'إصلاح أرقام وحدات الإجازات', N'Fix the vacations'' unit numbers')
) AS v (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = v.ConfigKey)
GO

-- The module the users' screen reads by number to count the stores of Inventory plus (not licensed).
SET IDENTITY_INSERT AppModule ON
GO
INSERT INTO AppModule (AppModuleCode, Name, Arabic_Name, IsLicensed)
SELECT 12, N'Inventory plus', N'المخازن بلس', 0 WHERE NOT EXISTS (SELECT 1 FROM AppModule WHERE AppModuleCode = 12)
GO
SET IDENTITY_INSERT AppModule OFF
GO

-- The settings of the managers' screen ~/MyEmployee (vacation balances, pay slips mailed through this machine's
-- mail server) and of the privilege change mail.
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT v.ConfigKey, v.ConfigValue, v.ConfigCategoryCode, v.DescriptionAr, v.DescriptionEn FROM (VALUES
    (N'WFVacationBalanceSource', N'1', 4, N'مصدر رصيد الإجازات (1 الحركات، 2 الأرصدة)', N'Vacation balance source (1 transactions, 2 balances)'),
    (N'RemoveDecimalPointVacation', N'false', 4, N'حذف الكسور من رصيد الإجازات', N'Drop the fractions of vacation balances'),
    (N'WFReCalcOpenAndAnnualBalanc', N'false', 4, N'إعادة حساب الرصيد الافتتاحي والسنوي', N'Recalculate the opening and annual balance'),
    (N'VacationDueViewNewFormat', N'false', 4, N'عرض الأرصدة بالشكل الجديد', N'Show the balances in the new form'),
    (N'SalHaveMoreCalc', N'false', 1, N'أكثر من حساب للراتب في الشهر', N'More than one salary calculation a month'),
    (N'PaySlipMailHost', N'127.0.0.1', 2, N'خادم بريد قسائم الرواتب', N'Pay slip mail server'),
    (N'PaySlipMailPort', N'2525', 2, N'منفذ بريد قسائم الرواتب', N'Pay slip mail port'),
    (N'PaySlipMailUserName', N'payslip@hrsuite.local', 2, N'مستخدم بريد قسائم الرواتب', N'Pay slip mail user'),
    (N'PaySlipMailPassword', N'', 2, N'كلمة مرور بريد قسائم الرواتب', N'Pay slip mail password'),
    (N'PaySlipMailSenderName', N'HR', 2, N'اسم مرسل قسائم الرواتب', N'Pay slip mail sender'),
    (N'PaySlipMailIsEnableSSL', N'false', 2, N'بريد قسائم الرواتب عبر SSL', N'Pay slip mail over SSL'),
    (N'SendEmailAfterChangePrivilage', N'false', 2, N'إرسال بريد بعد تغيير الصلاحيات', N'Mail after a change of privileges'),
    (N'MailSendAfterPrivilage', N'', 2, N'بريد التنبيه بتغيير الصلاحيات', N'Mail told of a change of privileges')
) AS v (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = v.ConfigKey)
GO

-- The privilege codes the root screens check by number rather than through an enum, given to the group
-- Administrators like every other privilege.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.ID, v.DescriptionAR, v.DescriptionEN FROM (VALUES
    (1229, N'أقسام كل المواقع في صلاحيات الأقسام', N'SecuritySection: sections of every location'),
    (1283, N'حفظ التوجيه', N'Orientation: save'),
    (1313, N'حفظ خلفية الأحداث', N'BackgroundEvent: save'),
    (1372, N'قوالب إشعارات الجوال', N'MobileNotificationTemplate: view'),
    (1373, N'إضافة وتعديل قالب إشعار الجوال', N'MobileNotificationTemplate: add and edit'),
    (1374, N'حفظ قالب إشعار الجوال', N'MobileNotificationTemplate: save'),
    (1380, N'لوحة المعلومات العامة', N'GeneralDashboard: view'),
    (1430, N'حفظ نوع التعميم والقرار', N'CircularsDecisionType: save'),
    (15305, N'صلاحيات قسائم الرواتب', N'PaySlipPrivilege: view')
) AS v (ID, DescriptionAR, DescriptionEN)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.ID)
GO

INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT g.SecurityGroupCode, p.ID, GETDATE(), 1 FROM SecurityGroup g CROSS JOIN SecurityPrivilege p
WHERE g.Name = N'Administrators' AND p.ID IN (1229, 1283, 1313, 1372, 1373, 1374, 1380, 1430, 15305)
    AND NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = g.SecurityGroupCode AND d.PrivilegeID = p.ID)
GO

-- The pay slip mail of ~/MyEmployee (EmailPaymentType.Salary_Notification; fields of SendSalaryNotificationFields).
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable, AppModuleCode)
SELECT 119, N'Pay slip', N'قسيمة الراتب', 1, 5 WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType WHERE EmailTemplateTypeCode = 119)
GO

INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault, AppModuleCode)
VALUES (119, N'Pay slip', N'قسيمة الراتب', N'Your pay slip', N'<p>Your net salary of @Model.MonthNameEnglish (@Model.MonthNameArabic) is @Model.SalaryNet.</p>', 1, 5)
GO

-- The template types the user admin manages on ~/EmailTemplate and ~/EmailTemplateLevel (their lists read
-- SecurityUserEmailTemplateType): every type there is when this runs.
INSERT INTO SecurityUserEmailTemplateType (SecurityUserCode, EmailTemplateTypeCode, IsStopped)
SELECT u.SecurityUserCode, t.EmailTemplateTypeCode, 0 FROM SecurityUser u CROSS JOIN EmailTemplateType t
WHERE u.UserName = N'admin'
    AND NOT EXISTS (SELECT 1 FROM SecurityUserEmailTemplateType s WHERE s.SecurityUserCode = u.SecurityUserCode AND s.EmailTemplateTypeCode = t.EmailTemplateTypeCode)
GO

-- AdminComm's enquiry mail (type 113, AdminComm.sql)
INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT 113, N'Transaction enquiry', N'استفسار على معاملة', N'An enquiry on a transaction',
    N'<p>@Model.TransactionEncode of @Model.ReleaseAuthority (@Model.TransactionDate, @Model.TransactionKind, @Model.PriorityDegree): @Model.Subject</p>', 1
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate WHERE EmailTemplateTypeCode = 113)
GO

-- Personal's delegation mail (type 40)
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable, AppModuleCode)
SELECT 40, N'Employee delegation', N'تفويض موظف', 1, 22 WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType WHERE EmailTemplateTypeCode = 40)
GO
INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault, AppModuleCode)
SELECT 40, N'Employee delegation', N'تفويض موظف', N'Delegation', N'<p>@Model.EmployeeName delegates to @Model.DelegationName from @Model.FromDate to @Model.ToDate.</p>', 1, 22
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate WHERE EmailTemplateTypeCode = 40)
GO

-- The personnel dashboard's mails (types 38 and 54, made in Personal.sql) and the expiry notifications' mails (68-81, the
-- kinds CommonHelper.GetExpiryNotificationsCategories numbers), each with its default template; ExpiryNotificationFields
-- fills the expiry bodies.
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable, AppModuleCode)
SELECT v.Code, v.Name, v.Arabic_Name, 1, 22 FROM (VALUES
    (68, N'Probation period ends', N'انتهاء فترة التجربة'), (69, N'Contract expires', N'انتهاء العقد'),
    (70, N'Personal ID expires', N'انتهاء الهوية'), (71, N'Military certificate expires', N'انتهاء الشهادة العسكرية'),
    (72, N'Health card expires', N'انتهاء الكرت الصحي'), (73, N'Driving licence expires', N'انتهاء رخصة القيادة'),
    (74, N'Medical insurance expires', N'انتهاء التأمين الطبي'), (75, N'Rescue certificate expires', N'انتهاء شهادة الإنقاذ'),
    (76, N'Skill test certificate expires', N'انتهاء شهادة اختبار المهارة'), (77, N'Marine certificate expires', N'انتهاء الشهادة البحرية'),
    (78, N'Criminal investigation expires', N'انتهاء صحيفة الحالة الجنائية'), (79, N'Work permit expires', N'انتهاء تصريح العمل'),
    (80, N'Residence expires', N'انتهاء الإقامة'), (81, N'Retirement', N'التقاعد')) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO
INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault, AppModuleCode)
SELECT t.EmailTemplateTypeCode, t.Name, t.Arabic_Name, t.Name, N'<p>@Model.EmployeeName (@Model.EmployeeCode): ' + t.Name + N' on @Model.ExpireDate.</p>', 1, 22
FROM EmailTemplateType t
WHERE t.EmailTemplateTypeCode BETWEEN 68 AND 81 AND NOT EXISTS (SELECT 1 FROM EmailTemplate e WHERE e.EmailTemplateTypeCode = t.EmailTemplateTypeCode)
GO
INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault, AppModuleCode)
SELECT v.Code, v.Name, v.Arabic_Name, v.Subject, v.Body, 1, 22 FROM (VALUES
    (38, N'Employee birthday', N'عيد ميلاد موظف', N'Happy birthday', N'<p>Happy birthday, @Model.EmployeeName.</p>'),
    (54, N'Missed required document', N'مستند مطلوب ناقص', N'A required document is missing',
        N'<p>@Model.EmployeeName (@Model.EmployeeCode): please hand in your @Model.RequiredDocumentName.</p>')) AS v (Code, Name, Arabic_Name, Subject, Body)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = v.Code)
GO

-- The branch's mail settings (category 1, CommonHelper.GetEmailSettings): the SMTP server on this machine (build/mailftp.sh).
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT v.ConfigKey, v.ConfigValue, 1, v.ConfigKey, v.ConfigKey FROM (VALUES (N'MailHost', N'127.0.0.1'), (N'FromAddress', N'hr@hrsuite.local'),
    (N'MailUserName', N'hr@hrsuite.local'), (N'MailPassword', N''), (N'MailPort', N'2525'), (N'MailSenderName', N'HR'), (N'MailIsEnableSSL', N'false')) AS v (ConfigKey, ConfigValue)
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = v.ConfigKey)
GO
