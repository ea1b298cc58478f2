/*
 * Registers AutoMapper mappings between the service-layer model classes and the data-access entity
 * classes. It also defines an abstract base from which repositories share a connection string, a
 * language and an operation result. Configure has to run during AutoMapper's configuration setup
 * before any mapper built from it converts these types.
 */
using AutoMapper;
using NotificationServiceDAL;
using NotificationServiceModels;

namespace NotificationServiceBLL
{
    public static class AutoMapperConfig
    {
      
        /// <summary>
        /// Five pairs are mapped in one direction only, so converting them the other way needs its
        /// own CreateMap. EmailUser and UserModel, the group pair and the group details pair are
        /// each mapped both ways.
        /// </summary>
        public static void Configure(IMapperConfigurationExpression cfg)
        {
            // Ignored members are not written, so they keep their existing value, or their default
            // on a new object. AutoMapper's configuration validation then does not report them as
            // unmapped.
            cfg.CreateMap<EmailTemplateModel, EmailTemplate>()
                .ForMember(p => p.EmailTemplateType, options => options.Ignore())
                .ForMember(p => p.EmailTemplateLevels, options => options.Ignore());

            cfg.CreateMap<EmailTemplateType, EmailTemplateTypeModel>()
                 .ForMember(p => p.EmailTemplate, options => options.Ignore())
                 .ForMember(p => p.IsApply, options => options.Ignore());

            cfg.CreateMap<EmailRecieverDetailModel, EmailRecieverDetail>()
                .ForMember(p => p.EmailTemplateType, options => options.Ignore())
                .ForMember(p => p.EmailUserType, options => options.Ignore());

            cfg.CreateMap<EmailPaySlipModel, EmailPaySlip>()
              .ForMember(p => p.CreatedByUser, options => options.Ignore())
              .ForMember(p => p.ModifiedByUser, options => options.Ignore())
              .ForMember(p => p.EmailMonth, options => options.Ignore());

            cfg.CreateMap<EmailVactionDueModel, EmailVactionDue>()
             .ForMember(p => p.CreatedByUser, options => options.Ignore())
             .ForMember(p => p.ModifiedByUser, options => options.Ignore())
             .ForMember(p => p.EmailMonth, options => options.Ignore())
             .ForMember(p => p.EmailMonth1, options => options.Ignore());

            cfg.CreateMap<UserModel, EmailUser>()
                .ForMember(p => p.EmailPaySlips, options => options.Ignore())
                .ForMember(p => p.EmailPaySlips1, options => options.Ignore())
                .ForMember(p => p.EmailVactionDue, options => options.Ignore())
                .ForMember(p => p.EmailVactionDue1, options => options.Ignore());


            cfg.CreateMap<EmailUser, UserModel>()
                .ForMember(p => p.OldPassword, options => options.Ignore())
                .ForMember(p => p.RememberMe, options => options.Ignore());

            cfg.CreateMap<EmailEmployeesGroup, EmailEmployeesGroupModel>()
                .ForMember(p => p.ListSectionCode, options => options.Ignore());

            // Nothing is ignored here, so configuration validation reports any destination member
            // that has no same-named or flattened source member.
            cfg.CreateMap<EmailEmployeesGroupModel, EmailEmployeesGroup>();

            cfg.CreateMap<EmailEmployeesGroupDetails, EmailEmployeesGroupDetailsModel>()
               .ForMember(p => p.EmployeeName, options => options.Ignore())
               .ForMember(p => p.EMail, options => options.Ignore())
               .ForMember(p => p.IsSelected, options => options.Ignore());

            cfg.CreateMap<EmailEmployeesGroupDetailsModel, EmailEmployeesGroupDetails>();


        }

    }

    public abstract class BaseRepository
    {
        public int OperationResult { get; set; }
        protected Languages LanguageId { get; private set; }
        protected string ConnectionString { get; private set; }

        /// <summary>
        /// The constructor is protected, so only derived repositories call it. Both values are
        /// fixed here because their setters are private.
        /// </summary>
        protected BaseRepository(string connectionString, Languages languageId)
        {
            this.ConnectionString = connectionString;
            this.LanguageId = languageId;
        }
    }
}
