using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The new hire request screen (NewHireRequestController): list, save, cancel and delete over WF_NewHireRequest with its
    /// salary items (WF_NewHireRequestSalaryDetail), documents (WF_NewHireRequestFiles) and signatures.
    /// </summary>
    public partial class NewHireRequestRepository
    {
        private const string RequestColumns =
            "EmployeeCode, Name, Arabic_Name, TrackCode, LocationCode, DivisionCode, DepartmentCode, SectionCode, ForeignerUserCode, FileName, " +
            "MainType, CancelRequestNumber, DepartmentApproval, HRApproval, GenderCode, Org4Code, Org5Code, ProjectCode, ContractCode, ContractDate, " +
            "ContractEndDate, Closed, CreatedBy, CreationDate, CreationDateHijri, ModifiedBy, ModificationDate, ModificationDateHijri";

        /// <summary>The requests the user added, newest first, a page of them.</summary>
        public PagingResult<NewHireRequestModel> GetAll(RequestSearch searchModel, PagingRequest paging)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<NewHireRequestModel>(Select.Replace("r.Closed,", "r.Closed, r.DepartmentApproval,") +
                    "WHERE r.CreatedBy = @userId ORDER BY r.NewHireRequestCode DESC", new { userId = searchModel.SrchUserId }).ToList();
                int take = paging == null || paging.PageSize <= 0 ? rows.Count : paging.PageSize;
                int skip = paging == null || paging.PageSize <= 0 ? 0 : (Math.Max(paging.Page, 1) - 1) * paging.PageSize;
                return new PagingResult<NewHireRequestModel> { Items = rows.Skip(skip).Take(take).ToList(), Count = rows.Count };
            }
        }

        /// <summary>The request with its state: HaveAnyApproval when a signer already replied.</summary>
        public NewHireRequestModel GetDetailsById(int newHireRequestCode)
        {
            var model = GetNewHireRequestWithSig(newHireRequestCode) ?? new NewHireRequestModel();
            model.HaveAnyApproval = model.NewHireRequestSignatures.Any(s => s.Approved != (byte)RequestSignatureReply.None);
            return model;
        }

        /// <summary>The request with its salary items and documents, as the audit log keeps it.</summary>
        public NewHireRequestModel GetByIdForLog(int newHireRequestCode)
        {
            var model = GetById(newHireRequestCode);
            if (model == null)
                return null;
            using (var connection = new SqlConnection(ConnectionString))
            {
                model.SalaryDetails = connection.Query<SalaryDetailModel>(
                    "SELECT * FROM WF_NewHireRequestSalaryDetail WHERE NewHireRequestCode = @newHireRequestCode ORDER BY BandCode", new { newHireRequestCode }).ToList();
            }
            model.WF_NewHireRequestFiles = GetDocumentsFiles(newHireRequestCode, true);
            return model;
        }

        /// <summary>
        /// The document types with the request's file of each (details: only the documents the request holds); the kept
        /// documents (GetKeepingHireRequest) are those of no type.
        /// </summary>
        public List<NewHireRequestFileModel> GetDocumentsFiles(int? newHireRequestCode, bool details)
        {
            string name = LanguageId == Languages.Arabic ? "d.Arabic_Name" : "d.Name";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NewHireRequestFileModel>(details
                    ? "SELECT f.NewHireRequestCode, f.DocumentsTypeCode, " + name + " AS DocumentsTypeName, d.IsMandatory, f.FileName FROM WF_NewHireRequestFiles f " +
                      "LEFT JOIN DocumentsType d ON d.DocumentsTypeCode = f.DocumentsTypeCode WHERE f.NewHireRequestCode = @newHireRequestCode ORDER BY f.DocumentsTypeCode"
                    : "SELECT f.NewHireRequestCode, d.DocumentsTypeCode, " + name + " AS DocumentsTypeName, d.IsMandatory, f.FileName FROM DocumentsType d " +
                      "LEFT JOIN WF_NewHireRequestFiles f ON f.DocumentsTypeCode = d.DocumentsTypeCode AND f.NewHireRequestCode = @newHireRequestCode ORDER BY d.DocumentsTypeCode",
                    new { newHireRequestCode }).ToList();
            }
        }

        public List<NewHireRequestFileModel> GetKeepingHireRequest(int? newHireRequestCode) =>
            GetDocumentsFiles(newHireRequestCode, true).Where(f => f.DocumentsTypeCode == 0).ToList();

        /// <summary>The document types every request must hold.</summary>
        public List<int> GetDocumentsTypeMandatoryCods()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<int>("SELECT DocumentsTypeCode FROM DocumentsType WHERE IsMandatory = 1").ToList();
            }
        }

        /// <summary>The open requests (not refused, not cancelled) of the same outside user.</summary>
        public int CheckForeignerUserCount(NewHireRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM WF_NewHireRequest WHERE ForeignerUserCode = @ForeignerUserCode AND MainType = 0 AND ISNULL(Closed, 0) = 0 " +
                    "AND DepartmentApproval <> 2 AND (@NewHireRequestCode IS NULL OR NewHireRequestCode <> @NewHireRequestCode)", new { model.ForeignerUserCode, model.NewHireRequestCode });
            }
        }

        private static void SaveDetails(SqlConnection connection, NewHireRequestModel model)
        {
            connection.Execute("DELETE FROM WF_NewHireRequestSalaryDetail WHERE NewHireRequestCode = @NewHireRequestCode", new { model.NewHireRequestCode });
            foreach (var detail in model.SalaryDetails ?? new List<SalaryDetailModel>())
                connection.Execute("INSERT INTO WF_NewHireRequestSalaryDetail (NewHireRequestCode, BandCode, CurrencyCode, Amount, LocalAmount, LocalAmountNumberingAr, LocalAmountNumberingEn) " +
                    "VALUES (@NewHireRequestCode, @BandCode, @CurrencyCode, @Amount, @LocalAmount, @LocalAmountNumberingAr, @LocalAmountNumberingEn)",
                    new { model.NewHireRequestCode, detail.BandCode, detail.CurrencyCode, detail.Amount, detail.LocalAmount, detail.LocalAmountNumberingAr, detail.LocalAmountNumberingEn });
            connection.Execute("DELETE FROM WF_NewHireRequestFiles WHERE NewHireRequestCode = @NewHireRequestCode", new { model.NewHireRequestCode });
            foreach (var file in model.WF_NewHireRequestFiles ?? new List<NewHireRequestFileModel>())
                connection.Execute("INSERT INTO WF_NewHireRequestFiles (NewHireRequestCode, DocumentsTypeCode, FileName) VALUES (@NewHireRequestCode, @DocumentsTypeCode, @FileName)",
                    new { model.NewHireRequestCode, file.DocumentsTypeCode, FileName = System.IO.Path.GetFileName(file.FileName) });
        }

        /// <summary>Inserts the request with its salary items and documents; returns its code (OperationResult 1, or 0).</summary>
        public int? Add(NewHireRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var id = connection.ExecuteScalar<int?>("INSERT INTO WF_NewHireRequest (" + RequestColumns + ") OUTPUT INSERTED.NewHireRequestCode VALUES (@" +
                    RequestColumns.Replace(", ", ", @") + ")", model);
                OperationResult = id.HasValue ? 1 : 0;
                if (id.HasValue)
                {
                    model.NewHireRequestCode = id;
                    SaveDetails(connection, model);
                }
                return id;
            }
        }

        /// <summary>Updates the request and replaces its salary items and documents (OperationResult: rows updated).</summary>
        public void Edit(NewHireRequestModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_NewHireRequest SET " +
                    string.Join(", ", RequestColumns.Split(new[] { ", " }, StringSplitOptions.None)
                        .Where(c => c != "CreatedBy" && c != "CreationDate" && c != "CreationDateHijri" && c != "MainType" && c != "CancelRequestNumber" && c != "Closed")
                        .Select(c => c + " = @" + c)) +
                    " WHERE NewHireRequestCode = @NewHireRequestCode", model);
                if (OperationResult > 0)
                {
                    // the screen adds the signatures again when the setting says so
                    connection.Execute("DELETE FROM WF_NewHireRequestSignature WHERE NewHireRequestCode = @NewHireRequestCode AND EXISTS (SELECT 1 FROM ConfigParameter " +
                        "WHERE ConfigKey = N'WFDeleteSignatureAndAddInRequestModified' AND ConfigValue = N'true')", new { model.NewHireRequestCode });
                    SaveDetails(connection, model);
                }
            }
        }

        /// <summary>Adds the cancel request with the cancelled request's salary items and closes the cancelled one.</summary>
        public int? CancelNewHireRequest(NewHireRequestModel model)
        {
            var id = Add(model);
            if (id.HasValue)
            {
                using (var connection = new SqlConnection(ConnectionString))
                {
                    connection.Execute("INSERT INTO WF_NewHireRequestSalaryDetail (NewHireRequestCode, BandCode, CurrencyCode, Amount, LocalAmount, LocalAmountNumberingAr, LocalAmountNumberingEn) " +
                        "SELECT @id, BandCode, CurrencyCode, Amount, LocalAmount, LocalAmountNumberingAr, LocalAmountNumberingEn FROM WF_NewHireRequestSalaryDetail WHERE NewHireRequestCode = @CancelRequestNumber",
                        new { id, model.CancelRequestNumber });
                    connection.Execute("UPDATE WF_NewHireRequest SET Closed = 1 WHERE NewHireRequestCode = @CancelRequestNumber", new { model.CancelRequestNumber });
                }
            }
            return id;
        }

        /// <summary>Deletes the request with its items, documents and signatures; a deleted cancel request reopens the request it cancelled.</summary>
        public void Delete(int newHireRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("UPDATE WF_NewHireRequest SET Closed = 0 WHERE NewHireRequestCode = (SELECT CancelRequestNumber FROM WF_NewHireRequest WHERE NewHireRequestCode = @newHireRequestCode)",
                    new { newHireRequestCode });
                connection.Execute("DELETE FROM WF_NewHireRequestSalaryDetail WHERE NewHireRequestCode = @newHireRequestCode", new { newHireRequestCode });
                connection.Execute("DELETE FROM WF_NewHireRequestFiles WHERE NewHireRequestCode = @newHireRequestCode", new { newHireRequestCode });
                connection.Execute("DELETE FROM WF_NewHireRequestSignature WHERE NewHireRequestCode = @newHireRequestCode", new { newHireRequestCode });
                OperationResult = connection.Execute("DELETE FROM WF_NewHireRequest WHERE NewHireRequestCode = @newHireRequestCode", new { newHireRequestCode });
            }
        }
    }
}
