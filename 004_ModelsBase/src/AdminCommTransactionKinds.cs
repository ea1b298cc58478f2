namespace Models.Base
{
    /// <summary>AC_Transaction.TransactionStatusCode (the fixed rows of AC_TransactionStatus).</summary>
    public enum TransactionStatus
    {
        Released = 1,
        Notified = 2,
        Closed = 3,
        ReturnedToSender = 4,
        UpdateRequest = 5,
        ReferralToMainCompany = 6,
        CheckingForClosure = 7,
        ClosedAndPublished = 8
    }

    /// <summary>The branch's ACMode setting (ConfigParameter ACMode; 0: administrative communications off).</summary>
    public enum ModesSettings
    {
        Off = 0,
        GalvobexCentralized = 1
    }

    /// <summary>Who a transaction feature's mail goes to (the app module code its mail is logged under): the system's users.</summary>
    public enum NotificationUserType
    {
        Users = 1
    }

    /// <summary>The flow a transaction's mail belongs to (the app module code its mail is logged under).</summary>
    public enum TransactionFlow
    {
        IncomingTransactionFlow = 1
    }
}
