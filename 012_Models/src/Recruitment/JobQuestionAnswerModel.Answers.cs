using System;

namespace Models.Recruitment
{
    /// <summary>A candidate's answer to a job's screening question (table RecruitJobQuestionAnswer; JobQuestionAnswerController).</summary>
    public partial class JobQuestionAnswerModel
    {
        public int? JobQuestionAnswerCode { get; set; }
        public int RecruitJobCode { get; set; }
        public int ForeignerUserCode { get; set; }
        public int QuestionTemplateCode { get; set; }
        public int QuestionTypeCode { get; set; }
        public string QuestionAnswer { get; set; }
        public bool? IsTrue { get; set; }
        public decimal? AnswerGrade { get; set; }
    }

    public partial class RecruitJobQuestionModel
    {
        public int QuestionTemplateCode { get; set; }
        public int? QuestionTypeCode { get; set; }
        public string QuestionName { get; set; }
        public bool? IsKillerQuestion { get; set; }
    }

    public partial class ApplyForJobModel
    {
        public decimal? TotalGrade { get; set; }
    }

    public partial class EndorsementModel
    {
        public string Description { get; set; }
        public string Arabic_Description { get; set; }
    }

    /// <summary>The kinds of a screening question as the answers screen names them (numbered as QuestionTypes).</summary>
    public enum QuestionType
    {
        OpenAnswer = QuestionTypes.OpenQuestion,
        ClosedAnswer = QuestionTypes.ClosedQuestion,
        NumRange = QuestionTypes.NumRangeQuestion,
        DateRange = QuestionTypes.DateRangeQuestion,
        MultiChoiceAnswer = QuestionTypes.MultiChoiceQuestion
    }

    /// <summary>ApplyForJob.killerQuestion: 1 the killer questions answered right, 2 one answered wrong (the candidate is out), 3 no questions.</summary>
    public enum KillerStatus : byte
    {
        Compatible = 1,
        Candidate = 2,
        NoQuestions = 3
    }
}
