namespace Models.Base
{
    /// <summary>Keys of the configuration parameters (ConfigParameter.ConfigKey) the promotion request screen reads.</summary>
    public static class ConfigParams
    {
        public const string WFDeleteSignatureAndAddInRequestModified = "WFDeleteSignatureAndAddInRequestModified";
    }
}
