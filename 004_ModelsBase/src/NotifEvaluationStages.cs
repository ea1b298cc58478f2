namespace Models.Base
{
    /// <summary>The stages of the evaluation elements' cycle told after the final approvals (codes of table NotifEvaluationStage, as Models.Appraisal.AppraisalNotifEvaluationStage).</summary>
    public enum NotifEvaluationStages
    {
        AfterApprovalFinialEvaluation = 4,
        AfterApprovalFinalEvaluation22 = 7
    }

    /// <summary>The importance a mail is filed under (the appModuleCode of BaseController.SendMailWithEmbeddedImagesAsync).</summary>
    public enum MailImportance
    {
        Normal = 8
    }

    /// <summary>The roles a mail is filed under (the appModuleCode of BaseController.SendMailWithEmbeddedImagesAsync).</summary>
    public enum CommonModuleRoles
    {
        RoleRelatedToMyApproval = 8
    }
}
