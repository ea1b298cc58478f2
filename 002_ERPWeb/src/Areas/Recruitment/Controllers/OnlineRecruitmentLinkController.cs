/*
 * Builds the public job-search link for the selected branch and shows it together with a matching
 * QR code. Index encrypts the branch id into a query parameter. It then picks either the site's
 * own JobSearch page or a configured link as the base, and passes the final link to
 * GenerateQRCodeImage. That method renders the link as a PNG data URI that the view can embed
 * directly.
 */
using ERPWeb.Controllers;
using System.Web.Hosting;
using System.Web.Mvc;
using Models.Base;
using Models.Recruitment.Resources;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Models.Recruitment;
using BLL.Common;
using ERPWeb.Helper;
using BLL.Base;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    using Models = global::Models;
    public class OnlineRecruitmentLinkController : BaseController
    {
        #region Index
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            var model = new Models.Recruitment.OnlineRecruitmentModel();

            // The branch id appears in the link only in encrypted form.
            var branchSecurityCode =BLL.Base.EncryptionManager.Encrypt(CommonHelper.SelectedBranch.BranchId.ToString());
            var linkUrl = Url.Action("Index", "JobSearch", new { area = "Recruitment" }) + "?branch=" + branchSecurityCode;

            // Check if RecOnlineRecruitmentLink is defined in configurations 
            ConfigParameterRepository configParameterRepository = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            string RecOnlineRecruitmentLink = configParameterRepository.GetById("RecOnlineRecruitmentLink").ConfigValue;
            // A configured value that is blank, or equals "none" in any letter case after
            // trimming, keeps the local JobSearch link. Any other value replaces the base, using
            // the value as stored, without trimming.
            if (!string.IsNullOrEmpty(RecOnlineRecruitmentLink.Trim()) && RecOnlineRecruitmentLink.Trim().ToLower() != "none")
                linkUrl = RecOnlineRecruitmentLink + "?branch=" + branchSecurityCode;

            //Save Recruitment Online Link To Show in Page
            model.linkUrl = linkUrl;
            //Generate QR Code with logo inside
            model.QRCodeImage = GenerateQRCodeImage(linkUrl);
            return View(model);
        }

        public string GenerateQRCodeImage(string linkUrl)
        {
            // Base address of the current request: scheme, host and port. It is used to make a
            // relative link absolute before encoding.
            var uriBuilder = new UriBuilder(Request.Url.Scheme, Request.Url.Host, Request.Url.Port);

            using (QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator())
            {
                // An absolute link is encoded as is. A relative one, such as the default JobSearch
                // path, gets the request's base prepended so that a scanned code leads back to
                // this server. ECC level Q keeps the code readable with part of it covered, which
                // leaves room for a logo.
                using (QRCoder.QRCodeData qrCodeData = qrGenerator.CreateQrCode(Uri.IsWellFormedUriString(linkUrl, UriKind.Absolute) ? linkUrl : uriBuilder?.ToString() + linkUrl, QRCoder.QRCodeGenerator.ECCLevel.Q))
                {
                    using (var qrCode = new QRCoder.QRCode(qrCodeData))
                    {
                        Bitmap qrCodeImage;
                        string logoPath = Server.MapPath(CommonHelper.SelectedBranch.BranchLogo);
                        // When the branch logo exists on disk, it is drawn in the centre at 15
                        // percent of the image size. Otherwise a plain code with a quiet zone is
                        // drawn. Each module is 20 pixels wide in both cases.
                        if (System.IO.File.Exists(logoPath))
                            using (var logoImage = (Bitmap)Image.FromFile(logoPath))
                                qrCodeImage = qrCode.GetGraphic(20, Color.Black, Color.White, logoImage, 15);
                        else
                            qrCodeImage = qrCode.GetGraphic(20, Color.Black, Color.White, true);

                        // The PNG bytes are Base64-encoded into a data URI, so the page shows the
                        // image without a second request.
                        using (MemoryStream ms = new MemoryStream())
                        {
                            qrCodeImage.Save(ms, ImageFormat.Png);
                            byte[] byteImage = ms.ToArray();
                            var SigBase64 = Convert.ToBase64String(byteImage);
                            return "data:image/png;base64," + SigBase64;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
