-- The mails of the employees' transactions (EmpTransactionController; EmailTemplateCodes EmpTransactionEdit 41,
-- EmpTransactionRequestUpdate 42, NewEmpTransactionRequest 58; fields of Models.AdminComm.EmpTransactionFields):
-- after Root.sql creates EmailTemplate; each row once.
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable)
SELECT v.Code, v.Name, v.Arabic_Name, 1 FROM (VALUES
    (41, N'Employee''s transaction updated', N'تعديل معاملة موظف'),
    (42, N'Employee''s transaction update asked', N'طلب تعديل معاملة موظف'),
    (58, N'Employee''s transaction', N'معاملة موظف')
) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO

INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT v.Code, v.Name, v.Arabic_Name, v.Subject, v.Body, 1 FROM (VALUES
    (41, N'Employee''s transaction updated', N'تعديل معاملة موظف', N'An employee''s transaction is updated',
        N'<p>@Model.TransactionType of @Model.EmployeeName (@Model.TransactionDate): @Model.Subject</p>'),
    (42, N'Employee''s transaction update asked', N'طلب تعديل معاملة موظف', N'An update of an employee''s transaction is asked',
        N'<p>@Model.TransactionType of @Model.EmployeeName (@Model.TransactionDate): @Model.Subject</p>'),
    (58, N'Employee''s transaction', N'معاملة موظف', N'An employee''s transaction waits for you',
        N'<p>@Model.TransactionType of @Model.EmployeeName (@Model.TransactionDate, @Model.PriorityDegree): @Model.Subject</p>')
) AS v (Code, Name, Arabic_Name, Subject, Body)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = v.Code)
GO
