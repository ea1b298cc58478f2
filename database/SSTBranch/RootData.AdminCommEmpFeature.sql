-- The privilege of an employee's transaction's referral to the department (AdminCommPrivileges.EmployeeTransactionReferral),
-- given to the group Administrators.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT 5078, N'AdminCommPrivileges.EmployeeTransactionReferral', N'AdminCommPrivileges.EmployeeTransactionReferral'
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege WHERE ID = 5078)
GO

INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT 1, 5078, GETDATE(), 1 WHERE NOT EXISTS (SELECT 1 FROM SecurityGroupDetail WHERE SecurityGroupID = 1 AND PrivilegeID = 5078)
GO

-- The referral's mails (EmailTemplateCodes 6: a published one sent to the authorities, 7: a new one for the location's AC to
-- check; fields of Models.AdminComm.TransactionFields).
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable)
SELECT v.Code, v.Name, v.Arabic_Name, 1 FROM (VALUES
    (6, N'Incoming transaction of the department', N'معاملة واردة للإدارة'),
    (7, N'New transaction of the department', N'معاملة جديدة للإدارة')
) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO

INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT v.Code, v.Name, v.Arabic_Name, v.Subject, v.Body, 1 FROM (VALUES
    (6, N'Incoming transaction of the department', N'معاملة واردة للإدارة', N'Transaction @Model.TransactionEncode is sent to you',
        N'<p>@Model.TransactionEncode of @Model.ReleaseAuthority (@Model.TransactionDate, @Model.TransactionKind, @Model.PriorityDegree): @Model.Subject</p>'),
    (7, N'New transaction of the department', N'معاملة جديدة للإدارة', N'A new transaction of @Model.ReleaseAuthority to check',
        N'<p>@Model.ReleaseAuthority (@Model.TransactionDate, @Model.TransactionKind, @Model.PriorityDegree): @Model.Subject</p>')
) AS v (Code, Name, Arabic_Name, Subject, Body)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = v.Code)
GO
