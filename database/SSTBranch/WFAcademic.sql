-- The WFAcademic area in the branch database: its lookups, academic requests, their signatures and reports go through the
-- client's PsyPortal web API (ApiWFAcademicService); the requester, request types, tracks and mail templates are the
-- work-flow and core tables. Kept here: the academic request types (Models.WorkFlow.MasterRequestTypes, ids of
-- Models.Base.RequestType) with the two columns the consolidation report reads (IsMasterRequest, ReportViewPrivilegeId:
-- each kind's report privilege, 15328-15336, chosen here), a default track of each (a request's form opens on the
-- requester's track or the type's default one; WF_Track, WF_TrackDetail and WF_EmployeeTrack are created only when absent), and the
-- privilege codes its screens check by number (the report pages, the consolidation report's kinds, deleting and
-- cancelling requests; 15305 is in RootData.sql), given to the group Administrators like every other privilege.
ALTER TABLE WF_RequestType ADD IsMasterRequest BIT NOT NULL DEFAULT 0, ReportViewPrivilegeId INT NULL
GO

SET IDENTITY_INSERT WF_RequestType ON
GO
INSERT INTO WF_RequestType (RequestTypeId, RequestTypeName, RequestTypeNameEn, IsMasterRequest, ReportViewPrivilegeId, IsApi)
SELECT v.Id, v.NameAr, v.NameEn, 1, v.Privilege, 1 FROM (VALUES
    (8, N'اعتماد الملف البحثي', N'Research profile approval', 15328),
    (106, N'طلب نشر علمي', N'Publication request', 15329),
    (76, N'طلب نشاط علمي', N'Scientific activity request', 15330),
    (114, N'طلب لجنة', N'Committee request', 15331),
    (105, N'طلب تطوير مهني وخدمة مجتمع', N'Professional development and community service request', 15332),
    (1, N'طلب جائزة أكاديمية', N'Academic award request', 15333),
    (104, N'طلب رعاية أكاديمية أو بحثية', N'Academic or research sponsoring request', 15334),
    (101, N'طلب نشاط مصاحب أو لا منهجي', N'Co/extra-curricular activity request', 15335),
    (62, N'طلب إشراف على الدراسات العليا', N'Post-graduate supervision request', 15336),
    (107, N'طلب بناء القدرات المؤسسية', N'Institutional capacity building request', NULL)
) AS v (Id, NameAr, NameEn, Privilege)
WHERE NOT EXISTS (SELECT 1 FROM WF_RequestType r WHERE r.RequestTypeId = v.Id)
GO
-- The request types the signature screens read by their own ids (award 12, co/extra-curricular 25, professional
-- development 64, publication 66, research profile 72, sponsoring 78, capacity building 80; committee and post-graduate
-- supervision sign under 114 and 62; the post-graduate supervision form saves under 40).
INSERT INTO WF_RequestType (RequestTypeId, RequestTypeName, RequestTypeNameEn, IsApi)
SELECT v.Id, v.NameAr, v.NameEn, 1 FROM (VALUES
    (12, N'توقيع طلب جائزة', N'Award request signature'), (25, N'توقيع نشاط مصاحب', N'Co/extra-curricular activity signature'),
    (64, N'توقيع تطوير مهني', N'Professional development signature'), (66, N'توقيع طلب نشر', N'Publication request signature'),
    (72, N'توقيع ملف بحثي', N'Research profile signature'), (78, N'توقيع طلب رعاية', N'Sponsoring request signature'),
    (80, N'توقيع بناء القدرات', N'Capacity building signature'), (40, N'طلب إشراف على الدراسات العليا', N'Post-graduate supervision request')
) AS v (Id, NameAr, NameEn)
WHERE NOT EXISTS (SELECT 1 FROM WF_RequestType r WHERE r.RequestTypeId = v.Id)
GO
SET IDENTITY_INSERT WF_RequestType OFF
GO

UPDATE WF_RequestType SET IsMasterRequest = 1, ReportViewPrivilegeId = CASE RequestTypeId WHEN 8 THEN 15328 WHEN 106 THEN 15329
    WHEN 76 THEN 15330 WHEN 114 THEN 15331 WHEN 105 THEN 15332 WHEN 1 THEN 15333 WHEN 104 THEN 15334 WHEN 101 THEN 15335
    WHEN 62 THEN 15336 END
WHERE RequestTypeId IN (1, 8, 62, 76, 101, 104, 105, 106, 107, 114)
GO

