using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.AdminComm;
using Models.Base;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;

namespace BLL.AdminComm
{
    /// <summary>
    /// The employees' transactions screen (EmpTransactionController): a transaction, its steps from user to user
    /// (AC_EmpTransactionHistory: StepNumber is the track's step, 0 off a track) and its files (AC_EmpTransactionFile).
    /// </summary>
    public partial class EmpTransactionRepository
    {
        private const string Columns = "EmployeeCode = @EmployeeCode, TransactionTypeCode = @TransactionTypeCode, Subject = @Subject, Details = @Body, " +
            "TransactionDate = @TransactionDate, TransactionDateHijri = @TransactionDateHijri, TransactionStatusCode = @EmpTransactionStatusCode, PriorityDegreeCode = @PriorityDegreeCode, " +
            "RoutingType = @RoutingType, TrackCode = @TrackCode, UserTypeCode = @UserTypeCode";

        private string HistorySelect =>
            "SELECT h.EmpTransactionHistoryCode, h.EmpTransactionCode, h.EmpTransactionStatusCode, " + (LanguageId == Languages.Arabic ? "s.Arabic_Name" : "s.Name") + " AS EmpTransactionStatusName, " +
            "h.FromUserCode, f.UserName AS FromUserName, h.ToUserCode, r.UserName AS ToUserName, h.ChangeDate, h.ChangeDateHijri, h.Comment, h.StepNumber, h.IsRecieved, h.ReceivingDate, h.ReceivingDateHijri " +
            "FROM AC_EmpTransactionHistory h LEFT JOIN AC_EmpTransactionStatus s ON s.TransactionStatusCode = h.EmpTransactionStatusCode " +
            "LEFT JOIN SecurityUser f ON f.SecurityUserCode = h.FromUserCode LEFT JOIN SecurityUser r ON r.SecurityUserCode = h.ToUserCode ";

        /// <summary>The transactions of the location the user made or was sent, filtered by the search; newest first.</summary>
        public PagingResult<EmpTransactionModel> GetEmpTransactions(EmpTransactionSearch search, PagingRequest paging)
        {
            string query = Select + "WHERE (t.CreatedBy = @userCode OR EXISTS (SELECT 1 FROM AC_EmpTransactionHistory h WHERE h.EmpTransactionCode = t.EmpTransactionCode AND h.ToUserCode = @userCode)) " +
                "AND (@locationCode IS NULL OR t.LocationCode = @locationCode) AND (@employeeCode IS NULL OR t.EmployeeCode = @employeeCode) " +
                "AND (@typeCode IS NULL OR t.TransactionTypeCode = @typeCode) AND (@statusCode IS NULL OR t.TransactionStatusCode = @statusCode) " +
                "AND (@fromDate IS NULL OR t.TransactionDate >= @fromDate) AND (@toDate IS NULL OR t.TransactionDate <= @toDate)";
            return AdminCommPaging.Page<EmpTransactionModel>(ConnectionString, query, "EmpTransactionCode DESC", new
            {
                userCode = search.SrchUserCode,
                locationCode = search.SrchLocationCode,
                employeeCode = search.SrchEmployeeCode,
                typeCode = search.SrchTransactionTypeCode,
                statusCode = search.SrchTransactionStatusCode,
                fromDate = search.SrchFromDate,
                toDate = search.SrchToDate
            }, paging);
        }

        /// <summary>The transaction's steps in order.</summary>
        public List<EmpTransactionHistoryModel> GetEmpTransactionHistory(int empTransactionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<EmpTransactionHistoryModel>(HistorySelect + "WHERE h.EmpTransactionCode = @empTransactionCode ORDER BY h.EmpTransactionHistoryCode", new { empTransactionCode }).ToList();
        }

        public List<EmpTransactionHistoryModel> GetEmpTransactionHistoryForLog(int empTransactionCode) => GetEmpTransactionHistory(empTransactionCode);

        public EmpTransactionModel GetById(int id) => GetTransactionDetail(id);

        public EmpTransactionModel GetEmpTransactionForLog(int id) => GetById(id);

        public EmpTransactionModel GetTransactionMinDetail(int id) => GetTransactionDetail(id);

