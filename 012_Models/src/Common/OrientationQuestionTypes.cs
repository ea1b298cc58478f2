namespace Models.Common
{
    /// <summary>
    /// How an orientation question is answered: yes or no, a number in a range, a date in a range, or one
    /// of several choices.
    /// </summary>
    public enum OrientationQuestionTypes
    {
        Closed = 1,
        NumericRange = 2,
        DateRange = 3,
        Multiple = 4
    }
}