-- Each academic request type is marked as one by a setting of the academic requests category (5) naming it: the settings
-- screen's academic tab and the Dashboard's academic requests chart take the request types these settings name.
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, RequestTypeId, DescriptionAr, DescriptionEn)
SELECT N'AcademicRequestType' + CAST(r.RequestTypeId AS NVARCHAR(10)), N'true', 5, r.RequestTypeId, N'طلب أكاديمي: ' + r.RequestTypeName,
    N'Academic request: ' + r.RequestTypeNameEn FROM WF_RequestType r
WHERE r.IsMasterRequest = 1 AND NOT EXISTS (SELECT 1 FROM ConfigParameter c WHERE c.ConfigCategoryCode = 5 AND c.RequestTypeId = r.RequestTypeId)
GO

IF OBJECT_ID(N'WF_Track', 'U') IS NULL
CREATE TABLE WF_Track (
    TrackId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TrackName NVARCHAR(200) NULL,
    TrackNameEn NVARCHAR(200) NULL,
    RequestTypeId INT NOT NULL,
    IsOrdered BIT NOT NULL DEFAULT 1,
    IsDefault BIT NOT NULL DEFAULT 0,
    IgnoreDuplicateUser BIT NOT NULL DEFAULT 0,
    SendEmailAfterTrack NVARCHAR(500) NULL,
    SkippSendEmailAfterTrack BIT NOT NULL DEFAULT 0,
    SendEmailAfterTrackToUserTypes NVARCHAR(500) NULL,
    EmailAfterTrackTemplateCode INT NULL,
    EmailUserTypeAfterTrackTemplateCode INT NULL,
    EmailUserTypeRefusedAfterTrackTemplateCode INT NULL,
    TrackMaxDaysId INT NULL
)
GO

IF OBJECT_ID(N'WF_TrackDetail', 'U') IS NULL
CREATE TABLE WF_TrackDetail (
    TrackDetailId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TrackId INT NOT NULL,
    StepNumber INT NOT NULL,
    UserId INT NULL,
    UserTypeId INT NULL,
    Skippable BIT NOT NULL DEFAULT 0
)
GO

IF OBJECT_ID(N'WF_EmployeeTrack', 'U') IS NULL
CREATE TABLE WF_EmployeeTrack (
    EmployeeTrackId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmployeeCode INT NULL,
    UserId INT NULL,
    RequestTypeId INT NOT NULL,
    TrackId INT NULL
)
GO

INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsDefault)
SELECT N'المسار الافتراضي - ' + r.RequestTypeName, N'Default track - ' + r.RequestTypeNameEn, r.RequestTypeId, 1 FROM WF_RequestType r
WHERE r.IsMasterRequest = 1 AND NOT EXISTS (SELECT 1 FROM WF_Track t WHERE t.RequestTypeId = r.RequestTypeId AND t.IsDefault = 1)
GO

INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.ID, v.DescriptionEN, v.DescriptionEN FROM (VALUES
    (3584, N'Academic requests: delete'), (3828, N'ResearchProfileRequest: cancel'),
    (3841, N'PublicationRequest: delete'), (3843, N'PublicationRequest: cancel'),
    (15303, N'ResearchProfileReport: view'), (15326, N'ScientificActivityRequestReport: view'),
    (15328, N'ConsolidationReport: research profiles'), (15329, N'ConsolidationReport: publications'),
    (15330, N'ConsolidationReport: scientific activities'), (15331, N'ConsolidationReport: committees'),
    (15332, N'ConsolidationReport: professional development'), (15333, N'ConsolidationReport: awards'),
    (15334, N'ConsolidationReport: sponsoring'), (15335, N'ConsolidationReport: co/extra-curricular activities'),
    (15336, N'ConsolidationReport: post-graduate supervision')
) AS v (ID, DescriptionEN)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.ID)
GO

INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT g.SecurityGroupCode, p.ID, GETDATE(), 1 FROM SecurityGroup g CROSS JOIN SecurityPrivilege p
WHERE g.Name = N'Administrators' AND p.ID IN (3584, 3828, 3841, 3843, 15303, 15326, 15328, 15329, 15330, 15331, 15332, 15333, 15334, 15335, 15336)
    AND NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = g.SecurityGroupCode AND d.PrivilegeID = p.ID)
GO

