/*
 * Drives the current employee's orientation flow. It lists their orientations, steps through an
 * orientation's files one at a time, and streams file media and subtitles from the branch's
 * OrientationFils folder. It also grades and saves question answers and marks an orientation as
 * read. GetEmployeeOrientationFile chooses the next, previous, given or first file by
 * OrientationFileCode and flags whether it is first or last. OrientationQuestionAnswer relies on
 * it to move on when a file has no questions. All employee-scoped calls use the current user's
 * employee code, or 0 when there is none, and disk reads are confined by IsWithinFolder.
 */
using BLL.Base;
using BLL.Common;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public class EmployeOrientationController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            // The privilege is checked on every request, and a user without it gets the
            // UnAuthorized view instead of the page.
            if (!Helper.CommonHelper.CheckAuthorization((int)SecurityPrivilegeIDs.EmployeeOrientation))
                return View(UnAuthorized);
            return View();
        }

        public ActionResult EmployeOrientation_Read([DataSourceRequest] DataSourceRequest request)
        {
            EmployeOrientationRepository repository = new EmployeOrientationRepository(ConnectionString, CurrentLanguage);
            // The repository returns every orientation for the employee, and ToDataSourceResult
            // applies the grid's paging, sorting and filtering in memory.
            return Json(repository.GetAllByEmpCode(CurrentUser.EmployeeCode.GetValueOrDefault())
                              .ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// JsonFilter binds the posted JSON body into questionLst as a list of
        /// OrientationQuestionAnswerModel.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "questionLst", JsonDataType = typeof(List<OrientationQuestionAnswerModel>))]
        public ActionResult SaveOrientationQuestionAnswer(List<OrientationQuestionAnswerModel> questionLst)
        {
            EmployeOrientationRepository repository = new EmployeOrientationRepository(ConnectionString, CurrentLanguage);

            // Each question is graded and saved on its own, so a failure on one is logged and the
            // loop moves to the next.
            foreach (OrientationQuestionAnswerModel question in questionLst)
            {
                try
                {
                    // The answer text is parsed per type: Closed, NumericRange and Multiple take
                    // an integer and DateRange takes a date. An answer that fails to parse throws,
                    // and that question is logged and not saved. Any other type code keeps the
                    // IsTrue value that was posted.
                    if (question.QuestionTypeCode == (int)OrientationQuestionTypes.Closed)
                    {
                        var IsTrue = repository.IsClosedAnswerCorrect(question.QuestionTemplateCode, Convert.ToInt32(question.QuestionAnswer));
                        question.IsTrue = IsTrue;
                    }
                    if (question.QuestionTypeCode == (int)OrientationQuestionTypes.NumericRange)
                    {
                        var IsTrue = repository.IsNumRangeAnswerCorrect(question.QuestionTemplateCode, Convert.ToInt32(question.QuestionAnswer));
                        question.IsTrue = IsTrue;
                    }
                    if (question.QuestionTypeCode == (int)OrientationQuestionTypes.DateRange)
                    {
                        var IsTrue = repository.IsDateRangeAnswerCorrect(question.QuestionTemplateCode, Convert.ToDateTime(question.QuestionAnswer));
                        question.IsTrue = IsTrue;

                    }
                    if (question.QuestionTypeCode == (int)OrientationQuestionTypes.Multiple)
                    {
                        var IsTrue = repository.IsMultiChoiceAnswerCorrect(question.QuestionTemplateCode, Convert.ToInt32(question.QuestionAnswer));
                        question.IsTrue = IsTrue;
                    }
                   
                    // The grade is kept only when IsTrue is true, and false or null zeroes it; for
                    // example, a wrong answer with AnswerGrade 5 is saved with 0.
                    question.AnswerGrade = question.IsTrue.GetValueOrDefault() ? question.AnswerGrade : 0;
                    repository.Save(question);
                }
                catch (Exception e)
                {
                    LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Job Question Answer Error", false);
                }
            }

            // Success is returned even when some or all questions failed inside the loop.
            return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess));
        }

        public ActionResult GetStreamMedia(string sourceFile)
        {
            string baseFolder = Server.MapPath($"{Helper.CommonHelper.SelectedBranch.BranchFolder}/OrientationFils");
            // sourceFile is resolved on its own, not against baseFolder, so a relative value
            // resolves from the process's current directory. Callers must therefore send a full
            // path that lies inside the branch folder.
            string path = Path.GetFullPath(sourceFile);
            if (!IsWithinFolder(baseFolder, path))
                return HttpNotFound();

            // The whole file is read into memory before it is returned as a stream.
            MemoryStream videoBuffer = new MemoryStream(System.IO.File.ReadAllBytes(path));
            return new FileStreamResult(videoBuffer, MimeMapping.GetMimeMapping(Path.GetFileName(path)));
        }

        public ActionResult GetStreamMediaSubtitle(string sourceFile)
        {
            string baseFolder = Server.MapPath($"{Helper.CommonHelper.SelectedBranch.BranchFolder}/OrientationFils");
            string path = Path.GetFullPath(sourceFile);
            if (!IsWithinFolder(baseFolder, path))
                return HttpNotFound();

            MemoryStream videoBuffer = new MemoryStream(System.IO.File.ReadAllBytes(path));
            // The MIME type comes from the file extension, in the same way as in GetStreamMedia.
            return new FileStreamResult(videoBuffer, MimeMapping.GetMimeMapping(Path.GetFileName(path)));
        }

        [HttpPost]
        public ActionResult SetEmployeeOrientationRead(int orientationCode)
        {
            // The same client-local time is used for both the notification and the orientation
            // read timestamps.
            DateTime currentDate = GetClientDateTime(DateTime.UtcNow);

            // First mark the notification as read
            var notificationRepo = new NotificationRepository(ConnectionString, CurrentLanguage);
            // Several notifications may exist for one orientation, so the next call keeps only the
            // one addressed to the current user.
            var notificationCodeList = notificationRepo.GetNotificationCodeListByEntityCodeAndType(orientationCode, (int)NotificationTypes.EmployeeOrientation);
            var notificationCode = notificationRepo.GetNotificationCodeFromNotificationUsers(notificationCodeList, CurrentUser.UserCode);
            // When the user has no matching notification, this step is skipped and the orientation
            // is still marked read below.
            if (notificationCode != null) notificationRepo.MarkAsRead(notificationCode.GetValueOrDefault(), CurrentUser.UserCode, currentDate);

            // Second update employee orientation file
            EmployeOrientationRepository repository = new EmployeOrientationRepository(ConnectionString, CurrentLanguage);
            // The orientation is marked read for the current employee code, or 0 when the user has
            // none.
            repository.setEmployeeOrientationRead(orientationCode, CurrentUser.EmployeeCode.GetValueOrDefault(),currentDate);
            return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess));
        }

        public ActionResult ShowOrientationFile(int code, string filePath)
        {
            try
            {
                // Each orientation has its own folder, OrientationFils/{code}, and Path.Combine
                // with a single argument returns it unchanged.
                string path = Path.Combine(Server.MapPath($"{Helper.CommonHelper.SelectedBranch.BranchFolder}/OrientationFils/" + code.ToString()));
                // filePath is joined to that folder and normalised, so a value such as "..\\x"
                // that leaves the folder returns empty content.
                string fullPath = Path.GetFullPath(Path.Combine(path, filePath));
                if (!IsWithinFolder(path, fullPath))
                    return Content(string.Empty);
                // The header uses filePath exactly as it was given and asks the browser to show
                // the file inline.
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);

                return new FileContentResult(System.IO.File.ReadAllBytes(fullPath), MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception e)
            {
                // Any failure, such as a missing file, is logged, and the action falls through to
                // return empty content.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Show Orientation File Error", false);
            }
            return Content(string.Empty);
        }

        public ActionResult OrientationQuestionAnswer(int orientaionCode, int? orientationFileCode, bool isLastFile)
        {
            var empCode = CurrentUser.EmployeeCode.GetValueOrDefault();
            EmployeOrientationRepository repository = new EmployeOrientationRepository(ConnectionString, CurrentLanguage);
            // The questions are filtered by language, orientation, employee and file, and
            // orientationFileCode may be null.
            var questions = repository.GetOrientationQuestion(CurrentLanguage, orientaionCode, empCode, orientationFileCode);
            var employeeOrientation = repository.EmployeOrientation(orientaionCode, empCode);
            

            if (questions == null || questions.Count == 0)
            {
                // With no questions, the flow moves to the file after orientationFileCode, or to
                // the first file when that code is null.
                var orientationFile = GetEmployeeOrientationFile(orientaionCode, orientationFileCode, true, false);
                // No further file on the caller's last file renders the question view with one
                // placeholder. The placeholder carries only the orientation code and its localised
                // name, and OrientationQuestionExist false tells the view there are no real
                // questions.
                if (orientationFile == null && isLastFile)
                {
                    ViewBag.IsLastFile = isLastFile;
                    ViewBag.OrientationQuestionExist = false;
                    var orientationRepository = new OrientationRepository(ConnectionString, CurrentLanguage);
                    var orientation = orientationRepository.GetById(orientaionCode);
                    questions = new List<OrientationsQuestionModel>();
                    var questionModel = new OrientationsQuestionModel
                    {
                        OrientationCode = orientaionCode,
                        OrientationName = CurrentLanguage == Languages.Arabic ? orientation.Arabic_Name : orientation.Name
                    };
                    questions.Add(questionModel);
                    // employeeOrientation is dereferenced here and at the other Closed assignment,
                    // so a matching record is expected to exist.
                    ViewBag.Closed = employeeOrientation.Closed;
                    return View(questions);
                }
                else if (orientationFile == null)
                    return View("Index");
                else
                    return View("ShowAttachment", orientationFile);
            }
            else
            {
                // The view gets the last-file flag and the closed state along with the questions.
                ViewBag.IsLastFile = isLastFile;
                ViewBag.Closed = employeeOrientation.Closed;
                ViewBag.OrientationQuestionExist = true;
                return View(questions);
            }

        }

        public ActionResult ShowAttachment(int orientationCode, int? oldOrientationFileCode, bool isNext = false, bool isPrevious = false)
        {
            // When no file exists in the requested direction, the Index view is shown.
            var orientationFile = GetEmployeeOrientationFile(orientationCode, oldOrientationFileCode, isNext, isPrevious);
            if (orientationFile == null)
                return View("Index");
            else
                return View(orientationFile);
        }

        #region Private
        private static bool IsWithinFolder(string folder, string fullPath)
        {
            // The root is given exactly one trailing separator, so "C:\\A\\Files" does not accept
            // "C:\\A\\Files2\\x" and the folder path itself also fails. The comparison ignores
            // case.
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(fullPath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Moves by OrientationFileCode relative to oldOrientationFileCode: isNext wins over
        /// isPrevious, and a null old code always yields the first file.
        /// </summary>
        private EmployeeOrientationFileModel GetEmployeeOrientationFile(int orientationCode, int? oldOrientationFileCode, bool isNext, bool isPrevious)
        {
            var repository = new OrientationRepository(ConnectionString, CurrentLanguage);
            var orientation = repository.GetById(orientationCode);

            OrientationFileModel file;
            bool isFirstFile = false;
            if (oldOrientationFileCode != null && isNext)
            {
                // This takes the first file with a greater code in the repository's list order;
                // for example, codes 10, 20, 30 with old code 20 give 30.
                file = orientation.OrientationFiles.Where(x => x.OrientationFileCode > oldOrientationFileCode).FirstOrDefault();
            }
            else if (oldOrientationFileCode != null && isPrevious)
            {
                // Sorting descending picks the nearest lower code, so an old code of 20 gives 10.
                file = orientation.OrientationFiles.Where(x => x.OrientationFileCode < oldOrientationFileCode)
                                                    .OrderByDescending(x => x.OrientationFileCode)
                                                    .FirstOrDefault();
            }
            else if (oldOrientationFileCode != null)
            {
                file = orientation.OrientationFiles.Where(x => x.OrientationFileCode == oldOrientationFileCode).FirstOrDefault();
                // The file is first when it matches the list's first entry.
                isFirstFile = (orientation.OrientationFiles.FirstOrDefault().OrientationFileCode == file.OrientationFileCode);
            }
            else
            {
                // With no old code, the list's first file is used and flagged as first, and it is
                // null when the orientation has no files.
                file = orientation.OrientationFiles.FirstOrDefault();
                isFirstFile = true;
            }

            if (file == null)
            {
                // A null result makes the callers show Index, or the placeholder question view
                // when it was the last file.
                return null;
            }
            else
            {
                // The file is last when no file has a higher code; 30 is last among 10, 20, 30.
                bool isLastFile = !(orientation.OrientationFiles.Any(x => x.OrientationFileCode > file.OrientationFileCode));

                // The subtitle list is exposed to the view through ViewBag and also on the model
                // below, which queries the repository twice.
                ViewBag.fileSubtitled = repository.GetOrientationSubtitledFiles(file.OrientationFileCode);
                EmployeeOrientationFileModel attachment = new EmployeeOrientationFileModel
                {
                    EmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault(),
                    FileName = file.FileName,
                    FileDescriptionAr = file.FileDescriptionAr,
                    FileDescriptionEn = file.FileDescriptionEn,
                    OrientationFileCode = file.OrientationFileCode,
                    OrientationCode = file.OrientationCode,
                    OrientationsFilesSubtitles = repository.GetOrientationSubtitledFiles(file.OrientationFileCode),
                    OrientationName = CurrentLanguage == Languages.Arabic ? orientation.Arabic_Name : orientation.Name,
                    IsFirstFile = isFirstFile,
                    IsLastFile = isLastFile,
                };

                return attachment;
            }
        }
        #endregion
    }
}
