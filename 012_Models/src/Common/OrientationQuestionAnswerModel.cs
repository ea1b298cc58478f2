namespace Models.Common
{
    /// <summary>
    /// An employee's answer to an orientation question: the answer as text (a choice code, a number, a
    /// date or 1/0), whether it is right, and the grade it earns.
    /// </summary>
    public class OrientationQuestionAnswerModel
    {
        public int OrientationCode { get; set; }

        public int? OrientationFileCode { get; set; }

        public int EmployeeCode { get; set; }

        public int QuestionTemplateCode { get; set; }

        public int QuestionTypeCode { get; set; }

        public string QuestionAnswer { get; set; }

        public bool? IsTrue { get; set; }

        public decimal AnswerGrade { get; set; }
    }
}
