/*
 * Carries records read from machines with a transaction count, plus flags showing whether the read
 * finished or was canceled.
 */
using System.Collections.Generic;

namespace MachineApp.Models
{
    public class MachineDataResult
    {
        public ICollection<MachineInfo> MachineInfos { get; set; }
        public int TotalTransactionCount { get; set; }
        public bool IsDone { get; set; }
        public bool IsCanceled { get; set; }
    }
}
