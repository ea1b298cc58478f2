using System.Data.Entity;

namespace DAL.Personal
{
    /// <summary>
    /// Code-first context of the personal (employee) database on SQL Server. Each area adds its sets
    /// in its own part of this class.
    /// </summary>
    public partial class PersonalEntities : DbContext
    {
        static PersonalEntities()
        {
            // The schema belongs to the existing database: never create or migrate it from here.
            Database.SetInitializer<PersonalEntities>(null);
        }

        public PersonalEntities(string connectionString)
            : base(connectionString)
        {
        }
    }
}
