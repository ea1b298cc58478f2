-- The PUR (purchases) area in the branch database: its purchase requests and orders, quotations, payment terms, costs and
-- settings go through the client's ERP web API (ApiInventoryService.Purchases), so it keeps no table here; only the
-- privilege codes its screens check by number or through Models.Base.PurchasePrivileges (the quotations'), given to the
-- group Administrators like every other privilege.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT v.ID, v.DescriptionEN, v.DescriptionEN FROM (VALUES
    (22001, N'PurchasePrivileges.PurchaseQuotationView'), (22002, N'PurchasePrivileges.PurchaseQuotationAdd'),
    (22003, N'PurchasePrivileges.PurchaseQuotationEdit'), (22004, N'PurchasePrivileges.PurchaseQuotationDelete'),
    (42028, N'PurchasePrivileges.PurchaseQuotationSignature'),
    (22017, N'PurchaseOrderSignature: view'), (22018, N'PurchaseOrderSignature: for approval'), (22019, N'PurchaseOrderSignature: approve'),
    (22020, N'PurchaseOrderSignature: save'), (22022, N'ComparePurchaseQuotation: view'),
    (22027, N'PaymentTerm: view'), (22028, N'PaymentTerm: add'), (22029, N'PaymentTerm: edit'), (22030, N'PaymentTerm: delete'), (22031, N'PaymentTerm: save'),
    (22033, N'PurchasesCost: view'), (22034, N'PurchasesCost: add'), (22035, N'PurchasesCost: edit'), (22036, N'PurchasesCost: delete'), (22037, N'PurchasesCost: save'),
    (22039, N'PurchasesSetting: view'), (22040, N'PurchasesSetting: save')
) AS v (ID, DescriptionEN)
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege p WHERE p.ID = v.ID)
GO

INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT g.SecurityGroupCode, p.ID, GETDATE(), 1 FROM SecurityGroup g CROSS JOIN SecurityPrivilege p
WHERE g.Name = N'Administrators' AND (p.ID BETWEEN 22001 AND 22040 OR p.ID = 42028)
    AND NOT EXISTS (SELECT 1 FROM SecurityGroupDetail d WHERE d.SecurityGroupID = g.SecurityGroupCode AND d.PrivilegeID = p.ID)
GO
