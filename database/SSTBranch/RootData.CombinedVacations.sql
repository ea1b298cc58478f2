-- The mails of the older combined vacation screens (EmailTemplateCodes; fields of Models.Common.CombinedVacationsRequestFields
-- and DeletedRequestFields): a new request to its first signers (22), a cancel request (23), a request deleted by its
-- employee (30, shared by the request screens), and the signers' replies (115 approved, 116 the next signer, 117 refused).
-- After Root.sql creates EmailTemplate; each row once.
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, IsEditable)
SELECT v.Code, v.Name, v.Arabic_Name, 1 FROM (VALUES
    (22, N'New vacation request', N'طلب إجازة جديد'),
    (23, N'Vacation cancel request', N'طلب إلغاء إجازة'),
    (30, N'Request deleted', N'حذف طلب'),
    (115, N'Vacation request approved', N'اعتماد طلب إجازة'),
    (116, N'Vacation request waits for your signature', N'طلب إجازة بانتظار توقيعك'),
    (117, N'Vacation request refused', N'رفض طلب إجازة')
) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO

INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault)
SELECT v.Code, v.Name, v.Arabic_Name, v.Subject, v.Body, 1 FROM (VALUES
    (22, N'New vacation request', N'طلب إجازة جديد', N'A new vacation request',
        N'<p>@Model.EmployeeName asks for a vacation from @Model.FromDate to @Model.ToDate (@Model.DaysCount days). @Raw(Model.SignatureLink)</p>'),
    (23, N'Vacation cancel request', N'طلب إلغاء إجازة', N'A vacation cancel request',
        N'<p>@Model.EmployeeName asks to cancel the vacation from @Model.FromDate to @Model.ToDate. @Raw(Model.SignatureLink)</p>'),
    (30, N'Request deleted', N'حذف طلب', N'A request was deleted',
        N'<p>@Model.EmployeeName deleted the request of @Model.RequestDate.</p>'),
    (115, N'Vacation request approved', N'اعتماد طلب إجازة', N'Your vacation request was approved',
        N'<p>The vacation request of @Model.EmployeeName from @Model.FromDate to @Model.ToDate was approved.</p>'),
    (116, N'Vacation request waits for your signature', N'طلب إجازة بانتظار توقيعك', N'A vacation request waits for your signature',
        N'<p>The vacation request of @Model.EmployeeName from @Model.FromDate to @Model.ToDate waits for your signature. @Raw(Model.SignatureLink)</p>'),
    (117, N'Vacation request refused', N'رفض طلب إجازة', N'Your vacation request was refused',
        N'<p>The vacation request of @Model.EmployeeName from @Model.FromDate to @Model.ToDate was refused.</p>')
) AS v (Code, Name, Arabic_Name, Subject, Body)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate t WHERE t.EmailTemplateTypeCode = v.Code)
GO

-- The privilege codes the older combined vacation signature screen checks by number (its list, its form, its save), given
-- to the group Administrators like every other privilege.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.ID, v.DescriptionAR, v.DescriptionEN FROM (VALUES
    (3152, N'توقيعات طلبات الإجازات', N'CombinedVacationsRequestSignature: view'),
    (3153, N'نموذج توقيع طلب إجازة', N'CombinedVacationsRequestSignature: form'),
    (3154, N'حفظ توقيع طلب إجازة', N'CombinedVacationsRequestSignature: save')
) AS v (ID, DescriptionAR, DescriptionEN)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.ID)
GO

INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT g.SecurityGroupCode, p.ID, GETDATE(), 1 FROM SecurityGroup g CROSS JOIN SecurityPrivilege p
WHERE g.Name = N'Administrators' AND p.ID IN (3152, 3153, 3154)
    AND NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = g.SecurityGroupCode AND d.PrivilegeID = p.ID)
GO
