/*
 * Names nineteen client APIs as enum members with implicit integer values.
 */
namespace Models.SSTWebClients
{
    public enum ClientApi
    {
        /// <summary>
        /// Values follow declaration order from 0, so DistributionService is 18 and inserting or
        /// reordering members shifts every later value.
        /// </summary>
        Authentication,
        BudgetApi,
        BasicData,
        Attendance,
        Inventory,
        Workflow,
        ArchiveApi,
        Meeting,
        GenerlLedger,
        PMS,
        Recruitment,
        Training,
        Personal,
        Payroll,
        ERP,
        MainAPI,
        ERPReportsApi,
        PsyPortal,
        DistributionService,
    }
}
