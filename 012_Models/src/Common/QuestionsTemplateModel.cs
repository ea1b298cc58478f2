namespace Models.Common
{
    /// <summary>
    /// A question of the question bank (table QuestionsTemplate) as the orientation screen lists it; IsSelected
    /// marks the questions the orientation asks, after the file OrientationFileCode (after the whole orientation
    /// when none).
    /// </summary>
    public class QuestionsTemplateModel
    {
        public int QuestionTemplateCode { get; set; }

        public int QuestionTypeCode { get; set; }

        public string QuestionText { get; set; }

        public decimal Grade { get; set; }

        public int? OrientationFileCode { get; set; }

        public bool IsSelected { get; set; }
    }
}
