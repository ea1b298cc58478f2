namespace Models.Recruitment
{
    /// <summary>The recruitment screens whose privilege is the screen's menu code (the dashboard's drill-down lists).</summary>
    public enum Menu
    {
        CandidatesHaveJobOffer = 43001,
        CandidatesHired = 43002
    }
}
