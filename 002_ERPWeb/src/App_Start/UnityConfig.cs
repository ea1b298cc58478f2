using System;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using Unity;

namespace ERPWeb
{
    /// <summary>
    /// The container that hands the controllers their services (IApi...Service, ...): each interface of the
    /// application's own assemblies is mapped to the one class that implements it.
    /// </summary>
    public static class UnityConfig
    {
        private static readonly IUnityContainer Container = new UnityContainer();

        public static void RegisterComponents()
        {
            var assemblies = new[] { typeof(UnityConfig).Assembly, typeof(BLL.Base.BaseRepository).Assembly, typeof(SST.Integration.IIntegrationManager).Assembly };
            foreach (var type in assemblies.SelectMany(GetLoadableTypes))
            {
                try
                {
                    if (!type.IsClass || type.IsAbstract || type.IsGenericTypeDefinition)
                        continue;
                    foreach (var contract in type.GetInterfaces().Where(i => assemblies.Contains(i.Assembly) && !i.IsGenericTypeDefinition))
                    {
                        if (!Container.IsRegistered(contract))
                            Container.RegisterType(contract, type);
                    }
                }
                catch (TypeLoadException)
                {
                    // a type whose fields can't load here (a Web Forms page) serves no controller
                }
            }
            DependencyResolver.SetResolver(new UnityDependencyResolver(Container));
        }

        /// <summary>
        /// The online recruitment services read the fixed application database: services built from now on get its
        /// connection string where they ask for one.
        /// </summary>
        public static void RegisterOnlineRecruitment(string appConnectionString)
        {
            Container.RegisterInstance(typeof(string), appConnectionString);
        }

        private static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
