using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>
    /// A question an employee answers after an orientation (or after one of its files), with the
    /// employee's answer when given.
    /// </summary>
    public class OrientationsQuestionModel
    {
        public int OrientationCode { get; set; }

        public string OrientationName { get; set; }

        public int? OrientationFileCode { get; set; }

        public int QuestionTemplateCode { get; set; }

        public int QuestionTypeCode { get; set; }

        public string QuestionText { get; set; }

        public decimal Grade { get; set; }

        public string QuestionAnswer { get; set; }

        public List<QuestionChoiceModel> Choices { get; set; } = new List<QuestionChoiceModel>();
    }
}
