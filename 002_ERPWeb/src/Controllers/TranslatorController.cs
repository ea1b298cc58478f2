/*
 * Forwards text and language codes to BingTranslator and returns the first translation's text as
 * JSON. Output caching serves identical requests for sixty seconds.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Common;

namespace ERPWeb.Controllers
{
    public class TranslatorController : Controller
    {
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetTranslator(string sourceText, string sourceLanguage, string targetLanguage)
        {

        var result = await BingTranslator.Translate(sourceText, sourceLanguage, targetLanguage);
        return Json(result.FirstOrDefault().Translations.FirstOrDefault().Text, JsonRequestBehavior.AllowGet);
        }
    }
}
