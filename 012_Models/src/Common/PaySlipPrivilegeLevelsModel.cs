namespace Models.Common
{
    /// <summary>
    /// An employee level whose pay slips a user may see.
    /// </summary>
    public class PaySlipPrivilegeLevelsModel
    {
        public int PaySlipPrivilegeId { get; set; }

        public byte LevelCode { get; set; }
    }
}
