using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// An employee's orientations (table EmployeOrientation), the questions asked after them
    /// (QuestionsTemplate, QuestionChoice, OrientationQuestion) and the employee's answers
    /// (OrientationQuestionAnswer) on SQL Server, with Dapper.
    /// </summary>
    public class EmployeOrientationRepository : BaseRepository
    {
        public EmployeOrientationRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string NameColumn
        {
            get { return LanguageId == Languages.Arabic ? "Arabic_Name" : "Name"; }
        }

        /// <summary>
        /// The orientations given to the employee, latest first.
        /// </summary>
        public List<EmployeOrientationModel> GetAllByEmpCode(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeOrientationModel>(
                    "SELECT eo.OrientationCode, o." + NameColumn + " AS OrientationName, eo.EmployeeCode, eo.IsRead, eo.ReadDate, eo.Closed, " +
                    "ISNULL((SELECT SUM(a.AnswerGrade) FROM OrientationQuestionAnswer a WHERE a.OrientationCode = eo.OrientationCode AND a.EmployeeCode = eo.EmployeeCode), 0) AS TotalGrade " +
                    "FROM EmployeOrientation eo INNER JOIN Orientation o ON o.OrientationCode = eo.OrientationCode " +
                    "WHERE eo.EmployeeCode = @employeeCode ORDER BY eo.OrientationCode DESC", new { employeeCode }).ToList();
            }
        }

        /// <summary>
        /// The employee's orientation (Closed once answered); an open one when none is recorded.
        /// </summary>
        public EmployeOrientationModel EmployeOrientation(int orientationCode, int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<EmployeOrientationModel>(
                    "SELECT OrientationCode, EmployeeCode, IsRead, ReadDate, Closed FROM EmployeOrientation " +
                    "WHERE OrientationCode = @orientationCode AND EmployeeCode = @employeeCode", new { orientationCode, employeeCode })
                    ?? new EmployeOrientationModel { OrientationCode = orientationCode, EmployeeCode = employeeCode };
            }
        }

        /// <summary>
        /// The questions asked after the orientation file (after the whole orientation when no file is
        /// given), with the employee's answers and, for multiple-choice ones, their choices.
        /// </summary>
        public List<OrientationsQuestionModel> GetOrientationQuestion(Languages language, int orientationCode, int employeeCode, int? orientationFileCode)
        {
            string text = language == Languages.Arabic ? "t.QuestionTextAr" : "t.QuestionText";
            using (var connection = new SqlConnection(ConnectionString))
            {
                var questions = connection.Query<OrientationsQuestionModel>(
                    "SELECT q.OrientationCode, q.OrientationFileCode, t.QuestionTemplateCode, t.QuestionTypeCode, " + text + " AS QuestionText, t.Grade, a.QuestionAnswer " +
                    "FROM OrientationQuestion q INNER JOIN QuestionsTemplate t ON t.QuestionTemplateCode = q.QuestionTemplateCode " +
                    "LEFT JOIN OrientationQuestionAnswer a ON a.OrientationCode = q.OrientationCode AND a.QuestionTemplateCode = q.QuestionTemplateCode AND a.EmployeeCode = @employeeCode " +
                    "WHERE q.OrientationCode = @orientationCode AND ((@orientationFileCode IS NULL AND q.OrientationFileCode IS NULL) OR q.OrientationFileCode = @orientationFileCode) " +
                    "ORDER BY t.QuestionTemplateCode", new { orientationCode, employeeCode, orientationFileCode }).ToList();
                var multiple = questions.Where(p => p.QuestionTypeCode == (int)OrientationQuestionTypes.Multiple).Select(p => p.QuestionTemplateCode).ToList();
                if (multiple.Count > 0)
                {
                    var choices = connection.Query<QuestionChoiceModel>(
                        "SELECT QuestionChoiceCode, QuestionTemplateCode, " + (language == Languages.Arabic ? "ChoiceTextAr" : "ChoiceText") + " AS ChoiceText " +
                        "FROM QuestionChoice WHERE QuestionTemplateCode IN @multiple ORDER BY QuestionChoiceCode", new { multiple }).ToList();
                    foreach (var question in questions)
                        question.Choices = choices.Where(p => p.QuestionTemplateCode == question.QuestionTemplateCode).ToList();
                }
                return questions;
            }
        }

        /// <summary>
        /// A yes/no question: right when the answer (1 yes, 0 no) is the template's answer.
        /// </summary>
        public bool IsClosedAnswerCorrect(int questionTemplateCode, int answer)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM QuestionsTemplate WHERE QuestionTemplateCode = @questionTemplateCode AND CorrectAnswer = @answer",
                    new { questionTemplateCode, answer }) > 0;
            }
        }

        /// <summary>
        /// A number question: right when the answer lies in the template's range, both ends included.
        /// </summary>
        public bool IsNumRangeAnswerCorrect(int questionTemplateCode, int answer)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM QuestionsTemplate WHERE QuestionTemplateCode = @questionTemplateCode AND @answer BETWEEN FromNumber AND ToNumber",
                    new { questionTemplateCode, answer }) > 0;
            }
        }

        /// <summary>
        /// A date question: right when the answer's day lies in the template's range, both ends included.
        /// </summary>
        public bool IsDateRangeAnswerCorrect(int questionTemplateCode, DateTime answer)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM QuestionsTemplate WHERE QuestionTemplateCode = @questionTemplateCode " +
                    "AND CAST(@answer AS date) BETWEEN CAST(FromDate AS date) AND CAST(ToDate AS date)",
                    new { questionTemplateCode, answer = answer.Date }) > 0;
            }
        }

        /// <summary>
        /// A multiple-choice question: right when the chosen choice is marked correct.
        /// </summary>
        public bool IsMultiChoiceAnswerCorrect(int questionTemplateCode, int choiceCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM QuestionChoice WHERE QuestionTemplateCode = @questionTemplateCode AND QuestionChoiceCode = @choiceCode AND IsCorrect = 1",
                    new { questionTemplateCode, choiceCode }) > 0;
            }
        }

        /// <summary>
        /// Saves the employee's answer, replacing an earlier one to the same question.
        /// </summary>
        public void Save(OrientationQuestionAnswerModel answer)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE OrientationQuestionAnswer SET QuestionAnswer = @QuestionAnswer, IsTrue = @IsTrue, AnswerGrade = @AnswerGrade, OrientationFileCode = @OrientationFileCode " +
                    "WHERE OrientationCode = @OrientationCode AND EmployeeCode = @EmployeeCode AND QuestionTemplateCode = @QuestionTemplateCode; " +
                    "IF @@ROWCOUNT = 0 INSERT INTO OrientationQuestionAnswer (OrientationCode, OrientationFileCode, EmployeeCode, QuestionTemplateCode, QuestionAnswer, IsTrue, AnswerGrade) " +
                    "VALUES (@OrientationCode, @OrientationFileCode, @EmployeeCode, @QuestionTemplateCode, @QuestionAnswer, @IsTrue, @AnswerGrade);", answer);
            }
        }

        /// <summary>
        /// Records that the employee has read the orientation.
        /// </summary>
        public void setEmployeeOrientationRead(int orientationCode, int employeeCode, DateTime readDate)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE EmployeOrientation SET IsRead = 1, ReadDate = @readDate WHERE OrientationCode = @orientationCode AND EmployeeCode = @employeeCode",
                    new { orientationCode, employeeCode, readDate });
            }
        }
    }
}
