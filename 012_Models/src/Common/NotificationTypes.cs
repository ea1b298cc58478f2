namespace Models.Common
{
    /// <summary>The kinds of notification, by their NotificationTypeCode in table Notification.</summary>
    public enum NotificationTypes
    {
        AdUsersReferTransCopyForCcAndInfo = 1,
        AdUsersReferTransEnquiry = 2,
        AdUsersReferTransForBasicApproval = 3,
        EmployeeIsEvaluated = 4,
        EmployeeOrientation = 5,
        FirebasePromotionRequestApproveSignature = 6,
        FirebasePromotionRequestSignApproved = 7,
        FirebasePromotionRequestSignRefused = 8,
        RequestTransactionUpdate = 9,
        Required = 10,
        ToCeo = 11,
        ToRelevant = 12,
        TransactionEnquiry = 13,
        Receive_Transaction_Items = 14
    }
}
