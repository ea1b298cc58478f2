-- The mails of the incoming transactions' referral and enquiry (IncomingTransactionController; EmailTemplateCodes 1, 10,
-- 35-37, fields of Models.AdminComm.TransactionFields): after Root.sql creates EmailTemplate; each row once.
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable)
SELECT v.Code, v.Name, v.Arabic_Name, 1 FROM (VALUES
    (10, N'Transaction enquiry mail', N'بريد الاستفسار على معاملة'),
    (35, N'Transaction released to the relevant authority', N'إصدار معاملة للجهة المعنية'),
    (36, N'Transaction released to the required authorities', N'إصدار معاملة للجهات المطلوبة'),
    (37, N'Transaction returned to the sender', N'إعادة معاملة للمرسل')
) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO

INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT v.Code, v.Name, v.Arabic_Name, v.Subject, v.Body, 1 FROM (VALUES
    (1, N'Transaction enquiry text', N'نص الاستفسار على معاملة', N'Enquiry', N'<p>Please let us know where this transaction stands.</p>'),
    (10, N'Transaction enquiry mail', N'بريد الاستفسار على معاملة', N'An enquiry on transaction @Model.TransactionEncode',
        N'<p>@Model.TransactionEncode of @Model.ReleaseAuthority (@Model.TransactionDate, @Model.TransactionKind, @Model.PriorityDegree): @Model.Subject</p>'),
    (35, N'Transaction released', N'إصدار معاملة', N'Transaction @Model.TransactionEncode released',
        N'<p>@Model.TransactionEncode of @Model.ReleaseAuthority (@Model.TransactionDate, @Model.TransactionKind, @Model.PriorityDegree) is released: @Model.Subject</p>'),
    (36, N'Transaction sent to you', N'معاملة واردة', N'Transaction @Model.TransactionEncode is sent to you',
        N'<p>@Model.TransactionEncode of @Model.ReleaseAuthority (@Model.TransactionDate, @Model.TransactionKind, @Model.PriorityDegree) waits for you: @Model.Subject</p><p>@Model.Body</p>'),
    (37, N'Transaction returned', N'إعادة معاملة', N'Transaction @Model.TransactionEncode returned to you',
        N'<p>@Model.TransactionEncode (@Model.TransactionDate) is returned to you for changes: @Model.Subject</p>')
) AS v (Code, Name, Arabic_Name, Subject, Body)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = v.Code)
GO
