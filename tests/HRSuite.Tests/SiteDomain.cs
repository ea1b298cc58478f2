using System;
using System.IO;

namespace HRSuite.Tests
{
    /// <summary>
    /// An application domain rooted at 002's site (the site's folder as the application's path, its Web.config as the domain's
    /// configuration): this process's System.Web reads the site's settings only under a host. The job is given an instance of T
    /// made in that domain; the domain is unloaded after it.
    /// </summary>
    internal static class SiteDomain
    {
        public static void Run<T>(string name, Action<T> job) where T : MarshalByRefObject
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "002_ERPWeb")) + Path.DirectorySeparatorChar;
            var domain = AppDomain.CreateDomain(name + "-" + Guid.NewGuid().ToString("N"), null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = Path.Combine(root, "Web.config") });
            domain.SetData(".appDomain", "*");
            domain.SetData(".appPath", root);
            domain.SetData(".appVPath", "/");
            domain.SetData(".hostingVirtualPath", "/");
            domain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            try
            {
                job((T)domain.CreateInstanceFromAndUnwrap(typeof(T).Assembly.Location, typeof(T).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
