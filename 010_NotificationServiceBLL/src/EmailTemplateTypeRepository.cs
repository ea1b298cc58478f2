/*
 * Manages email template types, including the sender account each type uses and the receiver
 * details attached to it, on an Entity Framework context owned by the instance and released in
 * Dispose. Sender passwords pass through EncryptAndDecrypt.Encrypt before they are stored and
 * through Decrypt when a single type is read back. Add and Delete throw NotImplementedException,
 * so types can only be read, edited or given new sender settings. Lookup methods pick Arabic or
 * English names from the inherited LanguageId.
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
    public class EmailTemplateTypeRepository : BaseRepository, IRepository<EmailTemplateTypeModel, int>, IDisposable
    {
        private bool disposed = false;
        private NotificationEntities dbContext;

        public EmailTemplateTypeRepository(string connectionString, Languages language)
            : base(connectionString, language)
        {
            dbContext = new NotificationEntities(connectionString);
        }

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
            GC.SuppressFinalize(this);
        }

        public List<EmailTemplateTypeModel> GetAll()
        {
            // IsApply is always false in this list.
            return dbContext.EmailTemplateTypes.Select(p => new EmailTemplateTypeModel
            {
                EmailTemplateTypeCode = p.EmailTemplateTypeCode,
                Name = p.Name,
                Arabic_Name = p.Arabic_Name,
                IsApply = false
            }).ToList();
        }

        public EmailTemplateTypeModel GetById(int id)
        {
            // Receiver details are loaded eagerly so that the mapped model carries them. Single
            // throws for an unknown code.
            var item = dbContext.EmailTemplateTypes.Include(p => p.EmailRecieverDetails).Single(p => p.EmailTemplateTypeCode == id);
            EmailTemplateTypeModel model = Mapper.Map<EmailTemplateType, EmailTemplateTypeModel>(item);
            // The stored password is decrypted so the caller gets it back in the form it was
            // entered.
            model.SenderPassword = EncryptAndDecrypt.Decrypt(model.SenderPassword);
            return model;
        }

        public int Add(EmailTemplateTypeModel model)
        {
            throw new NotImplementedException();
        }

        public void Edit(EmailTemplateTypeModel model)
        {
            // Without a user account, the credentials are blanked. Otherwise the password is
            // encrypted before SetValues copies it. Either way the caller's model object is
            // changed too.
            if (model.HaveUserAccount)
            {
                model.SenderPassword = EncryptAndDecrypt.Encrypt(model.SenderPassword);
            }
            else
            {
                model.SenderUserName = string.Empty;
                model.SenderPassword = string.Empty;
            }

            var item = dbContext.EmailTemplateTypes.Include(p => p.EmailRecieverDetails)
                .Single(p => p.EmailTemplateTypeCode == model.EmailTemplateTypeCode);
            dbContext.Entry(item).CurrentValues.SetValues(model);

            // All current receiver rows of this type are removed and the model's list is added in
            // full, so the saved set matches the model exactly.
            dbContext.EmailRecieverDetails.RemoveRange(item.EmailRecieverDetails.Where(p => p.EmailTemplateTypeCode == model.EmailTemplateTypeCode));

            foreach (var t in model.EmailRecieverDetails)
            {
                EmailRecieverDetail rd = Mapper.Map<EmailRecieverDetailModel, EmailRecieverDetail>(t);
                item.EmailRecieverDetails.Add(rd);
            }
            // Makes the context pick up the rows added to the navigation collection before they
            // are saved.
            dbContext.ChangeTracker.DetectChanges();
            OperationResult = dbContext.SaveChanges();
            // An edit that changes nothing still reports 1 rather than 0.
            if (OperationResult == 0) OperationResult = 1;
        }

        /// <summary>
        /// Unlike Edit, this always encrypts the incoming password, copies only the sender fields
        /// and leaves receiver details untouched.
        /// </summary>
        public void ApplySetting(EmailTemplateTypeModel model)
        {
            string pwd = EncryptAndDecrypt.Encrypt(model.SenderPassword);
            var item = dbContext.EmailTemplateTypes.Single(p => p.EmailTemplateTypeCode == model.EmailTemplateTypeCode);
            item.SenderPort = model.SenderPort;
            item.SenderHostName = model.SenderHostName;
            item.SenderName = model.SenderName;

            item.SenderUserName = model.SenderUserName;
            item.SenderFrom = model.SenderFrom;

            item.SenderPassword = pwd;

            // Marking the whole entity Modified makes SaveChanges write every column, not only the
            // ones assigned above.
            dbContext.Entry(item).State = System.Data.Entity.EntityState.Modified;

            OperationResult = dbContext.SaveChanges();
            if (OperationResult == 0) OperationResult = 1;
        }

        public void Delete(int id)
        {
            throw new NotImplementedException();
        }

        public List<EmailLookupModel> GetEmailLookups(int lookupType)
        {
            return dbContext.EmailLookups.Where(p => p.LookupCode == lookupType)
                    .Select(s => new EmailLookupModel {
                        LookupDetailCode = s.LookupDetailCode, 
                        Name = LanguageId == Languages.Arabic ? s.Arabic_Name : s.Name
                    })
                    .ToList();
        }

        public List<EmailUserTypeModel> GetEmailUserTypes()
        {
            // The ModuleDistributed user type is left out of this list.
            return dbContext.EmailUserTypes
                    .Where(p=>p.UserTypeCode != (int)UserTypes.ModuleDistributed)
                    .Select(s => new EmailUserTypeModel
                    {
                        UserTypeCode = s.UserTypeCode, 
                        Name = LanguageId == Languages.Arabic ? s.Arabic_Name : s.Name
                    })
                    .ToList();
        }

        
    }
}
