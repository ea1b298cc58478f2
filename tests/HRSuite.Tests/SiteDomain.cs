using System;
using System.IO;
using System.Reflection;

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

        /// <summary>Runs a test class's own static method (by name, not public) in the domain.</summary>
        public static void Run(string name, Type tests, string body) => Run<Method>(name, method => method.Run(tests.AssemblyQualifiedName, body));

        public class Method : MarshalByRefObject
        {
            public void Run(string tests, string body)
            {
                try
                {
                    Type.GetType(tests).GetMethod(body, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    throw new Exception(e.InnerException.ToString());
                }
            }
        }
    }
}
