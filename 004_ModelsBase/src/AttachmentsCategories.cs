namespace Models.Base
{
    /// <summary>The module a mail's embedded files are filed under (the appModuleCode of BaseController.SendMailWithEmbeddedImagesAsync).</summary>
    public enum AttachmentsCategories
    {
        RecruitmentEvaluation = (int)SystemModules.Recruitment
    }

    /// <summary>Users the code names by number: the system's administrator is user 1.</summary>
    public enum UserConstantInfo
    {
        SystemAdmin = 1
    }
}

namespace Models.Base
{
    /// <summary>The module a mail about an entity is filed under (the appModuleCode of BaseController.SendMailWithEmbeddedImagesAsync).</summary>
    public enum EntityTypes
    {
        RecruitmentJob = (int)SystemModules.Recruitment
    }
}
