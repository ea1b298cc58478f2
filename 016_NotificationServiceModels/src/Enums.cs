namespace NotificationServiceModels
{
    /// <summary>Language of names and messages; 1 is Arabic, as the repositories compare it.</summary>
    public enum Languages
    {
        Arabic = 1,
        English = 2
    }

    /// <summary>Codes of the EmailTemplateTypes table, one per notification.</summary>
    public enum EmailTemplateTypes
    {
        MissingSighnIn = 1,
        MissingSighnOut = 2,
        ComeLate = 3,
        LeaveEarly = 4,
        PermmissionExceed = 5,
        NewHire = 6,
        ExpiredProbation = 7,
        ProbationPeriod = 7,
        Resignations = 8,
        DepartmentalChange = 9,
        BirthDay = 10,
        VacationBalance = 11,
        ContractRenewal = 12,
        PaySlip = 13,
        IdPersonal = 14,
        Military = 15,
        HealthCard = 16,
        DrivingLicense = 17,
        MedicalInsurance = 18,
        RescueCertificate = 19,
        SkillTestCertificate = 20,
        MarineCertificate = 21,
        EmployeeCriminalInvestigation = 22,
        WorkPermission = 23,
        Residence = 24,
        Retirement = 25,
        AnniversaryEmployeeJoinFacility = 26,
        EmailVactionDue = 27
    }

    /// <summary>NotificationKind of a permission-limit mail: a daily or a monthly excess.</summary>
    public enum EmailTemplateKind
    {
        DayAllownceExceeds = 1,
        MonthAllownceExceeds = 2
    }

    /// <summary>RecieverType of a template's receiver: 1 To, 2 CC, 3 BCC.</summary>
    public enum RecieverTypes
    {
        To = 1,
        Cc = 2,
        Bcc = 3
    }

    /// <summary>Codes of the EmailUserTypes table: who a receiver is relative to the employee.</summary>
    public enum UserTypes
    {
        Employee = 1,
        DirectManager = 2,
        ModuleDistributed = 6
    }
}
