using System.Data.Entity;

namespace NotificationServiceDAL
{
    /// <summary>
    /// The notification service's tables on SQL Server (code first over the existing database:
    /// no initializer, so nothing is created or migrated).
    /// </summary>
    public class NotificationEntities : DbContext
    {
        static NotificationEntities()
        {
            Database.SetInitializer<NotificationEntities>(null);
        }

        public NotificationEntities(string connectionString) : base(connectionString)
        {
        }

        public virtual DbSet<EmailUser> EmailUsers { get; set; }
        public virtual DbSet<EmailSystemMenu> EmailSystemMenus { get; set; }
        public virtual DbSet<EmailTemplateType> EmailTemplateTypes { get; set; }
        public virtual DbSet<EmailTemplate> EmailTemplates { get; set; }
        public virtual DbSet<EmailTemplateLevel> EmailTemplateLevels { get; set; }
        public virtual DbSet<Level> Levels { get; set; }
        public virtual DbSet<EmailRecieverDetail> EmailRecieverDetails { get; set; }
        public virtual DbSet<EmailUserType> EmailUserTypes { get; set; }
        public virtual DbSet<EmailLookup> EmailLookups { get; set; }
        public virtual DbSet<EmailMonth> EmailMonths { get; set; }
        public virtual DbSet<EmailPaySlip> EmailPaySlips { get; set; }
        public virtual DbSet<EmailPaySlipDetail> EmailPaySlipDetails { get; set; }
        public virtual DbSet<EmailVactionDue> EmailVactionDue { get; set; }
        public virtual DbSet<EmailVactionDueDetail> EmailVactionDueDetail { get; set; }
        public virtual DbSet<EmailEmployeesGroup> EmailEmployeesGroup { get; set; }
        public virtual DbSet<EmailEmployeesGroupDetails> EmailEmployeesGroupDetails { get; set; }
        public virtual DbSet<Employee> Employees { get; set; }
        public virtual DbSet<EmployeesExtend> EmployeesExtend { get; set; }
        public virtual DbSet<EmployeesFlag> EmployeesFlags { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // A user creates and modifies many mailings: two relations each to EmailUsers.
            modelBuilder.Entity<EmailPaySlip>().HasRequired(p => p.CreatedByUser).WithMany(u => u.EmailPaySlips).HasForeignKey(p => p.CreatedBy).WillCascadeOnDelete(false);
            modelBuilder.Entity<EmailPaySlip>().HasOptional(p => p.ModifiedByUser).WithMany(u => u.EmailPaySlips1).HasForeignKey(p => p.ModifiedBy);
            modelBuilder.Entity<EmailVactionDue>().HasRequired(p => p.CreatedByUser).WithMany(u => u.EmailVactionDue).HasForeignKey(p => p.CreatedBy).WillCascadeOnDelete(false);
            modelBuilder.Entity<EmailVactionDue>().HasOptional(p => p.ModifiedByUser).WithMany(u => u.EmailVactionDue1).HasForeignKey(p => p.ModifiedBy);

            modelBuilder.Entity<EmailPaySlip>().HasMany(p => p.EmailPaySlipDetails).WithRequired().HasForeignKey(d => d.EmailPaySlipCode);
            modelBuilder.Entity<Employee>().HasMany(e => e.EmailPaySlipDetails).WithRequired(d => d.Employee).HasForeignKey(d => d.EmployeeCode);
            modelBuilder.Entity<Employee>().HasMany(e => e.EmailVactionDueDetail).WithRequired(d => d.Employees).HasForeignKey(d => d.EmployeeCode);
            modelBuilder.Entity<EmailEmployeesGroup>().HasMany(g => g.EmailEmployeesGroupDetails).WithRequired().HasForeignKey(d => d.EmailEmployeeGroupId);
            modelBuilder.Entity<EmailTemplateType>().HasMany(t => t.EmailTemplates).WithRequired(t => t.EmailTemplateType).HasForeignKey(t => t.EmailTemplateTypeCode);
            modelBuilder.Entity<EmailTemplateType>().HasMany(t => t.EmailRecieverDetails).WithRequired(r => r.EmailTemplateType).HasForeignKey(r => r.EmailTemplateTypeCode);
            modelBuilder.Entity<EmailTemplate>().HasMany(t => t.EmailTemplateLevels).WithRequired(l => l.EmailTemplate).HasForeignKey(l => l.EmailTemplateCode);
        }
    }
}
