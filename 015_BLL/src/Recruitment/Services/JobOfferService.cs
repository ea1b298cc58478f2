using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using ERPWeb.Helper;
using Dapper;
using Models.Base;
using Models.Recruitment;

namespace BLL.Recruitment.Services
{
    /// <summary>The job offers of the signed-in branch's database (tables Rec_JobOffer, Rec_JobOfferDetail). PARTIAL.</summary>
    public partial interface IJobOfferService
    {
        JobOfferModel GetById(int jobOfferCode, Languages language);
        JobOfferModel GetOfferDetailsById(int jobOfferCode, Languages language);
        int? GetMaxSerialNumber(int foreignerUserCode, int recruitJobCode);
        void CancelJobOffer(int jobOfferCode, Languages language, byte offerStatus);
    }

    public partial class JobOfferService : IJobOfferService
    {
        private static string Connection => AppBranchProperties.BranchAppConnection;

        public int OperationResult { get; private set; }

        public JobOfferModel GetById(int jobOfferCode, Languages language)
        {
            using (var connection = new SqlConnection(Connection))
            {
                return connection.QueryFirstOrDefault<JobOfferModel>("SELECT * FROM Rec_JobOffer WHERE JobOfferCode = @jobOfferCode", new { jobOfferCode });
            }
        }

        /// <summary>The offer with its parameter values; null when there is no such offer.</summary>
        public JobOfferModel GetOfferDetailsById(int jobOfferCode, Languages language)
        {
            JobOfferModel offer = GetById(jobOfferCode, language);
            if (offer == null)
                return null;
            using (var connection = new SqlConnection(Connection))
            {
                offer.JobOfferDetails = connection.Query<JobOfferDetailModel>(
                    "SELECT d.JobOfferCode, d.JobOfferParameterCode, p.StepNumber AS OrderNo, p.ParameterType, p.Name AS ParameterName, p.Arabic_Name AS ParameterNameAr, " +
                    "d.ParameterValue, d.ParameterValue2, d.ParameterValueEn FROM Rec_JobOfferDetail d " +
                    "LEFT JOIN RecruitJobOfferParameter p ON p.JobOfferParameterCode = d.JobOfferParameterCode WHERE d.JobOfferCode = @jobOfferCode ORDER BY p.StepNumber",
                    new { jobOfferCode }).ToList();
            }
            return offer;
        }

        /// <summary>The serial number the next offer to the candidate for the job gets: one above the highest so far.</summary>
        public int? GetMaxSerialNumber(int foreignerUserCode, int recruitJobCode)
        {
            using (var connection = new SqlConnection(Connection))
            {
                return connection.ExecuteScalar<int?>(
                    "SELECT ISNULL(MAX(SerialNumber), 0) + 1 FROM Rec_JobOffer WHERE ForeignerUserCode = @foreignerUserCode AND RecruitJobCode = @recruitJobCode",
                    new { foreignerUserCode, recruitJobCode });
            }
        }

        /// <summary>Sets the offer's status (a refused signature cancels the offer); OperationResult is the rows changed.</summary>
        public void CancelJobOffer(int jobOfferCode, Languages language, byte offerStatus)
        {
            using (var connection = new SqlConnection(Connection))
            {
                OperationResult = connection.Execute("UPDATE Rec_JobOffer SET OfferStatus = @offerStatus WHERE JobOfferCode = @jobOfferCode", new { jobOfferCode, offerStatus });
            }
        }
    }
}
