/*
 * Holds one user enrolled on a machine: enroll number as text and integer, name, privilege,
 * password, enabled flag, card number, a single finger and face template with their lengths, and a
 * list of fingerprint templates. The text and integer forms of the enroll number and flag are
 * separate properties that nothing here keeps in step.
 */
using System;
using System.Collections.Generic;

namespace MachineApp.Models
{
    public class UserInfo
    {
        public int MachineNumber { get; set; }
        public string EnrollNumber { get; set; }
        public int EnrollNumberInt { get; set; }
        public string Name { get; set; }
        public int FingerIndex { get; set; }
        public string TmpData { get; set; }
        public byte TmpDatabyte { get; set; }
        public int Privelage { get; set; }
        public string Password { get; set; }
        public bool Enabled { get; set; }
        public string iFlag { get; set; }
        public int IntFlag { get; set; }
        public string CardNumber { get; set; }

        public int FaceIndex { get; set; }
        public int TmpLength { get; set; }
        public string FaceTmpData { get; set; }
        public byte FaceTmpDatabyte { get; set; }
        public int LengthFace { get; set; }
        /// <summary>
        /// Starts as an empty list, so templates can be added to a new instance directly.
        /// </summary>
        public List<TemFingerPrint> FingetPrintList { get; set; } = new List<TemFingerPrint>();

    }
}
