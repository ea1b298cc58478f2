namespace Models.Base
{
    public static partial class SecurityPrivilege
    {
        // The inventory's store privileges and store transaction signatures.
        public const int StoreUserPrivilege_Index = 27501;
        public const int StoreUserPrivilege_Save = 27502;
        public const int StoreTransactionSignature_Index = 27503;
        public const int StoreTransactionSignature_ForApprove = 27504;
        public const int StoreTransactionSignature_Approve = 27505;
        public const int StoreTransactionSignature_Unapprove = 27506;
    }
}
