/*
 * Drives the signing step of requisition form requests in the workflow area. Index and
 * RequisitionFormRequest_Read list the requests waiting on the current user's signature, caching
 * the list in TempData. The GET Save builds the signing partial view and remembers whether the
 * request's track is ordered. The POST Save and SavePurchasesSignatureLst validate and store one
 * or many signatures, then send notification emails through MailBody and SendMail. When auditing
 * is enabled, LogData writes before-and-after audit records on a background thread.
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
using Models.Recruitment;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SSTArchitectureBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using DALTATO = SST.Integration;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
	public class RequisitionFormRequestSignatureController : WorkFlowBaseController
	{
		/// <summary>
		/// Fixes this controller to one request type, so every repository lookup and email call
		/// uses the requisition form type without taking it as a parameter.
		/// </summary>
		private const RequestType RequestTypeEnum = RequestType.RequisitionFormRequest;
		private const int RequestTypeInt = (int)RequestType.RequisitionFormRequest;

		/// <summary>
		/// Set by Index to false and by the GET Save from the request's track; the POST Save reads
		/// it to decide whether a Return reply needs the extra mark-as-pending permission. Peek
		/// reads the value without marking it for removal, so it survives later requests; it
		/// defaults to false when absent.
		/// </summary>
		private bool RequestTrackIsOrdered
		{
			get { return (bool)(TempData.Peek("RequestTrackIsOrdered") ?? false); }
			set { TempData["RequestTrackIsOrdered"] = value; }
		}

		//create session for transactions list
		private List<MasterRequestsModel> RequisitionFormRequestSignaturesList
		{
			// Holds the last loaded signature list across grid paging requests; Peek keeps the
			// entry alive after each read, and an absent entry yields an empty list.
			get { return (List<MasterRequestsModel>)(TempData.Peek("RequisitionFormRequestSignaturesList") ?? new List<MasterRequestsModel>()); }
			set { TempData["RequisitionFormRequestSignaturesList"] = value; }
		}

		[Audit]
		public ActionResult Index()
		{
			// Loads the request type so the view knows whether a comment is required when refusing
			// or approving, before any signature is posted.
			RequestTypeRepository repo = new RequestTypeRepository(ConnectionString, CurrentLanguage);
			RequestTypeModel model = repo.GetById(RequestTypeInt);
			ViewBag.SignatureRefusedComentMandatory = model.SignatureRefusedComentMandatory;
			ViewBag.SignatureApprovedComentMandatory = model.SignatureApprovedCommentMandatory;
			// Clears any ordered-track flag left in TempData by an earlier signing screen.
			RequestTrackIsOrdered = false;
			return CommonHelper.CheckAuthorization((int)NavigationMenuItems.Wf_RequisitionFormRequestSignatureIndex) ? View() : View(UnAuthorized);
		}

		public ActionResult RequisitionFormRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
		{
			// The list is reloaded from the database only for the first grid page or an explicit
			// search; later pages are sliced from the cached list, so paging never sees rows added
			// after that load.
			if (request.Page == 1 || isSearch == true)
			{
				// The user and request type are always overwritten on the server, so a
				// client-supplied search cannot list another user's signatures.
				searchModel.SrchUserId = CurrentUser.UserCode;
				searchModel.SrchRequestType = RequestTypeInt;
				StoreTransactionRequestsRepository repo = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
				RequisitionFormRequestSignaturesList = repo.GetRequestSignaturesByUser(searchModel);

			}
			// ToDataSourceResult applies the grid's paging, sorting and filtering in memory to the
			// cached list.
			return Json(RequisitionFormRequestSignaturesList.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
		}

		/// <summary>
		/// id is the signature row and requestId the master request; both are carried into the
		/// model the partial view posts back.
		/// </summary>
		public ActionResult Save(int id, int requestId)
		{
			if (!CommonHelper.CheckAuthorization((int)NavigationMenuItems.Wf_RequisitionFormRequestSignatureEdit))
				return View(UnAuthorized);
			MasterRequestsSignatureModel model = new MasterRequestsSignatureModel
			{
				MasterRequestSignatureCode = id,
				MasterRequestCode = requestId
			};
			StoreTransactionRequestsRepository repo = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
			MasterRequestsModel purchasesRequestModel = repo.GetById(requestId);
			// For a request with a positive MainType, the transaction details are taken from the
			// parent request, and the parent navigation is cleared once they are copied.
			if (purchasesRequestModel != null && purchasesRequestModel.MainType > 0)
			{
				purchasesRequestModel.WF_StoreTransactionRequests = purchasesRequestModel.ParentRequestNavigation.WF_StoreTransactionRequests;
				purchasesRequestModel.ParentRequestNavigation = null;
			}
			CommonRepository commonRepository = new CommonRepository(ConnectionString, CurrentLanguage);
			// Dereferences the request without a null check, so an unknown requestId ends in an
			// exception here.
			purchasesRequestModel.WF_StoreTransactionRequests.WF_StoreTransactionRequestsDetails.ForEach(p =>
			{
				// Each detail's back-reference to its header is cleared, and its item and unit
				// names are filled in the current language, with one item lookup and one unit
				// lookup per detail row.
				p.WF_StoreTransactionRequests = null;
				var item = commonRepository.GetItem(p.ItemCode);
				// The unit shown is the item's default unit; a null default unit code becomes 0
				// through GetValueOrDefault.
				var units = commonRepository.GetAllUnits(item.DefaultItemUnitCode.GetValueOrDefault());
				p.ItemName = CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name;
				p.UnitName = CurrentLanguage == Languages.Arabic ? units.Arabic_Name : units.Name;
			});
			// Finds the signature being edited among the request's signatures; if none matches,
			// the step number falls back to 0 and the return comment to null.
			MasterRequestsSignatureModel masterrequestSignatureModel = purchasesRequestModel.WF_MasterRequestsSignature.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
			model.StepNumber = masterrequestSignatureModel?.StepNumber ?? 0;
			model.SignatureCommentInverse = masterrequestSignatureModel?.SignatureCommentInverse;
			purchasesRequestModel.CreatedByUser = CurrentLanguage == Languages.Arabic ? purchasesRequestModel.CreationSecurityUser.Arabic_Name : purchasesRequestModel.CreationSecurityUser.Name;
			var InvStoreModel = commonRepository.GetStoreById(purchasesRequestModel.WF_StoreTransactionRequests.StoreCode);

			ViewBag.StoreName = CurrentLanguage == Languages.Arabic ? InvStoreModel.Arabic_Name : InvStoreModel.Name;
			ViewBag.RequestModel = purchasesRequestModel;
			// Saved for the POST Save, which reads it to check the Return reply on ordered tracks.
			RequestTrackIsOrdered = purchasesRequestModel.WF_Track.IsOrdered;
			RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
			RequestTypeModel typeModel = requestTypeRepository.GetById(RequestTypeInt);
			ViewBag.SignatureApprovedCommentMandatory = typeModel.SignatureApprovedCommentMandatory;
			ViewBag.SignatureRefusedComentMandatory = typeModel.SignatureRefusedComentMandatory;

			return PartialView(model);
		}

		/// <summary>
		/// Returns false with a resource message in errorMessage at the first rule broken. The
		/// reply rules are checked first; the stored signature row must then have a Turn other than
		/// 1 or 2 and belong to the current user.
		/// </summary>
		private bool validateSaveSignature(MasterRequestsSignatureModel dto, ref string errorMessage)
		{
			// A refusal without a comment is blocked only when the request type makes refusal
			// comments mandatory; that setting is read fresh from the database on every call.
			if (dto.Approved == (byte)RequestSignatureReply.Rejected && string.IsNullOrEmpty(dto.SignatureComment))
			{
				RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
				bool mandatory = requestTypeRepository.CheckSignatureRefusedComentMandatory(RequestTypeInt);
				if (mandatory)
				{
					errorMessage = WFCommonRes.MsgSignatureRefusedComentMandatory;
					return false;
				}
			}
			// An approval without a comment is blocked only if approval comments are mandatory.
			// Any reply that is not an approval with an empty comment goes to the else branch,
			// which requires a comment for Return and rejects a None reply.
			if (dto.Approved == (byte)RequestSignatureReply.Approved && string.IsNullOrEmpty(dto.SignatureComment))
			{
				RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
				bool mandatory = requestTypeRepository.CheckSignatureApprovedComentMandatory(RequestTypeInt);
				if (mandatory)
				{
					errorMessage = WFCommonRes.MsgSignatureApprovedComentMandatory;
					return false;
				}
			}
			else
			{
				if (dto.Approved == (byte)RequestSignatureReply.Return && string.IsNullOrEmpty(dto.SignatureComment))
				{
					errorMessage = WFCommonRes.SignatureCommentInverseRequired;
					return false;
				}
				if (dto.Approved == (byte)RequestSignatureReply.None)
				{
					errorMessage = WFCommonRes.ApprovedActionCantBePending;
					return false;
				}
			}

			MasterRequestsSignatureRepository repo = new MasterRequestsSignatureRepository(ConnectionString, CurrentLanguage);
			// The stored row, not the posted one, decides the Turn and owner checks, so a stale or
			// altered form cannot sign a row that is already done or belongs to someone else.
			var db = repo.GetSignaturesById(dto.MasterRequestSignatureCode);

			// Turn 1 is the value Save writes when a signature is done, so a repeat post for the
			// same row is stopped here.
			if (db.Turn == 1)
			{
				errorMessage = WFCommonRes.SignatureActionTaken;
				return false;
			}
			if (db.Turn == 2)
			{
				errorMessage = WFCommonRes.SignatureNotPendingYourTurn;
				return false;
			}
			if (db.UserCode != CurrentUser.UserCode)
			{
				errorMessage = WFCommonRes.SignatureNotPendingInThisUser;
				return false;
			}
			return true;
		}

		[HttpPost]
		public ActionResult Save(MasterRequestsSignatureModel model)
		{
			if (!CommonHelper.CheckAuthorization((int)NavigationMenuItems.Wf_RequisitionFormRequestSignatureSave))
				return View(UnAuthorized);
			// A Return reply on a track whose steps are ordered needs the mark-as-pending
			// permission in addition to the save permission.
			if (!CommonHelper.CheckAuthorization((int)NavigationMenuItems.Wf_RequisitionFormRequestSignaturesMarkAsPending) && model.Approved == (byte)RequestSignatureReply.Return && RequestTrackIsOrdered)
				return View(UnAuthorized);
			try
			{
				// Checked before validateSaveSignature so a None reply gets the
				// select-another-option message instead of the validator's message.
				if (model.Approved == (byte)RequestSignatureReply.None)
				{
					return Json(new KeyValuePair<bool, string>(false, ValidationMessageRes.SelectAnotherOption));
				}
				string errorMessage = string.Empty;
				if (!validateSaveSignature(model, ref errorMessage))
				{
					return Json(new KeyValuePair<bool, string>(false, errorMessage));
				}
				StoreTransactionRequestsRepository repo = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
				List<MasterRequestsSignatureModel> oldSignatures = new List<MasterRequestsSignatureModel>();
				// The signatures are snapshotted before saving so LogData can pair each old row
				// with its updated version.
				if (AppSettings.AuditingDataEnabled)
					oldSignatures.AddRange(repo.GetAll(model.MasterRequestCode));
				// Date, time and Hijri date all come from one client-local timestamp, so the three
				// fields always agree.
				var now = GetClientDateTime(DateTime.UtcNow);
				model.SignatureDate = now;
				model.SignatureTime = now.ToString("HH:mm:ss");
				model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(now, 0);
				model.UserCode = CurrentUser.UserCode;
				// Turn 1 marks the row as done, which validateSaveSignature later uses to refuse a
				// second answer.
				model.Turn = 1; // Done
				RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
				RequestTypeModel requestTypeModel = requestTypeRepository.GetById(RequestTypeInt);
				TrackRepository trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
				MasterRequestsModel requestModel = repo.GetById(model.MasterRequestCode);
				// Compares the step being signed with the highest step of the request; for steps
				// 1, 2 and 3, signing step 3 is the final step and triggers the user-type emails
				// below.
				int maxStep = requestModel.WF_MasterRequestsSignature.Select(x => x.StepNumber).Max();
				// FirstOrDefault is dereferenced directly, so a signature code missing from the
				// request throws and ends in the GeneralError response.
				int approvedStep = requestModel.WF_MasterRequestsSignature.FirstOrDefault(x => x.MasterRequestSignatureCode == model.MasterRequestSignatureCode).StepNumber;

				// These final-step emails are sent before SaveSignature runs, so they go out even
				// if the save later fails.
				if (maxStep == approvedStep && requestTypeModel.SendEmailNotification)
				{
					TrackModel trackDetailsModel = trackRepository.GetById(requestModel.TrackCode);
					if (!string.IsNullOrEmpty(trackDetailsModel.SendEmailAfterTrackToUserTypes))
					{
						EmployeeRepository empRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
						EmployeeModel loggedEmployee = empRepo.GetEmployeeByUserType((int)EmployeeCodes.Employee, (int)UserTypes.Employee, CurrentUser.UserCode);
						// The track stores user types as a comma-separated list; for example "3,5"
						// becomes [3, 5]. A non-numeric entry makes int.Parse throw, which the
						// outer catch turns into GeneralError.
						List<int> userTypes = trackDetailsModel.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
						foreach (int userTypeCode in userTypes)
						{
							int employeeCode = empRepo.GetEmployeeCodeByUserId(requestModel.CreatedBy);
							EmployeeModel receiver = empRepo.GetEmployeeByUserType(employeeCode, userTypeCode, null);
							// Unless the track allows skipping, a user type with no matching
							// employee stops the save before anything is written; user types
							// earlier in the list may already have been mailed.
							if (receiver == null && !trackDetailsModel.SkippSendEmailAfterTrack)
							{
								return Json(new KeyValuePair<bool, string>(false, WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist));
							}
							if (receiver != null)
							{
								EmailTemplateModel emailTemplate = MailBody(requestModel, model.Approved, loggedEmployee, receiver, trackDetailsModel.EmailUserTypeAfterTrackTemplateCode);
								SendMail(receiver, emailTemplate, requestModel);
							}
						}
					}
				}

				int nextSignatoryAssistEmployeeCode = 0;
				// SaveSignature's return value is used below as the code of the employee to notify
				// next; 0 means there is no next signatory. The out value is not used afterwards.
				int res = repo.SaveSignature(model, RequestType.RequisitionFormRequest, out nextSignatoryAssistEmployeeCode);
				// Success is judged by the repository's OperationResult, not by the returned
				// value.
				if (repo.OperationResult > 0)
				{
					// Notifies connected workflow clients only after a successful save.
					StartWorkFlowHub(RequestType.RequisitionFormRequest);
					EmployeeRepository empRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
					EmployeeModel LoginEmployee = empRepo.GetEmployeeByUserType((int)EmployeeCodes.Employee, (int)UserTypes.Employee, CurrentUser.UserCode);

					// The request is reloaded after saving so that DepartmentApproval and the
					// other fields reflect the stored signature.
					MasterRequestsModel RequestModel = repo.GetById(model.MasterRequestCode);
					
					// The requester is mailed about every saved reply; the rejected and final
					// approved branches below can mail them again about the same reply.
					if (requestTypeModel.SendEmailNotification)
					{
						 EmployeeModel RequestEmployee = empRepo.GetEmployeeByUserType((int)EmployeeCodes.Employee, (int)UserTypes.Employee, RequestModel.CreatedBy);
						EmailTemplateModel emailTemplate = MailBody(RequestModel, model.Approved, LoginEmployee, RequestEmployee);
						SendMail(RequestEmployee, emailTemplate, RequestModel);
					}


					// A DepartmentApproval of 1 on the reloaded request sends the track's
					// after-track emails: one to the fixed address stored on the track, and one to
					// each configured user type.
					if (RequestModel.DepartmentApproval == 1)
					{
						TrackModel trackDetailsModel = trackRepository.GetById(RequestModel.TrackCode);
						if (!string.IsNullOrEmpty(trackDetailsModel.SendEmailAfterTrack))
						{
							// A bare EmployeeModel carrying only the track's email address serves
							// as the receiver, because SendMail takes employees.
							EmployeeModel emp = new EmployeeModel();
							EmailTemplateModel emailTemplate = MailBody(RequestModel, model.Approved, LoginEmployee, null, trackDetailsModel.EmailAfterTrackTemplateCode);
							emp.EMail = trackDetailsModel.SendEmailAfterTrack;
							SendMail(emp, emailTemplate, RequestModel);
						}
						if (!string.IsNullOrEmpty(trackDetailsModel.SendEmailAfterTrackToUserTypes))
						{
							List<int> userTypes = trackDetailsModel.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
							foreach (int userTypeCode in userTypes)
							{
								int employeeCode = empRepo.GetEmployeeCodeByUserId(RequestModel.CreatedBy);
								// In this loop a missing employee is not checked, so a null
								// receiver is passed to MailBody and SendMail.
								EmployeeModel emp = empRepo.GetEmployeeByUserType(employeeCode, userTypeCode, null);
								EmailTemplateModel emailTemplate = MailBody(RequestModel, model.Approved, LoginEmployee, emp);
								SendMail(emp, emailTemplate, RequestModel);
							}
						}
					}
					if (model.Approved == (byte)RequestSignatureReply.Rejected)
					{
						if (requestTypeModel.SendEmailNotification)
						{
							EmployeeModel RequestEmployee = empRepo.GetEmployeeByUserType((int)EmployeeCodes.Employee, (int)UserTypes.Employee, RequestModel.CreatedBy);
							EmailTemplateModel emailTemplate = MailBody(RequestModel, model.Approved, LoginEmployee, RequestEmployee);
							SendMail(RequestEmployee, emailTemplate, RequestModel);
						}
					}
					// A nonzero res gets the pending-signature template, selected by passing None,
					// addressed to the next signatory; with no next signatory, an approval means
					// the request finished, so the requester is told.
					if (res != 0)
					{
						if (requestTypeModel.SendEmailNotification)
						{
							EmployeeModel emp = empRepo.GetEmployeeByUserType((int)EmployeeCodes.Employee, (int)UserTypes.Employee, res);
							EmailTemplateModel emailTemplate = MailBody(RequestModel, (byte)RequestSignatureReply.None, LoginEmployee, emp);
							SendMail(emp, emailTemplate, RequestModel);
						}
					}
					else
					{
						if (model.Approved == (byte)RequestSignatureReply.Approved)
						{
							if (requestTypeModel.SendEmailNotification)
							{
								EmployeeModel RequestEmployee = empRepo.GetEmployeeByUserType((int)EmployeeCodes.Employee, (int)UserTypes.Employee, RequestModel.CreatedBy);
								EmailTemplateModel emailTemplate = MailBody(RequestModel, model.Approved, LoginEmployee, RequestEmployee);
								SendMail(RequestEmployee, emailTemplate, RequestModel);
							}
						}
					}
					if (AppSettings.AuditingDataEnabled)
						LogData(model.MasterRequestCode, oldSignatures, RequestModel.DepartmentApproval);
					return Json(new KeyValuePair<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail));
				}
				else
				{
					return Json(new KeyValuePair<bool, string>(false, ValidationMessageRes.SaveFailed));
				}

			}
			catch (Exception exp)
			{
				// Any exception is logged and falls through to the GeneralError response below.
				LogInterface.WriteLog(exp.ToString(), LogInterface.LogCategory.Error, "Save Purchases Request Signature Error", false);
			}
			return Json(new KeyValuePair<bool, string>(false, ValidationMessageRes.GeneralError));
		}

		/// <summary>
		/// Runs on a background thread so audit reads and writes do not delay the response. The
		/// request, user code and connection strings are read on the request thread and passed into
		/// the closure.
		/// </summary>
		private void LogData(int purchasesRequestId, List<MasterRequestsSignatureModel> oldSignatures, byte departmentApproval)
		{
			HttpRequestBase request = HttpContext.Request;
			int userCode = CurrentUser.UserCode;
			string connectionString = ConnectionString;
			string loggingConnectionString = LoggingConnectionString;
			Thread loggingThread = new Thread(t =>
			{
				StoreTransactionRequestsRepository repo = new StoreTransactionRequestsRepository(connectionString, CurrentLanguage);
				// The signatures are reread after the save and paired with the pre-save snapshot
				// by signature code. Single throws if a code has no match or more than one match,
				// which ends the thread with nothing logged.
				List<MasterRequestsSignatureModel> newSignatures = repo.GetAll(purchasesRequestId);
				List<LoggingModel> lstLog = new List<LoggingModel>();
				foreach (MasterRequestsSignatureModel newEntity in newSignatures)
				{
					MasterRequestsSignatureModel oldEntity = oldSignatures.Single(p => p.MasterRequestSignatureCode == newEntity.MasterRequestSignatureCode);
					lstLog.Add(new LoggingModel
					{

						Remarks = "Updating Purchases request Signatures",
						RemarksAr = "تعديل اعتمادات طلب شراء",
						AuditType = AuditTypes.MasterRequestsSignatures,
						OldEntity = oldEntity,
						NewEntity = newEntity
					});
				}
				// A nonzero department approval adds an extra entry recording its change from 0 to
				// the new value.
				if (departmentApproval != 0)
				{
					lstLog.Add(new LoggingModel
					{

						Remarks = "Updating Purchases request Signatures",
						RemarksAr = "تعديل اعتمادات طلب شراء",
						AuditType = AuditTypes.MasterRequestsSignatures,
						OldEntity = new MasterRequestsModel { MasterRequestCode = purchasesRequestId, DepartmentApproval = 0 },
						NewEntity = new MasterRequestsModel { MasterRequestCode = purchasesRequestId, DepartmentApproval = departmentApproval },
					});
				}
				LogAsync(request, userCode, SystemMenus.Wf_RequisitionFormRequestSignature, lstLog, connectionString, loggingConnectionString);
			})
			{
				// As a background thread it does not keep the process alive, so pending logging
				// can be lost when the application shuts down.
				IsBackground = true
			};
			loggingThread.Start();
		}

		/// <summary>
		/// Wraps the single receiver in a list and sends the already rendered subject and body,
		/// tagged with the request type, track and request code. A null request code is sent as 0.
		/// </summary>
		private void SendMail(EmployeeModel employee, EmailTemplateModel emailTemplate, MasterRequestsModel model)
		{
			List<EmployeeModel> Receivers = new List<EmployeeModel>
			{
				employee
			};
			SendMailWithEmbeddedImagesAsync(RequestType.RequisitionFormRequest, model.TrackCode, Receivers, null, null, emailTemplate.Subject, emailTemplate.Body, model.MasterRequestCode.GetValueOrDefault());
		}

		/// <summary>
		/// Picks a template from the reply value, renders it with the request's fields, and
		/// optionally appends the requester's name to the subject. The signatory and receiver may
		/// be null and then render as empty names.
		/// </summary>
		private EmailTemplateModel MailBody(MasterRequestsModel model, byte emptype, EmployeeModel signatoryEmployee, EmployeeModel receiverUser, int? afterTrackEmailTemplateCode = null)
		{
			EmployeeRepository employeeRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
			EmployeeModel empcodemodel = employeeRepo.GetEmployeeByUserType((int)EmployeeCodes.Employee, (int)UserTypes.Employee, model.CreatedBy);
			EmailTemplateCodes emplType;


			// Value 1 selects the approved template and 2 the refused one. Every other value,
			// including None passed when mailing the next signatory, selects the pending-signature
			// template.
			switch (emptype)
			{
				case 1:
					emplType = EmailTemplateCodes.RequisitionFormApproved;
					break;
				case 2:
					emplType = EmailTemplateCodes.RequisitionFormRefused;
					break;
				default:
					emplType = EmailTemplateCodes.RequisitionFormPendingSignature;
					break;
			}

			EmailTemplateRepository repo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
			// Templates are chosen per level of the employee who created the request, with a null
			// level read as 0; an after-track template code replaces this choice entirely.
			EmailTemplateModel dto = repo.GetEmailTemplate((int)emplType, empcodemodel.LevelCode.GetValueOrDefault());
			if (afterTrackEmailTemplateCode.HasValue)
			{
				dto = repo.GetById(afterTrackEmailTemplateCode.Value);
			}
			RequisitionFormRequestFields placeholder = new RequisitionFormRequestFields
			{
				RequestDate = model.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
				RequestContent = model.Notes,
				SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
				SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
				ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
				ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name
			};

			// The body is rendered as a Razor template over the placeholder fields, so the
			// template text refers to these property names.
			dto.Body = dto.Body.RazorParse(placeholder);

			// Without an append code the subject is left unchanged; with an unrecognized code a
			// single trailing space is still added.
			if (dto.SubjectAppendCode == null) return dto;

			string subjectAppend = string.Empty;
			switch ((SubjectAppendItems)dto.SubjectAppendCode.Value)
			{

				case SubjectAppendItems.EmployeeNameAr: subjectAppend = empcodemodel.Arabic_Name; break;
				case SubjectAppendItems.EmployeeNameEn: subjectAppend = empcodemodel.English_Name; break;
			}
			dto.Subject = dto.Subject + " " + subjectAppend;
			return dto;
		}

		[HttpPost]
		[JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<MasterRequestsSignatureModel>))]
		public ActionResult SavePurchasesSignatureLst(List<MasterRequestsSignatureModel> lstRequestSignatureModel)
		{
			if (!CommonHelper.CheckAuthorization((int)NavigationMenuItems.Wf_RequisitionFormRequestList))
				return View(UnAuthorized);
			string errorMessage = "";
			bool hasErrors = false;
			// An exception on an empty list is avoided: with no rows the loop does nothing and the
			// response is success.
			foreach (MasterRequestsSignatureModel model in lstRequestSignatureModel)
			{
				try
				{
					// Rows still left at None are skipped silently and are not counted as errors.
					if (model.Approved == (byte)RequestSignatureReply.None)
					{
						continue;
					}
					// The validation message is overwritten by each failing row and never
					// returned; only the hasErrors flag reaches the response.
					if (!validateSaveSignature(model, ref errorMessage))
					{
						hasErrors = true;
						continue;
					}

					StoreTransactionRequestsRepository repo = new StoreTransactionRequestsRepository(ConnectionString, CurrentLanguage);
					List<MasterRequestsSignatureModel> oldSignatures = new List<MasterRequestsSignatureModel>();
					if (AppSettings.AuditingDataEnabled)
						oldSignatures.AddRange(repo.GetAll(model.MasterRequestCode));
					var now = GetClientDateTime(DateTime.UtcNow);
					model.SignatureDate = now;
					model.SignatureTime = now.ToString("HH:mm:ss");
					model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(now, 0);
					model.UserCode = CurrentUser.UserCode;
					model.Turn = 1; // Done
					RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
					RequestTypeModel requestTypeModel = requestTypeRepository.GetById(RequestTypeInt);
					TrackRepository trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
					MasterRequestsModel requestModel = repo.GetById(model.MasterRequestCode);
					int maxStep = requestModel.WF_MasterRequestsSignature.Select(x => x.StepNumber).Max();
					int approvedStep = requestModel.WF_MasterRequestsSignature.FirstOrDefault(x => x.MasterRequestSignatureCode == model.MasterRequestSignatureCode).StepNumber;

					if (maxStep == approvedStep && requestTypeModel.SendEmailNotification)
					{
						TrackModel trackDetailsModel = trackRepository.GetById(requestModel.TrackCode);
						if (!string.IsNullOrEmpty(trackDetailsModel.SendEmailAfterTrackToUserTypes))
						{
							EmployeeRepository empRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
							EmployeeModel loggedEmployee = empRepo.GetEmployeeByUserType((int)EmployeeCodes.Employee, (int)UserTypes.Employee, CurrentUser.UserCode);
							List<int> userTypes = trackDetailsModel.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
							foreach (int userTypeCode in userTypes)
							{
								int employeeCode = empRepo.GetEmployeeCodeByUserId(requestModel.CreatedBy);
								EmployeeModel receiver = empRepo.GetEmployeeByUserType(employeeCode, userTypeCode, null);
								if (receiver == null && !trackDetailsModel.SkippSendEmailAfterTrack)
								{
									// This early return ends the whole batch, leaving later rows
									// unprocessed and the workflow hub not notified, even though
									// earlier rows may already be saved.
									return Json(new KeyValuePair<bool, string>(false, WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist));
								}
								if (receiver != null)
								{
									EmailTemplateModel emailTemplate = MailBody(requestModel, model.Approved, loggedEmployee, receiver, trackDetailsModel.EmailUserTypeAfterTrackTemplateCode);
									SendMail(receiver, emailTemplate, requestModel);
								}
							}
						}
					}

					int nextSignatoryAssistEmployeeCode = 0;
					int res = repo.SaveSignature(model, RequestType.RequisitionFormRequest, out nextSignatoryAssistEmployeeCode);
					if (repo.OperationResult > 0)
					{
						EmployeeRepository empRepo = new EmployeeRepository(ConnectionString, CurrentLanguage);
						EmployeeModel LoginEmployee = empRepo.GetEmployeeByUserType((int)EmployeeCodes.Employee, (int)UserTypes.Employee, CurrentUser.UserCode);
						MasterRequestsModel RequestModel = repo.GetById(model.MasterRequestCode);
						EmployeeModel RequestEmployee = empRepo.GetEmployeeByUserType((int)EmployeeCodes.Employee, (int)UserTypes.Employee, RequestModel.CreatedBy);
						// Unlike the POST Save, mail here is sent without checking the request
						// type's SendEmailNotification setting, and department approval
						// after-track emails are not sent.
						EmailTemplateModel emailTemplate = MailBody(RequestModel, model.Approved, LoginEmployee, RequestEmployee);
						SendMail(RequestEmployee, emailTemplate, RequestModel);

						if (model.Approved == (byte)RequestSignatureReply.Rejected)
						{
							EmployeeModel RequestEmployeeModel = empRepo.GetEmployeeByUserType((int)EmployeeCodes.Employee, (int)UserTypes.Employee, RequestModel.CreatedBy);
							EmailTemplateModel emailTemplateModel = MailBody(RequestModel, model.Approved, LoginEmployee, RequestEmployeeModel);
							SendMail(RequestEmployeeModel, emailTemplateModel, RequestModel);
						}

						if (res != 0)
						{
							EmployeeModel emp = empRepo.GetEmployeeByUserType((int)EmployeeCodes.Employee, (int)UserTypes.Employee, res);
							EmailTemplateModel eTemplate = MailBody(RequestModel, (byte)RequestSignatureReply.None, LoginEmployee, emp);
							SendMail(emp, eTemplate, RequestModel);
						}
						else
						{
							if (model.Approved == (byte)RequestSignatureReply.Approved)
							{
								EmployeeModel emp = empRepo.GetEmployeeByUserType((int)EmployeeCodes.Employee, (int)UserTypes.Employee, RequestModel.CreatedBy);
								EmailTemplateModel eTemplate = MailBody(RequestModel, model.Approved, LoginEmployee, emp);
								SendMail(emp, eTemplate, RequestModel);
							}
						}

						if (AppSettings.AuditingDataEnabled)
							LogData(model.MasterRequestCode, oldSignatures, RequestModel.DepartmentApproval);
					}
					else
						hasErrors = true;
				}
				catch (Exception exp)
				{
					hasErrors = true;
					LogInterface.WriteLog(exp.ToString(), LogInterface.LogCategory.Error, "Save Purchases Request Signature Error", false);
				}
			}
			// A failing single-row batch reports SaveFailed. Any larger batch reports success,
			// with a partial-error message when some rows failed, so two rows that both fail still
			// return true.
			if (hasErrors && lstRequestSignatureModel.Count == 1)
			{
				return Json(new KeyValuePair<bool, string>(false, ValidationMessageRes.SaveFailed));
			}
			else
			{
				// The workflow hub is notified once per batch rather than once per saved row.
				StartWorkFlowHub(RequestType.RequisitionFormRequest);
				return Json(hasErrors ? new KeyValuePair<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows) : new KeyValuePair<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail));
			}
		}
	}
}