-- The mail templates of the academic signatures (Models.Base.AcademicSignatureTemplates 600-626: to the next signer, approved,
-- rejected, per request kind), read by number when a signature is saved; each tells the request's employee.
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, AppModuleCode)
SELECT v.Code, v.Name, v.Arabic_Name, 1 FROM (VALUES
    (600, N'Award request waiting for your signature', N'طلب جائزة بانتظار توقيعك'),
    (601, N'Award request approved', N'طلب جائزة تمت الموافقة'),
    (602, N'Award request rejected', N'طلب جائزة مرفوض'),
    (603, N'Co/extra-curricular activity request waiting for your signature', N'طلب نشاط مصاحب بانتظار توقيعك'),
    (604, N'Co/extra-curricular activity request approved', N'طلب نشاط مصاحب تمت الموافقة'),
    (605, N'Co/extra-curricular activity request rejected', N'طلب نشاط مصاحب مرفوض'),
    (606, N'Committee request waiting for your signature', N'طلب لجنة بانتظار توقيعك'),
    (607, N'Committee request approved', N'طلب لجنة تمت الموافقة'),
    (608, N'Committee request rejected', N'طلب لجنة مرفوض'),
    (609, N'Post-graduate supervision request waiting for your signature', N'طلب إشراف دراسات عليا بانتظار توقيعك'),
    (610, N'Post-graduate supervision request approved', N'طلب إشراف دراسات عليا تمت الموافقة'),
    (611, N'Post-graduate supervision request rejected', N'طلب إشراف دراسات عليا مرفوض'),
    (612, N'Publication request waiting for your signature', N'طلب نشر علمي بانتظار توقيعك'),
    (613, N'Publication request approved', N'طلب نشر علمي تمت الموافقة'),
    (614, N'Publication request rejected', N'طلب نشر علمي مرفوض'),
    (615, N'Research profile request waiting for your signature', N'طلب ملف بحثي بانتظار توقيعك'),
    (616, N'Research profile request approved', N'طلب ملف بحثي تمت الموافقة'),
    (617, N'Research profile request rejected', N'طلب ملف بحثي مرفوض'),
    (618, N'Scientific activity request waiting for your signature', N'طلب نشاط علمي بانتظار توقيعك'),
    (619, N'Scientific activity request approved', N'طلب نشاط علمي تمت الموافقة'),
    (620, N'Scientific activity request rejected', N'طلب نشاط علمي مرفوض'),
    (621, N'Sponsoring request waiting for your signature', N'طلب رعاية بانتظار توقيعك'),
    (622, N'Sponsoring request approved', N'طلب رعاية تمت الموافقة'),
    (623, N'Sponsoring request rejected', N'طلب رعاية مرفوض'),
    (624, N'Capacity building request waiting for your signature', N'طلب بناء القدرات بانتظار توقيعك'),
    (625, N'Capacity building request approved', N'طلب بناء القدرات تمت الموافقة'),
    (626, N'Capacity building request rejected', N'طلب بناء القدرات مرفوض')
) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO

INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault, AppModuleCode)
SELECT t.EmailTemplateTypeCode, t.Name, t.Arabic_Name, t.Name, N'<p>' + t.Name + N': @Model.EmployeeName</p>', 1, 1 FROM EmailTemplateType t
WHERE t.EmailTemplateTypeCode BETWEEN 600 AND 626 AND NOT EXISTS (SELECT 1 FROM EmailTemplate e WHERE e.EmailTemplateTypeCode = t.EmailTemplateTypeCode)
GO

-- The mails of the academic requests' save and cancel (Models.Base.EmailTemplateCodes, read by number when the request type
-- sends e-mail notifications): each body names only members every request's fields class fills (EmployeeName, EmployeeCode,
-- RequestDate, SignatoryName, ReceiverUserNameEn).
INSERT INTO EmailTemplateType (EmailTemplateTypeCode, Name, Arabic_Name, AppModuleCode)
SELECT v.Code, v.Name, v.Arabic_Name, 1 FROM (VALUES
    (134, N'New sponsoring request', N'طلب رعاية جديد'),
    (8, N'New academic award request', N'طلب جائزة أكاديمية جديد'),
    (11, N'Academic award request cancelled', N'إلغاء طلب جائزة أكاديمية'),
    (16, N'Professional development and community service request cancelled', N'إلغاء طلب تطوير مهني وخدمة مجتمع'),
    (17, N'Committee request cancelled', N'إلغاء طلب لجنة'),
    (19, N'Scientific activity request cancelled', N'إلغاء طلب نشاط علمي'),
    (20, N'New co/extra-curricular activity request', N'طلب نشاط مصاحب جديد'),
    (21, N'Co/extra-curricular activity request cancelled', N'إلغاء طلب نشاط مصاحب'),
    (28, N'New committee request', N'طلب لجنة جديد'),
    (48, N'New professional development and community service request', N'طلب تطوير مهني وخدمة مجتمع جديد'),
    (63, N'New post-graduate supervision request', N'طلب إشراف دراسات عليا جديد'),
    (67, N'New scientific activity request', N'طلب نشاط علمي جديد'),
    (85, N'Sponsoring request cancelled', N'إلغاء طلب رعاية'),
    (94, N'Research profile request cancelled', N'إلغاء طلب ملف بحثي'),
    (95, N'New research profile request', N'طلب ملف بحثي جديد'),
    (107, N'Capacity building request cancelled', N'إلغاء طلب بناء القدرات'),
    (108, N'New capacity building request', N'طلب بناء القدرات جديد'),
    (121, N'Publication request cancelled', N'إلغاء طلب نشر علمي'),
    (122, N'New publication request', N'طلب نشر علمي جديد'),
    (132, N'Post-graduate supervision request cancelled', N'إلغاء طلب إشراف دراسات عليا')
) AS v (Code, Name, Arabic_Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.EmailTemplateTypeCode = v.Code)
GO

