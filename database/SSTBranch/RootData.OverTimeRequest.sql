-- The mails of the older overtime request screens (EmailTemplateCodes; fields of Models.Common.OverTimeRequestFields): a new
-- overtime request (62) and its cancel request (14), a group overtime request (4) and one filed for several employees
-- (109, sent whatever the request type's mail setting says). After Root.sql creates EmailTemplate; each row once.
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable)
SELECT v.Code, v.Name, v.Arabic_Name, 1 FROM (VALUES
    (4, N'Group overtime request', N'طلب عمل إضافي جماعي'),
    (14, N'Overtime request cancel', N'إلغاء طلب عمل إضافي'),
    (62, N'New overtime request', N'طلب عمل إضافي جديد'),
    (109, N'Group overtime request for several employees', N'طلب عمل إضافي جماعي لعدة موظفين')
) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO

INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT v.Code, v.Name, v.Arabic_Name, v.Subject, v.Body, 1 FROM (VALUES
    (4, N'Group overtime request', N'طلب عمل إضافي جماعي', N'A group overtime request',
        N'<p>Dear @Model.ReceiverUserNameEn, @Model.SignatoryName asks for overtime on @Model.RequestDate at @Model.EventLocation. @Raw(Model.SignatureLink)</p>'),
    (14, N'Overtime request cancel', N'إلغاء طلب عمل إضافي', N'An overtime request cancel',
        N'<p>Dear @Model.ReceiverUserNameEn, the overtime of @Model.EmployeeName on @Model.RequestDate is to be cancelled. @Raw(Model.SignatureLink)</p>'),
    (62, N'New overtime request', N'طلب عمل إضافي جديد', N'A new overtime request',
        N'<p>Dear @Model.ReceiverUserNameEn, @Model.EmployeeName asks for @Model.TotalHours hours of overtime on @Model.RequestDate. @Raw(Model.SignatureLink)</p>'),
    (109, N'Group overtime request for several employees', N'طلب عمل إضافي جماعي لعدة موظفين', N'A group overtime request',
        N'<p>Dear @Model.ReceiverUserNameEn, @Model.SignatoryName asks for overtime on @Model.RequestDate at @Model.EventLocation. @Raw(Model.SignatureLink)</p>')
) AS v (Code, Name, Arabic_Name, Subject, Body)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = v.Code)
GO
