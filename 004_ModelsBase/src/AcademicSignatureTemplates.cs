namespace Models.Base
{
    /// <summary>The e-mail templates (EmailTemplate type codes) of the academic request signatures: to the next signer, approved, rejected; the codes are chosen here.</summary>
    public enum AcademicSignatureTemplates
    {
        AwardSignaturePending = 600,
        AwardApproved = 601,
        AwardRejected = 602,
        CoExtraCurricularActivitySignaturePending = 603,
        CoExtraCurricularActivityApproved = 604,
        CoExtraCurricularActivityRejected = 605,
        CommitteeSignaturePending = 606,
        CommitteeApproved = 607,
        CommitteeRejected = 608,
        PGSupervisionSignaturePending = 609,
        PGSupervisionApproved = 610,
        PGSupervisionRejected = 611,
        PublicationSignaturePending = 612,
        PublicationApproved = 613,
        PublicationRejected = 614,
        ResearchProfileSignaturePending = 615,
        ResearchProfileApproved = 616,
        ResearchProfileRejected = 617,
        ScientificActivitySignaturePending = 618,
        ScientificActivityApproved = 619,
        ScientificActivityRejected = 620,
        SponserSignaturePending = 621,
        SponserApproved = 622,
        SponserRejected = 623,
        StructInstCapBuildExpansionSignaturePending = 624,
        StructInstCapBuildExpansionApproved = 625,
        StructInstCapBuildExpansionRejected = 626
    }
}
