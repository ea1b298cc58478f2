namespace ERPWeb
{
    public static partial class Enums
    {
        public static partial class SystemPages
        {
            // Privilege codes of the group overtime signature screen.
            public const int OverTimeSignature = 36002;
            public const int OverTimeSignatureDetails = 36003;
            public const int OverTimeApproval = 36004;
            public const int OverTimeApprovalMulti = 36005;
        }
    }
}
