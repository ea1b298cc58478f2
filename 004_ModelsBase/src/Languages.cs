namespace Models.Base
{
    /// <summary>
    /// The user's language. Arabic is 1 and English 2: callers turn a stored language id of 1 into Arabic
    /// and every other value into English.
    /// </summary>
    public enum Languages
    {
        Arabic = 1,
        English = 2,
        // The combined vacation screens name the languages by their direction.
        RTL = Arabic,
        LTR = English
    }
}
