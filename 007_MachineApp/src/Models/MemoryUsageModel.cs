/*
 * Holds total, available and used system memory, plus the application's own memory figure.
 */
namespace MachineApp.Models
{
    public class MemoryUsageModel
    {
        public ulong TotalMemory { get; set; }
        public ulong AvailableMemory { get; set; }
        public ulong UsedMemory { get; set; }
        public long ApplicationMemory { get; set; }
    }
}
