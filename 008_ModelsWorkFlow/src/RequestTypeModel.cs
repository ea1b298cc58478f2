namespace Models.WorkFlow
{
    /// <summary>A workflow request type and its settings (table WF_RequestType).</summary>
    public partial class RequestTypeModel
    {
        public int? RequestTypeId { get; set; }
        public string RequestTypeName { get; set; }
        public string RequestTypeNameEn { get; set; }
        /// <summary>The name in the repository's language.</summary>
        public string DisplayName { get; set; }
        public bool IsActive { get; set; }
        public bool IsEditable { get; set; }
        public bool IsMobile { get; set; }
        public bool CanDelegation { get; set; }
        public bool SendEmailNotification { get; set; }
        public bool AsyncWhatsAppMessage { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
        public bool SignatureRefusedComentMandatory { get; set; }
        /// <summary>How many days before today a request of this type may be dated; null for none.</summary>
        public int? BackdatedDaysAllowed { get; set; }
        /// <summary>The print form (report) used for this request type.</summary>
        public int RequestTypeRepoPrint { get; set; }
        public bool WorkedByDefaultContract { get; set; }
        public bool WorkedByAssignmentContract { get; set; }
        /// <summary>Requests of this type are signed through the master requests' signatures.</summary>
        public bool? IsMasterRequest { get; set; }
        /// <summary>Where the side notification of pending signatures of this type links to.</summary>
        public string NotifSignCountAction { get; set; }
        public string NotifSignCountController { get; set; }
        public string NotifSignCountArea { get; set; }
    }
}
