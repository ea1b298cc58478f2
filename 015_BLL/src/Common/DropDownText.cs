using Models.Base;

namespace BLL.Common
{
    /// <summary>
    /// The text of an organisation unit in a drop-down list as the kind asks for it, read as LookupRepository
    /// reads it for the levels: the code; the code and the name; both names; the Arabic or English name; or
    /// (the default) the name in the language.
    /// </summary>
    internal static class DropDownText
    {
        internal static string Of(string code, string name, string arabicName, Languages language, DropDownTextKinds kind)
        {
            var text = language == Languages.Arabic ? arabicName : name;
            switch (kind)
            {
                case DropDownTextKinds.Code:
                case DropDownTextKinds.Codes:
                    return code;
                case DropDownTextKinds.TextWithCode:
                case DropDownTextKinds.NameWithCode:
                case DropDownTextKinds.NameAndCode:
                case DropDownTextKinds.NameCode:
                case DropDownTextKinds.IdAndName:
                case DropDownTextKinds.FullTextId:
                case DropDownTextKinds.ARWithCode:
                    return code + " - " + text;
                case DropDownTextKinds.ArabicAndEnglish:
                    return arabicName + " / " + name;
                case DropDownTextKinds.ArabicName:
                    return arabicName;
                case DropDownTextKinds.English:
                    return name;
                default:
                    return text;
            }
        }
    }
}
