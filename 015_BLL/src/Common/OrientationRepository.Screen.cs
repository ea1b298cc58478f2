using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;
using Models.Personal;

namespace BLL.Common
{
    /// <summary>
    /// The orientation screen's members: the orientations with their files, the questions they ask (tables
    /// OrientationQuestion, QuestionsTemplate), the employees they are shown to (EmployeOrientation) and the
    /// subtitles of their videos (OrientationsFilesSubtitle, one a language).
    /// </summary>
    public partial class OrientationRepository
    {
        private string NameColumn(string alias)
        {
            return alias + (LanguageId == Languages.Arabic ? ".Arabic_Name" : ".Name");
        }

        public List<OrientationModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<OrientationModel>(
                    "SELECT o.OrientationCode, o.Name, o.Arabic_Name, o.DisplayFromHiringDate, o.DisplayFromHiringDateHijri, o.CreatedBy, o.CreationDate, o.ModifiedBy, o.ModificationDate, " +
                    "CAST(CASE WHEN EXISTS (SELECT 1 FROM EmployeOrientation eo WHERE eo.OrientationCode = o.OrientationCode AND eo.Closed = 1) THEN 1 ELSE 0 END AS bit) AS IsClosed " +
                    "FROM Orientation o ORDER BY o.OrientationCode DESC").ToList();
            }
        }

        /// <summary>
        /// True when an employee has closed the orientation, after which its questions may not change.
        /// </summary>
        public bool EmployeOrientationIsClosed(int orientationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EmployeOrientation WHERE OrientationCode = @orientationCode AND Closed = 1", new { orientationCode }) > 0;
            }
        }

        /// <summary>
        /// The employees hired from the date on (within the days the orientation is shown, when given), each with
        /// how far they went through the orientation.
        /// </summary>
        public List<EmployeOrientationModel> GetEmployeesFromHiringDate(DateTime fromHiringDate, int? orientationCode, int durationDisplayOrientation)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeOrientationModel>(
                    "SELECT ISNULL(@orientationCode, 0) AS OrientationCode, e.EmployeeCode, e.English_Name AS Name, e.Arabic_Name, ISNULL(eo.IsRead, 0) AS IsRead, eo.ReadDate, ISNULL(eo.Closed, 0) AS Closed " +
                    "FROM Employee e LEFT JOIN EmployeOrientation eo ON eo.EmployeeCode = e.EmployeeCode AND eo.OrientationCode = @orientationCode " +
                    "WHERE e.HiringDate >= @fromHiringDate AND (@durationDisplayOrientation <= 0 OR e.HiringDate < DATEADD(day, @durationDisplayOrientation, @fromHiringDate)) " +
                    "ORDER BY e.HiringDate, e.EmployeeCode",
                    new { fromHiringDate, orientationCode, durationDisplayOrientation }).ToList();
            }
        }

        /// <summary>
        /// The questions of the bank, of one type when given, each marked when the orientation asks it.
        /// </summary>
        public List<QuestionsTemplateModel> GetOrientationsQuestion(int? questionTypeCode, int orientationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<QuestionsTemplateModel>(
                    "SELECT t.QuestionTemplateCode, t.QuestionTypeCode, " + (LanguageId == Languages.Arabic ? "t.QuestionTextAr" : "t.QuestionText") + " AS QuestionText, t.Grade, " +
                    "q.OrientationFileCode, CAST(CASE WHEN q.QuestionTemplateCode IS NULL THEN 0 ELSE 1 END AS bit) AS IsSelected " +
                    "FROM QuestionsTemplate t LEFT JOIN OrientationQuestion q ON q.QuestionTemplateCode = t.QuestionTemplateCode AND q.OrientationCode = @orientationCode " +
                    "WHERE (@questionTypeCode IS NULL OR t.QuestionTypeCode = @questionTypeCode) ORDER BY t.QuestionTemplateCode",
                    new { questionTypeCode, orientationCode }).ToList();
            }
        }

        /// <summary>
        /// Adds the orientation with its files in one transaction; returns its code.
        /// </summary>
        public int Add(OrientationModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int code = connection.ExecuteScalar<int>(
                        "INSERT INTO Orientation (Name, Arabic_Name, DisplayFromHiringDate, DisplayFromHiringDateHijri, CreatedBy, CreationDate) " +
                        "VALUES (@Name, @Arabic_Name, @DisplayFromHiringDate, @DisplayFromHiringDateHijri, @CreatedBy, @CreationDate); SELECT CAST(SCOPE_IDENTITY() AS int);",
                        model, transaction);
                    model.OrientationCode = code;
                    SaveFiles(connection, transaction, model);
                    transaction.Commit();
                    OperationResult = code > 0 ? 1 : 0;
                    return code;
                }
            }
        }

        /// <summary>
        /// Updates the orientation and replaces its files in one transaction.
        /// </summary>
        public void Edit(OrientationModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int written = connection.Execute(
                        "UPDATE Orientation SET Name = @Name, Arabic_Name = @Arabic_Name, DisplayFromHiringDate = @DisplayFromHiringDate, " +
                        "DisplayFromHiringDateHijri = @DisplayFromHiringDateHijri, ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate WHERE OrientationCode = @OrientationCode",
                        model, transaction);
                    SaveFiles(connection, transaction, model);
                    transaction.Commit();
                    OperationResult = written;
                }
            }
        }

        /// <summary>
        /// Keeps the orientation's files that are still listed (by name), drops the others and adds the new ones.
        /// </summary>
        private static void SaveFiles(SqlConnection connection, SqlTransaction transaction, OrientationModel model)
        {
            var files = model.OrientationFiles ?? new List<OrientationFileModel>();
            var names = files.Select(p => p.FileName).ToList();
            connection.Execute("DELETE FROM OrientationFile WHERE OrientationCode = @OrientationCode" + (names.Count > 0 ? " AND FileName NOT IN @names" : string.Empty),
                new { model.OrientationCode, names }, transaction);
            foreach (var file in files)
            {
                file.OrientationCode = model.OrientationCode.GetValueOrDefault();
                connection.Execute(
                    "UPDATE OrientationFile SET FileDescriptionAr = @FileDescriptionAr, FileDescriptionEn = @FileDescriptionEn WHERE OrientationCode = @OrientationCode AND FileName = @FileName " +
                    "IF @@ROWCOUNT = 0 INSERT INTO OrientationFile (OrientationCode, FileName, FileDescriptionAr, FileDescriptionEn) VALUES (@OrientationCode, @FileName, @FileDescriptionAr, @FileDescriptionEn)",
                    file, transaction);
            }
        }

        /// <summary>
        /// Deletes the orientation with its files and questions; OperationResult is -1, and nothing is deleted,
        /// once it was shown to an employee.
        /// </summary>
        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM EmployeOrientation WHERE OrientationCode = @id", new { id }) > 0)
                {
                    OperationResult = -1;
                    return;
                }
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute("DELETE FROM OrientationQuestion WHERE OrientationCode = @id", new { id }, transaction);
                    connection.Execute("DELETE FROM OrientationsFilesSubtitle WHERE OrientationFileCode IN (SELECT OrientationFileCode FROM OrientationFile WHERE OrientationCode = @id)", new { id }, transaction);
                    connection.Execute("DELETE FROM OrientationFile WHERE OrientationCode = @id", new { id }, transaction);
                    OperationResult = connection.Execute("DELETE FROM Orientation WHERE OrientationCode = @id", new { id }, transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// The employees with the code of their application user, for the orientation's notifications.
        /// </summary>
        public List<EmployeeModel> GetEmployeeCodeAdnUserIdForOrientation(List<int> employeeCodes)
        {
            if (employeeCodes == null || employeeCodes.Count == 0) return new List<EmployeeModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>(
                    "SELECT e.EmployeeCode, u.SecurityUserCode AS UserId FROM Employee e JOIN SecurityUser u ON u.EmployeeCode = e.EmployeeCode WHERE e.EmployeeCode IN @employeeCodes",
                    new { employeeCodes }).ToList();
            }
        }

        /// <summary>
        /// The employees the orientation is shown to, all of them or only those who closed it (1) or not (0).
        /// </summary>
        public List<EmployeOrientationModel> GetOrientationsEmployee(int orientationCode, int? closedStatus)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeOrientationModel>(
                    "SELECT eo.OrientationCode, " + NameColumn("o") + " AS OrientationName, eo.EmployeeCode, e.English_Name AS Name, e.Arabic_Name, eo.IsRead, eo.ReadDate, eo.Closed, " +
                    "ISNULL((SELECT SUM(a.AnswerGrade) FROM OrientationQuestionAnswer a WHERE a.OrientationCode = eo.OrientationCode AND a.EmployeeCode = eo.EmployeeCode), 0) AS TotalGrade " +
                    "FROM EmployeOrientation eo JOIN Orientation o ON o.OrientationCode = eo.OrientationCode JOIN Employee e ON e.EmployeeCode = eo.EmployeeCode " +
                    "WHERE eo.OrientationCode = @orientationCode AND (@closedStatus IS NULL OR eo.Closed = @closedStatus) ORDER BY eo.EmployeeCode",
                    new { orientationCode, closedStatus }).ToList();
            }
        }

        /// <summary>
        /// Replaces the questions the orientation asks, in one transaction; returns the rows written.
        /// </summary>
        public int SaveOrientationsQuestion(List<OrientationsQuestionModel> questions, int orientationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int written = connection.Execute("DELETE FROM OrientationQuestion WHERE OrientationCode = @orientationCode", new { orientationCode }, transaction);
                    foreach (var question in questions ?? new List<OrientationsQuestionModel>())
                    {
                        written += connection.Execute(
                            "INSERT INTO OrientationQuestion (OrientationCode, OrientationFileCode, QuestionTemplateCode) VALUES (@orientationCode, @OrientationFileCode, @QuestionTemplateCode)",
                            new { orientationCode, question.OrientationFileCode, question.QuestionTemplateCode }, transaction);
                    }
                    transaction.Commit();
                    OperationResult = written;
                    return written;
                }
            }
        }

        /// <summary>
        /// The employee's answers to the orientation's questions, file by file (the whole orientation's last).
        /// </summary>
        public List<OrientationsQuestionModel> GetListOrientationQuestionAnswerGrouping(int employeeCode, int orientationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<OrientationsQuestionModel>(
                    "SELECT q.OrientationCode, q.OrientationFileCode, t.QuestionTemplateCode, t.QuestionTypeCode, " +
                    (LanguageId == Languages.Arabic ? "t.QuestionTextAr" : "t.QuestionText") + " AS QuestionText, ISNULL(a.AnswerGrade, 0) AS Grade, a.QuestionAnswer " +
                    "FROM OrientationQuestion q JOIN QuestionsTemplate t ON t.QuestionTemplateCode = q.QuestionTemplateCode " +
                    "LEFT JOIN OrientationQuestionAnswer a ON a.OrientationCode = q.OrientationCode AND a.QuestionTemplateCode = q.QuestionTemplateCode AND a.EmployeeCode = @employeeCode " +
                    "WHERE q.OrientationCode = @orientationCode ORDER BY CASE WHEN q.OrientationFileCode IS NULL THEN 1 ELSE 0 END, q.OrientationFileCode, t.QuestionTemplateCode",
                    new { employeeCode, orientationCode }).ToList();
            }
        }

        public List<OrientationFileModel> GetOrientationFiles(int? orientationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<OrientationFileModel>(
                    "SELECT OrientationFileCode, OrientationCode, FileName, FileDescriptionAr, FileDescriptionEn FROM OrientationFile WHERE OrientationCode = @orientationCode ORDER BY OrientationFileCode",
                    new { orientationCode }).ToList();
            }
        }

        public List<OrientationFileModel> GetOrientationFilesByOrientationCode(int orientationCode)
        {
            return GetOrientationFiles(orientationCode);
        }

        /// <summary>
        /// The subtitle files of an orientation file, one a language.
        /// </summary>
        public List<OrientationsFilesSubtitleModel> GetOrientationsFilesSubtitles(int orientationFileCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<OrientationsFilesSubtitleModel>(
                    "SELECT FileTranslationCode, OrientationFileCode, FileName, LanguageId FROM OrientationsFilesSubtitle " +
                    "WHERE OrientationFileCode = @orientationFileCode ORDER BY LanguageId", new { orientationFileCode }).ToList();
            }
        }

        /// <summary>
        /// Keeps one subtitle file a language for each file: the rows chosen are written, those of the other
        /// languages of the same files dropped, in one transaction. Returns the rows written.
        /// </summary>
        public int SaveOrientationsFilesSubtitle(List<OrientationsFilesSubtitleModel> subtitles)
        {
            subtitles = subtitles ?? new List<OrientationsFilesSubtitleModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int written = 0;
                    foreach (int fileCode in subtitles.Select(p => p.OrientationFileCode).Distinct())
                        written += connection.Execute("DELETE FROM OrientationsFilesSubtitle WHERE OrientationFileCode = @fileCode", new { fileCode }, transaction);
                    written += connection.Execute(
                        "INSERT INTO OrientationsFilesSubtitle (OrientationFileCode, FileName, LanguageId) VALUES (@OrientationFileCode, @FileName, @LanguageId)",
                        subtitles.Where(p => !string.IsNullOrEmpty(p.FileName)).ToList(), transaction);
                    transaction.Commit();
                    OperationResult = written;
                    return written;
                }
            }
        }
    }
}
