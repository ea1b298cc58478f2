namespace Models.Base
{
    /// <summary>
    /// The web APIs of a customer by their ClientAPI.ApiId, as the API set-up test names them. The ids shared with
    /// Models.SSTWebClients.ClientApi keep its numbers (Attendance 3, Workflow 5, Recruitment 10, Personal 12); the
    /// APIs it has no name for follow from 19.
    /// </summary>
    public enum RestUrlCategory
    {
        EmployeeAttendance = 3,
        Workflow = 5,
        Recruitment = 10,
        Personal = 12,
        Security = 19,
        Appraisal = 20,
        SiteComponents = 21,
        GeneralSettings = 22,
        Dashboard = 23
    }
}
