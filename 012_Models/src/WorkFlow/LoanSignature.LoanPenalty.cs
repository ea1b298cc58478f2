using System;

namespace Models.WorkFlow
{
    /// <summary>A loan signature saved by the signature screen, queued for the mails and push notices sent after the batch.</summary>
    public partial class LoanSendMailThread
    {
        public LoanRequestModel LoanRequest { get; set; }
        public LoanRequestSignatureModel RequestSignatureModel { get; set; }
        /// <summary>The user whose turn it is now (0 when the track is done) and that user's signature row.</summary>
        public int NextUserId { get; set; }
        public long NextSignId { get; set; }
        public int StepNumber { get; set; }
        public string SignatureLink { get; set; }
    }

    /// <summary>One part of a loan split into parts, each deducted from its own month.</summary>
    public partial class LoanRequestSplitDetailModel
    {
        public int LoanRequestSplitDetailCode { get; set; }
        public double LoanPercentage { get; set; }
        /// <summary>The part's amount: its percentage of the loan (set by the screens).</summary>
        public double DiscountValue { get; set; }
        public int? Period { get; set; }
        public int? PYear { get; set; }
        public bool IsInstallment { get; set; }
        public int? InstallmentsCount { get; set; }
        public int? MaxInstallmentsCount { get; set; }
        public int? CalculateNumber { get; set; }
    }

    /// <summary>
    /// A request's DepartmentApproval as the older signature screens name it: Manual is a request still in its track (0, as
    /// DepartmentApproval.Draft), Approved the track's approval (1, as RequestSignatureReply.Approved). Related: nothing in the
    /// tree writes its number, so the next value free after RequestSignatureReply's.
    /// </summary>
    public enum TrackApproval : byte
    {
        Manual = 0,
        Approved = 1,
        Related = 5
    }

    /// <summary>
    /// A signature row's Turn as the loan signature screen reads it: 0 the row whose turn it is (as the loan request screen writes
    /// the first step), TaskAction the row already signed, Done a later step not reached yet (the screen writes 2), as Turn.Pass and Turn.Pending.
    /// </summary>
    public enum Tasks : byte
    {
        TaskAction = 1,
        Done = 2
    }

    /// <summary>Push notice templates the loan signature screen sends (codes of the mobile notification templates).</summary>
    public enum NotificationTemplate
    {
        LoanRequestApproval = 38001,
        LoanRequestReject = 38002,
        LoanRequestFinalApproval = 38003
    }
}
