/*
 * Holds one fingerprint template for an enrolled user on a machine: finger index, template length,
 * text and byte data, enroll numbers and a flag.
 */
namespace MachineApp.Models
{
    public class TemFingerPrint
    {
        public int FingerIndex { get; set; }
        public int MachineNumber { get; set; }
        public int TmpLength { get; set; }
        public int iwEnrollNumber { get; set; }
        public string StwEnrollNumber { get; set; }
        public string TmpData { get; set; }
        public byte TmpDatabyte { get; set; }
        public int iFlag { get; set; }
    }
}
