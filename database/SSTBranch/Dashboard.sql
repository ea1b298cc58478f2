-- The Dashboard area: the academic requests chart counts the work-flow's master requests (WF_MasterRequests, in
-- Personal.sql) of the request types the academic settings name (ConfigParameter rows of category 5 with a RequestTypeId).

-- The privilege the chart's screen checks by number (CheckAuthorization(7038)), held by the group Administrators like the others.
INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN, PrivilegeType) VALUES
    (7038, N'Academic requests chart', N'Academic requests chart', 1)
GO
INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy)
SELECT 1, ID, GETDATE(), 1 FROM SecurityPrivilege WHERE ID IN (7038)
GO
