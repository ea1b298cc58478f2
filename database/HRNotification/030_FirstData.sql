-- First data of the notification service: the user that signs in to the site (admin / admin123, the password as
-- EncryptAndDecrypt.Encrypt stores it), the screens' titles, the job levels, the months, who a receiver can be, and
-- the notification types with one template each. Every type goes out through the SMTP server on 127.0.0.1:2525
-- (build/mailftp.sh) to the employee concerned (the new-hire mail to the hires' manager).

INSERT INTO [dbo].[EmailUsers] ([UserName], [Password], [Name], [Arabic_Name], [Lang], [Skin], [EnableSetting], [EnablePaySlip])
VALUES (N'admin', N'Y3bpyPLsQLt0VkACmqvb7w==', N'Administrator', N'مدير النظام', N'en', N'skin-2', 1, 1)
GO

INSERT INTO [dbo].[EmailSystemMenus] ([Name], [Arabic_Name], [ControllerName]) VALUES
(N'Home', N'الرئيسية', N'/home'),
(N'E-mail users', N'مستخدمو البريد', N'/EmailUser'),
(N'E-mail templates by level', N'قوالب البريد حسب المستوى', N'/EmailTemplateLevel'),
(N'Vacation due mail', N'بريد استحقاق الإجازات', N'/EmailVactionDue'),
(N'FTP host', N'خادم FTP', N'/FtpHost')
GO

INSERT INTO [dbo].[Levels] ([LevelCode], [Name], [Arabic_Name]) VALUES
(1, N'Senior management', N'الإدارة العليا'),
(2, N'Managers', N'المديرون'),
(3, N'Employees', N'الموظفون')
GO

INSERT INTO [dbo].[EmailMonths] ([EmailMonthCode], [Name], [Arabic_Name]) VALUES
(1, N'January', N'يناير'), (2, N'February', N'فبراير'), (3, N'March', N'مارس'), (4, N'April', N'أبريل'),
(5, N'May', N'مايو'), (6, N'June', N'يونيو'), (7, N'July', N'يوليو'), (8, N'August', N'أغسطس'),
(9, N'September', N'سبتمبر'), (10, N'October', N'أكتوبر'), (11, N'November', N'نوفمبر'), (12, N'December', N'ديسمبر')
GO

INSERT INTO [dbo].[EmailUserTypes] ([UserTypeCode], [Name], [Arabic_Name]) VALUES
(1, N'Employee', N'الموظف'),
(2, N'Direct manager', N'المدير المباشر')
GO

-- Duration: type 1 the minutes of grace after the shift starts, type 11 the balance (days) at or under which the
-- mail goes out; NotificationTiming 0: on the day of the event.
INSERT INTO [dbo].[EmailTemplateTypes] ([EmailTemplateTypeCode], [Name], [Arabic_Name], [SenderHostName], [SenderPort], [SenderName], [SenderFrom], [SenderUserName], [SenderPassword], [HaveUserAccount], [EnableSsl], [Duration], [NotificationTiming], [EnableAttachment], [IsSendToOldManager], [IsSendViaSMS]) VALUES
(1, N'Missing sign-in', N'نسيان بصمة الحضور', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 15, 0, 0, 0, 0),
(2, N'Missing sign-out', N'نسيان بصمة الانصراف', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(3, N'Late arrival', N'التأخير عن الحضور', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(4, N'Early leave', N'الانصراف المبكر', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(5, N'Permissions over the limit', N'تجاوز حد الاستئذان', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(6, N'New hires', N'الموظفون الجدد', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(7, N'Probation ending', N'انتهاء فترة التجربة', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(8, N'Resignations', N'الاستقالات', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(9, N'Departmental change', N'النقل والترقية', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(10, N'Birthday', N'عيد الميلاد', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(11, N'Vacation balance', N'رصيد الإجازات', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 5, 0, 0, 0, 0),
(12, N'Contract renewal', N'تجديد العقد', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(13, N'Pay slip', N'قسيمة الراتب', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(14, N'ID expiry', N'انتهاء الهوية', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(15, N'Military document expiry', N'انتهاء وثيقة الخدمة العسكرية', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(16, N'Health card expiry', N'انتهاء البطاقة الصحية', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(17, N'Driving licence expiry', N'انتهاء رخصة القيادة', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(18, N'Medical insurance expiry', N'انتهاء التأمين الطبي', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(19, N'Rescue certificate expiry', N'انتهاء شهادة الإنقاذ', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(20, N'Skill test certificate expiry', N'انتهاء شهادة اختبار المهارة', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(21, N'Marine certificate expiry', N'انتهاء الشهادة البحرية', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(22, N'Criminal record check expiry', N'انتهاء صحيفة الحالة الجنائية', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(23, N'Work permit expiry', N'انتهاء تصريح العمل', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(24, N'Residence expiry', N'انتهاء الإقامة', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(25, N'Retirement', N'التقاعد', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(26, N'Work anniversary', N'ذكرى الالتحاق بالعمل', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0),
(27, N'Vacation due', N'استحقاق الإجازات', N'127.0.0.1', 2525, N'HR notifications', N'notifications@hrsuite.local', N'', N'', 0, 0, 0, 0, 0, 0, 0)
GO

-- The bodies name the fields of each type's model (NotificationServiceModels' ...Fields classes) as @Model.<field>.
INSERT INTO [dbo].[EmailTemplates] ([Name], [Arabic_Name], [EmailTemplateTypeCode], [Subject], [Body], [IsDefault]) VALUES
(N'Missing sign-in', N'نسيان بصمة الحضور', 1, N'Missing sign-in', N'<p>@Model.EmployeeName (@Model.EmployeeCode), @Model.SectionName: no sign-in on @Model.MissingSignDate.</p>', 1),
(N'Missing sign-out', N'نسيان بصمة الانصراف', 2, N'Missing sign-out', N'<p>@Model.EmployeeName (@Model.EmployeeCode), @Model.SectionName: no sign-out on @Model.MissingSignDate.</p>', 1),
(N'Late arrival', N'التأخير عن الحضور', 3, N'Late arrival', N'<p>@Model.EmployeeName (@Model.EmployeeCode), @Model.SectionName: @Model.MinutesCount minutes late on @Model.EventDate.</p>', 1),
(N'Early leave', N'الانصراف المبكر', 4, N'Early leave', N'<p>@Model.EmployeeName (@Model.EmployeeCode), @Model.SectionName: left @Model.MinutesCount minutes early on @Model.EventDate.</p>', 1),
(N'Permissions over the limit', N'تجاوز حد الاستئذان', 5, N'Permissions over the limit', N'<p>@Model.EmployeeName (@Model.EmployeeCode) has taken more permissions of the type @Model.PermissionType than allowed.</p>', 1),
(N'New hires', N'الموظفون الجدد', 6, N'New employees in your team', N'<p>Joined your team on @Model.HiringDate: @Model.EmployeesList</p>', 1),
(N'Probation ending', N'انتهاء فترة التجربة', 7, N'Probation ending', N'<p>The probation of @Model.EmployeeName (@Model.EmployeeCode), @Model.SectionName, ends on @Model.ProbationPeriodDate (direct manager: @Model.DirectManagerName).</p>', 1),
(N'Resignations', N'الاستقالات', 8, N'Resignation', N'<p>@Model.EmployeeName (@Model.EmployeeCode), @Model.SectionName, leaves on @Model.ResignationDate: @Model.ResignationName.</p>', 1),
(N'Departmental change', N'النقل والترقية', 9, N'Departmental change', N'<p>@Model.EmployeeName (@Model.EmployeeCode) moves on @Model.PromotionDate from @Model.OldPosition, @Model.OldSection to @Model.NewPosition, @Model.NewSection.</p>', 1),
(N'Birthday', N'عيد الميلاد', 10, N'Happy birthday', N'<p>Happy birthday, @Model.EmployeeName! (@Model.BirthDate)</p>', 1),
(N'Vacation balance', N'رصيد الإجازات', 11, N'Your vacation balance', N'<p>@Model.EmployeeName (@Model.EmployeeCode): your vacation balance is @Model.VacationBalance days.</p>', 1),
(N'Contract renewal', N'تجديد العقد', 12, N'Contract renewal', N'<p>The contract of @Model.EmployeeName (@Model.EmployeeCode), @Model.SectionName, ends on @Model.ContractExpireDate.</p>', 1),
(N'Pay slip', N'قسيمة الراتب', 13, N'Your pay slip', N'<p>@Model.EmployeeName (@Model.EmployeeCode): your pay slip for @Model.SalaryDueMonth.</p>', 1),
(N'ID expiry', N'انتهاء الهوية', 14, N'Your ID expires', N'<p>@Model.EmployeeName (@Model.EmployeeCode): your ID expires on @Model.ExpireDate.</p>', 1),
(N'Military document expiry', N'انتهاء وثيقة الخدمة العسكرية', 15, N'Your military service document expires', N'<p>@Model.EmployeeName (@Model.EmployeeCode): your military service document expires on @Model.ExpireDate.</p>', 1),
(N'Health card expiry', N'انتهاء البطاقة الصحية', 16, N'Your health card expires', N'<p>@Model.EmployeeName (@Model.EmployeeCode): your health card expires on @Model.ExpireDate.</p>', 1),
(N'Driving licence expiry', N'انتهاء رخصة القيادة', 17, N'Your driving licence expires', N'<p>@Model.EmployeeName (@Model.EmployeeCode): your driving licence expires on @Model.ExpireDate.</p>', 1),
(N'Medical insurance expiry', N'انتهاء التأمين الطبي', 18, N'Your medical insurance expires', N'<p>@Model.EmployeeName (@Model.EmployeeCode): your medical insurance expires on @Model.ExpireDate.</p>', 1),
(N'Rescue certificate expiry', N'انتهاء شهادة الإنقاذ', 19, N'Your rescue certificate expires', N'<p>@Model.EmployeeName (@Model.EmployeeCode): your rescue certificate expires on @Model.ExpireDate.</p>', 1),
(N'Skill test certificate expiry', N'انتهاء شهادة اختبار المهارة', 20, N'Your skill test certificate expires', N'<p>@Model.EmployeeName (@Model.EmployeeCode): your skill test certificate expires on @Model.ExpireDate.</p>', 1),
(N'Marine certificate expiry', N'انتهاء الشهادة البحرية', 21, N'Your marine certificate expires', N'<p>@Model.EmployeeName (@Model.EmployeeCode): your marine certificate expires on @Model.ExpireDate.</p>', 1),
(N'Criminal record check expiry', N'انتهاء صحيفة الحالة الجنائية', 22, N'Your criminal record check expires', N'<p>@Model.EmployeeName (@Model.EmployeeCode): your criminal record check expires on @Model.ExpireDate.</p>', 1),
(N'Work permit expiry', N'انتهاء تصريح العمل', 23, N'Your work permit expires', N'<p>@Model.EmployeeName (@Model.EmployeeCode): your work permit expires on @Model.ExpireDate.</p>', 1),
(N'Residence expiry', N'انتهاء الإقامة', 24, N'Your residence permit expires', N'<p>@Model.EmployeeName (@Model.EmployeeCode): your residence permit expires on @Model.ExpireDate.</p>', 1),
(N'Retirement', N'التقاعد', 25, N'Retirement', N'<p>@Model.EmployeeName (@Model.EmployeeCode), @Model.SectionName, reaches retirement age on @Model.RetirementDate.</p>', 1),
(N'Work anniversary', N'ذكرى الالتحاق بالعمل', 26, N'Happy work anniversary', N'<p>@Model.EmployeeName (@Model.EmployeeCode): thank you for your years with us since @Model.HiringDate.</p>', 1),
(N'Vacation due', N'استحقاق الإجازات', 27, N'Your vacation balance report', N'<p>@Model.EmployeeName (@Model.EmployeeCode): your vacation balance report for @Model.VactionDueMonth is attached.</p>', 1)
GO

-- To: the employee the notification is about (the new-hire mail goes to the hires' manager without a receiver row).
INSERT INTO [dbo].[EmailRecieverDetails] ([EmailTemplateTypeCode], [UserTypeCode], [RecieverType], [SpecifiedEmails])
SELECT [EmailTemplateTypeCode], 1, 1, NULL FROM [dbo].[EmailTemplateTypes] WHERE [EmailTemplateTypeCode] <> 6
GO

INSERT INTO [dbo].[ConfigParameter] ([ConfigKey], [ConfigValue]) VALUES (N'WFStartPeriodTransaction', N'1')
GO

INSERT INTO [dbo].[Company] ([CompanyCode], [CompanyName]) VALUES (1, N'HR Suite')
GO