        /// <summary>Adds the transaction with its steps and files; returns its code (OperationResult 1 when added).</summary>
        public int Add(EmpTransactionModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>("INSERT INTO AC_EmpTransaction (EmployeeCode, TransactionTypeCode, Subject, Details, TransactionDate, TransactionDateHijri, TransactionStatusCode, " +
                    "PriorityDegreeCode, RoutingType, TrackCode, UserTypeCode, LocationCode, CreatedBy, CreationDate, CreationDateHijri) VALUES (@EmployeeCode, @TransactionTypeCode, @Subject, @Body, " +
                    "@TransactionDate, @TransactionDateHijri, @EmpTransactionStatusCode, @PriorityDegreeCode, @RoutingType, @TrackCode, @UserTypeCode, @LocationCode, @CreatedBy, @CreationDate, @CreationDateHijri); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                model.EmpTransactionCode = code;
                SaveChildren(connection, model.EmpTransactionCode.Value, model.TransactionHistories, model.TransactionFiles);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        /// <summary>Changes a transaction not sent on yet, adds its new steps and writes its files again; OperationResult is the rows changed.</summary>
        public void Edit(EmpTransactionModel model)
        {
            var parameters = new DynamicParameters(model);
            parameters.Add("newStatus", (int)EmpTransactionStatus.New);
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE AC_EmpTransaction SET " + Columns + ", ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri " +
                    "WHERE EmpTransactionCode = @EmpTransactionCode AND TransactionStatusCode = @newStatus", parameters);
                if (OperationResult > 0)
                    SaveChildren(connection, model.EmpTransactionCode.Value, model.TransactionHistories, model.TransactionFiles);
            }
        }

        private static void SaveChildren(SqlConnection connection, int code, List<EmpTransactionHistoryModel> histories, List<EmpTransactionFileModel> files)
        {
            foreach (var history in histories ?? new List<EmpTransactionHistoryModel>())
            {
                history.EmpTransactionCode = code;
                InsertHistory(connection, history);
            }
            if (files == null)
                return;
            connection.Execute("DELETE FROM AC_EmpTransactionFile WHERE EmpTransactionCode = @code", new { code });
            foreach (var path in files.Where(f => !string.IsNullOrEmpty(f.FilePath)).Select(f => f.FilePath).Distinct())
                connection.Execute("INSERT INTO AC_EmpTransactionFile (EmpTransactionCode, FilePath) VALUES (@code, @path)", new { code, path });
        }

        private static int InsertHistory(SqlConnection connection, EmpTransactionHistoryModel history) =>
            connection.Execute("INSERT INTO AC_EmpTransactionHistory (EmpTransactionCode, EmpTransactionStatusCode, FromUserCode, ToUserCode, ChangeDate, ChangeDateHijri, Comment, StepNumber) " +
                "VALUES (@EmpTransactionCode, @EmpTransactionStatusCode, @FromUserCode, @ToUserCode, @ChangeDate, @ChangeDateHijri, @Comment, @StepNumber)", history);

