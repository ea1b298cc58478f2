-- The mails of the older time permission request screen (EmailTemplateCodes; fields of Models.Common.PermissionRequestFields):
-- a new request to its first signers (131) and a request cancelled by its employee (130). After Root.sql creates EmailTemplate;
-- each row once.
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable)
SELECT v.Code, v.Name, v.Arabic_Name, 1 FROM (VALUES
    (130, N'Permission request cancelled by the employee', N'إلغاء طلب استئذان من الموظف'),
    (131, N'New permission request', N'طلب استئذان جديد')
) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO

INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT v.Code, v.Name, v.Arabic_Name, v.Subject, v.Body, 1 FROM (VALUES
    (130, N'Permission request cancelled by the employee', N'إلغاء طلب استئذان من الموظف', N'A permission request cancel',
        N'<p>Dear @Model.ReceiverUserNameEn, @Model.EmployeeName cancels the @Model.PermissionTypeName of @Model.PermissionDate (@Model.FromTime - @Model.ToTime). @Raw(Model.SignatureLink)</p>'),
    (131, N'New permission request', N'طلب استئذان جديد', N'A new permission request',
        N'<p>Dear @Model.ReceiverUserNameEn, @Model.EmployeeName asks for a @Model.PermissionTypeName on @Model.PermissionDate from @Model.FromTime to @Model.ToTime (@Model.TotalMinutes minutes). @Raw(Model.SignatureLink)</p>')
) AS v (Code, Name, Arabic_Name, Subject, Body)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = v.Code)
GO
