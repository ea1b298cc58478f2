-- The mail of an issued decision (DecisionController; EmailTemplateCodes.DecisionNotification 29; fields of
-- Models.AdminComm.DecisionFields): after Root.sql creates EmailTemplate; each row once.
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable, AppModuleCode)
SELECT v.Code, v.Name, v.Arabic_Name, 1, 34 FROM (VALUES
    (29, N'Decision', N'قرار')
) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO

INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT v.Code, v.Name, v.Arabic_Name, v.Subject, v.Body, 1 FROM (VALUES
    (29, N'Decision', N'قرار', N'A new decision',
        N'<p>@Model.DecisionType @Model.DecisionEncode (@Model.DecisionDate): @Model.Subject</p>')
) AS v (Code, Name, Arabic_Name, Subject, Body)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = v.Code)
GO
