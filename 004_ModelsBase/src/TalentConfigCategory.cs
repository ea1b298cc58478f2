namespace Models.Base
{
    /// <summary>
    /// Categories of the configuration parameters (ConfigParameter.ConfigCategoryCode) read as plain numbers.
    /// </summary>
    public static class TalentConfigCategory
    {
        public const int ServiceSetting = 2;
    }
}
