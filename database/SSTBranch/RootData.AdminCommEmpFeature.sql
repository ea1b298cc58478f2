-- The privilege of an employee's transaction's referral to the department (AdminCommPrivileges.EmployeeTransactionReferral),
-- given to the group Administrators.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN)
SELECT 5078, N'AdminCommPrivileges.EmployeeTransactionReferral', N'AdminCommPrivileges.EmployeeTransactionReferral'
WHERE NOT EXISTS (SELECT 1 FROM SecurityPrivilege WHERE ID = 5078)
GO

INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT 1, 5078, GETDATE(), 1 WHERE NOT EXISTS (SELECT 1 FROM SecurityGroupDetail WHERE SecurityGroupID = 1 AND PrivilegeID = 5078)
GO
