using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Type Residency Fees Model, as the workflow web API takes and returns it.</summary>
    public partial class TypeResidencyFeesModel
    {
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
    }
}
