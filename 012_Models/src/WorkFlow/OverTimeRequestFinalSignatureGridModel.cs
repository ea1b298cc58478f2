using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Over Time Request Final Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class OverTimeRequestFinalSignatureGridModel
    {
    }
}
