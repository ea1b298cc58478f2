using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The promotion request screen (PromotionRequestController): list, save, cancel, delete and HR's confirmation over
    /// WF_PromotionRequest / WF_PromotionRequestDetail (the salary items before and after) / WF_PromotionRequestSignature.
    /// </summary>
    public partial class PromotionRequestRepository
    {
        private const string RequestColumns =
            "EmployeeCode, TrackCode, MainType, CancelRequestNumber, DepartmentApproval, HRApproval, Closed, CreatedBy, CreationDate, CreationDateHijri, " +
            "ModifiedBy, ModificationDate, ModificationDateHijri, EffectDate, EffectDateHijri, PromotionReasonCode, IsFromAppraisal, CostCenter, FileName, " +
            "CurrentPositionCode, PositionCode, OldLevelCode, LevelCode, OldLocationCode, LocationCode, OldDivisionCode, DivisionCode, OldDepartmentCode, " +
            "DepartmentCode, OldSectionCode, SectionCode";

        /// <summary>The requests the user added or made for the user's own employee, newest first, a page of them.</summary>
        public PagingResult<PromotionRequestModel> GetAll(RequestSearch searchModel, PagingRequest paging)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<PromotionRequestModel>(SelectRequest +
                    "WHERE (p.CreatedBy = @userId OR p.EmployeeCode = (SELECT TOP 1 u.EmployeeCode FROM SecurityUser u WHERE u.SecurityUserCode = @userId)) " +
                    "AND (@employeeId IS NULL OR p.EmployeeCode = @employeeId) AND (@mainType IS NULL OR p.MainType = @mainType) ORDER BY p.PromotionRequestCode DESC",
                    new { userId = searchModel.SrchUserId, employeeId = searchModel.SrchEmployeeId, mainType = searchModel.SrchMainType }).ToList();
                int take = paging == null || paging.PageSize <= 0 ? rows.Count : paging.PageSize;
                int skip = paging == null || paging.PageSize <= 0 ? 0 : (Math.Max(paging.Page, 1) - 1) * paging.PageSize;
                return new PagingResult<PromotionRequestModel> { Items = rows.Skip(skip).Take(take).ToList(), Count = rows.Count };
            }
        }

        public PromotionRequestModel GetById(int promotionRequestCode) => GetDetails(promotionRequestCode);

        public PromotionRequestModel GetByIdForLogData(int promotionRequestCode) => GetDetails(promotionRequestCode);

        /// <summary>The request's salary items as the salary grid shows them (the new amount).</summary>
        public List<SalaryItemModel> GetEmpSalaryDetails(int promotionRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SalaryItemModel>(
                    "SELECT d.BandCode, " + (LanguageId == Languages.Arabic ? "b.Arabic_Name" : "b.Name") + " AS BandName, CAST(d.NewAmount AS FLOAT) AS ItemValue " +
                    "FROM WF_PromotionRequestDetail d LEFT JOIN Basis b ON b.BandCode = d.BandCode WHERE d.PromotionRequestCode = @promotionRequestCode ORDER BY d.BandCode",
                    new { promotionRequestCode }).ToList();
            }
        }

        /// <summary>The conditions the new position asks (PositionCondition) with their categories.</summary>
        public List<PromotionRequestConditionModel> GetPromotionPositionCondition(string positionCode, int? promotionRequestCode)
        {
            string name = LanguageId == Languages.Arabic ? "Arabic_Name" : "Name";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<PromotionRequestConditionModel>(
                    "SELECT c.ConditionCode, c." + name + " AS ConditionName, cc." + name + " AS ConditionCategoryName FROM PositionCondition pc " +
                    "INNER JOIN Condition c ON c.ConditionCode = pc.ConditionCode LEFT JOIN ConditionCategory cc ON cc.ConditioncategoryCode = c.ConditioncategoryCode " +
                    "WHERE pc.PositionCode = @positionCode ORDER BY c.ConditionCode", new { positionCode }).ToList();
            }
        }

        /// <summary>The employee's penalties (EmployeePenalty) counted by penalty category.</summary>
        public List<PromotionPenaltyCategoryModel> GetPromotionPenalty(int? employeeCode)
        {
            string name = LanguageId == Languages.Arabic ? "c.Arabic_Name" : "c.Name";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<PromotionPenaltyCategoryModel>(
                    "SELECT l.PenaltyCategoryCode, MAX(" + name + ") AS PenaltyCategoryName, COUNT(*) AS PenaltiesCount FROM EmployeePenalty p " +
                    "INNER JOIN PenaltiesList l ON l.PenaltyCode = p.PenaltyCode LEFT JOIN PenaltyCategory c ON c.PenaltyCategoryCode = l.PenaltyCategoryCode " +
                    "WHERE p.EmployeeCode = @employeeCode GROUP BY l.PenaltyCategoryCode ORDER BY l.PenaltyCategoryCode", new { employeeCode }).ToList();
            }
        }

        /// <summary>1 when the request may be saved; -1 when another request of the employee is still open (not closed, not decided).</summary>
        public int ValidatePromotionRequest(PromotionRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM WF_PromotionRequest WHERE EmployeeCode = @EmployeeCode AND MainType = 0 AND Closed = 0 AND DepartmentApproval = 0 " +
                    "AND (@PromotionRequestCode IS NULL OR PromotionRequestCode <> @PromotionRequestCode)", new { model.EmployeeCode, model.PromotionRequestCode }) > 0 ? -1 : 1;
            }
        }

        /// <summary>
        /// The effect date may not come before the date the employee's present location and position took effect: the
        /// effect date of the employee's last approved promotion, else the hiring date.
        /// </summary>
        public bool ValidatePromotionDate(PromotionRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                DateTime? from = connection.ExecuteScalar<DateTime?>(
                    "SELECT COALESCE((SELECT MAX(EffectDate) FROM WF_PromotionRequest WHERE EmployeeCode = @EmployeeCode AND MainType = 0 AND DepartmentApproval = 1 " +
                    "AND (@PromotionRequestCode IS NULL OR PromotionRequestCode <> @PromotionRequestCode)), (SELECT HiringDate FROM Employee WHERE EmployeeCode = @EmployeeCode))",
                    new { model.EmployeeCode, model.PromotionRequestCode });
                return from == null || model.EffectDate.Date >= from.Value.Date;
            }
        }

        private static void SaveDetails(SqlConnection connection, PromotionRequestModel model)
        {
            connection.Execute("DELETE FROM WF_PromotionRequestDetail WHERE PromotionRequestCode = @PromotionRequestCode", new { model.PromotionRequestCode });
            foreach (var detail in model.LstPromotionRequestDetail ?? new List<PromotionRequestDetailModel>())
                connection.Execute("INSERT INTO WF_PromotionRequestDetail (PromotionRequestCode, BandCode, OldAmount, NewAmount) VALUES (@PromotionRequestCode, @BandCode, @OldAmount, @NewAmount)",
                    new { model.PromotionRequestCode, detail.BandCode, detail.OldAmount, detail.NewAmount });
        }

        /// <summary>Inserts the request and its salary items; returns its code (OperationResult 1, or 0 when nothing was written).</summary>
        public int? Add(PromotionRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var id = connection.ExecuteScalar<int?>("INSERT INTO WF_PromotionRequest (" + RequestColumns + ") OUTPUT INSERTED.PromotionRequestCode VALUES (@" +
                    RequestColumns.Replace(", ", ", @") + ")", model);
                OperationResult = id.HasValue ? 1 : 0;
                if (id.HasValue)
                {
                    model.PromotionRequestCode = id;
                    SaveDetails(connection, model);
                }
                return id;
            }
        }

        /// <summary>Updates the request and replaces its salary items (OperationResult: rows updated).</summary>
        public void Edit(PromotionRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_PromotionRequest SET " +
                    string.Join(", ", RequestColumns.Split(new[] { ", " }, StringSplitOptions.None).Where(c => c != "CreatedBy" && c != "CreationDate" && c != "CreationDateHijri").Select(c => c + " = @" + c)) +
                    " WHERE PromotionRequestCode = @PromotionRequestCode", model);
                if (OperationResult > 0)
                    SaveDetails(connection, model);
            }
        }

        /// <summary>Adds the cancel request (MainType Cancel, CancelRequestNumber the cancelled one) with the cancelled request's salary items.</summary>
        public int? CancelPromotionRequest(PromotionRequestModel model) => Add(model);

        /// <summary>Deletes the request with its salary items and signatures; a deleted cancel request reopens the request it cancelled.</summary>
        public void Delete(int promotionRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("UPDATE WF_PromotionRequest SET Closed = 0 WHERE PromotionRequestCode = (SELECT CancelRequestNumber FROM WF_PromotionRequest WHERE PromotionRequestCode = @promotionRequestCode)",
                    new { promotionRequestCode });
                connection.Execute("DELETE FROM WF_PromotionRequestDetail WHERE PromotionRequestCode = @promotionRequestCode", new { promotionRequestCode });
                connection.Execute("DELETE FROM WF_PromotionRequestSignature WHERE PromotionRequestCode = @promotionRequestCode", new { promotionRequestCode });
                OperationResult = connection.Execute("DELETE FROM WF_PromotionRequest WHERE PromotionRequestCode = @promotionRequestCode", new { promotionRequestCode });
            }
        }

        /// <summary>HR's confirmation of an approved request (OperationResult: rows updated).</summary>
        public void ConfirmApproval(PromotionRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_PromotionRequest SET HRApproval = @HRApproval, HRApprovalUserCode = @HRApprovalUserCode, HRApprovalDate = @HRApprovalDate, " +
                    "HRApprovalDateHijri = @HRApprovalDateHijri WHERE PromotionRequestCode = @PromotionRequestCode", model);
            }
        }

        public double? GetSumNewAmountSalary(int promotionRequestCode) => SumDetail("NewAmount", promotionRequestCode);

        public double? GetSumOldAmountSalary(int promotionRequestCode) => SumDetail("OldAmount", promotionRequestCode);

        private double? SumDetail(string column, int promotionRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<double?>("SELECT CAST(SUM(" + column + ") AS FLOAT) FROM WF_PromotionRequestDetail WHERE PromotionRequestCode = @promotionRequestCode",
                    new { promotionRequestCode });
            }
        }
    }
}
