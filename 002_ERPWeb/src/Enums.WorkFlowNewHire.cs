namespace ERPWeb
{
    public static partial class Enums
    {
        public static partial class SystemPages
        {
            // Privilege codes of the new-hire request signature screen.
            public const int NewHireRequestSignatures = 39031;
            public const int NewHireRequestSignatureDetails = 39032;
            public const int ApproveRejectNewHireRequestSignature = 39033;
        }
    }
}
