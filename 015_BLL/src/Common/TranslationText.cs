using System.Runtime.Serialization;

namespace BLL.Common
{
    /// <summary>
    /// A text sent to, or a translation received from, the translator.
    /// </summary>
    [DataContract]
    public class TranslationText
    {
        [DataMember(Name = "text")]
        public string Text { get; set; }

        [DataMember(Name = "to", EmitDefaultValue = false)]
        public string To { get; set; }
    }
}
