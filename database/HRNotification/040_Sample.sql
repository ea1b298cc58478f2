-- A small sample of HR data for trying the site and the jobs: two employees of one section, Sara Nabil reporting to
-- Omar Haddad. On 5 March 2024 Sara came 20 minutes late, has her birthday and her ID expires, so the jobs run for
-- that day (018_NotificationJobs 2024-03-05) send her those three mails. Both have a 2024 vacation balance for the
-- vacation-due mail. The HR system this service serves fills these tables in real use.

INSERT INTO [dbo].[Sections] ([SectionCode], [Name], [Arabic_Name]) VALUES (N'01', N'Human resources', N'الموارد البشرية'), (N'02', N'Finance', N'المالية')
INSERT INTO [dbo].[Departments] ([DepartmentCode], [Name], [Arabic_Name]) VALUES (1, N'Administration', N'الإدارة')
INSERT INTO [dbo].[Divisions] ([DivisionCode], [Name], [Arabic_Name]) VALUES (1, N'Head office', N'المقر الرئيسي')
INSERT INTO [dbo].[Positions] ([PositionCode], [Name], [Arabic_Name]) VALUES (1, N'HR manager', N'مدير الموارد البشرية'), (2, N'HR officer', N'أخصائي موارد بشرية')
INSERT INTO [dbo].[Location] ([LocationCode], [Name], [Arabic_Name]) VALUES (1, N'Head office', N'المقر الرئيسي')
INSERT INTO [dbo].[ShiftsTypes] ([ShiftCode], [Name], [Arabic_Name], [ShiftTimeFrom], [ShiftTimeTo], [IgnoreLateTimeIfLessThan]) VALUES (1, N'Morning', N'صباحي', N'08:00', N'16:00', 10)
INSERT INTO [dbo].[TimePermissionsTypes] ([TimePermissionCode], [Name], [Arabic_Name], [MaximumCountPerDay], [MaximumCountPerMonth]) VALUES (1, N'Personal', N'شخصي', 1, 3)
GO

INSERT INTO [dbo].[Employees] ([EmployeeCode], [Name], [Arabic_Name], [EMail], [Mobile], [SectionCode], [DepartmentCode], [DivisionCode], [PositionCode], [LevelCode], [LocationCode], [Active], [EmployeeType], [CurrencyCode], [New], [BirthDate], [HiringDate], [ProbationDate], [ContractExpireDate], [IdExpireDate], [ResignationDate], [ResignationCode]) VALUES
(1, N'Omar Haddad', N'عمر حداد', N'omar.haddad@hrsuite.local', N'0500000001', N'01', 1, 1, 1, 2, 1, 1, 0, 1, 0, '1980-07-14', '2015-01-04', '2015-04-04', '2026-01-03', '2027-09-30', '2112-12-12', NULL),
(2, N'Sara Nabil', N'سارة نبيل', N'sara.nabil@hrsuite.local', N'0500000002', N'01', 1, 1, 2, 3, 1, 1, 0, 1, 0, '1990-03-05', '2021-06-13', '2021-09-13', '2025-06-12', '2024-03-05', '2112-12-12', NULL)
INSERT INTO [dbo].[EmployeesExtend] ([EmployeeExtendCode], [ManagerCode], [OutOfTimePenaltiesActions]) VALUES (1, NULL, 0), (2, 1, 0)
INSERT INTO [dbo].[EmployeesFlags] ([EmployeeCode], [HeHasNoRightToReceiveVacationsBalancesReport]) VALUES (1, 0), (2, 0)
INSERT INTO [dbo].[VacationDue] ([EmployeeCode], [PYear], [PreviousBalance], [YearDue], [Consumed], [AnnualBalance12]) VALUES (1, 2024, 10, 21, 0, 31), (2, 2024, 2, 21, 5, 18)
INSERT INTO [dbo].[TimeAttend202403] ([EmployeeCode], [Date], [ShiftCode], [AcTimeIn], [AcTimeOut], [ComeLateMinutes], [ShortMinutes], [VacationCode]) VALUES
(1, '2024-03-05', 1, N'07:55', N'16:05', 0, 0, NULL),
(2, '2024-03-05', 1, N'08:20', N'16:00', 20, 0, NULL)
GO
