using System;
using System.Collections.Generic;

namespace Models.Base
{
    /// <summary>The settings of the running branch that the application reads on every request.</summary>
    public class AppSettings
    {
        public Dictionary<SystemModules, bool> ModulesLicenses { get; set; } = new Dictionary<SystemModules, bool>();
        public int ACMode { get; set; }
        public int MainLocationCode { get; set; }
        public TimeZoneInfo TimeZoneInfo { get; set; }
        public bool AuditingDataEnabled { get; set; }
    }
}
