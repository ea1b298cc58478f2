namespace Models.Base
{
    /// <summary>
    /// The application a workflow mail is filed under in the notification mail log (its application module code).
    /// </summary>
    public enum WFWorkFlow
    {
        APP = 1
    }
}
