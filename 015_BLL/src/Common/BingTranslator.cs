using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;

namespace BLL.Common
{
    /// <summary>
    /// Client of the Microsoft Translator text API (v3 "translate"). The endpoint, key and region are the
    /// settings TranslatorEndpoint, TranslatorKey and TranslatorRegion.
    /// </summary>
    public static class BingTranslator
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Translates the text from one language to another; one result per text sent, each with its translations.
        /// </summary>
        public static async Task<List<TranslationResult>> Translate(string sourceText, string sourceLanguage, string targetLanguage)
        {
            string endpoint = ConfigurationManager.AppSettings["TranslatorEndpoint"] ?? "https://api.cognitive.microsofttranslator.com";
            string route = "/translate?api-version=3.0&from=" + Uri.EscapeDataString(sourceLanguage ?? string.Empty) + "&to=" + Uri.EscapeDataString(targetLanguage ?? string.Empty);

            var body = new List<TranslationText> { new TranslationText { Text = sourceText } };
            using (var request = new HttpRequestMessage(HttpMethod.Post, endpoint.TrimEnd('/') + route))
            {
                request.Content = new StringContent(Serialize(body), Encoding.UTF8, "application/json");
                request.Headers.Add("Ocp-Apim-Subscription-Key", ConfigurationManager.AppSettings["TranslatorKey"] ?? string.Empty);
                string region = ConfigurationManager.AppSettings["TranslatorRegion"];
                if (!string.IsNullOrEmpty(region))
                    request.Headers.Add("Ocp-Apim-Subscription-Region", region);

                using (HttpResponseMessage response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        return (List<TranslationResult>)new DataContractJsonSerializer(typeof(List<TranslationResult>)).ReadObject(stream);
                    }
                }
            }
        }

        private static string Serialize(List<TranslationText> body)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(List<TranslationText>)).WriteObject(stream, body);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
