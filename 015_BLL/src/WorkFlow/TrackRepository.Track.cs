using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.AdminComm;
using Dapper;
using Models.Base;
using Models.Common;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The track screen: tracks (WF_Track) written with their steps (WF_TrackDetail, numbered in the order given), their
    /// additional tracks for long requests (WF_TrackMaxDays, steps in WF_TrackMaxDaysDetail), copies and deletes.
    /// OperationResult: the rows written; on delete -1 when employees are on the track (WF_EmployeeTrack).
    /// </summary>
    public partial class TrackRepository
    {
        public PagingResult<TrackModel> GetAll(SerchEmpTrackModel search, PagingRequest paging)
        {
            return AdminCommPaging.Page<TrackModel>(ConnectionString,
                "SELECT t.TrackId, t.TrackName, t.TrackNameEn, t.RequestTypeId, " + (LanguageId == Languages.Arabic ? "r.RequestTypeName" : "r.RequestTypeNameEn") +
                " AS RequestTypeName, t.IsOrdered, t.IsDefault, t.IgnoreDuplicateUser FROM WF_Track t LEFT JOIN WF_RequestType r ON r.RequestTypeId = t.RequestTypeId",
                "TrackId DESC", null, paging);
        }

        public TrackModel GetTrackById(int trackId) => GetById(trackId);

        private static object TrackRow(TrackModel track) => new
        {
            track.TrackId, track.TrackName, track.TrackNameEn, track.RequestTypeId, track.IsOrdered, track.IsDefault, track.IgnoreDuplicateUser,
            track.SendEmailAfterTrack, track.SkippSendEmailAfterTrack, track.EmailAfterTrackTemplateCode, track.EmailUserTypeAfterTrackTemplateCode,
            track.EmailUserTypeRefusedAfterTrackTemplateCode,
            SendEmailAfterTrackToUserTypes = track.SendEmailToUserTypes != null && track.SendEmailToUserTypes.Count > 0
                ? string.Join(",", track.SendEmailToUserTypes) : track.SendEmailAfterTrackToUserTypes
        };

        /// <summary>The track's steps in place of those it had: numbered 1, 2, ... in the order given; a step chosen in the form
        /// by its UniqueId ("userType_userId") takes its user type and user from it.</summary>
        private static int WriteDetails(SqlConnection connection, int trackId, List<TrackDetailModel> details)
        {
            connection.Execute("DELETE FROM WF_TrackDetail WHERE TrackId = @trackId", new { trackId });
            int step = 0;
            foreach (var detail in details ?? new List<TrackDetailModel>())
            {
                if (!detail.UserTypeId.HasValue && !string.IsNullOrEmpty(detail.UniqueId))
                {
                    var parts = detail.UniqueId.Split('_', ',');
                    detail.UserTypeId = int.Parse(parts[0]);
                    detail.UserId = parts.Length > 1 && int.TryParse(parts[1], out int userId) && userId > 0 ? userId : detail.UserId;
                }
                detail.TrackId = trackId;
                detail.StepNumber = ++step;
                connection.Execute("INSERT INTO WF_TrackDetail (TrackId, StepNumber, UserId, UserTypeId, Skippable) VALUES (@TrackId, @StepNumber, @UserId, @UserTypeId, @Skippable)", detail);
            }
            return step;
        }

        public int Add(TrackModel track)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int trackId = connection.ExecuteScalar<int>("INSERT INTO WF_Track (TrackName, TrackNameEn, RequestTypeId, IsOrdered, IsDefault, IgnoreDuplicateUser, SendEmailAfterTrack, " +
                    "SkippSendEmailAfterTrack, SendEmailAfterTrackToUserTypes, EmailAfterTrackTemplateCode, EmailUserTypeAfterTrackTemplateCode, EmailUserTypeRefusedAfterTrackTemplateCode) " +
                    "VALUES (@TrackName, @TrackNameEn, @RequestTypeId, @IsOrdered, @IsDefault, @IgnoreDuplicateUser, @SendEmailAfterTrack, @SkippSendEmailAfterTrack, " +
                    "@SendEmailAfterTrackToUserTypes, @EmailAfterTrackTemplateCode, @EmailUserTypeAfterTrackTemplateCode, @EmailUserTypeRefusedAfterTrackTemplateCode); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS INT)", TrackRow(track));
                OperationResult = 1 + WriteDetails(connection, trackId, track.WF_TrackDetail);
                return trackId;
            }
        }

        public void Edit(TrackModel track)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_Track SET TrackName = @TrackName, TrackNameEn = @TrackNameEn, RequestTypeId = @RequestTypeId, IsOrdered = @IsOrdered, " +
                    "IsDefault = @IsDefault, IgnoreDuplicateUser = @IgnoreDuplicateUser, SendEmailAfterTrack = @SendEmailAfterTrack, SkippSendEmailAfterTrack = @SkippSendEmailAfterTrack, " +
                    "SendEmailAfterTrackToUserTypes = @SendEmailAfterTrackToUserTypes, EmailAfterTrackTemplateCode = @EmailAfterTrackTemplateCode, " +
                    "EmailUserTypeAfterTrackTemplateCode = @EmailUserTypeAfterTrackTemplateCode, EmailUserTypeRefusedAfterTrackTemplateCode = @EmailUserTypeRefusedAfterTrackTemplateCode " +
                    "WHERE TrackId = @TrackId", TrackRow(track));
                if (OperationResult > 0)
                    OperationResult += WriteDetails(connection, track.TrackId, track.WF_TrackDetail);
            }
        }

        public void Delete(int trackId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_EmployeeTrack WHERE TrackId = @trackId", new { trackId }) > 0)
                {
                    OperationResult = -1;
                    return;
                }
                connection.Execute("DELETE FROM WF_TrackMaxDaysDetail WHERE TrackMaxDaysId IN (SELECT TrackMaxDaysId FROM WF_TrackMaxDays WHERE TrackId = @trackId); " +
                    "DELETE FROM WF_TrackMaxDays WHERE TrackId = @trackId; DELETE FROM WF_TrackDetail WHERE TrackId = @trackId", new { trackId });
                OperationResult = connection.Execute("DELETE FROM WF_Track WHERE TrackId = @trackId", new { trackId });
            }
        }

        /// <summary>1 when the track's options can be saved; -1 when it is set as the default track and its request type already has another.</summary>
        public int CheckTrackOptions(TrackModel track)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return track.IsDefault && connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_Track WHERE RequestTypeId = @RequestTypeId AND IsDefault = 1 AND TrackId <> @trackId",
                    new { track.RequestTypeId, trackId = track.TrackId }) > 0 ? -1 : 1;
        }

        /// <summary>Whether another penalty track than this one already lets its steps be skipped (only one may).</summary>
        public bool CheckIfExistTrackAllowSkipPenaltyReq(int? trackId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM WF_Track t INNER JOIN WF_TrackDetail d ON d.TrackId = t.TrackId " +
                    "WHERE t.RequestTypeId = @penalty AND d.Skippable = 1 AND t.TrackId <> @trackId", new { penalty = (int)RequestType.PenaltyRequest, trackId = trackId ?? 0 }) > 0;
        }

        /// <summary>A copy of the track (not default) with its steps and additional tracks; returns the copy's id.</summary>
        public int CopyTrack(int trackId)
        {
            var track = GetById(trackId);
            if (track == null)
            {
                OperationResult = 0;
                return 0;
            }
            track.IsDefault = false;
            int newTrackId = Add(track);
            foreach (var maxDays in GetTrackMaxDays(trackId))
            {
                var copy = GetTrackMaxDaysById(maxDays.TrackMaxDaysId.GetValueOrDefault());
                copy.TrackId = newTrackId;
                copy.TrackMaxDaysId = null;
                AddTrackMaxDays(copy);
            }
            OperationResult = newTrackId > 0 ? 1 : 0;
            return newTrackId;
        }

        private const string MaxDaysSelect = "SELECT TrackMaxDaysId, TrackId, MinDaysCount, MaxDaysCount, CreatedBy, CreationDate, ModifiedBy, ModificationDate FROM WF_TrackMaxDays ";

        public List<TrackMaxDaysModel> GetTrackMaxDays(int trackId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<TrackMaxDaysModel>(MaxDaysSelect + "WHERE TrackId = @trackId ORDER BY MinDaysCount", new { trackId }).ToList();
        }

        public TrackMaxDaysModel GetTrackMaxDaysById(int trackMaxDaysId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var model = connection.QueryFirstOrDefault<TrackMaxDaysModel>(MaxDaysSelect + "WHERE TrackMaxDaysId = @trackMaxDaysId", new { trackMaxDaysId });
                if (model != null)
                    model.WF_TrackMaxDaysDetail = connection.Query<TrackMaxDaysDetailModel>("SELECT d.TrackMaxDaysDetailId, d.TrackMaxDaysId, d.StepNumber, d.UserTypeId, d.UserId, d.Skippable, " +
                        (LanguageId == Languages.Arabic ? "u.Arabic_Name" : "u.Name") + " AS UserTypeName FROM WF_TrackMaxDaysDetail d LEFT JOIN WF_UserType u ON u.UserTypeId = d.UserTypeId " +
                        "WHERE d.TrackMaxDaysId = @trackMaxDaysId ORDER BY d.StepNumber", new { trackMaxDaysId }).ToList();
                return model;
            }
        }

        /// <summary>The days an added additional track starts from: one more than the track's longest additional track.</summary>
        public int GetNextMinDaysCount(int trackId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int?>("SELECT MAX(MaxDaysCount) FROM WF_TrackMaxDays WHERE TrackId = @trackId", new { trackId }).GetValueOrDefault() + 1;
        }

        /// <summary>The additional track's steps in place of those it had; a step chosen in the form by its UniqueId ("userType,userId,skippable").</summary>
        private static void WriteMaxDaysDetails(SqlConnection connection, int trackMaxDaysId, List<TrackMaxDaysDetailModel> details)
        {
            connection.Execute("DELETE FROM WF_TrackMaxDaysDetail WHERE TrackMaxDaysId = @trackMaxDaysId", new { trackMaxDaysId });
            int step = 0;
            foreach (var detail in details ?? new List<TrackMaxDaysDetailModel>())
            {
                if (!detail.UserTypeId.HasValue && !string.IsNullOrEmpty(detail.UniqueId))
                {
                    var parts = detail.UniqueId.Split(',', '_');
                    detail.UserTypeId = int.Parse(parts[0]);
                    detail.UserId = parts.Length > 1 && int.TryParse(parts[1], out int userId) && userId > 0 ? userId : detail.UserId;
                    detail.Skippable = parts.Length > 2 && bool.TryParse(parts[2], out bool skippable) ? skippable : detail.Skippable;
                }
                detail.TrackMaxDaysId = trackMaxDaysId;
                detail.StepNumber = ++step;
                connection.Execute("INSERT INTO WF_TrackMaxDaysDetail (TrackMaxDaysId, StepNumber, UserTypeId, UserId, Skippable) VALUES (@TrackMaxDaysId, @StepNumber, @UserTypeId, @UserId, @Skippable)", detail);
            }
        }

        public int AddTrackMaxDays(TrackMaxDaysModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int id = connection.ExecuteScalar<int>("INSERT INTO WF_TrackMaxDays (TrackId, MinDaysCount, MaxDaysCount, CreatedBy, CreationDate) " +
                    "VALUES (@TrackId, @MinDaysCount, @MaxDaysCount, @CreatedBy, @CreationDate); SELECT CAST(SCOPE_IDENTITY() AS INT)", model);
                WriteMaxDaysDetails(connection, id, model.WF_TrackMaxDaysDetail);
                OperationResult = id > 0 ? 1 : 0;
                return id;
            }
        }

        public void EditTrackMaxDays(TrackMaxDaysModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE WF_TrackMaxDays SET MinDaysCount = @MinDaysCount, MaxDaysCount = @MaxDaysCount, ModifiedBy = @ModifiedBy, " +
                    "ModificationDate = @ModificationDate WHERE TrackMaxDaysId = @TrackMaxDaysId", model);
                if (OperationResult > 0)
                    WriteMaxDaysDetails(connection, model.TrackMaxDaysId.GetValueOrDefault(), model.WF_TrackMaxDaysDetail);
            }
        }

        public void DeleteTrackMaxDays(int trackMaxDaysId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("DELETE FROM WF_TrackMaxDaysDetail WHERE TrackMaxDaysId = @trackMaxDaysId", new { trackMaxDaysId });
                OperationResult = connection.Execute("DELETE FROM WF_TrackMaxDays WHERE TrackMaxDaysId = @trackMaxDaysId", new { trackMaxDaysId });
            }
        }

        /// <summary>The tracks the appraisal screens choose from for a request type.</summary>
        public List<TrackModel> GetAppraisalTracksByRequestType(int requestTypeId) => GetTracksByRequestType(requestTypeId, false);

        public List<TrackModel> GetAppraisalTracksPromotionByRequestType(int requestTypeId) => GetTracksByRequestType(requestTypeId, false);

        public List<LevelModel> GetAllLevels(Languages language)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<LevelModel>("SELECT LevelCode, Name, Arabic_Name FROM Level ORDER BY LevelCode").ToList();
        }

        /// <summary>The levels a request type's track can be chosen for: every level (no table ties levels to request types).</summary>
        public List<LevelModel> GetLevelsByRequestType(Languages language, int requestTypeCode, int? trackId) => GetAllLevels(language);
    }
}
