/*
 * Reads and writes email employee groups and their detail rows through an Entity Framework context
 * that each instance creates from the connection string and owns until Dispose. Query methods turn
 * entities into models with AutoMapper. Write methods store the SaveChanges count in
 * OperationResult, and Edit raises a count of 0 to 1. GetEmailEmployeesGroupDetails builds the
 * employee picker for one group: it leaves out employees already held by other groups and flags
 * those already in this group. One context lives for the whole instance, so entities loaded by
 * earlier calls stay tracked during later ones.
 */
using AutoMapper;
using NotificationServiceDAL;
using NotificationServiceModels;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace NotificationServiceBLL
{
    public class EmailEmployeesGroupRepository : BaseRepository
    {
        #region Declartions
        /// <summary>
        /// Set by any Dispose call, so the context is disposed at most once.
        /// </summary>
        private bool disposed;

        private readonly NotificationEntities dbContext;
        #endregion

        #region Constructor
        public EmailEmployeesGroupRepository(string connectionString, Languages language) : base(connectionString, language)
        {
            dbContext = new NotificationEntities(connectionString);
        }
        #endregion

        #region Methods
        /// <summary>
        /// The context is disposed only on the first call with disposing true. A call with false
        /// marks the instance disposed without touching the context, and a later Dispose() then
        /// leaves the context open.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    dbContext.Dispose();
                }
            }
            this.disposed = true;
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Translated into a SQL IN over idz. An empty list gives an empty result, and ids with no
        /// row are simply absent, so the result can be shorter than idz.
        /// </summary>
        public List<EmailEmployeesGroupModel> GetByIdz(List<int> idz)
        {
            var models = dbContext.EmailEmployeesGroup.Where(p => idz.Contains(p.EmailEmployeesGroupId)).ToList();
            return Mapper.Map<List<EmailEmployeesGroup>, List<EmailEmployeesGroupModel>>(models);
        }

        public List<EmailEmployeesGroupModel> GetAll()
        {
            var models = dbContext.EmailEmployeesGroup.ToList();
            return Mapper.Map<List<EmailEmployeesGroup>, List<EmailEmployeesGroupModel>>(models);
        }

        /// <summary>
        /// Single throws if no group has this id.
        /// </summary>
        public EmailEmployeesGroupModel GetById(int id)
        {
            var model = dbContext.EmailEmployeesGroup.Single(p => p.EmailEmployeesGroupId == id);
            return Mapper.Map<EmailEmployeesGroup, EmailEmployeesGroupModel>(model);
        }

        /// <summary>
        /// The generated key is read from the entity after SaveChanges has filled it in, so the
        /// returned id is only meaningful when the save succeeded.
        /// </summary>
        public int Add(EmailEmployeesGroupModel model)
        {
            var entity = Mapper.Map<EmailEmployeesGroupModel, EmailEmployeesGroup>(model);
            dbContext.EmailEmployeesGroup.Add(entity);
            OperationResult = dbContext.SaveChanges();
            return entity.EmailEmployeesGroupId;
        }

        public void Edit(EmailEmployeesGroupModel model)
        {
            // The details are loaded eagerly so the old rows can be removed below. SetValues
            // copies the model's matching scalar properties onto the tracked group.
            var entity = dbContext.EmailEmployeesGroup.Include(p => p.EmailEmployeesGroupDetails).Single(p => p.EmailEmployeesGroupId == model.EmailEmployeesGroupId);
            dbContext.Entry(entity).CurrentValues.SetValues(model);

            // Every current detail row of the group is removed, and the model's rows replace them,
            // so the model must carry the full member list.
            dbContext.EmailEmployeesGroupDetails.RemoveRange(entity.EmailEmployeesGroupDetails.Where(p => p.EmailEmployeeGroupId == model.EmailEmployeesGroupId));

            // Children are added through the navigation collection so they are linked to this
            // group when saved.
            foreach (var details in model.EmailEmployeesGroupDetails)
            {
                var child = Mapper.Map<EmailEmployeesGroupDetailsModel, EmailEmployeesGroupDetails>(details);
                entity.EmailEmployeesGroupDetails.Add(child);
            }
            dbContext.ChangeTracker.DetectChanges();

            OperationResult = dbContext.SaveChanges();
            // A save that changed nothing is still reported to callers as 1.
            if (OperationResult == 0)
                OperationResult = 1;
        }

        public void Delete(int id)
        {
            // The details are removed alongside the group, so both deletions go through the same
            // SaveChanges.
            var entity = dbContext.EmailEmployeesGroup.Include(p => p.EmailEmployeesGroupDetails).Single(p => p.EmailEmployeesGroupId == id);
            dbContext.EmailEmployeesGroupDetails.RemoveRange(entity.EmailEmployeesGroupDetails);
            dbContext.EmailEmployeesGroup.Remove(entity);
            OperationResult = dbContext.SaveChanges();
        }

        /// <summary>
        /// Returns employees with Active 1 or 3 who are not in any other group. A null or empty
        /// sectionCode applies no section filter. An employeeType of 0 or 1 filters by that type,
        /// and any other value applies no type filter; for example, 2 leaves employeesTypes empty,
        /// so the Count == 0 test lets every type through.
        /// </summary>
        public List<EmailEmployeesGroupDetailsModel> GetEmailEmployeesGroupDetails(int emailEmployeesGroupId, List<string> sectionCode, byte employeeType)
        {
            var lstGroupEmployeesId = dbContext.EmailEmployeesGroupDetails.Where(p => p.EmailEmployeeGroupId == emailEmployeesGroupId).Select(p => p.EmployeeCode).ToList();
            // Codes held by any other group. These employees are hidden, so the picker never
            // offers one who is already assigned elsewhere.
            var lstGroupOldEmployeesId = dbContext.EmailEmployeesGroupDetails.Where(p => p.EmailEmployeeGroupId != emailEmployeesGroupId).Select(p => p.EmployeeCode).ToList();
            if (sectionCode == null)
            {
                sectionCode = new List<string>();
            }
            List<Byte> employeesTypes = new List<Byte>();
            if (employeeType == 1)
            {
                employeesTypes.Add(1);
            }
            else if (employeeType == 0)
            {
                employeesTypes.Add(0);
            }

            // The captured lists become IN clauses in SQL. EmployeeName follows LanguageId, and
            // IsSelected marks employees who are already members of this group.
            return dbContext.Employees.Where(p => !lstGroupOldEmployeesId.Contains(p.EmployeeCode))
                                            .Where(p => sectionCode.Count == 0 || sectionCode.Contains(p.SectionCode))
                                            .Where(p => p.Active == 1 || p.Active == 3)
                                            .Where(p => employeesTypes.Count == 0 || employeesTypes.Contains(p.EmployeeType.Value))
                                            .Select(p => new EmailEmployeesGroupDetailsModel
                                            {
                                                EmployeeCode = p.EmployeeCode,
                                                EmployeeName = LanguageId == Languages.Arabic ? p.Arabic_Name : p.Name,
                                                EMail = p.EMail,
                                                IsSelected = lstGroupEmployeesId.Contains(p.EmployeeCode),
                                            })
                                            .ToList();
        }

        /// <summary>
        /// Returns those of empCodes that are already members of the group; an empty empCodes gives
        /// an empty list.
        /// </summary>
        public List<int> GetEmailGroupEmployees(int emailEmployeesGroupId, List<int> empCodes)
        {
            return dbContext.EmailEmployeesGroupDetails.Where(p => p.EmailEmployeeGroupId == emailEmployeesGroupId)
                                                         .Where(p => empCodes.Contains(p.EmployeeCode))
                                                         .Select(p => p.EmployeeCode).ToList();
        }

        /// <summary>
        /// Uses two queries: first the group's employee codes, then the distinct section codes of
        /// those employees. An empty group gives an empty list.
        /// </summary>
        public List<string> GetEmailGroupSections(int emailEmployeesGroupId)
        {
            var empCodes = dbContext.EmailEmployeesGroupDetails.Where(p => p.EmailEmployeeGroupId == emailEmployeesGroupId).Select(p => p.EmployeeCode).ToList();
            return dbContext.Employees.Where(x => empCodes.Contains(x.EmployeeCode)).Select(p => p.SectionCode).Distinct().ToList();
        }

        /// <summary>
        /// These codes match the employeeType argument of GetEmailEmployeesGroupDetails: 0 and 1
        /// filter by type, and 2 applies no filter.
        /// </summary>
        public static List<LookupModel> GetEmployeesTypes()
        {
            return new List<LookupModel>
            {
                new LookupModel { LookupCode = 0, LookupName = Resources.EmailEmployeesGroupRes.PermanentLabel },
                new LookupModel { LookupCode = 1, LookupName = Resources.EmailEmployeesGroupRes.CasualLabel },
                new LookupModel { LookupCode = 2, LookupName = Resources.EmailEmployeesGroupRes.AllEmployeeLabel }
            };
        }

        #endregion
    }
}
