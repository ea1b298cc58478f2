namespace Models.ERP
{
    /// <summary>The recruitment module's codes.</summary>
    public static class RecruitmentEnum
    {
        /// <summary>The recruitment categories of the configuration parameters (ConfigParameter.ConfigCategoryCode).</summary>
        public enum ConfigCategory
        {
            SMTPConfiguration = 8,
            SmsApiConfigurations = 9
        }
    }
}
