using System;

namespace Models.Logging
{
    /// <summary>
    /// A sign-in of a user (table SecurityLoginLog): when, from which address and machine, and whether it succeeded.
    /// </summary>
    public class SecurityLoginLogModel
    {
        public int LoginLogCode { get; set; }

        public int SecurityUserCode { get; set; }

        public string UserName { get; set; }

        public string Name { get; set; }

        public DateTime LoginDate { get; set; }

        public string IPAddress { get; set; }

        public string HostName { get; set; }

        public bool IsSuccess { get; set; }
    }
}
