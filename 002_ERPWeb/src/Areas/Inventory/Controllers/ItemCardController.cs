/*
 * Serves the inventory item card screens: the grid, the add/edit form with its save and delete
 * posts, lookup endpoints that feed dropdowns, a report view, and bulk import from an Excel
 * template. Every data operation goes through the injected inventory API service, whose responses
 * carry IsSucceded, Response, Message and StatusCode. Failed responses become error results
 * through ResponseFailedMessage from the base controller. Excel import runs in a fixed order.
 * DownloadFile hands out a template filled with lookup names. ImportFromFile sends the filled
 * upload to the service and keeps the per-row errors in TempData. ItemCardExcelErrorMsg_Read then
 * serves those errors to a grid, and Index and ItemCardTemplateUpload reset the stored list.
 */
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.ERP.INV;
using Models.ERP.Resources.INV;
using Models.WorkFlow;
using OfficeOpenXml;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Inventory.Controllers
{
    /// <summary>
    /// Most actions check privilege IDs through SSTPermissionAction; the ajax lookups and the Excel
    /// template and report actions carry no such attribute.
    /// </summary>
    public class ItemCardController : BaseController
    {

        #region DI

        /// <summary>
        /// Single backend for every read and write in this controller; it is set once by the
        /// constructor and never replaced.
        /// </summary>
        private readonly IApiInventoryService _apiInventoryService;

        public ItemCardController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }
        #endregion
        private List<ItemCardExcelDataErrorsDto> ItemCardExcelErrorLst
        {
            // Peek reads the stored import errors without marking them for removal, and it falls
            // back to an empty list so callers never see null.
            get { return TempData.Peek("ItemCardExcelErrorLst") as List<ItemCardExcelDataErrorsDto> ?? new List<ItemCardExcelDataErrorsDto>(); }
            set { TempData["ItemCardExcelDataErrorsDto"] = value; }
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14043 })]
        public async Task<ActionResult> Index()
        {
            // Each lookup falls back to an empty list when the service returns no data, so the
            // view's dropdowns render empty instead of failing.
            var natureItem = await _apiInventoryService.GetNatureItem();
            ViewBag.NatureItem = natureItem.Response ?? new List<NatureItemModel>();
            var itemCategory = await _apiInventoryService.GetItemCategory();
            ViewBag.ItemCategory = itemCategory.Response ?? new List<ItemCategoryModel>();
            var itemGroup = await _apiInventoryService.GetItemGroup();
            ViewBag.ItemGroup = itemGroup.Response ?? new List<ItemGroupModel>();
            var itemType = await _apiInventoryService.GetItemType();
            ViewBag.ItemType = itemType.Response ?? new List<ItemTypeModel>();
            // Clears errors from any earlier import so the error grid starts empty when the page
            // is opened.
            TempData["ItemCardExcelErrorLst"] = null;
            return View();
        }

        #region ItemCard

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14043 })]
        public async Task<ActionResult> ItemCard_Read([DataSourceRequest] DataSourceRequest request, ItemCardSearch searchModel)
        {
            // The Kendo grid's paging, sort and filter state is converted into the service's
            // paging request, and the paged result is converted back, so the grid pages on the
            // server.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiInventoryService.GetItemCard(searchModel);
            return response.IsSucceded
                ? Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet)
                : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14044, 14045 })]
        public async Task<ActionResult> Save(int? id)
        {
            ItemCardModel model;
            // A non-null id means edit: the existing card is loaded, and a failed lookup returns
            // the error before any view data is built.
            if (id != null)
            {
                var response = await _apiInventoryService.GetItemCard(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                // A new card starts active and gets its serial from the service ahead of saving.
                model = new ItemCardModel();
                model.IsActive = true;
                var response = await _apiInventoryService.GetNextItemCardSerialNo();
                model.ItemCardSerial = response.Response;
            }

            var itemUnits = await _apiInventoryService.GetItemUnit();
            ViewBag.ItemUnits = itemUnits.Response ?? new List<ItemUnitModel>();

            var itemCards = await _apiInventoryService.GetItemCard();
            // The card being edited is left out of this list. For a new card id is null, so the
            // filter drops nothing whose code is set.
            ViewBag.ItemCards = itemCards.Response == null ? new List<ItemCardModel>() : itemCards.Response.Where(p => p.ItemCardCode != id).ToList();
            return View(model);
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14044, 14045, 14047 })]
        public async Task<ActionResult> Save(ItemCardModel model)
        {
            // Every barcode row must carry a barcode; one empty row rejects the whole save with a
            // specific message before model validation runs.
            if (model.ItemCardUnitBarCode.Count()>0)
            {
                bool isNullBarCode = model.ItemCardUnitBarCode.Any(p => string.IsNullOrEmpty(p.BarCode));
                if (isNullBarCode)
                    return Json(new { success = false, Message = ItemCardRes.MsgEnterBarCodeForEveryItem });
            }

            if (!ModelState.IsValid)
                return Json(new { success = false, Message = GetModelError() });
            try
            {
                var message = string.Empty;
                // Every unit used by a barcode row must also be one of the card's units. Example:
                // barcode units {1,3} against card units {1,2} leave {3} after Except, so the save
                // is rejected.
                var barCodUnitCodeList = model.ItemCardUnitBarCode.Select(p => p.ItemUnitCode).ToList();
                var unitCodeList = model.ItemCardUnit.Select(p => p.ItemUnitCode).ToList();
                var isInunitCodeList = !barCodUnitCodeList.Except(unitCodeList).Any();
                if (!isInunitCodeList)
                    return Json(new { success = false, Message = ItemCardRes.MsgBarCodUnitNotINItemCardUnit });

                // The original path is kept because ItemImage is overwritten with embedded data
                // below, and the add branch still needs the path to remove the file.
                var itemImage = model.ItemImage;
                // A server path is replaced by the image bytes embedded as a data URI. A value
                // that is already a data URI passes through unchanged.
                if (!string.IsNullOrEmpty(model.ItemImage))
                    model.ItemImage = GetItemImage(model.ItemImage);
                if (model.ItemCardCode != null)
                {
                    // The card code is stamped onto every alternative, barcode and unit row so the
                    // child rows are sent linked to the card being edited.
                    model.ItemCardAlternative.ForEach(p => p.ItemCardCode = model.ItemCardCode.GetValueOrDefault());
                    model.ItemCardUnitBarCode.ForEach(p => p.ItemCardCode = model.ItemCardCode.GetValueOrDefault());
                    model.ItemCardUnit.ForEach(p => p.ItemCardCode = model.ItemCardCode.GetValueOrDefault());
                    var response = await _apiInventoryService.EditItemCard(model, model.ItemCardCode);
                    return response.IsSucceded
                        ? Json(new { success = true, Message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiInventoryService.AddItemCard(model);
                    // After a successful add, the image file the path pointed to is removed from
                    // the server, because its content now travels inside the saved model. A data
                    // URI has no file behind it and is skipped.
                    if (response.IsSucceded && !string.IsNullOrEmpty(itemImage) && !itemImage.Contains("data:image/gif;base64,"))
                    {
                        var imagePath = Server.MapPath(itemImage);
                        if (IsItemImageFile(imagePath) && System.IO.File.Exists(imagePath))
                            System.IO.File.Delete(imagePath);
                    }

                    return response.IsSucceded
                       ? Json(new { success = true, Message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                       : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the unsupported-image error from GetItemImage, is
                // logged and ends in the general error response after the catch.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Item Card Error", false);
            }
            return Json(new { success = false, Message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14046 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The service decides whether removal is allowed; its message and status code are
                // passed back unchanged on failure.
                var response = await _apiInventoryService.RemoveItemCard(id);
                return response.IsSucceded
                    ? Json(new { success = true, Message = global::Models.Base.Resources.ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Item Card Error", false);
            }
            return Json(new { success = false, Message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        #endregion ItemCard

        #region ajax
        public async Task<ActionResult> GetNatureItem()
        {
            var response = await _apiInventoryService.GetNatureItem();
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            var itemCardServices = response.Response;
            return Json(itemCardServices, JsonRequestBehavior.AllowGet);
        }
        public async Task<ActionResult> GetItemSimiAndFinish()
        {
            var response = await _apiInventoryService.GetItemCard();
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            // Only cards whose nature code is 4 or 5 are kept. Each entry is reduced to its code
            // and names prefixed with the serial, e.g. serial "A10" and name "Bolt" give "A10 -
            // Bolt".
            var itemSimiAndFinish = response.Response.Where(p => p.NatureItemCode == 4 || p.NatureItemCode == 5)
                .Select(s => new ItemCardModel
                {
                    ItemCardCode = s.ItemCardCode,
                    Name = s.ItemCardSerial + " - " + s.Name,
                    Arabic_Name = s.ItemCardSerial + " - " + s.Arabic_Name,
                }).ToList();
            return Json(itemSimiAndFinish, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetItemCard(int? indicatorType, int? storeCode)
        {
            // indicatorType 4 takes precedence. With indicatorType 4 and storeCode 7 the
            // bill-of-material list is returned and the store is ignored; otherwise a store code
            // narrows the list, and with neither set all cards are returned.
            var response = indicatorType == 4 ? await _apiInventoryService.GetItemCardHaveBillMaterial() :
                    storeCode != null ? await _apiInventoryService.GetItemCardByStoreCode(storeCode.GetValueOrDefault()) : await _apiInventoryService.GetItemCard();

            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            // DefaultItemUnitCode is the first unit flagged IsDefault, or the type's default when
            // no unit is flagged.
            var result = response.Response.Select(s => new ItemCardModel
            {
                ItemCardCode = s.ItemCardCode,
                Name = s.ItemCardSerial + " - " + s.Name,
                Arabic_Name = s.ItemCardSerial + " - " + s.Arabic_Name,
                HaveExpireDate = s.HaveExpireDate,
                Overdraft = s.Overdraft,
                OverdraftQuantity = s.OverdraftQuantity,
                DefaultItemUnitCode = s.ItemCardUnit.Where(p => p.IsDefault).Select(p => p.ItemUnitCode).FirstOrDefault()
            }).ToList();
            return Json(result.ToArray(), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetItemCardListSearch(int? indicatorType, int? storeCode, int? natureItemCode, int? itemCategoryCode, int? itemGroupCode, int? itemTypeCode, bool? haveExpireDate)
        {
            // SrchHaveBillMaterial is three-state: null when no indicator is given, true for
            // indicator 4, and false for any other value, e.g. 2.
            ItemCardSearch search = new ItemCardSearch
            {
                SrchHaveBillMaterial = indicatorType == null ? null : indicatorType == 4,
                SrchHaveExpireDate = haveExpireDate,
                SrchStoreCode = storeCode,
                SrchNatureItemCode = natureItemCode,
                SrchItemCategoryCode = itemCategoryCode,
                SrchItemGroupCode = itemGroupCode,
                SrchItemTypeCode = itemTypeCode
            };

            var response = await _apiInventoryService.GetItemCardListSearch(search);

            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

            // Same projection as GetItemCard, plus the nature code so the caller can tell item
            // kinds apart.
            var result = response.Response.Select(s => new ItemCardModel
            {
                ItemCardCode = s.ItemCardCode,
                Name = s.ItemCardSerial + " - " + s.Name,
                Arabic_Name = s.ItemCardSerial + " - " + s.Arabic_Name,
                HaveExpireDate = s.HaveExpireDate,
                Overdraft = s.Overdraft,
                OverdraftQuantity = s.OverdraftQuantity,
                DefaultItemUnitCode = s.ItemCardUnit.Where(p => p.IsDefault).Select(p => p.ItemUnitCode).FirstOrDefault(),
                NatureItemCode=s.NatureItemCode,
            }).ToList();
            return Json(result.ToArray(), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetDefaultItemUnitByCard(int itemCardCode)
        {
            var response = await _apiInventoryService.GetDefaultItemUnitByCard(itemCardCode);
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        public async Task<ActionResult> GetItemUnitByCard(int? itemCardCode)
        {
            // A missing card code is sent as 0.
            var response = await _apiInventoryService.GetItemUnitByCard(itemCardCode.GetValueOrDefault());
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        /// <summary>
        /// Turns a server-relative image path into a data URI. The prefix is always the gif one,
        /// whatever the real file type.
        /// </summary>
        private string GetItemImage(string userImage)
        {
            // Input that already holds the prefix is taken as embedded and returned as is, so
            // calling this twice is harmless.
            if (userImage.Contains("data:image/gif;base64,"))
                return userImage;
            var imagePath = Server.MapPath(userImage);
            // Only a path whose extension maps to an image MIME type is read; anything else
            // throws, and the caller's catch turns that into a general error.
            if (!IsItemImageFile(imagePath))
                throw new InvalidOperationException("Unsupported item image file.");
            byte[] imageArray = System.IO.File.ReadAllBytes(imagePath);
            return "data:image/gif;base64," + Convert.ToBase64String(imageArray);
        }

        private static bool IsItemImageFile(string physicalPath)
        {
            // The check goes by file extension through MimeMapping, not by content. "x.png" maps
            // to image/png and passes; "x.txt" maps to text/plain and fails. An empty path fails.
            return !string.IsNullOrEmpty(physicalPath)
                && MimeMapping.GetMimeMapping(physicalPath).StartsWith("image/", StringComparison.OrdinalIgnoreCase);
        }

        public ActionResult ItemCardReportDetails(int id)
        {
            // The report filter is built from the integer id, so only a number is ever appended to
            // the clause.
            ViewBag.Filter = " where Inv.ItemCard.ItemCardCode =" + id.ToString();
            if (Request.IsAjaxRequest())
                return PartialView("Report");
            return View("Report");
        }

        public ActionResult ItemCardTemplateUpload()
        {
            // Clears the previous import's errors when the upload dialog opens.
            TempData["ItemCardExcelErrorLst"] = null;
            return PartialView();
        }
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14044, 14047 })]
        public async Task<ActionResult> ImportFromFile(string fileName)
        {
            try
            {
                // Uploads are read only from the current user's folder under the selected branch's
                // temp archive.
                var baseFolder = Path.GetFullPath(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName));
                var sourceFile = Path.GetFullPath(Path.Combine(baseFolder, fileName));
                var baseFolderPrefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
                if (!sourceFile.StartsWith(baseFolderPrefix, StringComparison.OrdinalIgnoreCase))
                    return Json(new { success = false, Message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
                // The extension is fixed to .xlsx whatever the file name says; the service
                // receives only the bytes.
                SharedKernel.PostedFileDataModel postedFile = new SharedKernel.PostedFileDataModel()
                {
                    FileExtension = ".xlsx",
                    FileContent = System.IO.File.ReadAllBytes(sourceFile)
                };
                // Cleared before the call so an exception thrown by the service leaves no stale
                // errors behind.
                TempData["ItemCardExcelErrorLst"] = null;
                var response = await _apiInventoryService.ImportItemCardFromFile(postedFile);
                var listError = response.Response;
                // A successful import that reports row errors gets the partial-success message;
                // otherwise the plain success message is used.
                var message = listError != null && listError.Count > 0 ? global::Models.Base.Resources.ValidationMessageRes.SaveSuccessWithErrorinSomeRows : global::Models.Base.Resources.ValidationMessageRes.SaveSuccess;
                // The row errors, which may be null, are stored for ItemCardExcelErrorMsg_Read and
                // are also returned directly in EErrors.
                TempData["ItemCardExcelErrorLst"] = listError;
                return response.IsSucceded
                    ? Json(new { success = true, Message = message, EErrors = listError })
                    : ResponseFailedMessage(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Import From File Item Card Error", false);
            }
            return Json(new { success = false, Message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });

        }

        public async Task<ActionResult> DownloadFile()
        {
            var excelTemplateDataResponse = await _apiInventoryService.GetItemCardGetExcelTemplateData();
            ItemCardGetExcelTemplateDataModel excelTemplateData = excelTemplateDataResponse.Response;
            var fileDestination = Server.MapPath("~/Template/Inventory/ItemCardTemplate.xlsx");
            using (ExcelPackage excelPackage = new ExcelPackage(new FileInfo(fileDestination)))
            {
                // Each lookup sheet is found by its exact name, and column A is filled from row 1
                // with one Arabic name per entry, in the order the service returns them.
                ExcelWorksheet sheetNatureItem = excelPackage.Workbook.Worksheets.FirstOrDefault(ws => ws.Name == "طبيعة الصنف");
                int row = 1;
                foreach (var item in excelTemplateData.NatureItems)
                {
                    sheetNatureItem.Cells["A" + row].Value = item.Arabic_Name;
                    row++;
                }
                ExcelWorksheet sheetItemCategor = excelPackage.Workbook.Worksheets.FirstOrDefault(ws => ws.Name == "فئة الصنف");
                row = 1;
                foreach (var item in excelTemplateData.ItemCategories)
                {
                    sheetItemCategor.Cells["A" + row].Value = item.Arabic_Name;
                    row++;
                }
                ExcelWorksheet sheetItemGroup = excelPackage.Workbook.Worksheets.FirstOrDefault(ws => ws.Name == "مجموعة الصنف");
                row = 1;
                foreach (var item in excelTemplateData.ItemGroups)
                {
                    sheetItemGroup.Cells["A" + row].Value = item.Arabic_Name;
                    row++;
                }
                ExcelWorksheet sheetItemType = excelPackage.Workbook.Worksheets.FirstOrDefault(ws => ws.Name == "نوع الصنف");
                row = 1;
                foreach (var item in excelTemplateData.ItemTypes)
                {
                    sheetItemType.Cells["A" + row].Value = item.Arabic_Name;
                    row++;
                }
                ExcelWorksheet sheetItemUnit = excelPackage.Workbook.Worksheets.FirstOrDefault(ws => ws.Name == "الوحدات");
                row = 1;
                foreach (var item in excelTemplateData.ItemUnits)
                {
                    sheetItemUnit.Cells["A" + row].Value = item.Arabic_Name;
                    row++;
                }

                // The filled workbook is written to memory and returned as the download, so the
                // response holds the template together with the current lookup names.
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    excelPackage.SaveAs(memoryStream);
                    byte[] excelBytes = memoryStream.ToArray();
                    return File(excelBytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "ItemCardTemplate.xlsx");
                }
            }
        }
        public ActionResult ItemCardExcelErrorMsg_Read([DataSourceRequest] DataSourceRequest request)
        {
            // Peek keeps the errors in TempData, so the grid's later paging or sorting requests
            // still find them. With no stored errors an empty result is returned.
            var data = TempData.Peek("ItemCardExcelErrorLst") as List<ItemCardExcelDataErrorsDto>;
            if (data != null && data.Count > 0)
            {
                var empty = new List<ItemCardExcelDataErrorsDto>();
                empty.AddRange(data);
                return Json(empty.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            return Json(new List<OverTimeRequestEmployeeErrorModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