        /// <summary>Deletes a transaction not sent on yet; OperationResult -2 when it is on its way, -3 when closed, else the rows deleted.</summary>
        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int? status = connection.ExecuteScalar<int?>("SELECT TransactionStatusCode FROM AC_EmpTransaction WHERE EmpTransactionCode = @id", new { id });
                if (status == (int)EmpTransactionStatus.Closed)
                    OperationResult = -3;
                else if (status != null && status != (int)EmpTransactionStatus.New)
                    OperationResult = -2;
                else
                {
                    connection.Execute("DELETE FROM AC_EmpTransactionFile WHERE EmpTransactionCode = @id; DELETE FROM AC_EmpTransactionHistory WHERE EmpTransactionCode = @id", new { id });
                    OperationResult = connection.Execute("DELETE FROM AC_EmpTransaction WHERE EmpTransactionCode = @id", new { id });
                }
            }
        }

        /// <summary>Closes the transaction (a last step from the user); OperationResult is the rows changed.</summary>
        public void CloseTransaction(int id, int userCode, DateTime date, string dateHijri, string comment)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE AC_EmpTransaction SET TransactionStatusCode = @closed WHERE EmpTransactionCode = @id AND TransactionStatusCode <> @closed",
                    new { id, closed = (int)EmpTransactionStatus.Closed });
                if (OperationResult > 0)
                    InsertHistory(connection, new EmpTransactionHistoryModel
                    {
                        EmpTransactionCode = id, EmpTransactionStatusCode = (int)EmpTransactionStatus.Closed, FromUserCode = userCode, ChangeDate = date, ChangeDateHijri = dateHijri,
                        Comment = comment, StepNumber = GetLastHistoryOfTransaction(id, userCode)?.StepNumber ?? 0
                    });
            }
        }

        /// <summary>Sends the transaction on (a new step) and gives it the step's status; OperationResult is the rows added.</summary>
        public void ReferralTransaction(EmpTransactionHistoryModel history)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = InsertHistory(connection, history);
                connection.Execute("UPDATE AC_EmpTransaction SET TransactionStatusCode = @EmpTransactionStatusCode WHERE EmpTransactionCode = @EmpTransactionCode", history);
            }
        }

        /// <summary>Sends the transaction back for an update (a new step); OperationResult is the rows added.</summary>
        public void RequestUpdateTransaction(int empTransactionCode, EmpTransactionHistoryModel history)
        {
            history.EmpTransactionCode = empTransactionCode;
            ReferralTransaction(history);
        }

        /// <summary>The employee's new content and files, sent back with a new step; OperationResult is the rows changed.</summary>
        public void UpdateTransaction(int empTransactionCode, string body, EmpTransactionHistoryModel history, List<EmpTransactionFileModel> files)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                history.EmpTransactionCode = empTransactionCode;
                OperationResult = connection.Execute("UPDATE AC_EmpTransaction SET Details = @body, TransactionStatusCode = @status WHERE EmpTransactionCode = @empTransactionCode",
                    new { body, status = history.EmpTransactionStatusCode, empTransactionCode });
                if (OperationResult > 0)
                    SaveChildren(connection, empTransactionCode, new List<EmpTransactionHistoryModel> { history }, files);
            }
        }

        /// <summary>Marks the steps sent to the user as received; OperationResult is the rows changed.</summary>
        public void UpdateTransactionHistoryReceiving(EmpTransactionHistoryModel history)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE AC_EmpTransactionHistory SET IsRecieved = 1, ReceivingDate = @ReceivingDate, ReceivingDateHijri = @ReceivingDateHijri " +
                    "WHERE EmpTransactionCode = @EmpTransactionCode AND ToUserCode = @ToUserCode AND IsRecieved = 0", history);
            }
        }

        public EmpTransactionHistoryModel GetFirstHistoryOfTransaction(int empTransactionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<EmpTransactionHistoryModel>(HistorySelect + "WHERE h.EmpTransactionCode = @empTransactionCode ORDER BY h.EmpTransactionHistoryCode", new { empTransactionCode });
        }

        /// <summary>The last step that reached the user.</summary>
        public EmpTransactionHistoryModel GetLastHistoryOfTransaction(int empTransactionCode, int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<EmpTransactionHistoryModel>(HistorySelect + "WHERE h.EmpTransactionCode = @empTransactionCode AND h.ToUserCode = @userCode " +
                    "ORDER BY h.EmpTransactionHistoryCode DESC", new { empTransactionCode, userCode });
        }

        private int CurrentStep(EmpTransactionModel model, int userCode) => GetLastHistoryOfTransaction(model.EmpTransactionCode.GetValueOrDefault(), userCode)?.StepNumber ?? 0;

        private List<TrackDetailModel> TrackSteps(int? trackCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<TrackDetailModel>("SELECT d.TrackDetailCode, d.TrackCode, d.UserTypeCode, d.StepNumber, " + (LanguageId == Languages.Arabic ? "u.Arabic_Name" : "u.Name") +
                    " AS UserTypeName FROM AC_TrackDetail d LEFT JOIN WF_UserType u ON u.UserTypeId = d.UserTypeCode WHERE d.TrackCode = @trackCode ORDER BY d.StepNumber", new { trackCode }).ToList();
        }

        /// <summary>True when the user holds the transaction at its track's last step (a transaction off a track has none).</summary>
        public bool IsLastStepInTransaction(EmpTransactionModel model, int userCode)
        {
            if (model == null || model.RoutingType != RoutingType.Notification)
                return false;
            int step = CurrentStep(model, userCode);
            return TrackSteps(model.TrackCode).All(d => d.StepNumber <= step);
        }

        /// <summary>Where the transaction goes from the user: its track's next step, else the user type the user chose (step 0).</summary>
        public TrackDetailModel GetNextUserTypeForTransaction(EmpTransactionModel model, int userCode)
        {
            if (model.RoutingType != RoutingType.Notification)
                return new TrackDetailModel { UserTypeCode = model.UserTypeCode.GetValueOrDefault(), StepNumber = 0 };
            int step = CurrentStep(model, userCode);
            return TrackSteps(model.TrackCode).FirstOrDefault(d => d.StepNumber > step);
        }

        /// <summary>The track's steps before the one the user holds the transaction at (whom an update may be asked of).</summary>
        public List<TrackDetailModel> GetPreviousUserTypesInTrack(EmpTransactionModel model, int userCode)
        {
            int step = CurrentStep(model, userCode);
            return TrackSteps(model.TrackCode).Where(d => d.StepNumber < step).ToList();
        }
    }
}
