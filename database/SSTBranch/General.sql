-- The General area's table in the branch database: the company regulations (BLL.Common.CompanyRegulationRepository),
-- each a name and the file it keeps; two regulations do not share one file.
CREATE TABLE CompanyRegulation (
    CompanyRegulationCode INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(200) NULL,
    Arabic_Name NVARCHAR(200) NULL,
    FilePath NVARCHAR(500) NULL,
    CreatedBy INT NULL,
    CreationDate DATETIME NULL
)
GO
