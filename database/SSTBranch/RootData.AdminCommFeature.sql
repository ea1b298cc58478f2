-- The mails of the transaction's features (TransactionFeatureController; EmailTemplateCodes 49, 50, 65, 86, 102, 106; fields of
-- Models.AdminComm.TransactionFields, and of TransactionReplyFields for the replies 49 and 65): after Root.sql creates EmailTemplate; each row once.
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable)
SELECT v.Code, v.Name, v.Arabic_Name, 1 FROM (VALUES
    (49, N'Incoming reply', N'رد وارد'),
    (50, N'Incoming transaction', N'معاملة واردة'),
    (65, N'New reply', N'رد جديد'),
    (86, N'Transaction reminder', N'تذكير بمعاملة'),
    (102, N'Transaction image revoked', N'سحب صورة المعاملة'),
    (106, N'Transaction image sent', N'إرسال صورة المعاملة')
) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO

INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT v.Code, v.Name, v.Arabic_Name, v.Subject, v.Body, 1 FROM (VALUES
    (49, N'Incoming reply', N'رد وارد', N'A reply on transaction @Model.TransactionEncode',
        N'<p>@Model.AuthorityName (@Model.CreatedByName, @Model.ReplyDate): @Model.Comment</p>'),
    (50, N'Incoming transaction', N'معاملة واردة', N'Transaction @Model.TransactionEncode is sent to you',
        N'<p>@Model.TransactionEncode of @Model.ReleaseAuthority (@Model.TransactionDate, @Model.TransactionKind, @Model.PriorityDegree): @Model.Subject</p>'),
    (65, N'New reply', N'رد جديد', N'A new reply on transaction @Model.TransactionEncode',
        N'<p>@Model.AuthorityName (@Model.CreatedByName, @Model.ReplyDate): @Model.Comment</p>'),
    (86, N'Transaction reminder', N'تذكير بمعاملة', N'Reminder: transaction @Model.TransactionEncode',
        N'<p>@Model.TransactionEncode of @Model.ReleaseAuthority (@Model.TransactionDate) still waits for you: @Model.Subject</p>'),
    (102, N'Transaction image revoked', N'سحب صورة المعاملة', N'Transaction @Model.TransactionEncode is withdrawn from you',
        N'<p>@Model.TransactionEncode of @Model.ReleaseAuthority (@Model.TransactionDate): @Model.Subject</p>'),
    (106, N'Transaction image sent', N'إرسال صورة المعاملة', N'A copy of transaction @Model.TransactionEncode',
        N'<p>@Model.TransactionEncode of @Model.ReleaseAuthority (@Model.TransactionDate, @Model.TransactionKind, @Model.PriorityDegree): @Model.Subject</p>')
) AS v (Code, Name, Arabic_Name, Subject, Body)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = v.Code)
GO
