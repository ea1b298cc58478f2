using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>A time permission type (table TimePermissionsType).</summary>
    public partial class TimePermissionsTypeModel
    {
        public byte TimePermissionTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
    }
}
