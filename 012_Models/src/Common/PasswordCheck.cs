namespace Models.Common
{
    /// <summary>
    /// The kinds of character a password policy may require: a number, a letter, a symbol.
    /// </summary>
    public enum PasswordCheck
    {
        number,
        Characters,
        symbols
    }
}
