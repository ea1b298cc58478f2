namespace Models.WorkFlow
{
    /// <summary>The e-mail template types of the new-hire signature mails; the first commit numbers none.</summary>
    public enum EmailsTypes
    {
        NewHireHiringToSignatory = 39041,
        NewHireHiringApprove = 39042,
        NewHireHiringReject = 39043
    }
}
