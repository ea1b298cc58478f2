namespace Models.Base
{
    /// <summary>
    /// Privilege codes: each number is the code of the privilege in the security tables.
    /// </summary>
    public enum RecruitmentPrivileges
    {
        AddRecruitJobQuestion = 8001,
        CreateEvaluationInterviewStage = 8002,
        DealeteRecruitJobQuestion = 8003,
        DeleteEvaluationInterviewStage = 8004,
        EditAcquisitionRequest = 8005,
        EditEvaluationInterviewStage = 8006,
        EditRecruitJobQuestion = 8007,
        JobConditionReadWrite = 8008,
        RecruitmentDashboard = 8009,
        ShowRecruitJobQuestion = 8010,
        ViewApplicantsEvaluationStatisticsinGraphs = 8011,
        ViewEvaluationInterviewStage = 8012,
        ViewStagedApplicantsStatisticsinGraphs = 8013
    }
}
