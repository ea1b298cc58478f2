namespace Models.Common
{
    /// <summary>
    /// One choice of a multiple-choice orientation question.
    /// </summary>
    public class QuestionChoiceModel
    {
        public int QuestionChoiceCode { get; set; }

        public int QuestionTemplateCode { get; set; }

        public string ChoiceText { get; set; }
    }
}
