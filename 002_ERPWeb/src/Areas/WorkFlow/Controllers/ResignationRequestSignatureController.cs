/*
 * Serves the screens where signers act on resignation requests: listing the requests waiting on
 * the current user, showing one request with its employee and attachment, and recording an
 * approve, reject or inverse decision one at a time or in bulk. Both save paths validate a
 * signature, write it inside a TransactionScope, and reload the request with all its signatures.
 * When the department approval becomes Approved, they may also create disclaimer request
 * signatures. Emails, Firebase pushes and audit logging are queued as ResignationSendMailThread
 * items and handed to background threads only after the scope is done. The mail and notification
 * helpers share GetTemplateFields to fill their Razor templates.
 */
using BLL.Base;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using static ERPWeb.Helper.ExtentionMethods;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
	/// <summary>
	/// Controller for the resignation signing screens. Every action checks its own SubSystems
	/// permission first and returns the UnAuthorized view when the check fails.
	/// </summary>
	public class ResignationRequestSignatureController : WorkFlowBaseController
	{

		private const RequestType RequestTypeEnum = RequestType.ResignationRequest;
		/// <summary>
		/// Integer key of the resignation request type. It is used for every RequestTypeRepository
		/// lookup of comment rules and of the email and mobile flags.
		/// </summary>
		private const int RequestTypeInt = (int)RequestType.ResignationRequest;

		#region Actions

		[Audit]
		public ActionResult Index(int? requestId)
		{

			if (!CheckAuthorization((int)SubSystems.WFResignationRequestSignature))
				return View(UnAuthorized);

			RequestTypeRepository repository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
			RequestTypeModel requestType = repository.GetById(RequestTypeInt);
			ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
			ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

			if (requestId != null)
			{
				ViewBag.RequestId = requestId;
			}
			return View();
		}

		/// <summary>
		/// Kendo grid read. The full list for the current user is fetched only on page 1 or an
		/// explicit search and kept in TempData. Later page, sort or filter requests reuse that
		/// list, and ToDataSourceResult slices it in memory.
		/// </summary>
		public ActionResult ResignationRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
		{
			if (request.Page == 1 || isSearch == true)
			{
				// The search is always scoped to the signer's own user code, replacing whatever
				// SrchUserId the client sent.
				searchModel.SrchUserId = CurrentUser.UserCode;
				ResignationRequestSignatureRepository repository = new ResignationRequestSignatureRepository(ConnectionString, CurrentLanguage);
				TempData["ResignationRequestSignatures"] = repository.GetResignationRequestsByUser(searchModel);
			}
			// Peek reads the entry without marking it for removal, so the cached list is still
			// there for the next paging request. The as cast yields null when the entry is absent.
			List<ResignationRequestModel> objectModel = TempData.Peek("ResignationRequestSignatures") as List<ResignationRequestModel>;
			DataSourceResult dataSourceResult = objectModel.ToDataSourceResult(request);
			return Json(dataSourceResult, JsonRequestBehavior.AllowGet);
		}

		/// <summary>
		/// Builds the signing form for one signature. Both ids arrive encrypted in the URL and are
		/// decrypted to numbers. The request, signature, track, employee and photo are loaded for
		/// display through ViewBag. The returned model carries only the signature code, request
		/// code and step number that the POST needs.
		/// </summary>
		public async Task<ActionResult> Save(string strId, string strRequestId)
		{

			if (!CheckAuthorization((int)SubSystems.WFResignationRequestSignatureApprove))
				return View(UnAuthorized);

			// DecryptUrl must yield numeric text; Convert.ToInt32 and Convert.ToInt64 throw
			// FormatException on anything else.
			int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
			long requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));

			ResignationRequestRepository repository = new ResignationRequestRepository(ConnectionString, CurrentLanguage);
			// The request id is parsed as a long but narrowed to int for the repository call and
			// for the model.
			ResignationRequestModel resignationRequestModel = repository.GetDetails((int)requestId);
			ResignationRequestSignatureRepository sigRepository = new ResignationRequestSignatureRepository(ConnectionString, CurrentLanguage);
			ResignationRequestSignatureModel sig = sigRepository.GetById(id);
			// The track is read with English whatever the UI language is; only its IsOrdered flag
			// is used here.
			TrackRepository trackRepo = new TrackRepository(ConnectionString, Languages.English);
			TrackModel track = trackRepo.GetById(resignationRequestModel.TrackCode);
			ViewBag.TrackIsOrdered = track.IsOrdered;
			ViewBag.AttachementFilePath = resignationRequestModel.AttachementFilePath;
			ViewBag.ResignationRequestModel = resignationRequestModel;

			EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
			EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(resignationRequestModel.EmployeeCode);
			// The photo is fetched asynchronously, which is why this action returns a Task.
			employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
			ViewBag.EmployeeModel = employeeInfo;

			ResignationRequestSignatureModel model = new ResignationRequestSignatureModel
			{
				ResignationRequestSignatureCode = id,
				ResignationRequestCode = (int)requestId,
				StepNumber = sig.StepNumber,
			};
			// ViewBag carries the comment-mandatory flags to the form. validateSaveSignature
			// checks the same rules again when the form is posted.
			RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
			RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
			ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
			ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
			// AJAX callers get only the partial markup; a direct navigation gets the full page
			// with its layout.
			if (Request.IsAjaxRequest())
			{
				return PartialView(model);
			}
			return View(model);

		}

		/// <summary>
		/// Records one signature decision and returns JSON with success and responseText. A Pending
		/// decision is refused at once. Otherwise the signature is validated, stamped, and saved in
		/// one transaction together with any follow-up disclaimer signatures. Push notifications,
		/// the hub refresh, the audit log and emails start only after that transaction scope is
		/// disposed.
		/// </summary>
		[HttpPost]
		public ActionResult Save(ResignationRequestSignatureModel requestSignatureModel)
		{
			if (!CheckAuthorization((int)SubSystems.WFResignationRequestSignatureSave))
				return View(UnAuthorized);

			// The config text goes through Convert.ToBoolean. The flag decides whether disclaimer
			// signatures are created once the department approval becomes Approved.
			bool addDisclaimerRequestAfterResignationApproval = Convert.ToBoolean(CommonHelper.GetConfigParameter(DBConfigParameters.WFAddDisclaimerRequestAfterResignationApproval).ConfigValue);

			try
			{
				// Pending is never a valid decision to save; it goes straight to the
				// SelectAnotherOption reply.
				if (requestSignatureModel.Approved != (byte)Approvel.Pending)
				{
					bool validate = false;
					string errorMessage = string.Empty;
					// validateSaveSignature checks the comment rules and that the stored signature
					// is the current user's pending turn; on failure its message is returned as
					// is.
					validate = validateSaveSignature(requestSignatureModel, ref errorMessage);
					if (!validate)
						return Json(new { success = false, responseText = errorMessage });

					ResignationRequestSignatureRepository repository = new ResignationRequestSignatureRepository(ConnectionString, CurrentLanguage);
					List<ResignationRequestSignatureModel> oldSignatures = new List<ResignationRequestSignatureModel>();

					// The before-image of all signatures of this request is taken before saving.
					// LogDataLstSave later pairs each one with its reloaded after-image.
					if (AppSettings.AuditingDataEnabled)
						oldSignatures.AddRange(repository.GetAll(requestSignatureModel.ResignationRequestCode));


					// The date, the time string and the Hijri date all come from the same
					// client-local instant, so the three stored forms agree. Turn is set to Done
					// so validateSaveSignature refuses any further action on this signature.
					DateTime dateTime = GetClientDateTime(DateTime.UtcNow);
					requestSignatureModel.SignatureDate = dateTime;
					requestSignatureModel.SignatureTime = dateTime.ToString("HH:mm:ss");
					requestSignatureModel.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dateTime);
					requestSignatureModel.UserCode = CurrentUser.UserCode;
					requestSignatureModel.Turn = (byte)Turn.Done;


					RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
					RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
					TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
					EmployeeRepository employeeRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
					EmployeeModel currentEmployee = employeeRepo.GetEmployeeByUserType(0,
						(int)EmpUserTypes.Employee, CurrentUser.UserCode);

					List<ResignationSendMailThread> lstMail = new List<ResignationSendMailThread>();
					List<EmployeeModel> mailingList = new List<EmployeeModel>();
					List<int> userIdzForDisclaimer = new List<int>();
					int nextUserId = 0;
					List<EmployeeModel> disclaimerMailingList = new List<EmployeeModel>();
					ResignationRequestModel resignationRequest = null;
					int nextSigId = 0;

					// Required joins an ambient transaction or starts a new one. A return or
					// exception before scope.Complete() disposes the scope uncompleted, which
					// rolls back the signature and disclaimer writes together.
					using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
					{
						// SaveSignature returns the user id of the next signer and outputs the
						// next signature's id. Later code treats a user id of 0 as no further
						// signer. An OperationResult above zero marks a successful write.
						nextUserId = repository.SaveSignature(requestSignatureModel, out nextSigId);
						if (repository.OperationResult > 0)
						{
							validate = true;
							// The request is reloaded with all its signatures, so its department
							// approval reflects this decision and the step numbers can be
							// compared.
							resignationRequest = repository.GetResignationRequestWithSig(requestSignatureModel.ResignationRequestCode);
							// Disclaimer signatures are created only when the flag is on, the
							// department approval is now Approved and the request has a disclaimer
							// track. If that creation fails, validate becomes false and
							// errorMessage is filled, so the scope is never completed.
							if (addDisclaimerRequestAfterResignationApproval && resignationRequest.DepartmentApproval == (byte)Approvel.Approved &&
								resignationRequest.DisclaimerTrackCode > 0)
							{
								validate = repository.SaveDisclaimerRequestSignatures(resignationRequest, true, ref errorMessage, ref disclaimerMailingList, ref userIdzForDisclaimer);
							}

							int? employeeUserId = employeeRepo.GetUserIdByEmployeeCode(resignationRequest.EmployeeCode);
							// Example: with signatures at steps 1, 2 and 3 and this signature at
							// step 3, maxStepNumber equals sigStepNumber. This decision therefore
							// closes the track, and the after-track recipients are checked.
							int maxStepNumber = resignationRequest.ResignationRequestSignatures.Select(x => x.StepNumber).Max();
							int sigStepNumber = resignationRequest.ResignationRequestSignatures
								.FirstOrDefault(x => x.ResignationRequestSignatureCode == requestSignatureModel.ResignationRequestSignatureCode)
								.StepNumber;

							if (maxStepNumber == sigStepNumber && requestType.SendEmailNotification)
							{
								TrackModel track = trackRepo.GetById(resignationRequest.TrackCode);
								if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
								{
									// SendEmailAfterTrackToUserTypes is a comma-separated list of
									// integer user types; "3,5" gives [3, 5]. A non-numeric entry
									// makes int.Parse throw, and the outer catch turns that into a
									// GeneralError reply.
									var trackMemberTypes = track.SendEmailAfterTrackToUserTypes.Split(Convert.ToChar(",")).Select(int.Parse).ToList();
									foreach (var trackMemberType in trackMemberTypes)
									{
										EmployeeModel trackMember = employeeRepo.GetEmployeeByUserType(resignationRequest.EmployeeCode,
											trackMemberType);
										// A listed user type with no matching employee for this
										// request's employee stops the save, unless the track
										// allows skipping. Returning here inside the scope rolls
										// the signature back.
										if (trackMember == null)
										{
											if (!track.SkippSendEmailAfterTrack)
											{
												return Json(new { success = false, responseText = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist });
											}
										}
									}
								}
							}
						}

						if (validate)
						{
							// send email
							int nextSignId = repository.GetSignatureStepNumber(nextSigId);
							lstMail.Add(new ResignationSendMailThread()
							{
								ResignationRequest = resignationRequest,
								RequestSignatureModel = requestSignatureModel,
								NextUserId = nextUserId,
								NextSignId = nextSigId,
								StepNumber = nextSignId,
								DisclaimerMailingList = disclaimerMailingList,
								UserIdzForDisclaimer = userIdzForDisclaimer,
								SignatureLink = GetSignatureLink((int)RequestType.ResignationRequest, resignationRequest.ResignationRequestCode ?? 0)
							});
							// Completing only after the mail item is queued means lstMail holds an
							// item exactly when the scope is completed.
							scope.Complete();
						}
					}
					// The side effects run only after the scope is disposed. Their order is: push
					// notifications (mobile request types only), hub refresh, audit log, then
					// emails.
					if (validate)
					{
						if (requestType.IsMobile)
							SendFirebaseNotification(lstMail);
						StartWorkFlowHub(RequestType.ResignationRequest);

						if (AppSettings.AuditingDataEnabled)
							LogDataLstSave(oldSignatures);
						if (requestType.SendEmailNotification)
							SendMailInThread(lstMail);
						errorMessage = ValidationMessageRes.SaveSuccessWithSendingEmail;
					}

					else
					{
						// A message already set by validation or by disclaimer creation is kept;
						// otherwise the generic failure message is reported.
						if (string.IsNullOrEmpty(errorMessage))
						{
							errorMessage = ValidationMessageRes.SaveFailed;
						}
					}
					return Json(new { success = validate, responseText = errorMessage });
				}

				return Json(new { success = false, responseText = ValidationMessageRes.SelectAnotherOption });
			}
			catch (Exception exc)
			{
				// Any exception is logged, and the caller then receives success false with
				// GeneralError.
				LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Save Resignation Request Signature Error");
			}

			return Json(new { success = false, responseText = ValidationMessageRes.GeneralError });

		}

		/// <summary>
		/// Returns an attachment inline from the branch's workflow folder. The path runs through a
		/// subfolder for the resignation request type padded to three digits, then a subfolder for
		/// the request code padded to seven digits (code 42 gives 0000042).
		/// </summary>
		public ActionResult ShowAttachementFile(int code, string filePath)
		{

			try
			{
				var directory = $"{CommonHelper.SelectedBranch.WorkFlowFolder}/{(int)RequestType.ResignationRequest:000}/";
				var folderPath = Server.MapPath(directory);
				string folderParentPath = System.IO.Path.Combine(folderPath, code.ToString("0000000"));
				// GetFullPath resolves any .. segments in filePath. The base path gets exactly one
				// trailing separator, so the StartsWith test accepts only files inside this
				// request's folder. A sibling such as 00000420 for code 42 fails the test, and any
				// such path yields empty content.
				var fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(folderParentPath, filePath));
				var basePath = System.IO.Path.GetFullPath(folderParentPath)
					.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
					+ System.IO.Path.DirectorySeparatorChar;
				if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
					return Content(string.Empty);

				// filePath is also used as the shown file name, and its extension picks the MIME
				// type.
				Response.AppendHeader("content-disposition", "inline; filename=" + filePath);
				return new FileContentResult(System.IO.File.ReadAllBytes(fullPath), MimeMapping.GetMimeMapping(filePath));
			}
			catch (Exception exc)
			{
				// A missing file or an I/O error is logged and yields empty content.
				LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Show Attachment File Error");
			}
			return Content(string.Empty);
		}

		#endregion

		#region Validation

		/// <summary>
		/// Checks a decision before it is saved and sets errorMessage on the first rule broken. An
		/// empty comment fails for Reject or Approved only when the request type marks it
		/// mandatory, and always fails for Inverse; Pending always fails. After that, the stored
		/// signature's Turn must be neither Done (already signed) nor Pending (not yet reached),
		/// and the signature must belong to the current user.
		/// </summary>
		private bool validateSaveSignature(ResignationRequestSignatureModel dto, ref string errorMessage)
		{
			if (dto.Approved == (byte)Approvel.Reject && string.IsNullOrEmpty(dto.SignatureComment))
			{
				RequestTypeRepository repository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
				bool isCommentMandatory = repository.CheckSignatureRefusedComentMandatory(RequestTypeInt);
				if (isCommentMandatory)
				{
					errorMessage = WFCommonRes.MsgSignatureRefusedComentMandatory;
					return false;
				}


			}
			// The Inverse and Pending branches are else-ifs of this condition. They are reached
			// whenever it is false, which always holds for those two values.
			if (dto.Approved == (byte)Approvel.Approved && string.IsNullOrEmpty(dto.SignatureComment))
			{
				RequestTypeRepository repository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
				bool isCommentMandatory = repository.CheckSignatureApprovedComentMandatory(RequestTypeInt);
				if (isCommentMandatory)
				{
					errorMessage = WFCommonRes.MsgSignatureApprovedComentMandatory;
					return false;
				}
			}
			else if (dto.Approved == (byte)Approvel.Inverse && string.IsNullOrEmpty(dto.SignatureComment))
			{
				errorMessage = WFCommonRes.SignatureCommentInverseRequired;
				return false;
			}
			else if (dto.Approved == (byte)Approvel.Pending)
			{
				errorMessage = WFCommonRes.ApprovedActionCantBePending;
				return false;
			}

			// The stored row, not the posted values, decides turn and ownership.
			ResignationRequestSignatureRepository repo = new ResignationRequestSignatureRepository(ConnectionString, CurrentLanguage);

			ResignationRequestSignatureModel existModel = repo.GetById(dto.ResignationRequestSignatureCode);
			if ((byte)Turn.Done == existModel.Turn)
			{
				errorMessage = WFCommonRes.SignatureActionTaken;
				return false;
			}
			else if ((byte)Turn.Pending == existModel.Turn)
			{
				errorMessage = WFCommonRes.SignatureNotPendingYourTurn;
				return false;
			}
			else if (existModel.UserCode != CurrentUser.UserCode)
			{
				errorMessage = WFCommonRes.SignatureNotPendingInThisUser;
				return false;
			}

			return true;
		}

		#endregion

		#region Multi_Save
		/// <summary>
		/// Bulk version of Save. JsonFilter binds the posted JSON array to the list. Each item is
		/// validated and saved in its own TransactionScope, so a failing item does not undo the
		/// others. Failures only set hasFail; afterwards notifications, audit and mail run once for
		/// all committed items.
		/// </summary>
		[HttpPost]
		[JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ResignationRequestSignatureModel>))]
		public ActionResult SaveResignationSignatureLst(List<ResignationRequestSignatureModel> lstRequestSignatureModel)
		{
			if (!CheckAuthorization((int)SubSystems.WFResignationRequestSignatureMultiSave))
				return View(UnAuthorized);

			// Read once for the whole batch; every item uses the same flag value.
			bool addDisclaimerRequestAfterResignationApproval = Convert.ToBoolean(CommonHelper.GetConfigParameter(DBConfigParameters.WFAddDisclaimerRequestAfterResignationApproval).ConfigValue);

			EmployeeRepository employeeRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
			EmployeeModel currentEmployee = employeeRepo.GetEmployeeByUserType(0,
				(int)EmpUserTypes.Employee, CurrentUser.UserCode);
			ResignationRequestSignatureRepository repository = new ResignationRequestSignatureRepository(ConnectionString, CurrentLanguage);

			List<ResignationRequestSignatureModel> oldReqSignatures = new List<ResignationRequestSignatureModel>();

			// GetAllByIdz takes the before-image of every signature on all posted requests in one
			// call.
			if (AppSettings.AuditingDataEnabled)
				oldReqSignatures.AddRange(repository.GetAllByIdz(lstRequestSignatureModel.Select(x => x.ResignationRequestCode).ToList()));

			int nextUserId = 0;
			// nextUserId and resignationRequest are reassigned for each item; each mail item
			// captures the values of its own iteration.
			ResignationRequestModel resignationRequest = null;
			RequestTypeRepository requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
			RequestTypeModel requestType = requestTypeRepo.GetById(RequestTypeInt);
			bool hasFail = false;
			// errorMessage is shared by all items, so it ends up holding the message of the last
			// item that set one.
			string errorMessage = string.Empty;
			List<ResignationSendMailThread> lstMail = new List<ResignationSendMailThread>();
			TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
			// userIdzForDisclaimer is declared once outside the loop and passed by ref to every
			// disclaimer save in the batch.
			List<int> userIdzForDisclaimer = new List<int>();
			foreach (var model in lstRequestSignatureModel)
			{
				try
				{
					// Pending items are skipped silently: they are not saved and do not count as
					// failures.
					if (model.Approved != (byte)Approvel.Pending)
					{
						// A failed validation marks the batch as failed and moves on without
						// touching the database.
						if (!validateSaveSignature(model, ref errorMessage))
						{
							hasFail = true;
							continue;
						}

						DateTime dateTime = GetClientDateTime(DateTime.UtcNow);
						model.SignatureDate = dateTime;
						model.SignatureTime = dateTime.ToString("HH:mm:ss");
						model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dateTime);
						model.UserCode = CurrentUser.UserCode;
						model.Turn = (byte)Turn.Done;

						bool validate = false;
						int nextSigId = 0;
						// Each item gets its own disclaimer mailing list, unlike
						// userIdzForDisclaimer.
						var mailingList = new List<EmployeeModel>();

						using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
						{
							nextUserId = repository.SaveSignature(model, out nextSigId);

							if (repository.OperationResult > 0)
							{
								resignationRequest = repository.GetResignationRequestWithSig(model.ResignationRequestCode);
								int? employeeUserId = employeeRepo.GetUserIdByEmployeeCode(resignationRequest.EmployeeCode);

								// Here the disclaimer step depends only on the flag and on the
								// department approval being Approved. When the step is not due,
								// validate is simply set to true.
								if (addDisclaimerRequestAfterResignationApproval && resignationRequest.DepartmentApproval == (byte)Approvel.Approved)
								{
									validate = repository.SaveDisclaimerRequestSignatures(resignationRequest, true, ref errorMessage, ref mailingList, ref userIdzForDisclaimer);
								}
								else
								{
									validate = true;
								}

							}

							// Unlike Save, a missing after-track recipient does not return. It
							// clears validate, so this item's scope is left uncompleted and rolled
							// back, and the loop continues.
							if (validate)
							{
								int maxStepNumber = resignationRequest.ResignationRequestSignatures.Select(x => x.StepNumber).Max();
								int sigStepNumber = resignationRequest.ResignationRequestSignatures
								.FirstOrDefault(x => x.ResignationRequestSignatureCode == model.ResignationRequestSignatureCode)
								.StepNumber;

								if (maxStepNumber == sigStepNumber && requestType.SendEmailNotification)
								{
									TrackModel track = trackRepo.GetById(resignationRequest.TrackCode);
									if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
									{
										var trackMemberTypes = track.SendEmailAfterTrackToUserTypes.Split(Convert.ToChar(",")).Select(int.Parse).ToList();
										foreach (var trackMemberType in trackMemberTypes)
										{
											EmployeeModel trackMember = employeeRepo.GetEmployeeByUserType(resignationRequest.EmployeeCode,
												trackMemberType);
											if (trackMember == null && !track.SkippSendEmailAfterTrack)
											{
												errorMessage = WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
												validate = false;
											}
										}
									}
								}

							}

							// Besides the resignation link, each item carries a disclaimer
							// signature link built from the same request code.
							if (validate)
							{
								// send email
								lstMail.Add(new ResignationSendMailThread()
								{
									ResignationRequest = resignationRequest,
									RequestSignatureModel = model,
									NextUserId = nextUserId,
									NextSignId = nextSigId,
									DisclaimerMailingList = mailingList,
									UserIdzForDisclaimer = userIdzForDisclaimer,
									SignatureLink = GetSignatureLink((int)RequestType.ResignationRequest, resignationRequest.ResignationRequestCode ?? 0),
									DisclaimerSignatureLink = GetSignatureLink((int)RequestType.DisclaimerRequest, resignationRequest.ResignationRequestCode ?? 0),
								});

								scope.Complete();
							}

						}
						// An item that did not commit, for whatever reason, counts as a failure.
						if (!validate)
							hasFail = true;
					}
				}

				catch (Exception exc)
				{
					// An exception in one item is logged and marks a failure; the loop goes on
					// with the next item.
					hasFail = true;
					LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error, "Save Resignation Request Signature Error");
				}
			}

			// A single-item batch reports its own error message with success false. Any larger
			// batch replies success true, with the partial-success message when any item failed.
			if (hasFail && lstRequestSignatureModel.Count == 1)
			{
				return Json(new { success = false, responseText = errorMessage });
			}
			else
			{
				// These run over whatever items were committed; an empty lstMail gives the push
				// and mail threads nothing to send.
				if (requestType.IsMobile)
					SendFirebaseNotification(lstMail);
				StartWorkFlowHub(RequestType.ResignationRequest);

				if (AppSettings.AuditingDataEnabled)
					LogDataLstSave(oldReqSignatures);

				if (requestType.SendEmailNotification)
					SendMailInThread(lstMail);

				if (hasFail)
				{
					return Json(new { success = true, responseText = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
				}
				else
					return Json(new { success = true, responseText = ValidationMessageRes.SaveSuccessWithSendingEmail });
			}
		}


		#endregion

		#region Mail

		/// <summary>
		/// Builds the email announcing the disclaimer request. It loads the template for the given
		/// code at the employee's level and fills a ResignationRequestFields with the resigning
		/// employee, the signer named by currEmployeeCode and disclaimerSignatureLink. It then
		/// renders the body and may append a name to the subject.
		/// </summary>
		private EmailTemplateModel GetEmailTemplateForRequest(string disclaimerSignatureLink, ResignationRequestModel model, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses,
		EmployeeRepository empRepository, EmailTemplateRepository emailTemplateRepo, int currEmployeeCode)
		{
			EmployeeModel employeeModel = empRepository.GetEmpInfoForEmailTemplate(model.EmployeeCode);
			EmployeeModel currentUser = empRepository.GetEmployeeName(currEmployeeCode);

			EmailTemplateModel emailTemplateModel;
			emailTemplateModel = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCodes,
			employeeModel.LevelCode.GetValueOrDefault(), null);

			string receiverUserNameAr = string.Empty;
			string receiverUserNameEn = string.Empty;

			// With several recipients, the receiver name becomes a generic all-recipients text in
			// both languages. Otherwise the first entry is used, so the list must not be empty;
			// the only caller checks Any() first.
			if (lstMailAddresses.Count > 1)
			{
				receiverUserNameAr = "جميعاً";
				receiverUserNameEn = "All";
			}
			else
			{
				receiverUserNameAr = lstMailAddresses[0].Arabic_Name;
				receiverUserNameEn = lstMailAddresses[0].English_Name;
			}

			ResignationRequestFields resignation = new ResignationRequestFields()
			{
				EmployeeName = employeeModel.English_Name,
				EmployeeNameAr = employeeModel.Arabic_Name,
				DepartmentName = employeeModel.DepartmentName,
				DepartmentNameAr = employeeModel.DepartmentNameAr,
				SectionName = employeeModel.SectionName,
				SectionNameAr = employeeModel.SectionNameAr,
				ResignationDate = model.ResignationDate.ToString("yyyy-MM-dd"),
				PositionName = employeeModel.PositionName,
				PositionNameAr = employeeModel.PositionNameAr,
				EmployeeCode = employeeModel.EmployeeCode.ToString(),
				SignatoryName = currentUser.English_Name,
				SignatoryNameAr = currentUser.Arabic_Name,
				ReceiverUserNameAr = receiverUserNameAr,
				ReceiverUserNameEn = receiverUserNameEn,
				SignatureLink = disclaimerSignatureLink
			};
			// RazorParse renders the template body using the fields object as its model.
			emailTemplateModel.Body = emailTemplateModel.Body.RazorParse(resignation);

			// SubjectAppendCode picks which employee name follows the subject after a space. Any
			// other code appends an empty string, leaving only the trailing space.
			if (emailTemplateModel.SubjectAppendCode.HasValue)
			{
				var subjectAppend = string.Empty;
				switch ((SubjectAppendItems)emailTemplateModel.SubjectAppendCode.Value)
				{
					case SubjectAppendItems.FirstName:
						subjectAppend = employeeModel.Arabic_Name;
						break;
					case SubjectAppendItems.FirstNameEn:
						subjectAppend = employeeModel.English_Name;
						break;
					default:
						break;
				}
				emailTemplateModel.Subject = emailTemplateModel.Subject + " " + subjectAppend;
			}
			return emailTemplateModel;
		}

		/// <summary>
		/// Sends every email for the committed signatures on a background thread, using connection,
		/// language, user and branch from dataThread, which is taken before the thread starts. For
		/// each item, once the department approval is Approved, it mails the after-track user types
		/// and the track's fixed address. It always mails the resigning employee, and mails the
		/// next signer when there is one. It also covers the creator, the in-app notice and the
		/// disclaimer mailing list.
		/// </summary>
		private void SendMailInThread(List<ResignationSendMailThread> resignationSendMailLst)
		{
			var dataThread = GetSendEmailDataThread();
			var thread = new System.Threading.Thread(
						t =>
						{
							try
							{
								EmployeeRepository empRepository = new EmployeeRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
								EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
								EmployeeModel currentEmployee = empRepository.GetEmployeeByUserType(0,
									(int)EmpUserTypes.Employee, dataThread.UserCode);

								TrackRepository trackRepo = new TrackRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
								LookupRepository lookupRepo = new LookupRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);

								foreach (var resignationRequestMail in resignationSendMailLst)
								{
									ResignationRequestModel resignationRequest = resignationRequestMail.ResignationRequest;
									ResignationRequestSignatureModel model = resignationRequestMail.RequestSignatureModel;
									string signatureLink = resignationRequestMail.SignatureLink;

									EmployeeModel createdEmployee = empRepository.GetEmployeeByUserType(0,
										(int)EmpUserTypes.Employee, resignationRequest.CreatedBy);

									// After-track mail goes out only once the department approval
									// is Approved. Here, user types with no matching employee are
									// simply skipped.
									if (resignationRequest.DepartmentApproval == (byte)Approvel.Approved)
									{
										TrackModel track = trackRepo.GetById(resignationRequest.TrackCode);
										if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
										{
											var trackMemberTypes = track.SendEmailAfterTrackToUserTypes.Split(Convert.ToChar(",")).Select(int.Parse).ToList();

											foreach (var trackMemberType in trackMemberTypes)
											{
												EmployeeModel trackMember = empRepository.GetEmployeeByUserType(resignationRequest.EmployeeCode,
													trackMemberType);
												if (trackMember != null)
												{
													// track.EmailUserTypeAfterTrackTemplateCode replaces
													// the decision-based template inside MailBody.
													var trackEmail = MailBody(signatureLink, resignationRequest, model.Approved, currentEmployee, trackMember, empRepository, emailTemplateRepo, track.EmailUserTypeAfterTrackTemplateCode);
													SendMail(trackMember, trackEmail, resignationRequest.TrackCode, resignationRequest.ResignationRequestCode ?? 0, dataThread);
												}
											}
										}

										// SendEmailAfterTrack holds a fixed address. A blank
										// EmployeeModel carries it to SendMail, and MailBody gets
										// no receiver, so the receiver names render empty.
										if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
										{
											EmployeeModel employee = new EmployeeModel();
											var trackEmail = MailBody(signatureLink, resignationRequest, model.Approved, currentEmployee, null, empRepository, emailTemplateRepo);
											employee.EMail = track.SendEmailAfterTrack;
											SendMail(employee, trackEmail, resignationRequest.TrackCode, resignationRequest.ResignationRequestCode ?? 0, dataThread);
										}
									}
									EmployeeModel employeeModel = empRepository.GetEmpMiniInfo(resignationRequest.EmployeeCode);
									var emplyeeEmail = MailBody(signatureLink, resignationRequest, model.Approved, currentEmployee, employeeModel, empRepository, emailTemplateRepo);
									SendMail(employeeModel, emplyeeEmail, resignationRequest.TrackCode, resignationRequest.ResignationRequestCode ?? 0, dataThread);

									if (resignationRequestMail.NextUserId != 0)
									{
										EmployeeModel nextemployee = empRepository.GetEmployeeByUserType(0,
													(int)EmpUserTypes.Employee, resignationRequestMail.NextUserId);
										// The next signer's mail uses the Pending template
										// whatever this decision was.
										var templateApprove = MailBody(signatureLink, resignationRequest, (byte)Approvel.Pending, currentEmployee, nextemployee, empRepository, emailTemplateRepo);
										SendMail(nextemployee, templateApprove, resignationRequest.TrackCode, resignationRequest.ResignationRequestCode ?? 0, dataThread);
									}

									int? employeeUserId = empRepository.GetUserIdByEmployeeCode(resignationRequest.EmployeeCode);
									// The creator gets separate rejection or approval mail only
									// when CreatedBy differs from the employee's own user id;
									// otherwise the employee mail above already reaches them.
									if (model.Approved == (byte)Approvel.Reject &&
									resignationRequest.CreatedBy != employeeUserId)
									{
										var templateReject = MailBody(signatureLink, resignationRequest, model.Approved, currentEmployee, createdEmployee, empRepository, emailTemplateRepo);
										SendMail(createdEmployee, templateReject, resignationRequest.TrackCode, resignationRequest.ResignationRequestCode ?? 0, dataThread);
									}

									if (resignationRequest.DepartmentApproval == (byte)Approvel.Approved
									&& model.Approved == (byte)Approvel.Approved
									&& resignationRequest.CreatedBy != employeeUserId)
									{
										var templateApprove = MailBody(signatureLink, resignationRequest, model.Approved, currentEmployee, createdEmployee, empRepository, emailTemplateRepo);
										SendMail(createdEmployee, templateApprove, resignationRequest.TrackCode, resignationRequest.ResignationRequestCode ?? 0, dataThread);
									}

									// The in-app notification goes to the employee's user once the
									// department decision is Approved or Reject, and only when the
									// employee has a user id above zero.
									if ((resignationRequest.DepartmentApproval == (byte)Approvel.Approved
									|| resignationRequest.DepartmentApproval == (byte)Approvel.Reject)
									&& employeeModel.UserId > 0)
									{
										var templateApprove = MailBody(signatureLink, resignationRequest, model.Approved, currentEmployee, createdEmployee, empRepository, emailTemplateRepo);
										SendWorkFlowNotificationToUser(GetClientDateTime(DateTime.UtcNow), (int)resignationRequest.ResignationRequestCode,
										templateApprove, employeeModel.UserId.GetValueOrDefault(), dataThread);
									}

									// This list is filled only when disclaimer signatures were
									// created during the save.
									if (resignationRequestMail.DisclaimerMailingList.Any())
									{
										EmailTemplateModel disclaimerEmailModel = GetEmailTemplateForRequest(resignationRequestMail.DisclaimerSignatureLink, resignationRequest, EmailTemplateCodes.DisclaimerRequestPending, resignationRequestMail.DisclaimerMailingList,
												empRepository, emailTemplateRepo, dataThread.CurrEmployeeCode);
										SendMailWithEmbeddedImagesAsync(RequestType.DisclaimerRequest, resignationRequest.DisclaimerTrackCode.GetValueOrDefault(), resignationRequestMail.DisclaimerMailingList,
											null, null, disclaimerEmailModel.Subject, disclaimerEmailModel.Body, resignationRequest.ResignationRequestCode ?? 0, dataThread);
									}
								}
							}
							catch (Exception errInSendMail)
							{
								// An exception ends the loop for all remaining items. It is logged
								// with the captured app connection, branch and user.
								LogInterface.WriteLogThread(errInSendMail.ToString(), LogInterface.LogCategory.Error,
									" Error Send Mail Thread ", dataThread.AppConnectionString,
									dataThread.BranchId, dataThread.UserCode);
							}

						});
			// IsBackground lets the process exit without waiting for this thread; the action
			// returns right after Start.
			thread.IsBackground = true;
			thread.Start();
		}
		/// <summary>
		/// Writes the audit trail on a background thread for each distinct request id in the
		/// before-image. It reloads the request and logs an Update for each signature, pairing old
		/// and new by signature code. It logs an Update of the department approval from 0 when a
		/// decision exists, and an Add for each disclaimer signature of the request.
		/// </summary>
		private void LogDataLstSave(List<ResignationRequestSignatureModel> oldSignatures)
		{
			var logDataThread = GetLogDataThread();
			// The repositories are built on the request thread from the controller's connection
			// settings and then used inside the thread.
			ResignationRequestRepository requestRepo = new ResignationRequestRepository(ConnectionString, CurrentLanguage);
			ResignationRequestSignatureRepository repo = new ResignationRequestSignatureRepository(ConnectionString, CurrentLanguage);
			DisclaimerRequestSignatureRepository repoDisclaimer = new DisclaimerRequestSignatureRepository(ConnectionString, CurrentLanguage);
			var resignationRequestIdLst = oldSignatures.Select(x => x.ResignationRequestCode).Distinct().ToList();


			var thread = new System.Threading.Thread(
					t =>
					{
						try
						{
							foreach (var id in resignationRequestIdLst)
							{
								var newRequest = requestRepo.GetResignationRequestWithSigById(id);
								var newSignatures = newRequest.ResignationRequestSignatures;
								List<LoggingModel> auditList = new List<LoggingModel>();

								foreach (var newEntity in newSignatures)
								{
									// Single throws unless exactly one before-image matches. The
									// catch then logs the error and stops auditing all remaining
									// requests.
									var oldEntity = oldSignatures.Single(p => p.ResignationRequestSignatureCode == newEntity.ResignationRequestSignatureCode);

									auditList.Add(new LoggingModel
									{
										Remarks = "Updating Resignation request Signatures",
										RemarksAr = "تعديل اعتمادات طلب الإستقالة    ",
										AuditType = AuditTypes.Update,
										OldEntity = oldEntity,
										NewEntity = newEntity
									});
								}

								// The old DepartmentApproval is written as 0 rather than read, so
								// any non-zero status is logged as a change from 0.
								if (newRequest.DepartmentApproval != 0)
								{

									auditList.Add(new LoggingModel
									{
										Remarks = "Updating Resignation request Signatures",
										RemarksAr = "تعديل اعتمادات طلب الإستقالة    ",
										AuditType = AuditTypes.Update,
										OldEntity = new ResignationRequestModel { ResignationRequestCode = id, DepartmentApproval = 0 },
										NewEntity = new ResignationRequestModel { ResignationRequestCode = id, DepartmentApproval = newRequest.DepartmentApproval }
									});

								}

								// All disclaimer signatures currently on the request are logged as
								// Add entries with no old entity.
								var newDisclaimerRequestSignatures = repoDisclaimer.GetAll(id);
								foreach (var newDisclaimerRequest in newDisclaimerRequestSignatures)
								{
									auditList.Add(new LoggingModel
									{
										Remarks = "Add Disclaimer From Resignation  Signatures",
										RemarksAr = "إضافة اعتمادات طلب إخلاء طرف من الإستقالة ",
										AuditType = AuditTypes.Add,
										OldEntity = null,
										NewEntity = newDisclaimerRequest
									});


								}
								if (auditList.Count > 0)
									LogAsyncThread(logDataThread.HttpContext, logDataThread.UserCode, SystemMenus.ResignationRequest, auditList,
									logDataThread.ConnectionString, logDataThread.LoggingConnectionString, logDataThread.AppConnectionString,
									logDataThread.BranchId);
							}
						}
						catch (Exception exc)
						{
							LogInterface.WriteLogThread(exc.ToString(), LogInterface.LogCategory.Error,
						 "Log Data Error from Menu : ResignationRequestSignature", logDataThread.AppConnectionString, logDataThread.BranchId, logDataThread.UserCode);
						}
					});
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Chooses the resignation email template by the decision byte: Pending, Approved and
		/// Reject each map to their own template code at the employee's level. Any other value
		/// keeps a new, empty EmailTemplateModel. A given afterTrackEmailTemplateCode replaces that
		/// choice and is loaded by id. The body is rendered from GetTemplateFields.
		/// </summary>
		private EmailTemplateModel MailBody(string signatureLink, ResignationRequestModel resignationRequest, byte emptype, EmployeeModel signatoryEmployee,
		EmployeeModel receiverUser, EmployeeRepository empRepository, EmailTemplateRepository emailTemplateRepo, int? afterTrackEmailTemplateCode = default)
		{
			EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(resignationRequest.EmployeeCode);

			EmailTemplateModel emailTemplate = new EmailTemplateModel();
			switch (emptype)
			{
				case (byte)Approvel.Pending:
					emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.ResignationRequestSignedEmp, employee.LevelCode.GetValueOrDefault(), null);
					break;
				case (byte)Approvel.Approved:
					emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.ResignationRequestSignedDepManager, employee.LevelCode.GetValueOrDefault(), null);
					break;
				case (byte)Approvel.Reject:
					emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.ResignationRequestSignedHr, employee.LevelCode.GetValueOrDefault(), null);
					break;
			}
			if (afterTrackEmailTemplateCode.HasValue)
			{
				emailTemplate = emailTemplateRepo.GetById(afterTrackEmailTemplateCode.GetValueOrDefault());
			}
			var emailParameters = GetTemplateFields(signatureLink, resignationRequest, signatoryEmployee, receiverUser, employee);

			emailTemplate.Body = emailTemplate.Body.RazorParse(emailParameters);

			// Same subject rule as in GetEmailTemplateForRequest: FirstName appends the Arabic
			// name, FirstNameEn the English one, after a space.
			if (emailTemplate.SubjectAppendCode.HasValue)
			{
				var subjectAppend = string.Empty;
				switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
				{
					case SubjectAppendItems.FirstName:
						subjectAppend = employee.Arabic_Name;
						break;
					case SubjectAppendItems.FirstNameEn:
						subjectAppend = employee.English_Name;
						break;
					default:
						break;
				}
				emailTemplate.Subject = emailTemplate.Subject + " " + subjectAppend;
			}
			return emailTemplate;
		}

		/// <summary>
		/// Wraps one recipient in a list for SendMailWithEmbeddedImagesAsync, tagged with the
		/// resignation request type, the track and the request id. dataThread supplies the
		/// connection details when this is called from a background thread.
		/// </summary>
		private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, int trackId, long ResignationRequestId, SendEmailDataThread dataThread = null)
		{
			List<EmployeeModel> lstEmployee = new List<EmployeeModel>() { employee };
			SendMailWithEmbeddedImagesAsync(RequestType.ResignationRequest, trackId, lstEmployee, null, null,
			emailTemplate.Subject, emailTemplate.Body, ResignationRequestId, dataThread);
		}
		#endregion
		#region FirebaseNotification

		/// <summary>
		/// Sends the firebase notifications of the signed requests in a background thread
		/// </summary>
		private void SendFirebaseNotification(List<ResignationSendMailThread> resignationSendMailLst)
		{

			// Read once on the request thread before the thread starts; the thread uses this
			// captured value for every item.
			var addDisclaimerRequestAfterResignationApproval = Convert.ToBoolean(CommonHelper.GetConfigParameter(DBConfigParameters.WFAddDisclaimerRequestAfterResignationApproval).ConfigValue);

			// One notification object is reused for every item, and its fields are overwritten on
			// each iteration before it is sent.
			FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel();
			firebaseNotification.RequestType = (int)RequestType.ResignationRequest;
			firebaseNotification.ConnectionString = ConnectionString;
			firebaseNotification.CurrentLanguage = CurrentLanguage;
			firebaseNotification.CurrentUserCode = CurrentUser.UserCode;

			// A second object carries the disclaimer pushes, with its own request type, track and
			// template code.
			FirebaseNotificationCommenModel firebaseNotificationForDisclaimer = new FirebaseNotificationCommenModel();
			firebaseNotificationForDisclaimer.ConnectionString = ConnectionString;
			firebaseNotificationForDisclaimer.CurrentLanguage = CurrentLanguage;
			firebaseNotificationForDisclaimer.CurrentUserCode = CurrentUser.UserCode;
			var dataThread = GetSendEmailDataThread();

			var thread = new System.Threading.Thread(
						t =>
						{
							try
							{
							// notificationType starts at 0 and keeps its last assigned value. An
							// item that matches none of the branches below is therefore sent with
							// the previous item's template code.
							int notificationType = 0;
							foreach (var resignationRequestMail in resignationSendMailLst)
							{
								firebaseNotification.NextUserId = resignationRequestMail.NextUserId;
								firebaseNotification.AddBy = resignationRequestMail.ResignationRequest.CreatedBy;
								firebaseNotification.EmployeeCode = resignationRequestMail.ResignationRequest.EmployeeCode;
								firebaseNotification.RequestDate = resignationRequestMail.ResignationRequest.CreationDate;
								firebaseNotification.TrackCode = resignationRequestMail.ResignationRequest.TrackCode;
								firebaseNotification.MailingList = resignationRequestMail.DisclaimerMailingList;

								firebaseNotification.NotificationTemplateCode = notificationType;
								// No next signer and no rejection means the track is finished,
								// which selects the all-approved template. Otherwise the decision
								// byte is compared with the raw values 1 and 2 to pick the
								// approved or refused template.
								if (resignationRequestMail.NextUserId == 0 && resignationRequestMail.RequestSignatureModel.Approved != (byte)Approvel.Reject)
								{
									firebaseNotification.NotificationTemplateCode = notificationType = (int)FirebaseNotificationTemplate.ResignationRequestApprovedAll;
								}
								else
								if (resignationRequestMail.RequestSignatureModel.Approved == 1)
								{
									firebaseNotification.NotificationTemplateCode = notificationType = (int)FirebaseNotificationTemplate.ResignationRequestApproved;
								}

								else if (resignationRequestMail.RequestSignatureModel.Approved == 2)
								{
									firebaseNotification.NotificationTemplateCode = notificationType = (int)FirebaseNotificationTemplate.ResignationRequestRefused;
								}
								// RequestStatus is Pending while a next signer exists and this
								// signer's decision otherwise. SignatureId and StepNumber come
								// from the next signature stored in the mail item.
								firebaseNotification.FirebaseRequestDataModel = new FirebaseRequestDataModel()
								{
									RequestId = resignationRequestMail.ResignationRequest.ResignationRequestCode.GetValueOrDefault(),
									SignatureId = resignationRequestMail.NextSignId,
									StepNumber = resignationRequestMail.StepNumber,
									RequestStatus = resignationRequestMail.NextUserId > 0 ? (byte)Approvel.Pending :
											resignationRequestMail.RequestSignatureModel.Approved,
									RequestType = (int)RequestType.ResignationRequest
								};

								firebaseNotification.SignatureLink = resignationRequestMail.SignatureLink;
								// GetNotificationFieldForRequest reads NotificationTemplateCode,
								// RequestType, NextUserId and SignatureLink from this object, so
								// all four must be set before this call.
								firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(resignationRequestMail.ResignationRequest, firebaseNotification);
								SendFirebaseNotificationSig(firebaseNotification);



								// A disclaimer push follows only when the flag is on and the
								// department approval is Approved. It targets the first disclaimer
								// signature at step 1.
								if (addDisclaimerRequestAfterResignationApproval &&
								resignationRequestMail.ResignationRequest.DepartmentApproval == (byte)Approvel.Approved)
								{
									//send firebase notification to employees in disclaimer maillist
									DisclaimerRequestSignatureRepository repo = new DisclaimerRequestSignatureRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
									long sigId = repo.GetDisclaimerSignatureIdForNotificationFirstSign(resignationRequestMail.ResignationRequest.ResignationRequestCode.GetValueOrDefault());
									firebaseNotificationForDisclaimer.UserIdz = resignationRequestMail.UserIdzForDisclaimer;
									firebaseNotificationForDisclaimer.RequestType = (int)RequestType.DisclaimerRequest;
									firebaseNotificationForDisclaimer.TrackCode = resignationRequestMail.ResignationRequest.DisclaimerTrackCode.GetValueOrDefault();
									firebaseNotificationForDisclaimer.MailingList = resignationRequestMail.DisclaimerMailingList;
									firebaseNotificationForDisclaimer.NotificationTemplateCode = (int)FirebaseNotificationTemplate.DisclaimerRequestPending;
									firebaseNotificationForDisclaimer.MobileNotificationTemplateModel = GetNotificationFieldForRequest(resignationRequestMail.ResignationRequest, firebaseNotificationForDisclaimer);
									firebaseNotificationForDisclaimer.SignatureLink = resignationRequestMail.DisclaimerSignatureLink;
									firebaseNotificationForDisclaimer.FirebaseRequestDataModel = new FirebaseRequestDataModel()
									{
										RequestId = resignationRequestMail.ResignationRequest.ResignationRequestCode.GetValueOrDefault(),
										SignatureId = sigId,
										StepNumber = 1,
										RequestType = (int)RequestType.DisclaimerRequestSignature
									};
									// base. makes explicit that the base controller's sender
									// taking one notification model is called, not this class's
									// method of the same name.
									base.SendFirebaseNotification(firebaseNotificationForDisclaimer);
								}
							}
							}
							catch (Exception errInNotification)
							{
								// Any exception stops the pushes for the remaining items and is
								// logged with the captured connection, branch and user.
								LogInterface.WriteLogThread(errInNotification.ToString(), LogInterface.LogCategory.Error,
									" Error Send Firebase Notification Thread ", dataThread.AppConnectionString,
									dataThread.BranchId, dataThread.UserCode);
							}
						});
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Loads the mobile template for the notification type and request type, and renders its
		/// English and Arabic bodies with the same fields the emails use. The receiver is the next
		/// signer when NextUserId is set, otherwise the resigning employee. The signer is the
		/// employee of CurrentUserCode.
		/// </summary>
		private MobileNotificationTemplateModel GetNotificationFieldForRequest(ResignationRequestModel resignationRequest,
		FirebaseNotificationCommenModel firebaseNotification)
		{
			EmployeeRepository empRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
			EmployeeModel employee = empRepository.GetEmpInfoForEmailTemplate(resignationRequest.EmployeeCode);

			EmployeeModel signatoryEmployee = empRepository.GetEmployeeByUserType(0,
				(int)EmpUserTypes.Employee, firebaseNotification.CurrentUserCode);
			EmployeeModel createdEmployee = empRepository.GetEmpMiniInfo(resignationRequest.EmployeeCode);

			MobileNotificationTemplateRepository mobileNotificationTemplateRepository = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
			MobileNotificationTemplateModel notificationTemplate = mobileNotificationTemplateRepository.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode,
			firebaseNotification.RequestType);

			EmployeeModel receiveUser;
			if (firebaseNotification.NextUserId != 0)
			{
				receiveUser = empRepository.GetEmployeeByUserType(0,
				(int)EmpUserTypes.Employee, firebaseNotification.NextUserId);
			}
			else
			{
				receiveUser = employee;
			}

			var emailParameters = GetTemplateFields(firebaseNotification.SignatureLink, resignationRequest, signatoryEmployee, receiveUser, employee);
			notificationTemplate.Body = notificationTemplate.Body.RazorParse(emailParameters);
			notificationTemplate.Arabic_Body = notificationTemplate.Arabic_Body.RazorParse(emailParameters);

			return notificationTemplate;
		}

		/// <summary>
		/// Field set shared by the email and mobile templates, with the resignation date as
		/// yyyy-MM-dd. A null signer or receiver yields empty names, while employee is read without
		/// a null check.
		/// </summary>
		private static ResignationRequestFields GetTemplateFields(string signatureLink, ResignationRequestModel resignationRequest, EmployeeModel signatoryEmployee,
		EmployeeModel receiverUser, EmployeeModel employee)
		{
			return new ResignationRequestFields()
			{
				EmployeeName = employee.English_Name,
				EmployeeNameAr = employee.Arabic_Name,
				DepartmentName = employee.DepartmentName,
				DepartmentNameAr = employee.DepartmentNameAr,
				SectionName = employee.SectionName,
				SectionNameAr = employee.SectionNameAr,
				ResignationDate = resignationRequest.ResignationDate.ToString("yyyy-MM-dd"),
				PositionName = employee.PositionName,
				PositionNameAr = employee.PositionNameAr,
				EmployeeCode = employee.EmployeeCode.ToString(),
				SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
				SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
				ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
				ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
				SignatureLink = signatureLink

			};
		}

		#endregion

	}
}