INSERT INTO EmailTemplate (EmailTemplateTypeCode, Name, Arabic_Name, Subject, Body, IsDefault, AppModuleCode)
SELECT v.Code, v.Name, v.Name, v.Name, N'<p>@Model.ReceiverUserNameEn,</p><p>' + v.Name
    + N': @Model.EmployeeName (@Model.EmployeeCode), request date @Model.RequestDate, by @Model.SignatoryName.</p>', 1, 1 FROM (VALUES
    (134, N'New sponsoring request'), (8, N'New academic award request'), (11, N'Academic award request cancelled'),
    (16, N'Professional development and community service request cancelled'), (17, N'Committee request cancelled'),
    (19, N'Scientific activity request cancelled'), (20, N'New co/extra-curricular activity request'),
    (21, N'Co/extra-curricular activity request cancelled'), (28, N'New committee request'),
    (48, N'New professional development and community service request'), (63, N'New post-graduate supervision request'),
    (67, N'New scientific activity request'), (85, N'Sponsoring request cancelled'), (94, N'Research profile request cancelled'),
    (95, N'New research profile request'), (107, N'Capacity building request cancelled'), (108, N'New capacity building request'),
    (121, N'Publication request cancelled'), (122, N'New publication request'), (132, N'Post-graduate supervision request cancelled')
) AS v (Code, Name)
WHERE NOT EXISTS (SELECT 1 FROM EmailTemplate e WHERE e.EmailTemplateTypeCode = v.Code)
GO

-- The request forms of research profiles, scientific activities, co/extra-curricular activities, sponsoring, post-graduate
-- supervision and capacity building open on the requester's own track (no default), read under the ids their controllers
-- hold (co/extra-curricular 25, post-graduate supervision 40, research profile 72, capacity building 80, the others as
-- above): those four get a default track too, and the employee of the user admin (EmployeeCode 1) is put on each.
INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsDefault)
SELECT N'المسار الافتراضي - ' + v.NameAr, N'Default track - ' + v.NameEn, v.Id, 1 FROM (VALUES
    (25, N'طلب نشاط مصاحب', N'Co/extra-curricular activity request'), (40, N'طلب إشراف على الدراسات العليا', N'Post-graduate supervision request'),
    (72, N'اعتماد الملف البحثي', N'Research profile approval'), (80, N'طلب بناء القدرات المؤسسية', N'Institutional capacity building request')
) AS v (Id, NameAr, NameEn)
WHERE NOT EXISTS (SELECT 1 FROM WF_Track t WHERE t.RequestTypeId = v.Id AND t.IsDefault = 1)
GO

INSERT INTO WF_EmployeeTrack (EmployeeCode, RequestTypeId, TrackId)
SELECT 1, t.RequestTypeId, t.TrackId FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId IN (1, 8, 25, 40, 62, 72, 76, 80, 101, 104, 105, 106, 107, 114)
    AND EXISTS (SELECT 1 FROM Employee e WHERE e.EmployeeCode = 1)
    AND NOT EXISTS (SELECT 1 FROM WF_EmployeeTrack et WHERE et.EmployeeCode = 1 AND et.RequestTypeId = t.RequestTypeId)
GO

-- Each academic default track has one step signed by the user admin (no screen of the site writes a track's steps), so a
-- request saved goes to admin's signature list instead of being approved on its save.
INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId)
SELECT t.TrackId, 1, 1 FROM WF_Track t
WHERE t.IsDefault = 1 AND t.RequestTypeId IN (1, 8, 25, 40, 62, 72, 76, 80, 101, 104, 105, 106, 107, 114)
    AND NOT EXISTS (SELECT 1 FROM WF_TrackDetail d WHERE d.TrackId = t.TrackId)
GO
