using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>A vacation type (table VacationType).</summary>
    public partial class VacationTypeModel
    {
        public int? VacationCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string DisplayName { get; set; }
    }
}
