/*
 * Authenticates email users and manages their accounts and the system menus through an Entity
 * Framework context owned by the instance and released by Dispose. Passwords are stored as
 * EncryptAndDecrypt.Encrypt output, which is deterministic, so login and password change encrypt
 * the typed value and compare it with the stored one; GetUserById decrypts the stored value
 * instead. Write methods leave the SaveChanges count in OperationResult. Updates raise a count of
 * 0 to 1, and ChangePassword uses negative codes for rejected requests. The AuthenticateUser
 * overloads return null rather than throwing when no user matches or any error occurs.
 */
using AutoMapper;
using NotificationServiceDAL;
using NotificationServiceModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NotificationServiceBLL
{
    public class UserRepository : BaseRepository, IDisposable
    {
        #region Declartions

        private readonly NotificationEntities dbContext;

        private bool disposed;

        /// <summary>
        /// generalUserName and generalPassword form a fixed login that AuthenticateUser checks
        /// before any stored user. The name matches case-insensitively and the password matches
        /// exactly.
        /// </summary>
        public string generalPassword = "<general-password>";

        public string generalUserName = "SupportAdmin";
        #endregion

        #region Constructors
        public UserRepository(string connectionString, Languages language) : base(connectionString, language)
        {
            dbContext = new NotificationEntities(connectionString);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Disposes the context only on the first call with disposing true. A call with false only
        /// sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    dbContext.Dispose();
                }
            }
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Tries the fixed general login first and maps it to the stored user with code 1. If that
        /// user is missing, it falls through to the normal check. Any exception, for example from a
        /// null userName in ToLower or from SingleOrDefault finding two users with the same name,
        /// yields null.
        /// </summary>
        public UserModel AuthenticateUser(string userName, string password)
        {
            UserModel result;
            try
            {
                if (userName.ToLower() == generalUserName.ToLower() && password == generalPassword)
                {
                    var adminUser = dbContext.EmailUsers.SingleOrDefault(p => p.UserCode == 1);
                    if (adminUser != null)
                    {
                        return new UserModel
                        {
                            UserCode = adminUser.UserCode,
                            UserName = adminUser.UserName,
                            Name = adminUser.Name,
                            Arabic_Name = adminUser.Arabic_Name,
                            Lang = adminUser.Lang,
                            Skin = adminUser.Skin,
                            EnableSetting = adminUser.EnableSetting,
                            EnablePaySlip = adminUser.EnablePaySlip
                        };
                    }
                }

                // The typed password is encrypted and compared with the stored ciphertext, which
                // works because Encrypt always gives the same output for the same text.
                var encryptedPassword = EncryptAndDecrypt.Encrypt(password);

                // This predicate runs in SQL, so name matching follows the database's comparison
                // rules.
                var entity = dbContext.EmailUsers.SingleOrDefault(p => p.UserName == userName);
                if (entity != null && entity.Password == encryptedPassword)
                {
                    return new UserModel
                    {
                        UserCode = entity.UserCode,
                        UserName = entity.UserName,
                        Name = entity.Name,
                        Arabic_Name = entity.Arabic_Name,
                        Lang = entity.Lang,
                        Skin = entity.Skin,
                        EnableSetting = entity.EnableSetting,
                        EnablePaySlip = entity.EnablePaySlip
                    };
                }

                result = null;
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Looks the user up by name with no password check, and returns null when nothing matches
        /// or an error occurs.
        /// </summary>
        public UserModel AuthenticateUser(string userName)
        {
            UserModel emailUser;
            try
            {
                var entity = dbContext.EmailUsers.SingleOrDefault(p => p.UserName == userName);
                if (entity != null)
                {
                    return new UserModel
                    {
                        UserCode = entity.UserCode,
                        UserName = entity.UserName,
                        Name = entity.Name,
                        Arabic_Name = entity.Arabic_Name,
                        Lang = entity.Lang,
                        Skin = entity.Skin,
                        EnableSetting = entity.EnableSetting,
                        EnablePaySlip = entity.EnablePaySlip
                    };
                }
                emailUser = null;
            }
            catch (Exception)
            {
                emailUser = null;
            }

            return emailUser;
        }

        /// <summary>
        /// Only Lang and Skin are copied. Marking the entity Modified makes EF write all of its
        /// columns, and a save that changed nothing is reported as 1.
        /// </summary>
        public void UpdateUserLangAndSkin(UserModel model)
        {
            var entity = dbContext.EmailUsers.Single(p => p.UserCode == model.UserCode);
            entity.Lang = model.Lang;
            entity.Skin = model.Skin;
            dbContext.Entry(entity).State = System.Data.Entity.EntityState.Modified;
            OperationResult = dbContext.SaveChanges();
            if (OperationResult == 0)
                OperationResult = 1;
        }

        /// <summary>
        /// Both typed passwords are encrypted before comparison, and the model's fields keep the
        /// ciphertext afterwards. OperationResult is -1 when the old password does not match and -2
        /// when the new one equals the old one; otherwise it holds the save count.
        /// </summary>
        public void ChangePassword(ChangePasswordModel model)
        {
            var entity = dbContext.EmailUsers.Single(p => p.UserCode == model.SecurityUserCode);

            model.OldPassword = EncryptAndDecrypt.Encrypt(model.OldPassword);
            model.Password = EncryptAndDecrypt.Encrypt(model.Password);

            if (model.OldPassword != entity.Password)
            {
                OperationResult = -1;
                return;
            }
            if (model.OldPassword == model.Password)
            {
                OperationResult = -2;
                return;
            }
            entity.Password = model.Password;
            dbContext.Entry(entity).State = System.Data.Entity.EntityState.Modified;
            OperationResult = dbContext.SaveChanges();
        }

        public List<EmailSystemMenuModel> GetSystemMenus()
        {
            var entities = dbContext.EmailSystemMenus.ToList();
            return Mapper.Map<List<EmailSystemMenu>, List<EmailSystemMenuModel>>(entities);
        }

        /// <summary>
        /// Password is encrypted here, so the model must hold plain text; an already encrypted
        /// value would be encrypted again. Lang and Skin are left as stored.
        /// </summary>
        public void UpdateUser(UserModel model)
        {
            model.Password = EncryptAndDecrypt.Encrypt(model.Password);

            var entity = dbContext.EmailUsers.Single(p => p.UserCode == model.UserCode);
            entity.UserName = model.UserName;
            entity.Password = model.Password;
            entity.Name = model.Name;
            entity.Arabic_Name = model.Arabic_Name;
            entity.EnableSetting = model.EnableSetting;
            entity.EnablePaySlip = model.EnablePaySlip;

            dbContext.Entry(entity).State = System.Data.Entity.EntityState.Modified;

            OperationResult = dbContext.SaveChanges();
            if (OperationResult == 0)
                OperationResult = 1;
        }

        /// <summary>
        /// New users always start with Lang "ar" and Skin "skin-2", whatever the model holds, and
        /// Password is replaced by its ciphertext before mapping.
        /// </summary>
        public void AddeUser(UserModel model)
        {
            model.Password = EncryptAndDecrypt.Encrypt(model.Password);
            model.Lang = "ar";
            model.Skin = "skin-2";

            var entity = Mapper.Map<UserModel, EmailUser>(model);
            dbContext.EmailUsers.Add(entity);
            OperationResult = dbContext.SaveChanges();
            if (OperationResult == 0)
                OperationResult = 1;
        }

        /// <summary>
        /// The projection runs in SQL and leaves Password, Lang and Skin unset.
        /// </summary>
        public List<UserModel> GetAllUser()
        {
            return dbContext.EmailUsers.Select(a => new UserModel
            {
                UserCode = a.UserCode,
                UserName = a.UserName,
                Name = a.Name,
                Arabic_Name = a.Arabic_Name,
                EnableSetting = a.EnableSetting,
                EnablePaySlip = a.EnablePaySlip
            })
            .ToList();
        }

        /// <summary>
        /// The id must exist: with no match, FirstOrDefault gives null and the password step then
        /// dereferences it.
        /// </summary>
        public UserModel GetUserById(int id)
        {
            var model = dbContext.EmailUsers.Where(a => a.UserCode == id)
            .Select(a => new UserModel
            {
                UserCode = a.UserCode,
                UserName = a.UserName,
                Name = a.Name,
                Arabic_Name = a.Arabic_Name,
                EnableSetting = a.EnableSetting,
                EnablePaySlip = a.EnablePaySlip,
                Password = a.Password
            })
            .FirstOrDefault();

            // Decrypt returns its input when it fails, so a value that was never encrypted comes
            // back exactly as stored.
            model.Password = EncryptAndDecrypt.Decrypt(model.Password);

            return model;
        }

        /// <summary>
        /// With no id, any user with this name counts as found. With an id, that user is excluded
        /// so an edit can keep its own name; for example, CheckUserFound(5, "a") is true only if
        /// some user other than 5 is named "a".
        /// </summary>
        public bool CheckUserFound(int? id, string userName)
        {

            if (id == null)
                return dbContext.EmailUsers.Any(a => a.UserName == userName);
            return dbContext.EmailUsers.Any(a => a.UserName == userName && a.UserCode != id);
        }

        /// <summary>
        /// Throws a plain Exception when no user has the id; otherwise OperationResult holds the
        /// save count.
        /// </summary>
        public void Delete(int id)
        {
            var entity = dbContext.EmailUsers.SingleOrDefault(p => p.UserCode == id);

            if (entity == null)
            {
                throw new Exception("EmailUser not found.");
            }
            dbContext.EmailUsers.Remove(entity);
            OperationResult = dbContext.SaveChanges();
        }

        /// <summary>
        /// Matches the controller name without regard to case and takes the first hit. A missing
        /// menu passes null to the mapper.
        /// </summary>
        public EmailSystemMenuModel GetSystemMenu(string controllerName)
        {
            var menu = dbContext.EmailSystemMenus.FirstOrDefault(p => p.ControllerName.ToLower() == controllerName.ToLower());

            return Mapper.Map<EmailSystemMenu, EmailSystemMenuModel>(menu);
        }

        #endregion
    }
}
