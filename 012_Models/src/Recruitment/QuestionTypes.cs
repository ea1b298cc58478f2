using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public enum QuestionTypes
    {
        OpenQuestion = 1,
        ClosedQuestion = 2,
        NumRangeQuestion = 3,
        DateRangeQuestion = 4,
        MultiChoiceQuestion = 5,
    }
}
