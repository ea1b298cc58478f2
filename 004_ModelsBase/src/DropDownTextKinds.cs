namespace Models.Base
{
    /// <summary>
    /// How a drop-down list writes each item's text: the name alone, the code, the code with the name, the
    /// Arabic or English name, and so on, as each list's repository reads it.
    /// </summary>
    public enum DropDownTextKinds
    {
        None,
        A,
        All,
        AR,
        ARWithCode,
        ArabicAndEnglish,
        ArabicName,
        Code,
        Codes,
        Descriptions,
        EmployeeNameId,
        English,
        FullName,
        FullTextId,
        IdAndName,
        Name,
        NameAndCode,
        NameCode,
        NameOnly,
        NameWithCode,
        Text,
        TextWithCode
    }
}
