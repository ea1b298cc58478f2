namespace Models.Base
{
    /// <summary>
    /// Application modules (AppModule.AppModuleCode). The codes of WorkFlow (1), Recruitment (4), Payroll (5),
    /// Appraisal (8), Attendance (11), Training (20) and Personal (22) are those the system menu screen files its
    /// menus under; Security, Common, Dashboard and AdminComm take codes of their own from 30.
    /// </summary>
    public enum AppModule
    {
        WorkFlow = 1,
        Recruitment = 4,
        Payroll = 5,
        Appraisal = 8,
        Attendance = 11,
        Training = 20,
        Personal = 22,
        Security = 30,
        Common = 31,
        Dashboard = 32,
        AdminComm = 33,
        Inventory = 34,
        Budget = 35
    }
}
