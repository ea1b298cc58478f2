using System.Data.Entity;

namespace DAL.Personal
{
    /// <summary>
    /// The time clocks known to the attendance module (read by BLL.Machine).
    /// </summary>
    public partial class PersonalEntities
    {
        public virtual DbSet<Machine> Machines { get; set; }
    }
}
