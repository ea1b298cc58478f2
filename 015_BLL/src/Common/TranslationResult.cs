using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BLL.Common
{
    /// <summary>
    /// One translated text of the translator's answer.
    /// </summary>
    [DataContract]
    public class TranslationResult
    {
        [DataMember(Name = "translations")]
        public List<TranslationText> Translations { get; set; }
    }
}
