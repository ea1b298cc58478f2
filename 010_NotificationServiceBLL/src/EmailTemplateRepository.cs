/*
 * Reads and writes email templates and their assignments to levels through an Entity Framework
 * context that each instance creates in its constructor and releases in Dispose. Queries project
 * entities straight into model objects and choose English or Arabic display names from the
 * LanguageId inherited from BaseRepository. Write methods report through OperationResult: the
 * SaveChanges row count, 1 for an edit that changed nothing, or -1 when a delete is refused
 * because the template is still assigned to a level.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using NotificationServiceDAL;
using NotificationServiceModels;
using AutoMapper;

namespace NotificationServiceBLL
{
    public class EmailTemplateRepository : BaseRepository, IRepository<EmailTemplateModel, int>, IDisposable
    {
        private bool disposed = false;
        private NotificationEntities dbContext;

        public EmailTemplateRepository(string connectionString, Languages language)
            : base(connectionString, language)
        {
            dbContext = new NotificationEntities(connectionString);
        }

        /// <summary>
        /// Releases the context only when called with disposing true on an instance not yet
        /// disposed; the flag is set afterwards either way, so later calls do nothing.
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
            Dispose(true);
            // Tells the runtime that no finalizer needs to run for this instance, since cleanup
            // has already been done.
            GC.SuppressFinalize(this);
        }

        public List<EmailTemplateModel> GetAll()
        {
            // The type's display name follows LanguageId: Arabic gives its Arabic name and any
            // other language its English name. The template's own Name and Arabic_Name are both
            // returned unchanged.
            return dbContext.EmailTemplates.Include(p => p.EmailTemplateType).Select(p => new EmailTemplateModel
            {
                EmailTemplateCode = p.EmailTemplateCode,
                Name = p.Name, 
                Arabic_Name = p.Arabic_Name,
                EmailTemplateTypeCode = p.EmailTemplateTypeCode,
                EmailTemplateTypeName = LanguageId == Languages.Arabic ? p.EmailTemplateType.Arabic_Name : p.EmailTemplateType.Name,
                Subject = p.Subject, 
                Body = p.Body, 
                IsDefault = p.IsDefault
            }).ToList();
        }

        /// <summary>
        /// Single throws when no template has this code, so callers must pass an existing code.
        /// Unlike GetAll, EmailTemplateTypeName is left unset here.
        /// </summary>
        public EmailTemplateModel GetById(int id)
        {
            return dbContext.EmailTemplates.Where(p => p.EmailTemplateCode == id)
                .Select(p => new EmailTemplateModel
                {
                    EmailTemplateCode = p.EmailTemplateCode,
                    Name = p.Name, 
                    Arabic_Name = p.Arabic_Name,
                    EmailTemplateTypeCode = p.EmailTemplateTypeCode,
                    Subject = p.Subject, 
                    Body = p.Body, 
                    IsDefault = p.IsDefault
                }).Single();
        }

        public int Add(EmailTemplateModel model)
        {
            // The new code is read from the saved entity rather than from the model, because that
            // is where Entity Framework writes any key the store generates during SaveChanges.
            var item = Mapper.Map<EmailTemplateModel, EmailTemplate>(model);
            dbContext.EmailTemplates.Add(item);
            OperationResult = dbContext.SaveChanges();
            return item.EmailTemplateCode;
        }

        public void Edit(EmailTemplateModel model)
        {
            // The tracked entity is loaded first, and SetValues then copies each model property
            // whose name matches an entity property, so only values that differ are marked as
            // changed.
            var item = dbContext.EmailTemplates.Single(p => p.EmailTemplateCode == model.EmailTemplateCode);
            dbContext.Entry(item).CurrentValues.SetValues(model);
            OperationResult = dbContext.SaveChanges();
            // SaveChanges returns 0 when the model equals the stored row. Mapping that to 1 keeps
            // an unchanged edit from looking like a failure.
            if (OperationResult == 0) OperationResult = 1;
        }

        public void Delete(int id)
        {
            var item = dbContext.EmailTemplates.Single(p => p.EmailTemplateCode == id);
            // The assignments are counted with a database query instead of loading the collection.
            // A template still assigned to any level is not removed, and OperationResult becomes
            // -1.
            int cc = dbContext.Entry(item).Collection(b => b.EmailTemplateLevels).Query().Count();
            if (cc > 0)
            {
                OperationResult = -1;
            }
            else
            {
                dbContext.EmailTemplates.Remove(item);
                OperationResult = dbContext.SaveChanges();
            }
        }

        public List<EmailTemplateTypeModel> GetEmailTemplateTypes()
        {
            return dbContext.EmailTemplateTypes
                    .Select(s => new EmailTemplateTypeModel
                    {
                        EmailTemplateTypeCode = s.EmailTemplateTypeCode,
                        Name = LanguageId == Languages.Arabic ? s.Arabic_Name : s.Name
                    })
                    .ToList();
        }

        /// <summary>
        /// Looks first for the template assigned to this type at this level, then falls back to the
        /// template of that type without a level filter. Either query throws if it finds more than
        /// one row, and null is returned when both find none. Example: for type 3 at level 2 with
        /// no assignment, the result is the single template of type 3 if exactly one exists.
        /// </summary>
        public EmailTemplateModel GetEmailTemplate(int templateTypeCode, byte levelCode)
        {
            var item = (from p in dbContext.EmailTemplateLevels.Include(p => p.EmailTemplate)
                        where p.LevelCode == levelCode && p.EmailTemplate.EmailTemplateTypeCode == templateTypeCode
                        select new EmailTemplateModel
                        {
                            Subject = p.EmailTemplate.Subject,
                            Body = p.EmailTemplate.Body
                        }).SingleOrDefault();
            if (item == null)
            {
                item = (from p in dbContext.EmailTemplates
                            where p.EmailTemplateTypeCode == templateTypeCode
                            select new EmailTemplateModel
                            {
                                Subject = p.Subject,
                                Body = p.Body
                            }).SingleOrDefault();
            }
            return item;
        }

        public List<EmailTemplateModel> GetEmailTemplatesDropDown()
        {
            // This test checks for English, so every language except English gets the Arabic name,
            // the reverse of the other lookups in this class.
            return (from p in dbContext.EmailTemplates
                        select new EmailTemplateModel
                        {
                            EmailTemplateCode = p.EmailTemplateCode,
                            Name = LanguageId == Languages.English ? p.Name : p.Arabic_Name,
                            EmailTemplateTypeCode = p.EmailTemplateTypeCode
                        }).ToList();
        }

        public List<EmailTemplateLevelModel> GetEmailTemplatesByLevel(byte levelCode)
        {
            return (from p in dbContext.EmailTemplateLevels.Include(p => p.EmailTemplate)
                     where p.LevelCode == levelCode
                      select new EmailTemplateLevelModel
                        {
                            EmailTemplateLevelCode = p.EmailTemplateLevelCode,
                            EmailTemplateCode = p.EmailTemplateCode,
                            LevelCode = p.LevelCode,
                            EmailTemplateTypeCode = p.EmailTemplate.EmailTemplateTypeCode
                        }
                ).ToList();
        }

        /// <summary>
        /// Replaces all template assignments of one level in a single SaveChanges: the old rows are
        /// marked for removal, then new rows are added from the dictionary's values.
        /// </summary>
        public void Save(Dictionary<string, string> model)
        {
            // The dictionary must hold a LevelCode entry whose value fits in a byte, or the
            // indexer or Convert throws.
            byte levelCode = Convert.ToByte(model["LevelCode"]);
            foreach (EmailTemplateLevel levels in dbContext.EmailTemplateLevels.Where(p => p.LevelCode == levelCode))
            {
                dbContext.EmailTemplateLevels.Remove(levels);
            }

            // Null and empty values are dropped, and the rest keep the dictionary's enumeration
            // order. The loop starts at index 1, so the first remaining value is not added.
            // Example: values "2", "", "7", "9" give the list "2", "7", "9" and add templates 7
            // and 9. A non-numeric value makes Convert.ToInt32 throw before anything is saved.
            List<string> emailTemplates = model.Values.Where(p => !string.IsNullOrEmpty(p)).ToList();
            for (int i = 1; i < emailTemplates.Count; i++)
            {
                EmailTemplateLevel item = new EmailTemplateLevel
                {
                    LevelCode = levelCode,
                    EmailTemplateCode = Convert.ToInt32(emailTemplates[i])
                };
                dbContext.EmailTemplateLevels.Add(item);
            }
            OperationResult = dbContext.SaveChanges();
        }

        public List<LevelModel> GetLevels()
        {
            return dbContext.Levels
                    .Select(s => new LevelModel
                    {
                        LevelCode = s.LevelCode,
                        Name = LanguageId == Languages.Arabic ? s.Arabic_Name : s.Name
                    })
                    .ToList();
        }
    }
}
