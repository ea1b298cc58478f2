// Stand-in for Microsoft.Web.Administration: IIS is a host that can't be had here, so this plain
// stand-in keeps the sites and application pools it was given in this process. A ServerManager
// reads them when it is made and writes its changes back on CommitChanges, as IIS's configuration does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Web.Administration
{
    public enum ManagedPipelineMode
    {
        Integrated,
        Classic
    }

    public class ServerManager : IDisposable
    {
        private static readonly object Gate = new object();
        private static List<Site> committedSites = new List<Site>();
        private static List<ApplicationPool> committedPools = new List<ApplicationPool>();

        public ServerManager()
        {
            lock (Gate)
            {
                Sites = new SiteCollection(committedSites);
                ApplicationPools = new ApplicationPoolCollection(committedPools);
            }
        }

        public SiteCollection Sites { get; private set; }

        public ApplicationPoolCollection ApplicationPools { get; private set; }

        public void CommitChanges()
        {
            lock (Gate)
            {
                committedSites = Sites.ToList();
                committedPools = ApplicationPools.ToList();
            }
        }

        public void Dispose()
        {
        }
    }

    public class ApplicationPool
    {
        public string Name { get; set; }

        public string ManagedRuntimeVersion { get; set; }

        public bool Enable32BitAppOnWin64 { get; set; }

        public ManagedPipelineMode ManagedPipelineMode { get; set; }
    }

    public class ApplicationPoolCollection : IEnumerable<ApplicationPool>
    {
        private readonly List<ApplicationPool> pools;

        internal ApplicationPoolCollection(IEnumerable<ApplicationPool> pools)
        {
            this.pools = pools.ToList();
        }

        public ApplicationPool Add(string name)
        {
            if (pools.Any(p => p.Name == name))
                throw new ArgumentException("An application pool named '" + name + "' already exists.");
            var pool = new ApplicationPool { Name = name };
            pools.Add(pool);
            return pool;
        }

        public IEnumerator<ApplicationPool> GetEnumerator()
        {
            return pools.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Site
    {
        private bool started = true;

        public Site()
        {
            ApplicationDefaults = new ApplicationDefaults();
            TraceFailedRequestsLogging = new SiteTraceFailedRequestsLogging();
        }

        public string Name { get; set; }

        public ApplicationDefaults ApplicationDefaults { get; private set; }

        public SiteTraceFailedRequestsLogging TraceFailedRequestsLogging { get; private set; }

        internal string Protocol { get; set; }

        internal string BindingInformation { get; set; }

        internal string PhysicalPath { get; set; }

        public void Start()
        {
            started = true;
        }

        public void Stop()
        {
            started = false;
        }
    }

    public class ApplicationDefaults
    {
        public string ApplicationPoolName { get; set; }
    }

    public class SiteTraceFailedRequestsLogging
    {
        public bool Enabled { get; set; }

        public string Directory { get; set; }
    }

    public class SiteCollection : IEnumerable<Site>
    {
        private readonly List<Site> sites;

        internal SiteCollection(IEnumerable<Site> sites)
        {
            this.sites = sites.ToList();
        }

        public Site Add(string name, string bindingProtocol, string bindingInformation, string physicalPath)
        {
            if (sites.Any(s => s.Name == name))
                throw new ArgumentException("A site named '" + name + "' already exists.");
            var site = new Site { Name = name, Protocol = bindingProtocol, BindingInformation = bindingInformation, PhysicalPath = physicalPath };
            sites.Add(site);
            return site;
        }

        public IEnumerator<Site> GetEnumerator()
        {
            return sites.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
