using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using ERPWeb.Helper;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    /// <summary>The online job search and a job's details page (JobSearchController), on the branch database's RecruitJob.</summary>
    public partial interface IRecruitJobService
    {
        List<RecruitJobModel> OnlineJobsNotClose(Languages language);
        List<RecruitJobModel> SearchOnlineJobs(Languages language, RecruitOnlineJobSearch search);
        RecruitJobModel GetJobDetails(int recruitJobCode, Languages language);
        List<RecruitJobOnlineColumnModel> GetRecruitJobOnlineColumns(Languages language, int recruitJobCode);
        List<CountryModel> GetRecruitJobCountry(Languages language, int recruitJobCode);
        List<EducationStatusModel> GetRecruitJobEducations(Languages language, int recruitJobCode);
        List<NationalityModel> GetRecruitJobNationalities(Languages language, int recruitJobCode);
        bool CheckEmployeeRecruitJobCountry(int foreignerUserCode, int recruitJobCode);
        bool CheckEmployeeRecruitJobEducationStatus(int foreignerUserCode, int recruitJobCode);
        bool CheckEmployeeRecruitJobNationalities(int foreignerUserCode, int recruitJobCode);
        bool CheckEmployeeRecruitInformation(int recruitEmployeeCode, int recruitInformationType);
    }

    /// <summary>
    /// A job is open while it is online (IsOnline) and its last apply date, when it has one, is not past. The job's allowed
    /// countries, education statuses and nationalities (RecruitJobCountry, RecruitJobEducationStatus, RecruitJobNationality):
    /// a job with none allows every candidate; else the candidate's profile (RecruitEmployee.CountryCode, NationalityCode,
    /// RecruitEmployeeEducation.EducationStatusCode) must hold one of them.
    /// </summary>
    public partial class RecruitJobService
    {
        private static SqlConnection Open() => new SqlConnection(AppBranchProperties.BranchAppConnection);

        private static string N(Languages language, string alias) => PersonalInterviewStagesService.Name(language, alias);

        private static string Select(Languages language) =>
            "SELECT j.*, " + N(language, "j") + " AS DisplayName, " + N(language, "c") + " AS JobCategoryName, " + N(language, "r") + " AS JobRoleName, " +
            N(language, "t") + " AS JobTypeName, " + N(language, "w") + " AS WorkSiteName FROM RecruitJob j LEFT JOIN JobCategory c ON c.JobCategoryCode = j.JobCategoryCode " +
            "LEFT JOIN JobRole r ON r.JobRoleCode = j.JobRoleCode LEFT JOIN JobType t ON t.JobTypeCode = j.JobTypeCode LEFT JOIN WorkSite w ON w.WorkSiteCode = j.WorkSiteCode ";

        private const string NotClosed = "(j.LastApplayDate IS NULL OR j.LastApplayDate >= CAST(GETDATE() AS DATE)) ";

        public List<RecruitJobModel> OnlineJobsNotClose(Languages language)
        {
            using (var connection = Open())
                return connection.Query<RecruitJobModel>(Select(language) + "WHERE j.IsOnline = 1 AND " + NotClosed + "ORDER BY j.RecruitJobCode DESC").ToList();
        }

        public List<RecruitJobModel> SearchOnlineJobs(Languages language, RecruitOnlineJobSearch search)
        {
            using (var connection = Open())
                return connection.Query<RecruitJobModel>(Select(language) + "WHERE (@SrchOnlineStatus IS NULL OR ISNULL(j.IsOnline, 0) = @SrchOnlineStatus) AND " + NotClosed +
                    "AND (@SrchJobCategoryCode IS NULL OR j.JobCategoryCode = @SrchJobCategoryCode) AND (@SrchJobRoleCode IS NULL OR j.JobRoleCode = @SrchJobRoleCode) " +
                    "AND (@SrchJobTypeCode IS NULL OR j.JobTypeCode = @SrchJobTypeCode) AND (@SrchWorkSiteCode IS NULL OR j.WorkSiteCode = @SrchWorkSiteCode) " +
                    "ORDER BY j.RecruitJobCode DESC", search).ToList();
        }

        /// <summary>The job with its category, role, type and work site names.</summary>
        public RecruitJobModel GetJobDetails(int recruitJobCode, Languages language)
        {
            using (var connection = Open())
                return connection.QueryFirstOrDefault<RecruitJobModel>(Select(language) + "WHERE j.RecruitJobCode = @recruitJobCode", new { recruitJobCode });
        }

        public List<RecruitJobOnlineColumnModel> GetRecruitJobOnlineColumns(Languages language, int recruitJobCode)
        {
            using (var connection = Open())
                return connection.Query<RecruitJobOnlineColumnModel>("SELECT * FROM RecruitJobOnlineColumn WHERE RecruitJobCode = @recruitJobCode AND IsDisplayOnline = 1 " +
                    "ORDER BY RecruitJobOnlineColumnCode", new { recruitJobCode }).ToList();
        }

        public List<CountryModel> GetRecruitJobCountry(Languages language, int recruitJobCode)
        {
            using (var connection = Open())
                return connection.Query<CountryModel>("SELECT l.CountryCode, l.Name, l.Arabic_Name, " + N(language, "l") + " AS DisplayName FROM RecruitJobCountry x " +
                    "INNER JOIN Country l ON l.CountryCode = x.CountryCode WHERE x.RecruitJobCode = @recruitJobCode ORDER BY l.CountryCode", new { recruitJobCode }).ToList();
        }

        public List<EducationStatusModel> GetRecruitJobEducations(Languages language, int recruitJobCode)
        {
            using (var connection = Open())
                return connection.Query<EducationStatusModel>("SELECT l.EducationStatusCode, l.Name, l.Arabic_Name, " + N(language, "l") + " AS DisplayName FROM RecruitJobEducationStatus x " +
                    "INNER JOIN EducationStatus l ON l.EducationStatusCode = x.EducationStatusCode WHERE x.RecruitJobCode = @recruitJobCode ORDER BY l.EducationStatusCode", new { recruitJobCode }).ToList();
        }

        public List<NationalityModel> GetRecruitJobNationalities(Languages language, int recruitJobCode)
        {
            using (var connection = Open())
                return connection.Query<NationalityModel>("SELECT l.NationalityCode, l.Name, l.Arabic_Name, " + N(language, "l") + " AS DisplayName FROM RecruitJobNationality x " +
                    "INNER JOIN Nationality l ON l.NationalityCode = x.NationalityCode WHERE x.RecruitJobCode = @recruitJobCode ORDER BY l.NationalityCode", new { recruitJobCode }).ToList();
        }

        /// <summary>True when the job lists none of the table's values, or the candidate's profile holds one of them.</summary>
        private static bool Allowed(string table, string column, string candidateValues, int foreignerUserCode, int recruitJobCode)
        {
            using (var connection = Open())
                return connection.ExecuteScalar<int>("SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM " + table + " x WHERE x.RecruitJobCode = @recruitJobCode) " +
                    "OR EXISTS (SELECT 1 FROM " + table + " x WHERE x.RecruitJobCode = @recruitJobCode AND x." + column + " IN (" + candidateValues + ")) THEN 1 ELSE 0 END",
                    new { foreignerUserCode, recruitJobCode }) == 1;
        }

        public bool CheckEmployeeRecruitJobCountry(int foreignerUserCode, int recruitJobCode) =>
            Allowed("RecruitJobCountry", "CountryCode", "SELECT e.CountryCode FROM RecruitEmployee e WHERE e.ForeignerUserCode = @foreignerUserCode", foreignerUserCode, recruitJobCode);

        public bool CheckEmployeeRecruitJobEducationStatus(int foreignerUserCode, int recruitJobCode) =>
            Allowed("RecruitJobEducationStatus", "EducationStatusCode", "SELECT d.EducationStatusCode FROM RecruitEmployeeEducation d INNER JOIN RecruitEmployee e " +
                "ON e.RecruitEmployeeCode = d.RecruitEmployeeCode WHERE e.ForeignerUserCode = @foreignerUserCode", foreignerUserCode, recruitJobCode);

        public bool CheckEmployeeRecruitJobNationalities(int foreignerUserCode, int recruitJobCode) =>
            Allowed("RecruitJobNationality", "NationalityCode", "SELECT e.NationalityCode FROM RecruitEmployee e WHERE e.ForeignerUserCode = @foreignerUserCode", foreignerUserCode, recruitJobCode);

        private static readonly Dictionary<int, string> InformationTables = new Dictionary<int, string>
        {
            { (int)RecruitInformationTypes.Contact, "RecruitEmployeeContact" }, { (int)RecruitInformationTypes.Experience, "RecruitEmployeeExperiance" },
            { (int)RecruitInformationTypes.Qualifications, "RecruitEmployeeEducation" }, { (int)RecruitInformationTypes.Skills, "RecruitEmployeeSkill" },
            { (int)RecruitInformationTypes.Training, "RecruitEmployeeTraining" }, { (int)RecruitInformationTypes.Certificates, "RecruitEmployeeCertificate" }
        };

        /// <summary>Whether the candidate's profile has at least one row in the section.</summary>
        public bool CheckEmployeeRecruitInformation(int recruitEmployeeCode, int recruitInformationType)
        {
            using (var connection = Open())
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM " + InformationTables[recruitInformationType] + " WHERE RecruitEmployeeCode = @recruitEmployeeCode",
                    new { recruitEmployeeCode }) > 0;
        }
    }

    public partial interface IApplyForJobService
    {
        int OperationResult { get; }
        ApplyForJobModel GetByAppliedJob(int foreignerUserCode, int recruitJobCode);
        void Add(ApplyForJobModel model);
    }

    /// <summary>The candidates' applications (table ApplyForJob).</summary>
    public partial class ApplyForJobService
    {
        public int OperationResult { get; private set; }

        public ApplyForJobModel GetByAppliedJob(int foreignerUserCode, int recruitJobCode)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
                return connection.QueryFirstOrDefault<ApplyForJobModel>("SELECT * FROM ApplyForJob WHERE ForeignerUserCode = @foreignerUserCode AND RecruitJobCode = @recruitJobCode",
                    new { foreignerUserCode, recruitJobCode });
        }

        /// <summary>Adds the application; a candidate applies for a job once (OperationResult 0 when already applied).</summary>
        public void Add(ApplyForJobModel model)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
                OperationResult = connection.Execute("INSERT INTO ApplyForJob (ForeignerUserCode, RecruitJobCode, IsSubmitted, SubmissionDate, SubmissionDateHijri, HaveQuestion, killerQuestion) " +
                    "SELECT @ForeignerUserCode, @RecruitJobCode, @IsSubmitted, @SubmissionDate, @SubmissionDateHijri, @HaveQuestion, @killerQuestion " +
                    "WHERE NOT EXISTS (SELECT 1 FROM ApplyForJob WHERE ForeignerUserCode = @ForeignerUserCode AND RecruitJobCode = @RecruitJobCode)", model);
        }
    }

    public partial interface IRecruitJobQuestionService
    {
        int GetRecruitJobQuestionsCount(int recruitJobCode);
    }

    /// <summary>The screening questions of a job (table RecruitJobQuestion).</summary>
    public partial class RecruitJobQuestionService : IRecruitJobQuestionService
    {
        public int GetRecruitJobQuestionsCount(int recruitJobCode)
        {
            using (var connection = new SqlConnection(AppBranchProperties.BranchAppConnection))
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM RecruitJobQuestion WHERE RecruitJobCode = @recruitJobCode", new { recruitJobCode });
        }
    }

    public interface IWorkSiteService
    {
        List<WorkSiteModel> GetAll(Languages language);
    }

    /// <summary>The work sites of the jobs (table WorkSite).</summary>
    public class WorkSiteService : RecruitmentListService, IWorkSiteService
    {
        public List<WorkSiteModel> GetAll(Languages language) => Query<WorkSiteModel>("WorkSite", "WorkSiteCode");
    }

    /// <summary>The job categories (table JobCategory).</summary>
    public class JobCategoryService : RecruitmentListService, IRecruitmentServiceWithQuickSearch<JobCategoryModel>
    {
        public List<JobCategoryModel> GetAll(Languages language) => Query<JobCategoryModel>("JobCategory", "JobCategoryCode");
    }

    /// <summary>The job roles (table JobRole).</summary>
    public class JobRoleService : RecruitmentListService, IRecruitmentServiceWithQuickSearch<JobRoleModel>
    {
        public List<JobRoleModel> GetAll(Languages language) => Query<JobRoleModel>("JobRole", "JobRoleCode");
    }

    /// <summary>The job types (table JobType).</summary>
    public class JobTypeService : RecruitmentListService, IRecruitmentServiceWithQuickSearch<JobTypeModel>
    {
        public List<JobTypeModel> GetAll(Languages language) => Query<JobTypeModel>("JobType", "JobTypeCode");
    }
}
